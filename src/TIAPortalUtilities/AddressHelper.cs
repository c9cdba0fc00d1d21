/*
 * String constants that name the engineering system's PLC data types, written exactly as the
 * engineering system spells them, mixed case included. They hold no logic and have no order that
 * matters.
 */
using System;

namespace OpennessInterface.TIAPortalUtilities
{
    /// <summary>
    /// The engineering system's names of the PLC data types, as CIABlockTagTypeMap keys its map.
    /// </summary>
    public static class AddressHelper
    {
        /// <summary>
        /// Elementary types; this group uses the TIA_Data_Type_ prefix, while the constants from
        /// Aom_Ident on use a plain TIA_ prefix.
        /// </summary>
        public const String TIA_Data_Type_Bool = "Bool";
        public const String TIA_Data_Type_Byte = "Byte";
        public const String TIA_Data_Type_Char = "Char";
        public const String TIA_Data_Type_Counter = "Counter";
        public const String TIA_Data_Type_Date = "Date";
        public const String TIA_Data_Type_Date_And_Time = "Date_And_Time";
        public const String TIA_Data_Type_DInt = "DInt";
        public const String TIA_Data_Type_DWord = "DWord";
        public const String TIA_Data_Type_Int = "Int";
        public const String TIA_Data_Type_Real = "Real";
        public const String TIA_Data_Type_S5Time = "S5Time";
        public const String TIA_Data_Type_String = "String";
        public const String TIA_Data_Type_Time = "Time";
        public const String TIA_Data_Type_Timer = "Timer";
        public const String TIA_Data_Type_Time_Of_Day = "Time_Of_Day";
        public const String TIA_Data_Type_Word = "Word";

        /// <summary>
        /// System and parameter types for hardware identifiers, organization blocks, connections,
        /// events and DB references; the casing of each value is kept as written, e.g. "DB_ANY"
        /// beside "OB_Any" and "OB_DIAG".
        /// </summary>
        public const String TIA_AOM_IDENT = "Aom_Ident";
        public const String TIA_CONN_ANY = "Conn_Any";
        public const String TIA_CONN_OUC = "Conn_Ouc";
        public const String TIA_CONN_PRG = "Conn_Prg";
        public const String TIA_CONN_R_ID = "Conn_R_Id";
        public const String TIA_DB_ANY = "DB_ANY";
        public const String TIA_DB_DYN = "DB_DYN";
        public const String TIA_DB_WWW = "DB_WWW";
        public const String TIA_EVENT_ANY = "Event_Any";
        public const String TIA_EVENT_ATT = "Event_Att";
        public const String TIA_EVENT_HWINT = "Event_HwInt";
        public const String TIA_HW_ANY = "Hw_Any";
        public const String TIA_HW_DEVICE = "Hw_Device";
        public const String TIA_HW_DPMASTER = "Hw_DpMaster";
        public const String TIA_HW_DPSLAVE = "Hw_DpSlave";
        public const String TIA_HW_HSC = "Hw_Hsc";
        public const String TIA_HW_INTERFACE = "Hw_Interface";
        public const String TIA_HW_IEPORT = "Hw_IEPort";
        public const String TIA_HW_IO = "Hw_Io";
        public const String TIA_HW_IOSYSTEM = "Hw_IoSystem";
        public const String TIA_HW_MODULE = "Hw_Module";
        public const String TIA_HW_PTO = "Hw_Pto";
        public const String TIA_HW_PWM = "Hw_Pwm";
        public const String TIA_HW_SUBMODULE = "Hw_SubModule";
        /// <summary>
        /// LReal, the short and unsigned integers and WChar are elementary types as well, although
        /// they sit among the TIA_-prefixed system types.
        /// </summary>
        public const String TIA_LReal = "LReal";
        public const String TIA_OB_ANY = "OB_Any";
        public const String TIA_OB_ATT = "OB_Att";
        public const String TIA_OB_CYCLIC = "OB_Cyclic";
        public const String TIA_OB_DELAY = "OB_Delay";
        public const String TIA_OB_DIAG = "OB_DIAG";
        public const String TIA_OB_HWINT = "OB_HWINT";
        public const String TIA_OB_PCYCLE = "OB_PCYCLE";
        public const String TIA_OB_STARTUP = "OB_STARTUP";
        public const String TIA_OB_TIMEERROR = "OB_TIMEERROR";
        public const String TIA_OB_TOD = "OB_Tod";
        public const String TIA_PIP = "Pip";
        public const String TIA_PORT = "Port";
        public const String TIA_RTM = "Rtm";
        public const String TIA_SInt = "SInt";
        public const String TIA_UDInt = "UDInt";
        public const String TIA_UInt = "UInt";
        public const String TIA_USInt = "USInt";
        public const String TIA_WChar = "WChar";
    }
}
