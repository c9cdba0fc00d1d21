using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OpennessInterface.ViewModel;

namespace OpennessInterface
{
    /// <summary>
    /// The start: parses the command line, picks the extractor for the input file's extension,
    /// reads the project's devices and hands them to the client interface. The exit code is an
    /// eExtractorStatus.
    /// </summary>
    public class CProgram
    {
#if DEBUG
        public const bool IsInternalBuild = true;
#else
        public const bool IsInternalBuild = false;
#endif
        private static String m_strLibrarySearchPath = null;

        public static int Main(string[] args)
        {
            CCommandLineParser commands = CCommandLineParser.ParseCommandLineArguments(args, IsInternalBuild);
            string strDetails = "";
            if (!commands.IsValid(ref strDetails))
            {
                AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
                Console.WriteLine(strDetails);
                Console.WriteLine(commands.ShowUsage(assemblyName.Name, assemblyName.Version.ToString()));
                return (int)eExtractorStatus.Invalid_Command;
            }
            if (!string.IsNullOrEmpty(strDetails))
            {
                Console.WriteLine(strDetails);
            }

            CClientInterface client = new CClientInterface(commands);
            try
            {
                if (!client.CanWriteToInterface())
                {
                    return (int)eExtractorStatus.No_Server_Connection;
                }
                return (int)Extract(client, commands);
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// A WriteStatus that answers false (the subscriber cancelled) ends the run with OK, the
        /// project closed.
        /// </summary>
        private static eExtractorStatus Extract(CClientInterface client, CCommandLineParser commands)
        {
            String strExtension = Path.GetExtension(commands.InputFile);
            IOpennessInterface extractor = CreateExtractor(strExtension, commands);
            if (extractor == null)
            {
                client.WriteStatus(messageType.STATUS_COMPLETE_ERROR, "No Openness installation supports " + strExtension + " projects.");
                return eExtractorStatus.Openness_Initialize_Failed;
            }
            try
            {
                if (!client.WriteStatus(messageType.STATUS_CONNECTING_OPENNESS, "Connecting to Openness."))
                {
                    return eExtractorStatus.OK;
                }
                extractor.Initialize();
                if (!client.WriteStatus(messageType.STATUS_OPENNING_PROJECT, commands.InputFile))
                {
                    return eExtractorStatus.OK;
                }
                extractor.OpenProject(commands.InputFile);
                if (!client.WriteStatus(messageType.STATUS_READING_DEVICES, "Reading devices."))
                {
                    return eExtractorStatus.OK;
                }
                List<CDeviceItemView> devices = new List<CDeviceItemView>();
                extractor.GetDevices(devices);
                client.WriteData(devices, commands.OutputFile);
            }
            catch (CAPIInitializeException e)
            {
                return Fail(client, e, eExtractorStatus.Openness_Initialize_Failed);
            }
            catch (CProjectOpenException e)
            {
                return Fail(client, e, eExtractorStatus.Project_Open_Failed);
            }
            catch (CTagExtractionException e)
            {
                return Fail(client, e, eExtractorStatus.Extractor_Exception);
            }
            catch (Exception e)
            {
                return Fail(client, e, eExtractorStatus.Extractor_Error);
            }
            finally
            {
                extractor.CloseProject();
            }
            client.WriteStatus(messageType.STATUS_COMPLETE_SUCCESS, "Export complete.");
            return eExtractorStatus.OK;
        }

        private static eExtractorStatus Fail(CClientInterface client, Exception e, eExtractorStatus eStatus)
        {
            client.WriteStatus(messageType.STATUS_COMPLETE_ERROR, e.Message);
            return eStatus;
        }

        /// <summary>
        /// Among this program's IOpennessInterface classes, the CExtractor attribute for the
        /// extension with Openness support and the highest Precedence wins. The engineering library
        /// is loaded from that attribute's LibrarySearchPath, which must be known before a class
        /// that uses the library is looked at.
        /// </summary>
        private static IOpennessInterface CreateExtractor(String strExtension, CCommandLineParser commands)
        {
            var candidates = typeof(CProgram).Assembly.GetTypes()
                .SelectMany(type => type.GetCustomAttributes<CExtractorAttribute>(false).Select(attribute => new { type, attribute }))
                .Where(found => string.Equals(found.attribute.SupportedExtension, strExtension, StringComparison.OrdinalIgnoreCase) && found.attribute.HasOpennessSupport)
                .OrderByDescending(found => found.attribute.Precedence);
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            foreach (var found in candidates)
            {
                m_strLibrarySearchPath = found.attribute.LibrarySearchPath;
                if (found.type.IsClass && typeof(IOpennessInterface).IsAssignableFrom(found.type))
                {
                    return (IOpennessInterface)Activator.CreateInstance(found.type, new object[] { commands.SaveIntermediateFiles });
                }
            }
            return null;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs e)
        {
            String strName = new AssemblyName(e.Name).Name;
            String strFile = Path.Combine(m_strLibrarySearchPath, strName + ".dll");
            if (strName.StartsWith("Siemens.Engineering") && File.Exists(strFile))
            {
                return Assembly.LoadFrom(strFile);
            }
            return null;
        }
    }
}
