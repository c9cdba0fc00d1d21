/*
 * Defines a WCF service contract for pushing device data and progress status, plus a status code
 * enum.
 */
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace OpennessInterface
{
    public enum messageType
    {
        STATUS_CONNECTING_OPENNESS = 0,
        /// <summary>
        /// Members after the first count up from zero, so STATUS_COMPLETE_CANCELED is 5.
        /// </summary>
        STATUS_OPENNING_PROJECT,
        STATUS_READING_DEVICES,
        STATUS_COMPLETE_SUCCESS,
        STATUS_COMPLETE_ERROR,
        STATUS_COMPLETE_CANCELED
    }

    [ServiceContract]
    public interface IServerInterface
    {
        [OperationContract]
        void UpdateProjectData(string devices);

        [OperationContract]
        void UpdateProjectStatus(messageType type, string message);

        /// <summary>
        /// U1 marshals the result as one byte instead of the four-byte Win32 BOOL.
        /// </summary>
        [OperationContract]
        [return: MarshalAs(UnmanagedType.U1)]
        bool CheckServerStatus();
    }
}
