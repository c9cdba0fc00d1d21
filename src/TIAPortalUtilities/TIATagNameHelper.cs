/*
 * Makes tag names safe by replacing dots, spaces and backslashes with similar characters.
 */
using System;
using System.Linq;

namespace OpennessInterface.TIAPortalUtilities
{
    public class TIATagNameHelper
    {
        public static String MakeSafeTagName(String newTagName)
        {
            //Handle illegal characters by substituting similar characters
            return newTagName.Replace('.','-').Replace(' ','_').Replace('\\','-');
        }

        /// <summary>
        /// Only the suffix is cleaned, so root "A.B" with suffix "c.d" gives "A.B.c-d".
        /// </summary>
        public static String MakeSafeTagName(String root, String suffix)
        {
            return String.Join(".", root, MakeSafeTagName(suffix));
        }

    }
}
