namespace OpennessInterface.TIAPortalUtilities
{
    /// <summary>
    /// The server's type code for a tag. Scalar codes stay below 20; an array of a scalar type is
    /// that type's code plus 20.
    /// </summary>
    public enum DATATYPE
    {
        UNKNOWN = -1,
        /// <summary>
        /// Strings and the date and time types.
        /// </summary>
        EXCELTABLENAME = 0,
        BOOLEAN = 1,
        CHAR = 2,
        BYTE = 3,
        SHORT = 4,
        WORD = 5,
        LONG = 6,
        DWORD = 7,
        FLOAT = 8,
        DBL = 9
    }
}
