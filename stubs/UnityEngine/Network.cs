// Stand-in for the Unity engine: the legacy networking (Network, NetworkView, RPCs), over TCP.
// One game instance a process. The server relays what clients send; Network.Instantiate is replayed
// to peers that join later; scene views get the same ids on every peer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// This stub has no buffered modes; Unity also offers OthersBuffered and AllBuffered.
    /// </summary>
    public enum RPCMode
    {
        Server,
        Others,
        All
    }

    public enum NetworkPeerType
    {
        Disconnected,
        Server,
        Client,
        Connecting
    }

    public enum NetworkConnectionError
    {
        NoError,
        ConnectionFailed
    }

    public enum ConnectionTesterStatus
    {
        Undetermined
    }

    /// <summary>
    /// Unity also has a Disconnected value for a clean disconnect; this stub only ever reports a
    /// lost connection.
    /// </summary>
    public enum NetworkDisconnection
    {
        LostConnection
    }

    /// <summary>
    /// Empty in this stub; in Unity it carries the sender, the timestamp and the network view of
    /// the message.
    /// </summary>
    public class NetworkMessageInfo
    {
    }

    public struct NetworkPlayer
    {
        internal readonly int id;

        internal NetworkPlayer(int id)
        {
            this.id = id;
        }

        public string ipAddress => Network.Endpoint(id).Address.ToString();
        public string port => Network.Endpoint(id).Port.ToString();

        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.id == b.id;
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.id != b.id;
        public override bool Equals(object other) => other is NetworkPlayer p && p.id == id;
        public override int GetHashCode() => id;
        public override string ToString() => id.ToString();
    }

    public struct NetworkViewID
    {
        internal readonly int id;
        internal readonly int ownerId;

        internal NetworkViewID(int id, int ownerId)
        {
            this.id = id;
            this.ownerId = ownerId;
        }

        public NetworkPlayer owner => new NetworkPlayer(ownerId);
        public static bool operator ==(NetworkViewID a, NetworkViewID b) => a.id == b.id;
        public static bool operator !=(NetworkViewID a, NetworkViewID b) => a.id != b.id;
        public override bool Equals(object other) => other is NetworkViewID v && v.id == id;
        public override int GetHashCode() => id;
        public override string ToString() => "ViewID " + id;
    }

    public class BitStream
    {
        internal readonly List<float> values = new List<float>();
        internal bool isWriting;
        private int read;

        /// <summary>
        /// Only floats can be serialized in this stub; Unity's BitStream also has overloads for
        /// int, bool, Vector3, Quaternion and other types.
        /// </summary>
        public void Serialize(ref float value)
        {
            if (isWriting)
                values.Add(value);
            else if (read < values.Count)
                value = values[read++];
        }
    }

    public class NetworkView : Component
    {
        internal static int nextSceneId = 1;
        public NetworkViewID viewID;
        // The script whose OnSerializeNetworkView is synchronised.
        public Component observed;

        public NetworkPlayer owner => viewID.owner;
        public bool isMine => viewID.ownerId == Network.player.id;

        internal override void Added()
        {
            viewID = new NetworkViewID(nextSceneId++, 0);
        }

        public static NetworkView Find(NetworkViewID id)
        {
            foreach (GameObject go in Scene.objects)
            {
                NetworkView view = go.networkView;
                if (view != null && view.viewID == id)
                    return view;
            }
            return null;
        }

        public void RPC(string methodName, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.All || (mode == RPCMode.Server && !Network.isClient))
                Network.Invoke(viewID.id, methodName, args);
            if (mode != RPCMode.Server || Network.isClient)
                Network.SendRpc(viewID.id, methodName, mode == RPCMode.Server ? Network.ToServer : Network.ToOthers, 0, args, null);
        }

        // Goes out over the connection only: the scripts run a call for their own player directly.
        public void RPC(string methodName, NetworkPlayer target, params object[] args)
        {
            Network.SendRpc(viewID.id, methodName, Network.ToPlayer, target.id, args, null);
        }
    }

    public static class Network
    {
        private const byte Welcome = 1, Instantiated = 2, Rpc = 3, Sync = 4;
        internal const byte ToServer = 0, ToOthers = 1, ToPlayer = 2;

        internal class Connection
        {
            internal readonly TcpClient client;
            internal int playerId;

            internal Connection(TcpClient client)
            {
                this.client = client;
                new Thread(Read) { IsBackground = true }.Start();
            }

            private void Read()
            {
                try
                {
                    BinaryReader reader = new BinaryReader(client.GetStream());
                    while (true)
                        inbox.Enqueue((this, reader.ReadBytes(reader.ReadInt32())));
                }
                catch (Exception)
                {
                    inbox.Enqueue((this, null));
                }
            }

            internal void Send(byte[] message)
            {
                try
                {
                    BinaryWriter writer = new BinaryWriter(client.GetStream());
                    writer.Write(message.Length);
                    writer.Write(message);
                    writer.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        private static readonly byte[] Accepted = new byte[0];
        private static readonly ConcurrentQueue<(Connection, byte[])> inbox = new ConcurrentQueue<(Connection, byte[])>();
        private static readonly List<Action> events = new List<Action>();
        private static readonly Dictionary<int, Connection> clients = new Dictionary<int, Connection>();
        private static readonly List<byte[]> instantiations = new List<byte[]>();
        private static readonly Dictionary<int, IPEndPoint> endpoints = new Dictionary<int, IPEndPoint>();
        private static TcpListener listener;
        private static Connection server;
        private static int nextPlayerId, nextViewId;
        private static float lastSync;

        public static NetworkPeerType peerType { get; private set; }
        public static NetworkPlayer player { get; private set; }
        public static bool isServer => peerType == NetworkPeerType.Server;
        internal static bool isClient => peerType == NetworkPeerType.Client;

        internal static IPEndPoint Endpoint(int id)
        {
            return endpoints.TryGetValue(id, out IPEndPoint endpoint) ? endpoint : new IPEndPoint(IPAddress.Loopback, 0);
        }

        /// <summary>
        /// The connections limit and useNat are ignored here, so any number of clients may join;
        /// Unity caps incoming connections at the given number.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            try
            {
                listener = new TcpListener(IPAddress.Any, listenPort);
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("Could not start a server on port " + listenPort + ": " + e.Message);
                return NetworkConnectionError.ConnectionFailed;
            }
            TcpListener accepting = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                        inbox.Enqueue((new Connection(accepting.AcceptTcpClient()), Accepted));
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            peerType = NetworkPeerType.Server;
            player = new NetworkPlayer(0);
            nextPlayerId = 1;
            nextViewId = 0;
            events.Add(() => Scene.SendToAll("OnServerInitialized"));
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            TcpClient client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(IP, remotePort).Wait(3000))
                    throw new SocketException();
            }
            catch (Exception)
            {
                client.Dispose();
                events.Add(() => Scene.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
                return NetworkConnectionError.NoError;
            }
            server = new Connection(client);
            peerType = NetworkPeerType.Connecting;
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            listener?.Stop();
            listener = null;
            server?.client.Dispose();
            server = null;
            foreach (Connection c in clients.Values)
                c.client.Dispose();
            clients.Clear();
            instantiations.Clear();
            peerType = NetworkPeerType.Disconnected;
            player = new NetworkPlayer(0);
        }

        /// <summary>
        /// The group argument is ignored in this stub, whereas Unity puts the new view in that
        /// network group.
        /// </summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
            NetworkViewID id = go.networkView.viewID;
            MemoryStream data = new MemoryStream();
            BinaryWriter w = new BinaryWriter(data);
            w.Write(Instantiated);
            w.Write(prefab.name);
            w.Write(id.id);
            w.Write(id.ownerId);
            WriteValue(w, position);
            WriteValue(w, rotation);
            Relay(data.ToArray(), null);
            return go;
        }

        // A view id of this peer for a copy made at run time.
        internal static NetworkViewID AllocateViewID()
        {
            return new NetworkViewID((player.id + 1) * 1000000 + ++nextViewId, player.id);
        }

        // Sends a message on: the server buffers instantiations and sends to every client but the sender;
        // a client sends to the server.
        private static void Relay(byte[] message, Connection from)
        {
            if (isServer)
            {
                if (message[0] == Instantiated)
                    instantiations.Add(message);
                foreach (Connection c in clients.Values)
                {
                    if (c != from)
                        c.Send(message);
                }
            }
            else if (isClient)
                server.Send(message);
        }

        internal static void SendRpc(int viewId, string methodName, byte mode, int target, object[] args, Connection from)
        {
            MemoryStream data = new MemoryStream();
            BinaryWriter w = new BinaryWriter(data);
            w.Write(Rpc);
            w.Write(viewId);
            w.Write(methodName);
            w.Write(mode);
            w.Write(target);
            w.Write(args.Length);
            foreach (object arg in args)
                WriteValue(w, arg);
            if (mode == ToPlayer && isServer)
            {
                if (clients.TryGetValue(target, out Connection c))
                    c.Send(data.ToArray());
            }
            else if (mode != ToServer || isClient)
                Relay(data.ToArray(), from);
        }

        internal static void Invoke(int viewId, string methodName, object[] args)
        {
            NetworkView view = NetworkView.Find(new NetworkViewID(viewId, 0));
            if (view == null)
            {
                Debug.LogError("RPC " + methodName + " for a view that is not here: " + viewId);
                return;
            }
            foreach (Component c in view.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour b)
                    Scene.Call(b, methodName, args);
            }
        }

        internal static void Poll()
        {
            Action[] now = events.ToArray();
            events.Clear();
            foreach (Action a in now)
                a();
            while (inbox.TryDequeue(out (Connection from, byte[] data) message))
                Handle(message.from, message.data);
        }

        private static void Handle(Connection from, byte[] data)
        {
            if (from != server && !clients.ContainsValue(from) && data != Accepted)
                return;
            if (data == Accepted)
            {
                if (!isServer)
                    return;
                from.playerId = nextPlayerId++;
                clients[from.playerId] = from;
                endpoints[from.playerId] = (IPEndPoint)from.client.Client.RemoteEndPoint;
                from.Send(new[] { Welcome, (byte)from.playerId });
                foreach (byte[] message in instantiations)
                    from.Send(message);
                Scene.SendToAll("OnPlayerConnected", new NetworkPlayer(from.playerId));
                return;
            }
            if (data == null)
            {
                if (from == server)
                {
                    Disconnect();
                    Scene.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
                }
                else
                {
                    clients.Remove(from.playerId);
                    Scene.SendToAll("OnPlayerDisconnected", new NetworkPlayer(from.playerId));
                }
                return;
            }
            BinaryReader r = new BinaryReader(new MemoryStream(data));
            byte kind = r.ReadByte();
            if (kind == Welcome)
            {
                player = new NetworkPlayer(r.ReadByte());
                peerType = NetworkPeerType.Client;
                Scene.SendToAll("OnConnectedToServer");
            }
            else if (kind == Instantiated)
            {
                GameObject prefab = Scene.prefabs[r.ReadString()];
                NetworkViewID id = new NetworkViewID(r.ReadInt32(), r.ReadInt32());
                GameObject go = (GameObject)Object.Instantiate(prefab, (Vector3)ReadValue(r), (Quaternion)ReadValue(r));
                go.networkView.viewID = id;
                if (isServer)
                    Relay(data, from);
            }
            else if (kind == Rpc)
            {
                int viewId = r.ReadInt32();
                string methodName = r.ReadString();
                byte mode = r.ReadByte();
                int target = r.ReadInt32();
                object[] args = new object[r.ReadInt32()];
                for (int i = 0; i < args.Length; i++)
                    args[i] = ReadValue(r);
                if (isClient || mode != ToPlayer || target == player.id)
                    Invoke(viewId, methodName, args);
                if (isServer && mode != ToServer && target != player.id)
                    SendRpc(viewId, methodName, mode, target, args, from);
            }
            else if (kind == Sync)
            {
                NetworkView view = NetworkView.Find(new NetworkViewID(r.ReadInt32(), 0));
                BitStream stream = new BitStream();
                int count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                    stream.values.Add(r.ReadSingle());
                if (view != null && view.observed is MonoBehaviour b)
                    Scene.Call(b, "OnSerializeNetworkView", stream, new NetworkMessageInfo());
                if (isServer)
                    Relay(data, from);
            }
        }

        // Sends the state of the scripts that this peer's views observe, ten times a second.
        internal static void SyncObserved()
        {
            if (peerType != NetworkPeerType.Server && peerType != NetworkPeerType.Client || Time.time - lastSync < 0.1f)
                return;
            lastSync = Time.time;
            foreach (GameObject go in Scene.objects.ToArray())
            {
                NetworkView view = go.networkView;
                if (view == null || !view.isMine || !(view.observed is MonoBehaviour b))
                    continue;
                BitStream stream = new BitStream { isWriting = true };
                Scene.Call(b, "OnSerializeNetworkView", stream, new NetworkMessageInfo());
                MemoryStream data = new MemoryStream();
                BinaryWriter w = new BinaryWriter(data);
                w.Write(Sync);
                w.Write(view.viewID.id);
                w.Write(stream.values.Count);
                foreach (float value in stream.values)
                    w.Write(value);
                Relay(data.ToArray(), null);
            }
        }

        private static void WriteValue(BinaryWriter w, object value)
        {
            switch (value)
            {
                case int i: w.Write((byte)0); w.Write(i); break;
                case float f: w.Write((byte)1); w.Write(f); break;
                case string s: w.Write((byte)2); w.Write(s); break;
                case bool b: w.Write((byte)3); w.Write(b); break;
                case Vector3 v: w.Write((byte)4); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                case Quaternion q: w.Write((byte)5); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
                case NetworkViewID id: w.Write((byte)6); w.Write(id.id); w.Write(id.ownerId); break;
                default: throw new ArgumentException("An RPC cannot send " + value);
            }
        }

        private static object ReadValue(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return r.ReadInt32();
                case 1: return r.ReadSingle();
                case 2: return r.ReadString();
                case 3: return r.ReadBoolean();
                case 4: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case 5: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                default: return new NetworkViewID(r.ReadInt32(), r.ReadInt32());
            }
        }
    }
}
