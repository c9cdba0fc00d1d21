namespace OpennessInterface
{
    /// <summary>
    /// Zero means success; every failure is a distinct negative code.
    /// </summary>
    public enum eExtractorStatus
    {
        OK = 0,
        Invalid_Command = -1,
        No_Server_Connection = -2,
        Openness_Initialize_Failed = -3,
        Project_Open_Failed = -4,
        /// <summary>
        /// Used when a detailed API exception has been wrapped.
        /// </summary>
        Extractor_Exception = -5 , //Generic extractor exception, a detailed Siemens exception has been thrown and wrapped
        Extractor_Error = -6,
    }
}
