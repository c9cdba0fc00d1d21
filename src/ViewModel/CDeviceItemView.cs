using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OpennessInterface.ViewModel
{
    /// <summary>
    /// One device (a PLC) with the tags read from its tag tables and data blocks.
    /// </summary>
    [DataContract]
    public class CDeviceItemView : IDeviceComponentCollection
    {
        public CDeviceItemView(String strName)
        {
            Name = strName;
            Tags = new List<CTagItemView>();
        }

        [DataMember]
        public String Name { get; private set; }

        [DataMember]
        public List<CTagItemView> Tags { get; private set; }

        public IEnumerable GetCollection()
        {
            return Tags;
        }
    }
}
