using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace OpennessInterface.TIAPortalUtilities
{
    /// <summary>
    /// One dimension of an array type, e.g. "0..9" gives 0 and 9.
    /// </summary>
    public class TIAArrayDimension
    {
        public int LowerBound;
        public int UpperBound;

        public int Count
        {
            get { return UpperBound - LowerBound + 1; }
        }
    }

    /// <summary>
    /// Reads the engineering system's array syntax, e.g. "Array[1..2, 0..3] of Bool".
    /// </summary>
    public class TIAArrayHelper
    {
        private static readonly Regex m_rgxArray = new Regex(@"^\s*Array\s*\[(?<dims>[^\]]*)\]\s*of\s+(?<type>\S.*?)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex m_rgxDimension = new Regex(@"^\s*(?<low>-?\d+)\s*\.\.\s*(?<high>-?\d+)\s*$");

        public String DataType;
        public List<TIAArrayDimension> Dimensions = new List<TIAArrayDimension>();

        public static bool IsArrayType(String strDataType)
        {
            return m_rgxArray.IsMatch(strDataType);
        }

        /// <summary>
        /// Gives null when the text is no array type or a dimension is not two integer bounds.
        /// </summary>
        public static TIAArrayHelper Parse(String strDataType)
        {
            Match match = m_rgxArray.Match(strDataType);
            if (!match.Success)
            {
                return null;
            }
            TIAArrayHelper helper = new TIAArrayHelper();
            helper.DataType = match.Groups["type"].Value;
            foreach (String strDimension in match.Groups["dims"].Value.Split(','))
            {
                Match dimension = m_rgxDimension.Match(strDimension);
                if (!dimension.Success)
                {
                    return null;
                }
                helper.Dimensions.Add(new TIAArrayDimension { LowerBound = int.Parse(dimension.Groups["low"].Value), UpperBound = int.Parse(dimension.Groups["high"].Value) });
            }
            return helper;
        }

        /// <summary>
        /// The number of elements: the product of each dimension's element count.
        /// </summary>
        public int GetSize()
        {
            int nSize = 1;
            foreach (TIAArrayDimension dimension in Dimensions)
            {
                nSize *= dimension.Count;
            }
            return nSize;
        }
    }
}
