using System;
using System.Collections.Generic;
using System.Linq;

namespace OpennessInterface
{
    /// <summary>
    /// Parses command-line switches into an object that can only be built through
    /// ParseCommandLineArguments. Switch matching ignores case.
    /// </summary>
    public class CCommandLineParser
    {
        // Handlers for commandline switch names, typing and other defaults 
        private static readonly string StandAloneModeSwitch = "-standalone";
        private static readonly string ReadableOutputSwitch = "-readable:";
        private static readonly string SaveIntermediateFilesSwitch = "-savetempfiles";
        private static readonly string SubscriberEndpoint = "-subscriber:";
        private static readonly bool   DefStandalone = false;
        private static readonly bool   DefSaveIntermed = false;
        private static readonly bool   DefIsValid = false;
        private static readonly bool   DefIsInternalBuild = false;
        private static readonly string DefOutputFile = "out.json";
        private static readonly string DefEndpoint = "";

        // Fields on parser
        protected bool m_bIsStandalone = false;
        protected bool m_bSaveIntermediateFiles = false;
        protected bool m_bIsInternalBuild = false;
        protected string m_strInputFile = "";
        protected string m_strOutputFile = DefOutputFile;
        protected string m_strEndpoint = "";

        /// <summary>
        /// Parse command line arguments.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        /// <param name="IsInternalBuild">Whether or not this tool is an internal build.</param>
        /// <returns>A CCommandLineParser that allows querying for options.</returns>
        public static CCommandLineParser ParseCommandLineArguments(IEnumerable<string> args, bool IsInternalBuild)
        {
            // Set up the parser
            CCommandLineParser parser = new CCommandLineParser();
            // Standalone mode can only be turned on in an internal build. Any other build always
            // runs in subscriber mode and needs a -subscriber: endpoint.
            parser.m_bIsInternalBuild = IsInternalBuild;

            // Only check command-line arguments if this is an internal build
            if (IsInternalBuild)
            {
                // Check if tool is run in standalone mode
                parser.m_bIsStandalone = args.Any(IsStandAlone);
            }

            // Check for readable file 
            if (parser.m_bIsStandalone == true)
            {
                // Only the first -readable: switch is used. If it has nothing after the colon, the
                // default out.json is kept.
                string strOutArg = args.FirstOrDefault(IsOutputFileSwitch);
                // if a readable output file was specified, record it for later use
                if (!string.IsNullOrEmpty(strOutArg))
                {
                    parser.m_strOutputFile = GetParamValue(strOutArg) ?? DefOutputFile;
                }
            }
            else
            {
                // Get the Subscriber Pipe Endpoint
                string strEndpointArg = args.FirstOrDefault(IsEndpointSwitch);
                // GetParamValue returns null when the switch is absent or empty, so Endpoint can
                // be null and IsValid then fails in subscriber mode.
                parser.m_strEndpoint = GetParamValue(strEndpointArg);
            }

            // Check if temp files should be preserved
            parser.m_bSaveIntermediateFiles = args.Any(IsTempPreserve);

            // Get InputFile specified, assume it is the first arg if not switch.
            string arg = args.FirstOrDefault();
            // The input file has to be the first argument. An input file given after any switch is
            // ignored.
            if (arg != null && !arg.StartsWith("-"))
            {
                parser.m_strInputFile = arg;
            }

            // return the commandline parser
            return parser;
        }

        /// <summary>
        /// Checks if all required command line arguments have been specified
        /// </summary>
        /// <param name="details">Whether to provide additional details, if necessary</param>
        /// <returns>Whether or not the tool is ready to use.</returns>
        public bool IsValid(ref string details)
        {
            // Subscriber mode needs both an input file and an endpoint. Standalone mode also needs
            // an internal build and an input file. Details is set only when it is not null on
            // entry, and it is left unchanged when subscriber mode fails.
            bool bRetVal = false;
            if (m_bIsStandalone == false)
            {
                if (!string.IsNullOrEmpty(m_strInputFile) && !string.IsNullOrEmpty(m_strEndpoint))
                {
                    bRetVal = true;
                }
            }
            else if(m_bIsInternalBuild && !string.IsNullOrEmpty(m_strInputFile))
            {
                bRetVal = true;
                // This only reports that the default name is in use; it does not change the result
                // to invalid.
                if (!string.IsNullOrEmpty(m_strOutputFile) && m_strOutputFile.CompareTo(DefOutputFile) == 0 && details != null)
                {
                    details = string.Format("No output file specified, defaulting to {0}", DefOutputFile);
                }
            }
            else if (details != null)
            {
                details = "No input file provided.";
            }
            return bRetVal;
        }

        /// <summary>
        /// Gets the usage when improperly specified command line args.
        /// </summary>
        /// <param name="appName">Name of the application.</param>
        /// <param name="version">The application version.</param>
        /// <returns>Usage message.</returns>
        public string ShowUsage(string appName, string version)
        {
            // Returns null outside internal builds, so callers must handle a null usage text.
            return m_bIsInternalBuild ? 
                $"{appName} version {version} \nUsage:\n {appName} <input_file_name> -standalone [-savetempfiles | -readable:<output_file_name>]" : null;
        }


        /// <summary>
        /// Gets a value indicating whether is Standalone or client/server mode.
        /// </summary>
        public bool Standalone
        {
            get { return m_bIsStandalone; }
        }


        /// <summary>
        /// Gets a value indicating whether save temp files or not.
        /// </summary>
        public bool SaveIntermediateFiles
        {
            get { return m_bSaveIntermediateFiles; }
        }


        /// <summary>
        /// Gets out File name, if specified.
        /// </summary>
        public string OutputFile
        {
            get { return m_strOutputFile;  }
        }


        /// <summary>
        /// Gets input file name or empty if not specified.
        /// </summary>
        public string InputFile
        {
            get { return m_strInputFile; }
        }


        /// <summary>
        /// Gets the client-server subscriber string or null if not specified.
        /// </summary>
        public string Endpoint
        {
            get { return m_strEndpoint; }
        }

        /// <summary>
        /// Gets a value indicating whether is Internal build or not.
        /// </summary>
        public bool InternalBuild
        {
            get { return m_bIsInternalBuild; }
        }

        /// <summary>
        /// Protected constructor so functions must be called to construct this object
        /// </summary>
        protected CCommandLineParser()
        {
        }


        private static bool IsStandAlone(string entry)
        {
            return (string.Compare(entry, StandAloneModeSwitch, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        private static bool IsTempPreserve(string entry)
        {
            return (string.Compare(entry, SaveIntermediateFilesSwitch, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        private static bool IsOutputFileSwitch(string entry)
        {
            return entry.StartsWith(ReadableOutputSwitch, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsEndpointSwitch(string entry)
        {
            return entry.StartsWith(SubscriberEndpoint, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the text after the first colon, or null when the argument is null or empty, has
        /// no colon, starts with a colon, or has nothing after the colon.
        /// </summary>
        private static string GetParamValue(string param)
        {
            if (!string.IsNullOrEmpty(param))
            {
                int pos = param.IndexOf(':');
                if (pos > 0)
                {
                    string strRetVal = param.Substring(pos + 1);
                    if (!string.IsNullOrEmpty(strRetVal))
                    {
                        return strRetVal;
                    }
                }
            }
            return null;
        }
    }
}
