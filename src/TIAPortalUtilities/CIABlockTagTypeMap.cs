/*
 * Maps TIA data type names to TIATypeConversionDef records that carry a mnemonic, a byte size, a
 * DATATYPE and a writable flag. The static constructor fills a table once, and FindType is the
 * single lookup path; the convenience getters each call it and return one field. FindType first
 * strips array syntax through TIAArrayHelper and looks up the element type by exact key. It then
 * returns a new definition scaled by the element count. String types and unrecognized names are
 * not in the table and get computed or fallback definitions instead.
 */
using System;
using System.Collections.Generic;

namespace OpennessInterface.TIAPortalUtilities
{

    public class CIABlockTagTypeMap
    {
        /// <summary>
        /// Filled only by InitMap, with the AddressHelper constants as keys, matched by the default
        /// ordinal, case-sensitive comparison, so a name with different casing misses the table.
        /// </summary>
        public static readonly Dictionary<String, TIATypeConversionDef> m_tDataTypeMap;

        /// <summary>
        /// Runs once before the first use of the class. Because Dictionary.Add throws on a repeated
        /// key, two AddressHelper constants with the same text would make the type initializer
        /// fail, and every later access to the class would throw TypeInitializationException.
        /// </summary>
        static CIABlockTagTypeMap()
        {
            m_tDataTypeMap = new Dictionary<String, TIATypeConversionDef>();
            InitMap();
        }

        /// <summary>
        /// Each single-field getter repeats the whole FindType parse; GetTypeAndAccessOfDataType
        /// reads two fields from one call.
        /// </summary>
        public static String GetTIAMnemonic(String strTIADataType)
        {
            return FindType(strTIADataType).strMnemonic;
        }

        public static DATATYPE GetMELVILINDataType(String strTIADataType)
        {
            return FindType(strTIADataType).melvilinType;
        }

        public static int SizeOfType(String strTIADataType)
        {
            return FindType(strTIADataType).typeSize;
        }

        public static bool GetReadWriteAccess(String strTIADataType)
        {
            return FindType(strTIADataType).IsWritable;
        }

        /// <summary>
        /// Returns the integer between the first '[' and the first ']', so "X[20]" gives 20. If the
        /// text between them is not an integer, TryParse leaves 0. FindType treats any result that
        /// is not positive as having no usable length.
        /// </summary>
        public static int GetStringArrayLength(String strTIADataType)
        {
            int nStart; 
            int nEnd;
            int nArrayLen = -1;

            nStart = strTIADataType.IndexOf("[") + 1;
            nEnd = strTIADataType.IndexOf("]");
            // nStart becomes 0 when '[' is absent because IndexOf returns -1, and "[]" gives nEnd
            // equal to nStart, so both cases keep -1.
            if ((nStart > 0) && (nEnd > nStart))
            {
                int.TryParse(strTIADataType.Substring(nStart, nEnd - nStart), out nArrayLen);
            }
            return nArrayLen;
        }

        public static void GetTypeAndAccessOfDataType(String strTIADataType, ref DATATYPE type, ref bool access)
        {
            TIATypeConversionDef tDataType = FindType(strTIADataType);
            type = tDataType.melvilinType;
            access = tDataType.IsWritable;
        }

        /// <summary>
        /// Every call returns a new object rather than the shared table entry, so setting IsArray,
        /// Dimensions and the scaled size never alters the static map. For a name that is not an
        /// array, nSize stays 1 and the table's size is used unchanged.
        /// </summary>
        public static TIATypeConversionDef FindType(String strTIADataType)
        {
            TIATypeConversionDef tDataType = null;
            var strDataType = strTIADataType;
            var nSize = 1;
            var bArray = false;
            List<TIAArrayDimension> dims = null;
            // If Parse returns null, the name is looked up as written, with no array scaling.
            if (TIAArrayHelper.IsArrayType(strTIADataType))
            {
                var tiaArrayHelper = TIAArrayHelper.Parse(strTIADataType);
                if (tiaArrayHelper != null)
                {
                    strDataType = tiaArrayHelper.DataType;
                    // Bool arrays are sized in packed bytes: 20 elements give 20 / 8 + 1 = 3, and
                    // with the table's Bool size of 1 that is 3 bytes. Other element types use the
                    // element count directly, so 10 Int elements give 10 × 2 = 20 bytes.
                    if (strDataType.CompareTo(AddressHelper.TIA_Data_Type_Bool) == 0)
                    {
                        nSize = tiaArrayHelper.GetSize() / 8 + 1;
                    }
                    else
                    {
                        nSize = tiaArrayHelper.GetSize();
                    }

                    bArray = true;
                    dims = tiaArrayHelper.Dimensions;
                }
            }
            if (m_tDataTypeMap.TryGetValue(strDataType, out tDataType))
            {
                DATATYPE dataType;
                if (bArray)
                {
                    var type = tDataType.melvilinType;
                    // For arrays, a DATATYPE whose integer value is below 20 is moved up by 20, so
                    // a table value of 3 becomes 23; values of 20 or more are kept.
                    dataType = ((int)type < 20) ? (DATATYPE)((int)type + 20) : type;
                }
                else
                {
                    dataType = tDataType.melvilinType;
                }
                tDataType = new TIATypeConversionDef(tDataType.strMnemonic, tDataType.typeSize * nSize, dataType, tDataType.IsWritable);
                tDataType.IsArray = bArray;
                tDataType.Dimensions = dims;
            }
            else
            {
                // Names that are neither in the table nor start with the String constant get a
                // fixed 2-byte, non-writable UNKNOWN definition, and the array count and
                // dimensions are not applied to it.
                if (strDataType.StartsWith(AddressHelper.TIA_Data_Type_String))
                {
                    // Sized strings take the bracketed length plus 2 bytes per element; a length
                    // of 20 in a 5-element array gives (20 + 2) × 5 = 110 bytes.
                    var nStringArrayLength = GetStringArrayLength(strDataType);
                    if (nStringArrayLength > 0)
                    {
                        tDataType = new TIATypeConversionDef("STRING", (nStringArrayLength + 2) * nSize, DATATYPE.EXCELTABLENAME, true);
                        tDataType.IsArray = bArray;
                        tDataType.IsSizedString = true;
                        tDataType.IsString = true;
                        tDataType.length = nStringArrayLength;
                        tDataType.Dimensions = dims;
                    }
                    else
                    {   // Catch all for defining all strings as 256 bytes (0x100)
                        // Without a usable length, each element takes 0x100 bytes and length is
                        // set to 0xFE. IsSizedString is left unset here, unlike in the bracketed
                        // case.
                        tDataType = new TIATypeConversionDef("STRING", nSize * 0x100, DATATYPE.EXCELTABLENAME, true);
                        tDataType.IsString = true;
                        tDataType.length = 0xFE;
                        tDataType.IsArray = bArray;
                        tDataType.Dimensions = dims;
                    }
                }
                else
                {
                    // Failsafe
                    tDataType = new TIATypeConversionDef("Unknown", 2, DATATYPE.UNKNOWN, false);
                }
            }
            return tDataType;
        }
        /// <summary>
        /// Each entry gives the mnemonic, the size in bytes, the DATATYPE and the writable flag, in
        /// that order. Many tag-only names reuse the same WORD, DWORD or INT shapes.
        /// </summary>
        private static void InitMap()
        {
            // Size     //Type    //Access

            // Used in Structures and Tags
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Bool, new TIATypeConversionDef("X", 1, DATATYPE.BOOLEAN, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Byte, new TIATypeConversionDef("BYTE", 1, DATATYPE.BYTE, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Char, new TIATypeConversionDef("CHAR", 1, DATATYPE.CHAR, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Counter, new TIATypeConversionDef("C", 2, DATATYPE.CHAR, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Date, new TIATypeConversionDef("DATE", 2, DATATYPE.EXCELTABLENAME, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_DInt, new TIATypeConversionDef("DINT", 4, DATATYPE.LONG, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_DWord, new TIATypeConversionDef("DWORD", 4, DATATYPE.DWORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Int, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Real, new TIATypeConversionDef("REAL", 4, DATATYPE.FLOAT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_S5Time, new TIATypeConversionDef("KT", 2, DATATYPE.LONG, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Time, new TIATypeConversionDef("TIME", 4, DATATYPE.EXCELTABLENAME, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Timer, new TIATypeConversionDef("T", 2, DATATYPE.EXCELTABLENAME, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Time_Of_Day, new TIATypeConversionDef("TOD", 4, DATATYPE.EXCELTABLENAME, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Word, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            // Date_And_Time is the only table entry marked not writable, so GetReadWriteAccess
            // returns false for it and for arrays of it.
            m_tDataTypeMap.Add(AddressHelper.TIA_Data_Type_Date_And_Time, new TIATypeConversionDef("DT", 8, DATATYPE.EXCELTABLENAME, false));

            // Used only in Tags
            m_tDataTypeMap.Add(AddressHelper.TIA_AOM_IDENT, new TIATypeConversionDef("DWORD", 4, DATATYPE.DWORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_CONN_ANY, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_CONN_OUC, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_CONN_PRG, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_CONN_R_ID, new TIATypeConversionDef("DWORD", 4, DATATYPE.DWORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_DB_ANY, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_DB_DYN, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_DB_WWW, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_EVENT_ANY, new TIATypeConversionDef("DWORD", 4, DATATYPE.DWORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_EVENT_ATT, new TIATypeConversionDef("DWORD", 4, DATATYPE.DWORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_EVENT_HWINT, new TIATypeConversionDef("DWORD", 4, DATATYPE.DWORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_ANY, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_DEVICE, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_DPMASTER, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_DPSLAVE, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_HSC, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_INTERFACE, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_IEPORT, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_IO, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_IOSYSTEM, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_MODULE, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_PTO, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_PWM, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_HW_SUBMODULE, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_LReal, new TIATypeConversionDef("DOUBLE", 8, DATATYPE.DBL, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_ANY, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_ATT, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_CYCLIC, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_DELAY, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_DIAG, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_HWINT, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_PCYCLE, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_STARTUP, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_TIMEERROR, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_OB_TOD, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_PORT, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_PIP, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_RTM, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_SInt, new TIATypeConversionDef("CHAR", 1, DATATYPE.CHAR, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_UDInt, new TIATypeConversionDef("DWORD", 4, DATATYPE.DWORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_UInt, new TIATypeConversionDef("WORD", 2, DATATYPE.WORD, true));
            m_tDataTypeMap.Add(AddressHelper.TIA_USInt, new TIATypeConversionDef("BYTE", 1, DATATYPE.BYTE, true));
            // WChar uses the 2-byte INT shape with DATATYPE.SHORT, while Char above is 1 byte with
            // DATATYPE.CHAR.
            m_tDataTypeMap.Add(AddressHelper.TIA_WChar, new TIATypeConversionDef("INT", 2, DATATYPE.SHORT, true));
        }
    }
}
