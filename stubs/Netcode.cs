// Stand-in for Unity Netcode for GameObjects and Unity Transport, written from the game's callers: one
// process and no wire. StartHost makes this process the server and client 0 and spawns its player, and
// refuses once it is running; StartClient makes it a client that spawns its own player, standing in for
// the host's spawn reaching it; ConnectClient (host-facing) joins another client to this host. A
// ServerRpc runs at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    public class NetworkVariable<T>
    {
        public T Value;
        public NetworkVariable(T value = default) => Value = value;
    }

    public struct NetworkListEvent<T> { }

    public class NetworkList<T>
    {
        readonly List<T> list = new List<T>();
        public event Action<NetworkListEvent<T>> OnListChanged;
        public int Count => list.Count;
        public bool Contains(T item) => list.Contains(item);
        public void Add(T item)
        {
            list.Add(item);
            OnListChanged?.Invoke(new NetworkListEvent<T>());
        }
        public override string ToString() => "[" + string.Join(",", list) + "]";
    }

    public class NetworkObject : MonoBehaviour
    {
        internal bool spawned;
        public ulong OwnerClientId { get; internal set; }
        public bool IsOwner => spawned && OwnerClientId == NetworkManager.Singleton.LocalClientId;

        public void Spawn()
        {
            spawned = true;
            OwnerClientId = NetworkManager.ServerClientId;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkObject NetworkObject
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) if (t.GetComponent<NetworkObject>() is NetworkObject o) return o;
                return null;
            }
        }
        public bool IsOwner => NetworkObject?.IsOwner == true;
        public bool IsServer => NetworkManager.Singleton.IsServer;
        public bool IsOwnedByServer => NetworkObject?.OwnerClientId == NetworkManager.ServerClientId;
        public ulong OwnerClientId => NetworkObject?.OwnerClientId ?? 0;
        public virtual void OnDestroy() { }
    }

    public class NetworkClient
    {
        public NetworkObject PlayerObject;
    }

    public class NetworkManager : MonoBehaviour
    {
        internal const ulong ServerClientId = 0;
        public static NetworkManager Singleton;
        public GameObject PlayerPrefab;
        public event Action<ulong> OnClientConnectedCallback;
        public readonly Dictionary<ulong, NetworkClient> ConnectedClients = new Dictionary<ulong, NetworkClient>();
        public ulong LocalClientId { get; private set; }
        public bool IsServer { get; private set; }
        ulong nextClientId = 1;

        private void Awake() => Singleton = this;

        public bool StartHost()
        {
            if (IsServer) return false;
            IsServer = true;
            LocalClientId = ServerClientId;
            Connect(ServerClientId, PlayerPrefab.transform.position);
            return true;
        }

        public bool StartClient()
        {
            LocalClientId = nextClientId++;
            Connect(LocalClientId, PlayerPrefab.transform.position);
            return true;
        }

        // Host-facing: another client joins this host, its player spawned at the position and owned by it.
        public ulong ConnectClient(Vector3 position)
        {
            ulong id = nextClientId++;
            Connect(id, position);
            return id;
        }

        void Connect(ulong id, Vector3 position)
        {
            var player = Instantiate(PlayerPrefab, position, Quaternion.identity).GetComponent<NetworkObject>();
            player.spawned = true;
            player.OwnerClientId = id;
            ConnectedClients[id] = new NetworkClient { PlayerObject = player };
            OnClientConnectedCallback?.Invoke(id);
        }
    }
}

namespace Unity.Netcode.Transports.UTP
{
    // With no wire, there is no relay connection to set up.
    public class UnityTransport : MonoBehaviour
    {
        public void SetRelayServerData(string ipv4Address, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData) { }
        public void SetClientRelayData(string ipv4Address, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData, byte[] hostConnectionData) { }
    }
}
