// Stand-in for Unity Services (Core, Authentication, Relay), written from the game's callers: the
// sign-in service is not rebuilt, it signs in anonymously at once. Every call completes asynchronously,
// never inline. The relay makes allocations with new ids and keys at 127.0.0.1, and keeps each join
// code in a small file in the temp folder, so that another run of the game on this machine can join it.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static async Task InitializeAsync() => await Task.Yield();
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance = new AuthenticationService();
        public event Action SignedIn;

        public async Task SignInAnonymouslyAsync()
        {
            await Task.Yield();
            SignedIn?.Invoke();
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class RelayServer
    {
        public string IpV4 = "127.0.0.1";
        public int Port = 7777;
    }

    public class Allocation
    {
        public Guid AllocationId = Guid.NewGuid();
        public byte[] AllocationIdBytes, Key = RandomNumberGenerator.GetBytes(64), ConnectionData = RandomNumberGenerator.GetBytes(16);
        public RelayServer RelayServer = new RelayServer();
        public Allocation() => AllocationIdBytes = AllocationId.ToByteArray();
    }

    public class JoinAllocation : Allocation
    {
        public byte[] HostConnectionData;
    }
}

namespace Unity.Services.Relay
{
    using Unity.Services.Relay.Models;

    public class RelayService
    {
        public static RelayService Instance = new RelayService();
        static string codes => Path.Combine(Path.GetTempPath(), "relay-join-codes.txt");
        Allocation hosted;

        public async Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            await Task.Yield();
            return hosted = new Allocation();
        }

        // A new code, kept beside the host's connection data.
        public async Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            await Task.Yield();
            string code = new string(Enumerable.Range(0, 6).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[RandomNumberGenerator.GetInt32(32)]).ToArray());
            File.AppendAllText(codes, code + " " + Convert.ToBase64String(hosted.ConnectionData) + "\n");
            return code;
        }

        public async Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            await Task.Yield();
            var line = File.Exists(codes) ? File.ReadLines(codes).FirstOrDefault(l => joinCode != "" && l.StartsWith(joinCode + " ")) : null;
            if (line == null) throw new ArgumentException("Relay: join code not found: '" + joinCode + "'");
            return new JoinAllocation { HostConnectionData = Convert.FromBase64String(line.Split(' ')[1]) };
        }
    }
}
