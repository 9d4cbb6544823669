// Plain stand-ins for Unity Gaming Services Core, Authentication and Relay: no sign-in server and no relay, not the real SDK.
// A join code's allocation is recorded in a folder under the system's temp directory, so that a second Player on this machine can join it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();

        public event Action SignedIn;

        public Task SignInAnonymouslyAsync()
        {
            // Raises SignedIn at once and always succeeds without any server; the real service
            // signs in over the network and can fail.
            SignedIn?.Invoke();
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class RelayServer
    {
        public string IpV4;
        public int Port;
    }

    public class Allocation
    {
        public Guid AllocationId;
        public byte[] AllocationIdBytes, Key, ConnectionData;
        public RelayServer RelayServer;
    }

    public class JoinAllocation : Allocation
    {
        public byte[] HostConnectionData;
    }
}

namespace Unity.Services.Relay
{
    public class RelayService
    {
        static readonly string folder = Path.Combine(Path.GetTempPath(), "relay-standin");
        readonly Dictionary<Guid, Allocation> allocations = new Dictionary<Guid, Allocation>();

        public static RelayService Instance { get; } = new RelayService();

        /// <summary>
        /// maxConnections is ignored here, while real Relay uses it to size the allocation.
        /// </summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            var allocation = New(new Allocation());
            allocations[allocation.AllocationId] = allocation;
            return Task.FromResult(allocation);
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            var code = new string(Enumerable.Range(0, 6).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[RandomNumberGenerator.GetInt32(32)]).ToArray());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, code), allocations[allocationId].ConnectionData);
            return Task.FromResult(code);
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            var file = Path.Combine(folder, joinCode);
            if (!File.Exists(file))
            {
                throw new ArgumentException("Relay: join code not found: '" + joinCode + "'");
            }
            return Task.FromResult(New(new JoinAllocation { HostConnectionData = File.ReadAllBytes(file) }));
        }

        static T New<T>(T allocation) where T : Allocation
        {
            allocation.AllocationId = Guid.NewGuid();
            allocation.AllocationIdBytes = allocation.AllocationId.ToByteArray();
            allocation.Key = RandomNumberGenerator.GetBytes(64);
            allocation.ConnectionData = RandomNumberGenerator.GetBytes(16);
            allocation.RelayServer = new RelayServer { IpV4 = "127.0.0.1", Port = 7777 };
            return allocation;
        }
    }
}
