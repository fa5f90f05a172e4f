// Stand-in for Unity Gaming Services Relay (Unity.Services.Relay): no relay servers. Allocations
// and their join codes are kept in memory in this process; joining takes a code made here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay
{
    public class RelayServiceException : Exception
    {
        public RelayServiceException(string message) : base(message)
        {
        }
    }

    public interface IRelayService
    {
        Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null);
        Task<string> GetJoinCodeAsync(Guid allocationId);
        Task<JoinAllocation> JoinAllocationAsync(string joinCode);
    }

    public class RelayService : IRelayService
    {
        static readonly RelayService Shared = new RelayService();

        readonly Dictionary<Guid, Allocation> _allocations = new Dictionary<Guid, Allocation>();
        readonly Dictionary<string, Allocation> _byJoinCode = new Dictionary<string, Allocation>();

        public static IRelayService Instance => Shared;

        public Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null)
        {
            var allocation = new Allocation(Guid.NewGuid(), maxConnections, region ?? "local");
            lock (_allocations)
                _allocations[allocation.AllocationId] = allocation;
            return Task.FromResult(allocation);
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            lock (_allocations)
            {
                if (!_allocations.TryGetValue(allocationId, out Allocation allocation))
                    throw new RelayServiceException($"Allocation {allocationId} not found.");
                if (allocation.JoinCode == null)
                {
                    // The code is the first six hex digits of the allocation id, upper-cased, so
                    // it holds only 0-9 and A-F and follows from the id; real Relay codes are
                    // issued by the service.
                    allocation.JoinCode = allocationId.ToString("N").Substring(0, 6).ToUpperInvariant();
                    _byJoinCode[allocation.JoinCode] = allocation;
                }
                return Task.FromResult(allocation.JoinCode);
            }
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            lock (_allocations)
            {
                if (joinCode == null || !_byJoinCode.TryGetValue(joinCode.ToUpperInvariant(), out Allocation host))
                    throw new RelayServiceException($"Join code {joinCode} not found.");
                return Task.FromResult(new JoinAllocation(Guid.NewGuid(), host.AllocationId, host.Region));
            }
        }
    }

    /// <summary>The older entry point to the same service.</summary>
    public static class Relay
    {
        public static IRelayService Instance => RelayService.Instance;
    }
}

namespace Unity.Services.Relay.Models
{
    /// <summary>
    /// Holds no server endpoints, key or connection data, unlike the real Relay allocation, so
    /// nothing made here can open a transport connection.
    /// </summary>
    public class Allocation
    {
        public Guid AllocationId { get; }
        public int MaxConnections { get; }
        public string Region { get; }
        public string JoinCode { get; internal set; }

        public Allocation(Guid allocationId, int maxConnections, string region)
        {
            AllocationId = allocationId;
            MaxConnections = maxConnections;
            Region = region;
        }
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; }
        public Guid HostAllocationId { get; }
        public string Region { get; }

        public JoinAllocation(Guid allocationId, Guid hostAllocationId, string region)
        {
            AllocationId = allocationId;
            HostAllocationId = hostAllocationId;
            Region = region;
        }
    }
}
