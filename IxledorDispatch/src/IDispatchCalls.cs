using System;
using Ixledor.NAT;
using Ixledor.NAT.Dispatch;
using Ixledor.NAT.Interfaces;

namespace Ixledor.Dispatch
{
    /// <summary>
    /// The remote-call surface that DispatchCalls serves to the tray program and the dashboard.
    /// </summary>
    public interface IDispatchCalls
    {
        Boolean IsDispatchingLocal();
        Boolean IsDispatchingClient();
        Boolean ShouldDispatchLocal();
        Boolean ShouldDispatchClient();
        Boolean ShouldDispatchAuto();
        /// <summary>
        /// Works as InterfaceProvider.GetAdapters builds it: when requestListIfNewerThan is at or
        /// past the driver list's timestamp, the reply has that timestamp and null adapters. For
        /// example, with a list read at 1000, passing 1000 gives only the timestamp and passing 999
        /// gives the full list. So a caller keeps the last timestamp and passes it back, and passes
        /// 0 to be sure of a list.
        /// </summary>
        TimestampedInterfaceData GetAdapters(int requestListIfNewerThan);
        Boolean GetTrackingInfo();
        string[] GetAdaptersActive();
        DispatchControl.InterfaceConfigRetData[] GetAdaptersConfigured();
        DispatchControl.StatsSlice[] GetAdapterStats(Int32 statsNewerThan);
        DispatchControl.InterfaceBwRetData[] GetAdaptersBwConfigured();
        DispatchControl.UsageLimitStruct[] GetUserDefinedUsageLimits();
        String EnableClientAggregation();
        String DisableClientAggregation();
        String EnableLocalAggregation();
        String DisableLocalAggregation();
        String EnableAutoAggregation();
        String DisableAutoAggregation();
        /// <summary>
        /// Per-adapter calls name an adapter by its guid together with a gateway MAC string, in the
        /// colon-separated hex form of a GetAdapters entry's GwMac, which InterfaceProvider parses
        /// into six bytes.
        /// </summary>
        Boolean SetDispatchInterfaceState(string guid, string gwmac, DispatchControl.DispatchConfigState state);
        Boolean ClearDispatchInterfaceState();
        Boolean GetMetricLatencyEnabled();
        void SetMetricLatencyEnabled(Boolean enabled);
        Boolean GetMetricReliabilityEnabled();
        void SetMetricReliabilityEnabled(Boolean enabled);
        /// <summary>
        /// Analytics reports: the overload without value sends no number with the event.
        /// </summary>
        void reportDispatchEvent(string strFeature, string strEvent, int value);
        void reportDispatchEvent(string strFeature, string strEvent);
        void reportDispatchPage(string strPath, string strFeature, string strEvent);
        void reportDispatchPagePath(string strPath);
        DispatchControl.MetricBandwidthType GetMetricBandwidthType();
        void SetMetricBandwidthType(DispatchControl.MetricBandwidthType type);
        DispatchControl.SelectionMethod GetMetricSelectionMethod();
        void SetMetricSelectionMethod(DispatchControl.SelectionMethod method);
        MetricSettings GetAllMetricSettings();
        double GetLatency(string guid);
        double GetReliability(string guid);
        DispatchControl.DispatchConfigState GetDispatchInterfaceState(String guid, string gwmac);
        DispatchInfo GetAllDispatchInfo();
        Boolean SetBandwidthMetric(string guid, string gwmac, int bandwidth);
        Boolean GetIsSetUserDefined(string guid, string gwmac);
        int GetUserDefinedBandwidth(string guid, string gwmac);
        void RetestBandwidth(string adapterGuid);
        void SetDnsServerOverride(Boolean enable);
        Boolean GetDnsServerOverride();
        void SetDnsServerAddress(string ipAddress);
        string GetDnsServerAddress();
        void SetDnsServerOverrideSelectionMethod(string interfaceGuidOrMode);
        string GetDnsServerOverrideSelectionMethod();
        bool SetUserDefinedUsageLimit(string guid, string gwmac, Int32 value, Int32 day);
        void ResetNetworkUsage(string guid, string gwmac);
        void SetNetworkUsage(string guid, string gwmac, int usageUp, int usageDown);
        DispatchControl.dispatchApplicationExtended[] GetDispatchApplicationData();
        void AddApplicationFilter(string appPath, DispatchControl.PathSelector selectionMode, string interfaceGuid);
        void ResetApplicationConnections(string appPath);
        void ResetApplicationConnectionsOn(string appPath, string interfaceGuid);
        void ResetApplicationUsage(string appPath);
        Stats.InterfaceData[] StatsGetInterfaceList();
        /// <summary>
        /// Returns the application rules and the interface list together in one DispatchAppInfo, so
        /// the caller makes one remote call instead of two.
        /// </summary>
        DispatchAppInfo GetDispatchApplicationInfoAll();
        String LicenseState();
        Boolean LicenseAllow(Int32 feature);
        int[] LicenseGetAllowed();
        void BreakSocketsOnGuid(String guid);
        UInt32 GetMaxNumAdapters();
        UInt64 GetMaxCombinedBandwidth();
        Boolean StartupResume();
        void SetStartupResume(Boolean resume);
        void SetSecureConnectionGrouping(Boolean enable);
        Boolean GetSecureConnectionGrouping();
    }

    /// <summary>
    /// The type a caller asks Proxy.GetProxyFor for to reach DispatchCalls.
    /// </summary>
    public interface IDispatchCallsProxy : IDispatchCalls
    {
    }
}
