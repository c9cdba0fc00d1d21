/*
 * Translates TIA data type names into a KEP data type and a read/write flag through one static
 * lookup table. The static constructor builds the table once, before either lookup can run, and
 * the two lookup methods only read it afterwards. A name missing from the table is not an error.
 * Each lookup then substitutes a default-constructed KEPTagData and returns its field, so callers
 * always get a value back.
 */
using System.Collections.Generic;
using TOPCCBTAuto;
using System.Diagnostics;

namespace OpennessInterface.TIAPortalUtilities
{
    public class CTIATagTableTypeMap
    {
        /// <summary>
        /// Keyed by the TIA type name string. Lookups use the default ordinal, case-sensitive
        /// string comparer, so a name that differs only in letter case misses. readonly fixes only
        /// this reference, so entries added through it elsewhere would be seen by both lookups.
        /// </summary>
        public static readonly Dictionary<string, KEPTagData> m_tDataTypeMap;

        static CTIATagTableTypeMap()
        {
            // The dictionary must exist before InitMap fills it; reversing these two steps would
            // throw NullReferenceException inside the type initializer. Any exception raised here,
            // such as a duplicate key in InitMap, surfaces as TypeInitializationException on the
            // first use of the class and leaves the class unusable.
            m_tDataTypeMap = new Dictionary<string, KEPTagData>();
            InitMap();
        }

        /// <summary>
        /// Returns the KEP data type mapped to a TIA type name. For example, the Int name gives
        /// DATATYPE.shortInt and the LReal name gives DATATYPE.real8. A null name makes TryGetValue
        /// throw ArgumentNullException rather than reach the fallback.
        /// </summary>
        public static DATATYPE GetKEPDataType(string strTIADataType)
        {
            KEPTagData tTypeData = null;
            if (!m_tDataTypeMap.TryGetValue(strTIADataType, out tTypeData))
            {
                // An unmapped name gets the data type of a default-constructed KEPTagData instead
                // of an exception. That object exists for this call only and is not stored in the
                // table.
                tTypeData = new KEPTagData();
            }

            return tTypeData.m_tDataType;
        }

        /// <summary>
        /// Uses the same lookup and fallback as GetKEPDataType but returns the read/write flag.
        /// Every entry InitMap adds passes true, so any mapped name yields true and only unmapped
        /// names depend on KEPTagData's default.
        /// </summary>
        public static bool GetReadWriteAccess(string strTIADataType)
        {
            KEPTagData tTypeData = null;
            if (!m_tDataTypeMap.TryGetValue(strTIADataType, out tTypeData))
            {
                tTypeData = new KEPTagData();
            }

            return tTypeData.m_bReadWrite;
        }

        /// <summary>
        /// Fills the table with one entry per TIA type, each key built as a new string from an
        /// AddressHelper member. Dictionary.Add throws on a repeated key, so every AddressHelper
        /// member used here must yield a distinct string, or the static constructor fails.
        /// </summary>
        private static unsafe void InitMap()
        {
            Debug.Assert(true);
            // Several TIA types share one KEP type, so the mapping cannot be reversed: Counter,
            // Word and UInt all map to word, and Byte and USInt both map to ushort.
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Bool), new KEPTagData(DATATYPE.boolean, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Byte), new KEPTagData(DATATYPE.@ushort, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Char), new KEPTagData(DATATYPE.charInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Counter), new KEPTagData(DATATYPE.word, true));
            // Date, Time and Time_Of_Day all become datetime, while S5Time and Timer below become
            // longInt like DInt.
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Date), new KEPTagData(DATATYPE.datetime, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_DInt), new KEPTagData(DATATYPE.longInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_DWord), new KEPTagData(DATATYPE.dword, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Int), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Real), new KEPTagData(DATATYPE.real, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_S5Time), new KEPTagData(DATATYPE.longInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Time), new KEPTagData(DATATYPE.datetime, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Timer), new KEPTagData(DATATYPE.longInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Time_Of_Day), new KEPTagData(DATATYPE.datetime, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Data_Type_Word), new KEPTagData(DATATYPE.word, true));
            // From here the keys are system and hardware identifier types rather than elementary
            // data types, and each one maps to a plain integer width.
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Aom_Ident), new KEPTagData(DATATYPE.dword, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Conn_Any), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Conn_Ouc), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Conn_Prg), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Conn_R_Id), new KEPTagData(DATATYPE.dword, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_DB_ANY), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_DB_DYN), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_DB_WWW), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Event_Any), new KEPTagData(DATATYPE.dword, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Event_Att), new KEPTagData(DATATYPE.dword, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Event_HwInt), new KEPTagData(DATATYPE.dword, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_Any), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_Device), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_DpMaster), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_DpSlave), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_Hsc), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_Interface), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_IEPort), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_Io), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_IoSystem), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_Module), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_Pto), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_Pwm), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Hw_SubModule), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_LReal), new KEPTagData(DATATYPE.real8, true));
            // Every OB identifier type maps to shortInt.
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_Any), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_Att), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_Cyclic), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_Delay), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_DIAG), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_HWINT), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_PCYCLE), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_STARTUP), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_TIMEERROR), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_OB_Tod), new KEPTagData(DATATYPE.shortInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Pip), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Port), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_Rtm), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_SInt), new KEPTagData(DATATYPE.charInt, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_UDInt), new KEPTagData(DATATYPE.dword, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_UInt), new KEPTagData(DATATYPE.word, true));
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_USInt), new KEPTagData(DATATYPE.@ushort, true));
            // WChar maps to shortInt, whereas Char and SInt map to charInt.
            m_tDataTypeMap.Add(new string(AddressHelper.TIA_WChar), new KEPTagData(DATATYPE.shortInt, true));
        }

    }
}
