// Stand-in for WCF's named-pipe client and host (System.ServiceModel's NetNamedPipeBinding). Mono's
// WCF cannot open that binding's client, so where the program is not built on Windows it builds
// against this assembly instead: only the types and members the program's client interface uses,
// and the smallest service host. Each call on a channel crosses to the host's process over a
// System.IO.Pipes named pipe named from the endpoint's path, its arguments and answer serialized
// with the BinaryFormatter.
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace System.ServiceModel
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public sealed class ServiceContractAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationContractAttribute : Attribute
    {
    }

    /// <summary>
    /// Serializable: Mono's remoting proxy copies an exception thrown by a call.
    /// </summary>
    [Serializable]
    public class CommunicationException : Exception
    {
        public CommunicationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }

        protected CommunicationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class EndpointNotFoundException : CommunicationException
    {
        public EndpointNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected EndpointNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    public interface ICommunicationObject
    {
        void Close();
    }

    public class NetNamedPipeBinding
    {
    }

    public class EndpointAddress
    {
        public EndpointAddress(string uri)
        {
            Uri = new Uri(uri);
        }

        public Uri Uri { get; private set; }

        /// <summary>
        /// The pipe's name: the endpoint's path, '/' taken by '_' (a pipe name is a file name).
        /// </summary>
        internal string PipeName
        {
            get { return Uri.AbsolutePath.Trim('/').Replace('/', '_'); }
        }
    }

    public class ChannelFactory<TChannel>
    {
        private readonly EndpointAddress m_address;

        /// <summary>
        /// The binding is ignored and only the address is kept; WCF applies the binding's settings
        /// to the channels it creates.
        /// </summary>
        public ChannelFactory(NetNamedPipeBinding binding, EndpointAddress remoteAddress)
        {
            m_address = remoteAddress;
        }

        /// <summary>
        /// Nothing connects before the channel's first call.
        /// </summary>
        public TChannel CreateChannel()
        {
            return (TChannel)new PipeChannel(typeof(TChannel), m_address).GetTransparentProxy();
        }

        /// <summary>
        /// Closes nothing in this stub, whereas WCF's ChannelFactory.Close moves the factory into
        /// its closed state.
        /// </summary>
        public void Close()
        {
        }

        public void Abort()
        {
        }
    }

    /// <summary>
    /// A request is { operation name, arguments }; an answer is { result, fault message }. Each is
    /// sent as its length, then its bytes.
    /// </summary>
    internal static class PipeMessage
    {
        public static void Write(Stream stream, object[] message)
        {
            MemoryStream buffer = new MemoryStream();
            new BinaryFormatter().Serialize(buffer, message);
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((int)buffer.Length);
            writer.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
            writer.Flush();
        }

        /// <summary>
        /// Gives null when the other end has closed the pipe.
        /// </summary>
        public static object[] Read(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            byte[] length = reader.ReadBytes(4);
            if (length.Length < 4)
            {
                return null;
            }
            byte[] bytes = reader.ReadBytes(BitConverter.ToInt32(length, 0));
            return (object[])new BinaryFormatter().Deserialize(new MemoryStream(bytes));
        }
    }

    internal sealed class PipeChannel : RealProxy, IRemotingTypeInfo
    {
        private readonly EndpointAddress m_address;
        private NamedPipeClientStream m_pipe = null;

        public PipeChannel(Type contract, EndpointAddress address) : base(contract)
        {
            m_address = address;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType == typeof(ICommunicationObject) || fromType.IsAssignableFrom(GetProxiedType());
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            try
            {
                object result = null;
                if (call.MethodBase.DeclaringType == typeof(ICommunicationObject))
                {
                    m_pipe?.Dispose();
                    m_pipe = null;
                }
                else
                {
                    result = Send(call.MethodName, call.InArgs);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, call);
            }
        }

        private object Send(string strOperation, object[] args)
        {
            if (m_pipe == null)
            {
                NamedPipeClientStream pipe = new NamedPipeClientStream(".", m_address.PipeName, PipeDirection.InOut);
                try
                {
                    // Waits one second for the host, whereas a WCF binding's default open timeout
                    // is one minute.
                    pipe.Connect(1000);
                }
                catch (Exception e) when (e is TimeoutException || e is IOException)
                {
                    pipe.Dispose();
                    throw new EndpointNotFoundException("There was no endpoint listening at " + m_address.Uri + ".", e);
                }
                m_pipe = pipe;
            }
            object[] answer;
            try
            {
                PipeMessage.Write(m_pipe, new object[] { strOperation, args });
                answer = PipeMessage.Read(m_pipe) ?? throw new IOException("The host closed the pipe.");
            }
            catch (IOException e)
            {
                m_pipe.Dispose();
                m_pipe = null;
                throw new CommunicationException("The call to " + m_address.Uri + " failed: " + e.Message, e);
            }
            if (answer[1] != null)
            {
                // Any failure in the host arrives as a plain CommunicationException carrying the
                // host's message.
                throw new CommunicationException((string)answer[1]);
            }
            return answer[0];
        }
    }

    /// <summary>
    /// Serves one object at one endpoint; each connection is served on its own thread, one call
    /// at a time.
    /// </summary>
    public class ServiceHost : ICommunicationObject
    {
        private readonly object m_instance;
        private Type m_contract;
        private EndpointAddress m_address;
        private NamedPipeServerStream m_listener = null;
        private bool m_bIsOpen = false;

        public ServiceHost(object singletonInstance)
        {
            m_instance = singletonInstance;
        }

        /// <summary>
        /// Only one endpoint is kept, so a second call replaces the first, and the binding is
        /// ignored; WCF adds each endpoint to the host's description.
        /// </summary>
        public void AddServiceEndpoint(Type implementedContract, NetNamedPipeBinding binding, string address)
        {
            m_contract = implementedContract;
            m_address = new EndpointAddress(address);
        }

        public void Open()
        {
            m_bIsOpen = true;
            // With no endpoint added, m_address is null here and this throws a
            // NullReferenceException, whereas WCF's ServiceHost.Open throws an
            // InvalidOperationException for a service with no endpoints.
            m_listener = new NamedPipeServerStream(m_address.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Close()
        {
            m_bIsOpen = false;
            m_listener?.Dispose();
        }

        private void Listen()
        {
            while (m_bIsOpen)
            {
                NamedPipeServerStream pipe = m_listener;
                try
                {
                    pipe.WaitForConnection();
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    return;
                }
                m_listener = new NamedPipeServerStream(m_address.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
                new Thread(() => Serve(pipe)) { IsBackground = true }.Start();
            }
        }

        private void Serve(NamedPipeServerStream pipe)
        {
            try
            {
                object[] request;
                while ((request = PipeMessage.Read(pipe)) != null)
                {
                    object[] answer = new object[2];
                    try
                    {
                        lock (m_instance)
                        {
                            answer[0] = m_contract.GetMethod((string)request[0]).Invoke(m_instance, (object[])request[1]);
                        }
                    }
                    catch (TargetInvocationException e)
                    {
                        answer[1] = e.InnerException.Message;
                    }
                    PipeMessage.Write(pipe, answer);
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                pipe.Dispose();
            }
        }
    }
}
