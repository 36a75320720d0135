// Stand-in for the NAT driver, a device that is not rebuilt here (Ixledor.NAT). It keeps the
// driver's state in memory: what a setter stores, its getter returns. The adapters are this
// machine's real network interfaces, read once when first asked for (or again on a retest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using log4net;
using Ixledor.NAT.Dispatch;
using Ixledor.NAT.Interfaces;

namespace Ixledor.NAT.Interfaces
{
    [Serializable]
    public class InterfaceData
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public int Index { get; set; }
        public string Mac { get; set; }
        public string GwMac { get; set; }
        public string Ip { get; set; }
        public string IpMask { get; set; }
        public string Type { get; set; }
        public long Speed { get; set; }
        public bool hasInternet { get; set; }
        public string State { get; set; }
        public string ExtraData { get; set; }
    }

    /// <summary>An adapter list and the time (Unix seconds) it was read; adapters is null when
    /// the caller already has that list.</summary>
    [Serializable]
    public class TimestampedInterfaceData
    {
        public int timestamp;
        public InterfaceData[] adapters;
    }
}

namespace Ixledor.NAT
{
    public static class NatControl
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NatControl));
        private static TimestampedInterfaceData interfaces;

        internal static int Now
        {
            get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        /// <summary>This machine's interfaces, loopback left out.</summary>
        public static TimestampedInterfaceData GetInterfaces()
        {
            lock (typeof(NatControl))
            {
                if (interfaces == null)
                {
                    List<InterfaceData> list = new List<InterfaceData>();
                    foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                            continue;
                        IPInterfaceProperties props = nic.GetIPProperties();
                        UnicastIPAddressInformation v4 = props.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                        GatewayIPAddressInformation gw = props.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork);
                        string mac = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2")));
                        list.Add(new InterfaceData
                        {
                            Name = nic.Name,
                            Guid = nic.Id,
                            Index = list.Count,
                            Mac = mac,
                            GwMac = gw == null ? "00:00:00:00:00:00" : ArpLookup(gw.Address.ToString()),
                            Ip = v4 == null ? "" : v4.Address.ToString(),
                            IpMask = v4 == null || v4.IPv4Mask == null ? "" : v4.IPv4Mask.ToString(),
                            Type = nic.NetworkInterfaceType.ToString(),
                            Speed = nic.Speed,
                            hasInternet = gw != null && nic.OperationalStatus == OperationalStatus.Up,
                            State = nic.OperationalStatus.ToString(),
                            ExtraData = ""
                        });
                    }
                    interfaces = new TimestampedInterfaceData { timestamp = Now, adapters = list.ToArray() };
                }
                return interfaces;
            }
        }

        internal static void Reread()
        {
            lock (typeof(NatControl))
                interfaces = null;
        }

        /// <summary>The gateway's MAC from the kernel's ARP table, zeros when it is not there.</summary>
        private static string ArpLookup(string ip)
        {
            if (File.Exists("/proc/net/arp"))
                foreach (string line in File.ReadAllLines("/proc/net/arp").Skip(1))
                {
                    string[] cols = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (cols.Length > 3 && cols[0] == ip)
                        return cols[3];
                }
            return "00:00:00:00:00:00";
        }

        public static void BreakSocketsOnGuid(string guid)
        {
            log.Info("breaking sockets on " + guid);
        }
    }

    public static class Stats
    {
        [Serializable]
        public class InterfaceData
        {
            public string Guid;
            public string Name;
        }

        public static InterfaceData[] GetInterfaceList()
        {
            return NatControl.GetInterfaces().adapters.Select(a => new InterfaceData { Guid = a.Guid, Name = a.Name }).ToArray();
        }
    }

    public static class PluginManager
    {
        private static readonly StatsProvider provider = new StatsProvider();

        public static StatsProvider GetStatsProvider()
        {
            return provider;
        }
    }

    public sealed class StatsProvider
    {
        /// <summary>One slice an adapter with its usage now, when now is newer than the given time.</summary>
        public DispatchControl.StatsSlice[] Get(int newerThan)
        {
            int now = NatControl.Now;
            if (now <= newerThan)
                return new DispatchControl.StatsSlice[0];
            return NatControl.GetInterfaces().adapters.Select(a =>
            {
                DispatchControl.UsageLimitStruct usage = DispatchControl.UsageFor(a.Guid);
                return new DispatchControl.StatsSlice { Guid = a.Guid, Timestamp = now, BytesUp = usage.UsageUp, BytesDown = usage.UsageDown };
            }).ToArray();
        }
    }
}

namespace Ixledor.NAT.Dispatch
{
    public static class DispatchControl
    {
        public enum DispatchConfigState { DETECTED, DISPATCH, USER_SELECTED }
        public enum MetricBandwidthType { AUTO_DETECT, USER_DEFINED }
        public enum SelectionMethod { ROUND_ROBIN, WEIGHTED }
        public enum PathSelector { PS_CONNECT_ALL, PS_PINNED, PS_PINNED_TO_IFACE, PS_EXCLUDED }

        [Serializable]
        public struct InterfaceConfigRetData
        {
            public string Guid;
            public string GwMac;
            public DispatchConfigState State;
        }

        [Serializable]
        public struct InterfaceBwRetData
        {
            public string Guid;
            public string GwMac;
            public int Bandwidth;
        }

        [Serializable]
        public struct UsageLimitStruct
        {
            public string Guid;
            public string GwMac;
            public string AdapterName;
            public string NetworkName;
            public ulong UsageLimit;
            public uint Day;
            public ulong UsageUp;
            public ulong UsageDown;
        }

        [Serializable]
        public struct StatsSlice
        {
            public string Guid;
            public int Timestamp;
            public ulong BytesUp;
            public ulong BytesDown;
        }

        [Serializable]
        public struct dispatchApplicationExtended
        {
            public string appName;
            public int selectionMode;
            public string interfaceGuid;
            public int connectionResets;
            public ulong bytesUsed;
        }

        private static readonly object sync = new object();
        private static bool local, client, auto, latency, reliability, dnsOverride, startupResume, secureGrouping;
        private static DateTime localStart, clientStart;
        private static MetricBandwidthType bandwidthType;
        private static SelectionMethod selectionMethod;
        private static ulong dnsAddress;
        private static string dnsSelection = "auto";
        private static readonly Dictionary<string, InterfaceConfigRetData> states = new Dictionary<string, InterfaceConfigRetData>();
        private static readonly Dictionary<string, InterfaceBwRetData> bandwidths = new Dictionary<string, InterfaceBwRetData>();
        private static readonly Dictionary<string, UsageLimitStruct> usage = new Dictionary<string, UsageLimitStruct>();
        private static readonly Dictionary<string, dispatchApplicationExtended> apps = new Dictionary<string, dispatchApplicationExtended>();

        private static string Key(string guid, byte[] mac)
        {
            return guid.ToLowerInvariant() + "/" + string.Join(":", mac.Select(b => b.ToString("x2")));
        }

        private static T Get<T>(Dictionary<string, T> map, string key)
        {
            lock (sync)
            {
                T value;
                map.TryGetValue(key, out value);
                return value;
            }
        }

        private static void Set<T>(Dictionary<string, T> map, string key, T value)
        {
            lock (sync)
                map[key] = value;
        }

        private static T[] All<T>(Dictionary<string, T> map)
        {
            lock (sync)
                return map.Values.ToArray();
        }

        private static InterfaceData Adapter(string guid)
        {
            return NatControl.GetInterfaces().adapters.FirstOrDefault(a => string.Equals(a.Guid, guid, StringComparison.OrdinalIgnoreCase));
        }

        // Modes: enabling a mode starts it at once.
        public static bool IsDispatchingLocal() { return local || auto; }
        public static bool IsDispatchingClient() { return client; }
        public static bool ShouldDispatchLocal() { return local; }
        public static bool ShouldDispatchClient() { return client; }
        public static bool ShouldDispatchAuto() { return auto; }
        public static void EnableLocalAggregation() { if (!local) localStart = DateTime.UtcNow; local = true; }
        public static void DisableLocalAggregation() { local = false; }
        public static void EnableClientAggregation() { if (!client) clientStart = DateTime.UtcNow; client = true; }
        public static void DisableClientAggregation() { client = false; }
        public static void EnableAutoAggregation() { if (!auto) localStart = DateTime.UtcNow; auto = true; }
        public static void DisableAutoAggregation() { auto = false; }
        public static long GetLocalSecondsSinceStart() { return IsDispatchingLocal() ? (long)(DateTime.UtcNow - localStart).TotalSeconds : 0; }
        public static long GetClientSecondsSinceStart() { return client ? (long)(DateTime.UtcNow - clientStart).TotalSeconds : 0; }

        /// <summary>While dispatching: the adapters with internet whose usage limit is not reached.</summary>
        public static string[] GetActiveInterfaces()
        {
            if (!IsDispatchingLocal() && !IsDispatchingClient())
                return new string[0];
            return NatControl.GetInterfaces().adapters.Where(a => a.hasInternet && !LimitReached(a.Guid)).Select(a => a.Guid).ToArray();
        }

        private static bool LimitReached(string guid)
        {
            UsageLimitStruct u = UsageFor(guid);
            return u.UsageLimit != 0 && u.UsageUp + u.UsageDown >= u.UsageLimit;
        }

        public static uint GetMaxActiveAdapters() { return (uint)GetActiveInterfaces().Length; }

        /// <summary>Bytes a second over the active adapters: the user's figure, else the link speed.</summary>
        public static ulong GetMaxCombinedBandwidth()
        {
            ulong sum = 0;
            foreach (string guid in GetActiveInterfaces())
            {
                InterfaceBwRetData bw = All(bandwidths).FirstOrDefault(b => b.Guid == guid);
                long speed = Adapter(guid).Speed;
                sum += bw.Guid != null ? (ulong)bw.Bandwidth : speed > 0 ? (ulong)speed / 8 : 0;
            }
            return sum;
        }

        public static bool SetDispatchInterfaceState(string guid, byte[] mac, DispatchConfigState state)
        {
            Set(states, Key(guid, mac), new InterfaceConfigRetData { Guid = guid, GwMac = Key(guid, mac).Split('/')[1], State = state });
            return true;
        }

        public static DispatchConfigState GetDispatchInterfaceState(string guid, byte[] mac) { return Get(states, Key(guid, mac)).State; }
        public static InterfaceConfigRetData[] GetConfiguredInterfaces() { return All(states).Where(s => s.State != DispatchConfigState.DETECTED).ToArray(); }

        public static bool ClearDispatchInterfaceStates()
        {
            lock (sync)
                states.Clear();
            return true;
        }

        public static bool SetBandwidthMetric(string guid, byte[] mac, int bandwidth)
        {
            Set(bandwidths, Key(guid, mac), new InterfaceBwRetData { Guid = guid, GwMac = Key(guid, mac).Split('/')[1], Bandwidth = bandwidth });
            return true;
        }

        public static bool GetIsSetUserDefined(string guid, byte[] mac) { return Get(bandwidths, Key(guid, mac)).Guid != null; }
        public static double GetUserDefinedBandwidth(string guid, byte[] mac) { return Get(bandwidths, Key(guid, mac)).Bandwidth; }
        public static InterfaceBwRetData[] GetConfiguredBandwidthInterfaces() { return All(bandwidths); }

        public static void RetestBandwidth(string guid)
        {
            NatControl.Reread();
        }

        internal static UsageLimitStruct UsageFor(string guid)
        {
            return All(usage).FirstOrDefault(u => string.Equals(u.Guid, guid, StringComparison.OrdinalIgnoreCase));
        }

        private static void ChangeUsage(string guid, byte[] mac, Func<UsageLimitStruct, UsageLimitStruct> change)
        {
            lock (sync)
            {
                UsageLimitStruct u = Get(usage, Key(guid, mac));
                InterfaceData adapter = Adapter(guid);
                u.Guid = guid;
                u.GwMac = Key(guid, mac).Split('/')[1];
                u.AdapterName = adapter == null ? guid : adapter.Name;
                u.NetworkName = "";
                usage[Key(guid, mac)] = change(u);
            }
        }

        public static bool SetUserDefinedUsageLimit(string guid, byte[] mac, ulong limit, uint day)
        {
            ChangeUsage(guid, mac, u => { u.UsageLimit = limit; u.Day = day; return u; });
            return true;
        }

        public static UsageLimitStruct[] GetUserDefinedUsageLimits() { return All(usage); }
        public static void DispatchResetNetworkUsage(string guid, byte[] mac) { ChangeUsage(guid, mac, u => { u.UsageUp = 0; u.UsageDown = 0; return u; }); }
        public static void DispatchSetNetworkUsage(string guid, byte[] mac, ulong up, ulong down) { ChangeUsage(guid, mac, u => { u.UsageUp = up; u.UsageDown = down; return u; }); }

        public static bool GetMetricLatencyEnabled() { return latency; }
        public static void SetMetricLatencyEnabled(bool enabled) { latency = enabled; }
        public static bool GetMetricReliabilityEnabled() { return reliability; }
        public static void SetMetricReliabilityEnabled(bool enabled) { reliability = enabled; }
        public static MetricBandwidthType GetMetricBandwidthType() { return bandwidthType; }
        public static void SetMetricBandwidthType(MetricBandwidthType type) { bandwidthType = type; }
        public static SelectionMethod GetMetricSelectionMethod() { return selectionMethod; }
        public static void SetMetricSelectionMethod(SelectionMethod method) { selectionMethod = method; }

        /// <summary>No pings are sent here, so nothing has been measured.</summary>
        public static double GetLatency(string guid) { return 0; }
        public static double GetReliability(string guid) { return 0; }

        public static bool GetDnsServerOverride() { return dnsOverride; }
        public static void SetDnsServerOverride(bool enable) { dnsOverride = enable; }
        public static ulong GetDnsServerAddress() { return dnsAddress; }
        public static void SetDnsServerAddress(ulong address) { dnsAddress = address; }
        public static string GetDnsServerOverrideSelectionMethodString() { return dnsSelection; }
        public static void SetDnsServerOverrideSelectionMethod(string guidOrMode) { dnsSelection = guidOrMode; }

        /// <summary>Suggested when more than one adapter has internet.</summary>
        public static bool GetIsDnsServerOverrideSuggested() { return NatControl.GetInterfaces().adapters.Count(a => a.hasInternet) > 1; }

        public static bool GetStartupResume() { return startupResume; }
        public static void SetStartupResume(bool resume) { startupResume = resume; }
        public static bool GetSecureConnectionGrouping() { return secureGrouping; }
        public static void SetSecureConnectionGrouping(bool enable) { secureGrouping = enable; }

        public static void AddApplicationFilter(string appPath, int selectionMode, string interfaceGuid)
        {
            Set(apps, appPath.ToLowerInvariant(), new dispatchApplicationExtended { appName = appPath, selectionMode = selectionMode, interfaceGuid = interfaceGuid });
        }

        public static dispatchApplicationExtended[] GetDispatchApplicationData() { return All(apps); }

        private static void ChangeApp(string appPath, Func<dispatchApplicationExtended, dispatchApplicationExtended> change)
        {
            lock (sync)
            {
                dispatchApplicationExtended app;
                if (!apps.TryGetValue(appPath.ToLowerInvariant(), out app))
                    throw new ArgumentException("no rule for " + appPath);
                apps[appPath.ToLowerInvariant()] = change(app);
            }
        }

        public static void ResetApplicationConnections(string appPath) { ChangeApp(appPath, a => { a.connectionResets++; return a; }); }
        public static void ResetApplicationConnectionsOn(string appPath, string guid) { ChangeApp(appPath, a => { a.connectionResets++; return a; }); }
        public static void ResetApplicationUsage(string appPath) { ChangeApp(appPath, a => { a.bytesUsed = 0; return a; }); }
    }
}
