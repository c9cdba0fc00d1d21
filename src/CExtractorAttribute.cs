/*
 * An attribute that can be placed on any target, more than once, and describes one supported
 * installation: its file extension, version prefix, precedence and a library directory found when
 * the attribute is built. Both constructors read the Path value under the HKLM key szSearchPath,
 * trying the 64-bit registry view first and then the 32-bit one, and append a library subpath to
 * it. LibrarySearchPath stays null when the key, the Path value or the directory is missing.
 * HasOpennessSupport later checks the DLL in that directory against VersionPrefix.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace OpennessInterface
{

    [AttributeUsage(AttributeTargets.All, AllowMultiple=true)]
    public class CExtractorAttribute : Attribute 
    {
        /// <summary>
        /// File name that HasOpennessSupport looks for inside LibrarySearchPath; it is static, so
        /// every instance shares it.
        /// </summary>
        private static string SIEMENS_DLL = "Siemens.Engineering.dll";

        /// <summary>
        /// Does the same registry lookup as the five-argument constructor, but when szInstallPath +
        /// szLibPath is not a directory it tries szInstallPath + szAlternateLibPath before giving
        /// up.
        /// </summary>
        public CExtractorAttribute(String szSearchPath, String szLibPath, String szAlternateLibPath, String szExtension, String szVersionPrefix, int nPrecedence)
        {
            SupportedExtension = szExtension;
            Precedence = nPrecedence;
            VersionPrefix = szVersionPrefix;

            // With an empty search path or library path the registry is never touched and
            // LibrarySearchPath stays null.
            if (!String.IsNullOrEmpty(szSearchPath) && !String.IsNullOrEmpty(szLibPath))
            {
                RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey installRegKey = rk.OpenSubKey(szSearchPath);
                if (installRegKey == null)
                {
                    // The 64-bit base key is closed before rk is reassigned to the 32-bit view, so
                    // that handle is not left open.
                    rk.Close();
                    rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    installRegKey = rk.OpenSubKey(szSearchPath);
                }
                if (installRegKey != null)
                {
                    if (installRegKey.GetValue("Path") != null)
                    {
                        String szInstallPath = installRegKey.GetValue("Path").ToString();
                        // The paths are joined by plain concatenation, so one side must supply the
                        // separator: a Path of C:\App\ plus PublicAPI\V1 gives
                        // C:\App\PublicAPI\V1.
                        if (Directory.Exists(szInstallPath + szLibPath))
                        {
                            LibrarySearchPath = szInstallPath + szLibPath;
                        }
                        else if (Directory.Exists(szInstallPath + szAlternateLibPath))
                        {
                            LibrarySearchPath = szInstallPath + szAlternateLibPath;
                        }
                    }
                    installRegKey.Close();
                }
                rk.Close();
            }
        }

        /// <summary>
        /// Takes no alternate subpath, so LibrarySearchPath is set only when the primary directory
        /// exists.
        /// </summary>
        public CExtractorAttribute(String szSearchPath, String szLibPath, String szExtension, String versionPrefix, int nPrecedence)
        {
            SupportedExtension = szExtension;
            Precedence = nPrecedence;
            VersionPrefix = versionPrefix;

            if (! String.IsNullOrEmpty(szSearchPath) &&  ! String.IsNullOrEmpty(szLibPath))
            {
                RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey installRegKey = rk.OpenSubKey(szSearchPath);
                if (installRegKey == null)
                {
                    rk.Close();
                    rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    installRegKey = rk.OpenSubKey(szSearchPath);
                }
                if (installRegKey != null)
                {
                    if (installRegKey.GetValue("Path") != null)
                    {
                        String szInstallPath = installRegKey.GetValue("Path").ToString();
                        if (Directory.Exists(szInstallPath + szLibPath))
                        {
                            LibrarySearchPath = szInstallPath + szLibPath;
                        }
                    }
                    installRegKey.Close();
                }
                rk.Close();
            }
        }

        public Boolean HasOpennessSupport
        {
            // Marshals the result as a one-byte value for unmanaged callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Boolean bResult = false;
                FileVersionInfo versionInfo = null;

                if (! String.IsNullOrEmpty(LibrarySearchPath))
                {
                    if (File.Exists(Path.Combine(LibrarySearchPath, SIEMENS_DLL))) 
                    {
                        try
                        {
                            versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(LibrarySearchPath, SIEMENS_DLL));

                            if (versionInfo != null)
                                bResult |= versionInfo.FileVersion.StartsWith(VersionPrefix);
                        }
                        catch (FileNotFoundException)
                        {
                        }
                    }
                }

                return bResult;
            }
        }

        private String sSupportedExtension;
        public String SupportedExtension
        {
            set { sSupportedExtension = value; }
            get { return sSupportedExtension; }
        }
        private String sLibrarySearchPath;
        public String LibrarySearchPath
        {
            set { sLibrarySearchPath = value; }
            get { return sLibrarySearchPath; }
        }

        private String sVersionPrefix;
        public String VersionPrefix
        {
            set { sVersionPrefix = value; }
            get { return sVersionPrefix; }
        }

        private int nPrecedence;
        public int Precedence        
        {
            set { nPrecedence = value; }
            get { return nPrecedence; }
        }
    }
}
