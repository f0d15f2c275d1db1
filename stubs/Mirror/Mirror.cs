// Stand-in for Mirror in one process: this process hosts (server and client), and a second client
// joins it as another connection. Commands and ClientRpcs run where they are called; TargetRpcs are
// cut short by Mirror.Weaver unless their object belongs to the host's own connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public bool requiresAuthority = true; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }

    public class NetworkConnection
    {
        public readonly int connectionId;
        public NetworkIdentity identity;
        public NetworkConnection(int connectionId) { this.connectionId = connectionId; }
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public NetworkConnectionToClient(int connectionId) : base(connectionId) { }
    }

    public static class NetworkServer
    {
        static uint nextNetId;
        public static bool active { get; internal set; }
        public static NetworkConnectionToClient localConnection { get; internal set; }
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError($"Spawn {obj.name}: it has no NetworkIdentity");
                return;
            }
            identity.netId = ++nextNetId;
            identity.connectionToClient = ownerConnection as NetworkConnectionToClient;
            spawned[identity.netId] = identity;
            identity.SyncHooks(true);
        }

        public static void AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            conn.identity = player.GetComponent<NetworkIdentity>();
            Spawn(player, conn);
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null) spawned.Remove(identity.netId);
            UnityEngine.Object.Destroy(obj);
        }

        public static void Shutdown()
        {
            active = false;
            localConnection = null;
            spawned.Clear();
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
        public static bool ready { get; internal set; }

        public static void Shutdown() => active = ready = false;
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }
        public bool hasAuthority => connectionToClient != null && connectionToClient == NetworkServer.localConnection;
        public bool isLocalPlayer => hasAuthority && connectionToClient.identity == this;

        public void AssignClientAuthority(NetworkConnectionToClient conn) => connectionToClient = conn;
        public void RemoveClientAuthority() => connectionToClient = null;

        internal void SyncHooks(bool baseline)
        {
            foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) b.CheckSyncVars(baseline);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        readonly Dictionary<FieldInfo, object> synced = new Dictionary<FieldInfo, object>();

        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public uint netId => netIdentity != null ? netIdentity.netId : 0;
        public bool isServer => NetworkServer.active;
        public bool hasAuthority => netIdentity != null && netIdentity.hasAuthority;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public NetworkConnectionToClient connectionToClient => netIdentity != null ? netIdentity.connectionToClient : null;

        // A SyncVar hook is called with the old and new value when the field has changed.
        internal void CheckSyncVars(bool baseline)
        {
            for (Type t = GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    string hook = f.GetCustomAttribute<SyncVarAttribute>()?.hook;
                    if (hook == null) continue;
                    object now = f.GetValue(this);
                    bool changed = synced.TryGetValue(f, out object old) && !Equals(old, now);
                    synced[f] = now;
                    if (changed && !baseline) Send(hook, old, now);
                }
            }
        }

        // Called by the code that Mirror.Weaver puts at the start of each [TargetRpc] method: the body
        // runs only where the object's owner is the host's own connection.
        public static bool TargetRpcHere(NetworkBehaviour target, string method)
        {
            NetworkConnectionToClient owner = target.connectionToClient;
            if (owner != null && owner == NetworkServer.localConnection) return true;
            Debug.Log(owner == null
                ? $"TargetRpc {method} on {target.name}: the object has no owner"
                : $"TargetRpc {method} on {target.name} sent to connection {owner.connectionId}");
            return false;
        }
    }

    public class NetworkStartPosition : MonoBehaviour { }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public GameObject playerPrefab;
        public bool autoCreatePlayer = true;
        public string onlineScene = "Game";
        readonly List<NetworkConnectionToClient> connections = new List<NetworkConnectionToClient>();
        NetworkConnectionToClient connecting;
        int nextStart;

        public int numPlayers => connections.Count(c => c.identity != null);

        public virtual void Awake()
        {
            singleton = this;
        }

        public void StartHost()
        {
            NetworkServer.active = NetworkClient.active = NetworkClient.ready = true;
            NetworkServer.localConnection = new NetworkConnectionToClient(0);
            OnServerSceneChanged(onlineScene);
            Connect(NetworkServer.localConnection);
        }

        // Joins the host that runs in this process; with none, the connection fails.
        public void StartClient()
        {
            if (!NetworkServer.active)
            {
                Debug.Log("Client could not connect: no host is running");
                OnClientDisconnect();
                return;
            }
            Connect(new NetworkConnectionToClient(connections.Count));
        }

        void Connect(NetworkConnectionToClient conn)
        {
            connections.Add(conn);
            connecting = conn;
            OnClientConnect();
            connecting = null;
        }

        public void StopHost()
        {
            foreach (NetworkIdentity identity in NetworkServer.spawned.Values.ToList()) NetworkServer.Destroy(identity.gameObject);
            connections.Clear();
            NetworkServer.Shutdown();
            NetworkClient.Shutdown();
        }

        public Transform GetStartPosition()
        {
            NetworkStartPosition[] starts = FindObjectsOfType<NetworkStartPosition>();
            return starts.Length == 0 ? null : starts[nextStart++ % starts.Length].transform;
        }

        public virtual void OnClientConnect()
        {
            if (!autoCreatePlayer || connecting == null || connecting.identity != null) return;
            OnServerAddPlayer(connecting);
            connecting.identity?.SyncHooks(false);
        }

        public virtual void OnClientDisconnect() { }

        public virtual void OnServerSceneChanged(string sceneName) { }

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            Transform start = GetStartPosition();
            GameObject player = Instantiate(playerPrefab, start != null ? start.position : Vector3.zero, start != null ? start.rotation : Quaternion.identity);
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        void LateUpdate()
        {
            foreach (NetworkIdentity identity in NetworkServer.spawned.Values.ToList())
            {
                if (identity != null) identity.SyncHooks(false);
            }
        }
    }

    public class SyncList<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();
        public int Count => items.Count;
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public void Add(T item) => items.Add(item);
        public bool Remove(T item) => items.Remove(item);
        public bool Contains(T item) => items.Contains(item);

        // Index-based, so the list may change while it is walked.
        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < items.Count; i++) yield return items[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
