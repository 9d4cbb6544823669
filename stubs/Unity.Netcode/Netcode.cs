// Plain stand-in for Netcode for GameObjects with Unity Transport (Unity.Netcode): host, client, spawning and ownership in this process, no network traffic; not the real package.
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;

        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening => IsServer || IsClient;
        public ulong LocalClientId { get; private set; }

        void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Only sets flags and returns true, unlike Netcode, which starts the transport.
        /// LocalClientId stays 0 here, so a client also owns server-owned objects.
        /// </summary>
        public bool StartHost() => IsServer = IsClient = true;
        public bool StartClient() => IsClient = true;
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }
        public bool IsSpawned { get; private set; }
        public bool IsOwner => OwnerClientId == NetworkManager.Singleton.LocalClientId;

        public void Spawn() => SpawnWithOwnership(NetworkManager.ServerClientId);

        public void SpawnWithOwnership(ulong clientId)
        {
            OwnerClientId = clientId;
            IsSpawned = true;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsOwner => GetComponentInParent<NetworkObject>().IsOwner;

        public virtual void OnDestroy()
        {
        }
    }

    public class ServerRpcAttribute : System.Attribute
    {
        public bool RequireOwnership = true;
    }

    public class ClientRpcAttribute : System.Attribute
    {
    }

    public struct ServerRpcReceiveParams
    {
        public ulong SenderClientId;
    }

    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        /// <summary>
        /// Empty, so relay data is dropped, where Unity Transport stores it for the connection.
        /// </summary>
        public void SetRelayServerData(string ipv4Address, ushort port, byte[] allocationIdBytes, byte[] keyBytes, byte[] connectionDataBytes)
        {
        }

        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] keyBytes, byte[] connectionDataBytes, byte[] hostConnectionDataBytes)
        {
        }
    }
}

namespace Unity.Collections
{
}
