/*
 * Sends export results and status either to the console or a file (standalone) or over a WCF
 * named-pipe channel to a subscriber whose endpoint comes from the command-line parser. The
 * constructor fixes the mode once and opens the channel only when an endpoint string is present,
 * and every write then branches on those read-only flags. Over the pipe, each write first calls
 * CheckServerStatus, and device lists are serialized to JSON and sent in fixed-size pieces. Close
 * comes last and releases the channel and its factory.
 */
using System;
using System.Collections;
using System.ServiceModel;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.Text;
using OpennessInterface.ViewModel;
using System.IO;

namespace OpennessInterface
{
    public class CClientInterface
    {
        public static string StrServiceHost = "net.pipe://localhost/tiaportalexporter/";
        public static string StrServiceEndpoint = "PipeUpdateData";
        /// <summary>
        /// Counts characters of the serialized JSON string, not bytes; WriteData sends a payload
        /// longer than this as several UpdateProjectData calls.
        /// </summary>
        public static int nChunkSize = 10000;
        private readonly ChannelFactory<IServerInterface> m_pipeFactory;
        /// <summary>
        /// Stays null when no endpoint was given; the pipe-writing methods check for null before
        /// use, and Close uses null-conditional calls.
        /// </summary>
        private readonly IServerInterface m_serverInterface = null;
        private readonly bool m_bIsStandAlone = false;
        private readonly bool m_bHasValidEndpoint = false;
        private readonly DataContractJsonSerializer m_serializer = null;


        /// <summary>
        /// Standalone and endpoint are recorded independently; with standalone off and an empty
        /// endpoint, no channel exists and the write methods send nothing.
        /// </summary>
        public CClientInterface(CCommandLineParser commands)
        {
            m_bIsStandAlone = commands.Standalone;
            m_bHasValidEndpoint = !string.IsNullOrEmpty(commands.Endpoint);
            if (m_bHasValidEndpoint)
            {
                m_pipeFactory = new ChannelFactory<IServerInterface>(new NetNamedPipeBinding(), new EndpointAddress(commands.Endpoint));
                m_serverInterface = m_pipeFactory.CreateChannel();
            }
            // Make sure the generated type directly names the list. AOP addin will attach an ObservableCollection to this type, we don't want that.
            m_serializer = new DataContractJsonSerializer(typeof(List<CDeviceItemView>));
        }


        /// <summary>
        /// Returns true without contacting the server in standalone mode or when no endpoint was
        /// given. Otherwise it returns the CheckServerStatus result, turning an unreachable
        /// endpoint into false; other exceptions propagate.
        /// </summary>
        public bool CanWriteToInterface()
        {
            bool bRetVal = true;
            if (m_bIsStandAlone == false && m_bHasValidEndpoint == true)
            {
                try
                {
                    if (m_serverInterface == null)
                    {
                        System.Console.WriteLine(messageType.STATUS_COMPLETE_ERROR.ToString() + ": Unable to write to pipe.");
                        return false;
                    }
                    bRetVal = m_serverInterface.CheckServerStatus();
                }
                catch (EndpointNotFoundException enfe)
                {
                    Console.Error.WriteLine("Error connecting to the server: " + enfe.Message);
                    bRetVal = false;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// In pipe mode, a failed status check makes the subscriber receive
        /// STATUS_COMPLETE_CANCELED with an empty message instead of the given one, and false is
        /// returned. With neither mode active, nothing is written and true is returned.
        /// </summary>
        public bool WriteStatus(messageType messageType, string message)
        {
            bool bRetVal = true;
            if (m_bIsStandAlone == true)
            {
                System.Console.WriteLine(messageType.ToString() + ": " + message);
            }
            else if (m_bHasValidEndpoint == true)
            {
                if (m_serverInterface == null)
                {
                    System.Console.WriteLine(messageType.STATUS_COMPLETE_ERROR.ToString() + ": Unable to write to pipe.");
                    return false;
                }
                bRetVal = m_serverInterface.CheckServerStatus();
                if (bRetVal == true)
                {
                    m_serverInterface.UpdateProjectStatus(messageType, message);
                }
                else
                {
                    m_serverInterface.UpdateProjectStatus(messageType.STATUS_COMPLETE_CANCELED, "");
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// In standalone mode an empty output file name sends the JSON to standard output instead
        /// of a file.
        /// </summary>
        public void WriteData(IList devices, string strOutputFileName)
        {
            int index;
            MemoryStream outStream;
            string strWriteString;
            if (m_bIsStandAlone)
            {
                if (string.IsNullOrEmpty(strOutputFileName) == false)
                {
                    var fileStream = new FileStream(strOutputFileName, FileMode.Create, FileAccess.Write);
                    m_serializer.WriteObject(fileStream, devices);
                    fileStream.Flush();
                    fileStream.Close();
                }
                else
                {
                    var lMsStream = new MemoryStream();
                    m_serializer.WriteObject(lMsStream, devices);
                    // GetBuffer exposes the stream's whole internal array, which can be longer
                    // than the data written, so only Length bytes are decoded.
                    Console.Write(Encoding.UTF8.GetString(lMsStream.GetBuffer(), 0, (int)lMsStream.Length));
                }
            }
            else if (m_bHasValidEndpoint == true)
            {
                if (m_serverInterface == null)
                {
                    System.Console.WriteLine(messageType.STATUS_COMPLETE_ERROR.ToString() + ": Unable to write to pipe.");
                }
                else
                {
                    // The JSON is built before the status check, so it is produced even when the
                    // server then reports it cannot take data and nothing is sent.
                    outStream = new MemoryStream();
                    m_serializer.WriteObject(outStream, devices);
                    strWriteString = Encoding.UTF8.GetString(outStream.GetBuffer(), 0, (int)outStream.Length);
                    // Need to telegraph the pipe
                    if (m_serverInterface.CheckServerStatus() == true)
                    {
                        index = 0;
                        // An empty payload sends nothing, because the do-while would otherwise run
                        // once.
                        if (0 < strWriteString.Length)
                        {
                            do
                            {
                                string strChunk;
                                // With 25,000 characters, index 0 and index 10,000 take full
                                // 10,000-character pieces, index 20,000 takes the remaining 5,000,
                                // and index then becomes 30,000, ending the loop after three
                                // sends. A payload of exactly 10,000 characters goes through the
                                // remainder branch once.
                                if ((index + nChunkSize) < strWriteString.Length)
                                {
                                    // Emit a limited characters update
                                    strChunk = strWriteString.Substring(index, nChunkSize);
                                }
                                else
                                {
                                    // Emit the remainder
                                    strChunk = strWriteString.Substring(index);
                                }
                                // Send to the server, subscription mode.
                                m_serverInterface.UpdateProjectData(strChunk);

                                index = index + nChunkSize;
                            } while (index < strWriteString.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the channel proxy before its factory. Communication and timeout failures fall
        /// back to Abort and are swallowed; any other exception aborts the factory and is rethrown.
        /// </summary>
        public void Close()
        {
            try
            {
                ((ICommunicationObject)m_serverInterface)?.Close();
                m_pipeFactory?.Close();
            }
            catch (CommunicationException)
            {
                m_pipeFactory.Abort();
            }
            catch (TimeoutException)
            {
                m_pipeFactory.Abort();
            }
            catch (Exception)
            {
                m_pipeFactory.Abort();
                throw;
            }
        }
    }
}
