/*
 * Exercises subscriber mode by hosting a test IServerInterface on a named-pipe endpoint and
 * running the program's Main in-process with "-subscriber:<endpoint>" against a written project
 * file. The test server records each status type and each data piece it receives. Its
 * CheckServerStatus answer can be made to turn false after a set number of calls. Tests check the
 * order of statuses and the piece sizes, and compare the joined pieces with a standalone export of
 * the same project. CClientInterface.nChunkSize is a static shared by every run, so the test that
 * changes it restores it in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace OpennessInterface.Tests
{
    /// <summary>
    /// Subscriber mode through Main and CClientInterface, against a server of the test's own.
    /// </summary>
    public class CClientInterfaceTests
    {
        private class CTestServer : IServerInterface
        {
            public readonly List<messageType> Statuses = new List<messageType>();
            public readonly List<string> Pieces = new List<string>();
            /// <summary>
            /// Number of true answers left; at int.MaxValue the server answers true for any
            /// realistic run.
            /// </summary>
            public int nTrueAnswers = int.MaxValue;

            public void UpdateProjectData(string devices)
            {
                Pieces.Add(devices);
            }

            public void UpdateProjectStatus(messageType type, string message)
            {
                Statuses.Add(type);
            }

            public bool CheckServerStatus()
            {
                // Post-decrement compares before decrementing: with nTrueAnswers = 1 the first
                // call sees 1 > 0 (true) and the second sees 0 > 0 (false).
                return nTrueAnswers-- > 0;
            }
        }

        /// <summary>
        /// The host is opened before Main runs so the exporter finds a listener, and it is closed
        /// in finally even if Run throws; the captured output is discarded.
        /// </summary>
        private static int RunSubscribed(CTestServer server, string strEndpoint)
        {
            ServiceHost host = new ServiceHost(server);
            host.AddServiceEndpoint(typeof(IServerInterface), new NetNamedPipeBinding(), strEndpoint);
            host.Open();
            try
            {
                return CRunner.Run(out string strOutput, CProject.Write(), "-subscriber:" + strEndpoint);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void SubscriberGetsStatusesAndDataInPieces()
        {
            string strStandalone = Path.Combine(Path.GetTempPath(), "exporter-standalone.json");
            Assert.Equal(0, CRunner.Run(out string strOutput, CProject.Write(), "-standalone", "-readable:" + strStandalone));
            CTestServer server = new CTestServer();
            int nChunkSize = CClientInterface.nChunkSize;
            // 300 characters per piece splits the project's JSON into several pieces, so the test
            // can check that every piece but the last is full size.
            CClientInterface.nChunkSize = 300;
            try
            {
                Assert.Equal(0, RunSubscribed(server, "net.pipe://localhost/exportertest/Data"));
            }
            finally
            {
                CClientInterface.nChunkSize = nChunkSize;
            }
            // The list is ordered, so a successful run must report exactly these four statuses in
            // this sequence.
            Assert.Equal(new List<messageType> { messageType.STATUS_CONNECTING_OPENNESS, messageType.STATUS_OPENNING_PROJECT, messageType.STATUS_READING_DEVICES, messageType.STATUS_COMPLETE_SUCCESS }, server.Statuses);
            Assert.True(server.Pieces.Count > 3);
            Assert.All(server.Pieces.Take(server.Pieces.Count - 1), piece => Assert.Equal(300, piece.Length));
            string strJoined = string.Concat(server.Pieces);
            // Joining the pieces in order must reproduce the standalone file exactly, which shows
            // that chunking neither drops nor reorders characters.
            Assert.Equal(File.ReadAllText(strStandalone), strJoined);
            Assert.Equal(2, CProject.Parse(strJoined).Count);
        }

        [Fact]
        public void CancelledServerStopsTheRun()
        {
            CTestServer server = new CTestServer { nTrueAnswers = 1 };
            // With one true answer, the run is expected to stop after the first check, report only
            // the cancel status, send no data and still exit with 0.
            Assert.Equal(0, RunSubscribed(server, "net.pipe://localhost/exportertest/Cancel"));
            Assert.Equal(new List<messageType> { messageType.STATUS_COMPLETE_CANCELED }, server.Statuses);
            Assert.Empty(server.Pieces);
        }

        [Fact]
        public void NoListenerIsNoServerConnection()
        {
            // No host listens on this endpoint, so Main must return No_Server_Connection instead
            // of throwing.
            int nExit = CRunner.Run(out string strOutput, CProject.Write(), "-subscriber:net.pipe://localhost/exportertest/Nobody");
            Assert.Equal((int)eExtractorStatus.No_Server_Connection, nExit);
        }
    }
}
