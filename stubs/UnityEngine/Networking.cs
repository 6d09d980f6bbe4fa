// Stand-in for Unity's networking client (Unity can't be had here): a real TCP client. Wire format, shared
// with stubs/RankServer: 2-byte message type, 4-byte payload length, payload. Messages that arrive are
// handed to their handlers during a frame (Engine.Frame).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Connect, Disconnect and every received frame reach a client's thread-safe inbox through
    /// Post, and the static Dispatch drains each client's inbox in turn, calling the handler
    /// registered for each message type and skipping types that have none. An attempt counter,
    /// raised by both Connect and Disconnect, makes a superseded attempt close its socket and post
    /// nothing. Send writes its frame under a lock on the inbox.
    /// </summary>
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public static class MsgType
    {
        public const short Connect = 1, Disconnect = 2, Error = 3;
    }

    public class NetworkWriter
    {
        internal readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() => writer = new BinaryWriter(stream);

        public void Write(string value) => writer.Write(value);
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        internal NetworkReader(byte[] data) => reader = new BinaryReader(new MemoryStream(data));

        public string ReadString() => reader.ReadString();
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    public class NetworkMessage
    {
        public short msgType;
        internal byte[] payload;

        public T ReadMessage<T>() where T : MessageBase, new()
        {
            var message = new T();
            message.Deserialize(new NetworkReader(payload));
            return message;
        }
    }

    public class NetworkClient
    {
        static readonly List<NetworkClient> all = new List<NetworkClient>();
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        readonly ConcurrentQueue<NetworkMessage> inbox = new ConcurrentQueue<NetworkMessage>();
        TcpClient tcp;
        volatile int attempt;
        volatile bool connected;

        public NetworkClient()
        {
            lock (all)
                all.Add(this);
        }

        public bool isConnected => connected;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;

        public void UnregisterHandler(short msgType) => handlers.Remove(msgType);

        /// <summary>
        /// Connects in the background. Once up, the Connect handler runs in the next frame; a failed attempt
        /// reports Disconnect no sooner than a second after this call, as does a connection the server closes.
        /// </summary>
        public void Connect(string serverIp, int serverPort)
        {
            int me = ++attempt;
            var client = tcp = new TcpClient();
            DateTime reportAt = DateTime.UtcNow.AddSeconds(1);
            Task.Run(async () =>
            {
                try
                {
                    await client.ConnectAsync(serverIp, serverPort);
                }
                catch (Exception)
                {
                    TimeSpan wait = reportAt - DateTime.UtcNow;
                    if (wait > TimeSpan.Zero)
                        await Task.Delay(wait);
                    Post(me, MsgType.Disconnect, null);
                    return;
                }
                if (me != attempt)
                {
                    client.Close();
                    return;
                }
                connected = true;
                Post(me, MsgType.Connect, null);
                try
                {
                    var reader = new BinaryReader(client.GetStream());
                    while (true)
                    {
                        short type = reader.ReadInt16();
                        Post(me, type, reader.ReadBytes(reader.ReadInt32()));
                    }
                }
                catch (Exception)
                {
                    if (me == attempt)
                    {
                        connected = false;
                        Post(me, MsgType.Disconnect, null);
                    }
                }
            });
        }

        void Post(int me, short type, byte[] payload)
        {
            if (me == attempt)
                inbox.Enqueue(new NetworkMessage { msgType = type, payload = payload });
        }

        public void Disconnect()
        {
            attempt++;
            connected = false;
            tcp?.Close();
        }

        /// <summary>Sends msg.Serialize as one frame.</summary>
        public bool Send(short msgType, MessageBase msg)
        {
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] payload = writer.stream.ToArray();
            try
            {
                lock (inbox)
                {
                    var output = new BinaryWriter(tcp.GetStream());
                    output.Write(msgType);
                    output.Write(payload.Length);
                    output.Write(payload);
                    output.Flush();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static void Dispatch()
        {
            NetworkClient[] clients;
            lock (all)
                clients = all.ToArray();
            foreach (NetworkClient client in clients)
                while (client.inbox.TryDequeue(out NetworkMessage message))
                    if (client.handlers.TryGetValue(message.msgType, out NetworkMessageDelegate handler))
                        handler(message);
        }

        internal static void CloseAll()
        {
            lock (all)
            {
                foreach (NetworkClient client in all)
                    client.Disconnect();
                all.Clear();
            }
        }
    }
}
