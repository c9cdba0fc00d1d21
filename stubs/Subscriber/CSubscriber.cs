// Stand-in for the subscribing program (the server's configuration program that starts the
// exporter), which is not on these machines. It hosts an IServerInterface at an endpoint, starts
// the exporter beside it with "<project> -subscriber:<endpoint>", prints each status it receives,
// joins the data pieces in order and prints the joined JSON, and ends with the exporter's exit code.
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Text;

namespace OpennessInterface.Subscriber
{
    public class CSubscriber : IServerInterface
    {
        private readonly StringBuilder m_sbDevices = new StringBuilder();

        public void UpdateProjectData(string devices)
        {
            m_sbDevices.Append(devices);
        }

        public void UpdateProjectStatus(messageType type, string message)
        {
            Console.WriteLine(type + ": " + message);
        }

        public bool CheckServerStatus()
        {
            return true;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage:\n Subscriber <project> [<endpoint>]");
                return (int)eExtractorStatus.Invalid_Command;
            }
            string strEndpoint = args.Length > 1 ? args[1] : CClientInterface.StrServiceHost + CClientInterface.StrServiceEndpoint;
            CSubscriber subscriber = new CSubscriber();
            ServiceHost host = new ServiceHost(subscriber);
            host.AddServiceEndpoint(typeof(IServerInterface), new NetNamedPipeBinding(), strEndpoint);
            host.Open();
            string strExporter = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TIAPortalExporter.exe");
            Process exporter = Process.Start(new ProcessStartInfo(strExporter, "\"" + args[0] + "\" -subscriber:" + strEndpoint) { UseShellExecute = false });
            exporter.WaitForExit();
            host.Close();
            Console.WriteLine(subscriber.m_sbDevices.ToString());
            return exporter.ExitCode;
        }
    }
}
