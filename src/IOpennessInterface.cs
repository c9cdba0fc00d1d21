/*
 * Declares a contract to initialize, open a project by path, collect its devices into a
 * caller-supplied list, and close it.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace OpennessInterface
{
    public interface IOpennessInterface
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool Initialize();
        [return: MarshalAs(UnmanagedType.U1)]
        bool OpenProject(string strProjectPath);
        void GetDevices(IList devices);
        void CloseProject();
    }
}
