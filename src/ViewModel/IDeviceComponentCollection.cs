/*
 * Declares a non-generic enumerable collection and the read-only shape of its members: name, data
 * type, address and writability.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace OpennessInterface.ViewModel
{
    public interface IDeviceComponentCollection
    {
        IEnumerable GetCollection();
    }

    public interface IDeviceComponentCollectionMember
    {
        String Name {get;}
        String DataType { get; }
        String Address { get; }
        int MelvilinDataType { get; }
        String MelvilinDataTypeString { get; }
        /// <summary>
        /// The getter's bool result marshals as a single byte.
        /// </summary>
        bool IsWritable { [return: MarshalAs(UnmanagedType.U1)] get; }
    }
}
