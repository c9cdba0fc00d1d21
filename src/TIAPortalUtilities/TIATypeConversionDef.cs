/*
 * Holds one TIA type's conversion settings: its mnemonic, size, target DATATYPE and writability,
 * plus array and string details that callers set after construction.
 */
using System.Collections.Generic;

/* This class defines a structure that defines the variable */
namespace OpennessInterface.TIAPortalUtilities
{
    public class TIATypeConversionDef
    {
        public string strMnemonic;
        public DATATYPE melvilinType;
        public int typeSize;
        public bool IsWritable;
        public bool IsArray;
        public bool IsString;
        public bool IsSizedString;
        public int length; 
        public List<TIAArrayDimension> Dimensions; 

        /* Constructor */
        public TIATypeConversionDef(string strMnemonic, int typeSize, DATATYPE melvilinType, bool isWritable)
        {
            this.strMnemonic = strMnemonic;
            this.melvilinType = melvilinType;
            this.typeSize = typeSize;
            this.IsWritable = isWritable;

            // The array and string flags and the length start at false and zero. Dimensions is not
            // set here and stays null until a caller assigns it.
            this.IsArray = false;
            this.IsString = false;
            this.IsSizedString = false;
            this.length = 0;
        }
    }
}
