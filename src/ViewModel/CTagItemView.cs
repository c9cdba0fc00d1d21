/*
 * Holds one tag as a data contract. The constructor stores the name, the engineering type text and
 * the address unchanged, and records the server type code twice: as its integer value and as the
 * enum member's name. The setters are private, so the constructor sets every value.
 */
using System;
using System.Runtime.Serialization;
using OpennessInterface.TIAPortalUtilities;

namespace OpennessInterface.ViewModel
{
    /// <summary>
    /// One tag of a device: its name, its type in the engineering system, its address and its
    /// server type code.
    /// </summary>
    [DataContract]
    public class CTagItemView : IDeviceComponentCollectionMember
    {
        public CTagItemView(String strName, String strDataType, String strAddress, DATATYPE eType, bool bIsWritable)
        {
            Name = strName;
            DataType = strDataType;
            Address = strAddress;
            MelvilinDataType = (int)eType;
            // For a code with no named member, such as 23 for an array of BYTE, ToString gives the
            // digits "23" instead of a name.
            MelvilinDataTypeString = eType.ToString();
            IsWritable = bIsWritable;
        }

        [DataMember]
        public String Name { get; private set; }

        [DataMember]
        public String DataType { get; private set; }

        [DataMember]
        public String Address { get; private set; }

        [DataMember]
        public int MelvilinDataType { get; private set; }

        [DataMember]
        public String MelvilinDataTypeString { get; private set; }

        [DataMember]
        public bool IsWritable { get; private set; }
    }
}
