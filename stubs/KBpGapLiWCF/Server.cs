/********************************************
 Stand-in for the application server: answers
 the .NET Message Framing protocol of net.tcp on
 127.0.0.1 and hands each message of a connection
 to the Session of that connection.
********************************************/
namespace KBpGapLiWCF
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading.Tasks;
    using System.Xml;
    using KBpGapLiBD.ServiceReference;

    #endregion

    public class Server
    {
        private const string Ns = "http://kactus";
        private readonly int port;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        /// <summary>Providers by name: they outlast a session and a restart.</summary>
        public readonly Dictionary<string, Provider> Providers = new Dictionary<string, Provider>();

        /// <summary>One line per call: the operation and its first value.</summary>
        public readonly List<string> Log = new List<string>();

        public Server(int port)
        {
            this.port = port;
        }

        public int OpenSessions
        {
            get { lock (clients) return clients.Count; }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(() => Accept(listener));
        }

        /// <summary>Stops listening and closes every open session.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
        }

        private async Task Accept(TcpListener own)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await own.AcceptTcpClientAsync();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                lock (clients) clients.Add(client);
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            Stream stream = client.GetStream();
            MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
            Session session = new Session(this);
            try
            {
                while (true)
                {
                    // Record types of the .NET Message Framing preamble are read, but the version,
                    // mode, encoding and via values are thrown away, so this stub accepts any
                    // endpoint path and mode, where a WCF net.tcp listener answers a via it does
                    // not serve with a fault.
                    switch (stream.ReadByte())
                    {
                        case 0x00: stream.ReadExactly(new byte[2]); break;            // version
                        case 0x01: case 0x03: stream.ReadByte(); break;                // mode, encoding
                        case 0x02: stream.ReadExactly(new byte[ReadSize(stream)]); break; // via
                        case 0x0C: stream.WriteByte(0x0B); break;                      // preamble end
                        case 0x06:
                            int size = ReadSize(stream);
                            byte[] data = buffers.TakeBuffer(size);
                            stream.ReadExactly(data, 0, size);
                            Message request = encoder.ReadMessage(new ArraySegment<byte>(data, 0, size), buffers, encoder.ContentType);
                            Message reply;
                            // One lock on the server covers every call of every connection, so
                            // sessions never run at the same time, unlike a WCF service, whose
                            // default single concurrency only serializes calls within one
                            // session's instance.
                            lock (this) reply = Dispatch(session, request, encoder.MessageVersion);
                            ArraySegment<byte> bytes = encoder.WriteMessage(reply, int.MaxValue, buffers);
                            MemoryStream frame = new MemoryStream();
                            frame.WriteByte(0x06);
                            for (size = bytes.Count; size >= 0x80; size >>= 7) frame.WriteByte((byte)(size | 0x80));
                            frame.WriteByte((byte)size);
                            frame.Write(bytes.Array, bytes.Offset, bytes.Count);
                            stream.Write(frame.ToArray());
                            buffers.ReturnBuffer(bytes.Array);
                            break;
                        case 0x07: stream.WriteByte(0x07); return;                     // end
                        // Unsized envelope records (0x05), which WCF uses for streamed transfer,
                        // land here and close the connection instead of being read.
                        default: return;                                               // closed
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            finally
            {
                client.Close();
                lock (clients) clients.Remove(client);
            }
        }

        private static int ReadSize(Stream stream)
        {
            int size = 0, shift = 0, b;
            do
            {
                b = stream.ReadByte();
                if (b < 0) throw new EndOfStreamException();
                size |= (b & 0x7F) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);
            return size;
        }

        private Message Dispatch(Session session, Message request, MessageVersion version)
        {
            string action = request.Headers.Action;
            MethodInfo method = typeof(IKBpGapLiWCF).GetMethod(action.Substring(action.LastIndexOf('/') + 1));
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            XmlDictionaryReader reader = request.GetReaderAtBodyContents();
            reader.ReadStartElement(method.Name, Ns);
            foreach (ParameterInfo p in parameters.Where(p => !p.IsOut))
            {
                args[p.Position] = Part(p.ParameterType, p.Name).ReadObject(reader);
            }
            string line = method.Name + (args.Length > 0 ? " " + Show(args[0]) : "");
            Log.Add(line);
            Console.WriteLine(line);
            Message reply;
            try
            {
                object result = method.Invoke(session, args);
                reply = Message.CreateMessage(version, action + "Response", new Reply(method, result, args));
            }
            catch (TargetInvocationException e)
            {
                reply = Message.CreateMessage(version, new FaultCode("Sender"), e.InnerException.Message, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }

        private static string Show(object value)
        {
            object[] array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", array.Select(Show)) + "]";
        }

        private static DataContractSerializer Part(Type type, string name)
        {
            return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, Ns, new[] { typeof(object[]) });
        }

        /// <summary>The reply body: the result, then each out and ref parameter in order.</summary>
        private class Reply : BodyWriter
        {
            private readonly MethodInfo method;
            private readonly object result;
            private readonly object[] args;

            public Reply(MethodInfo method, object result, object[] args) : base(true)
            {
                this.method = method;
                this.result = result;
                this.args = args;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(method.Name + "Response", Ns);
                if (method.ReturnType != typeof(void))
                {
                    Part(method.ReturnType, method.Name + "Result").WriteObject(writer, result);
                }
                foreach (ParameterInfo p in method.GetParameters().Where(p => p.ParameterType.IsByRef))
                {
                    Part(p.ParameterType, p.Name).WriteObject(writer, args[p.Position]);
                }
                writer.WriteEndElement();
            }
        }
    }
}
