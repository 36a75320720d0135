using System;
using System.Collections.Generic;

using log4net;

using Ixledor.Library;
using Ixledor.Licensing;
using Ixledor.Plugin.Comms;
using Ixledor.NAT;
using Ixledor.NAT.Dispatch;
using Ixledor.NAT.Interfaces;
using Ixledor.SettingsRepository;
using Ixledor.Dispatch.Licensing;

namespace Ixledor.Dispatch
{
    /// <summary>
    /// Remote-call surface for bonding control. Every setter that changes persisted state calls
    /// Settings.SaveNow only after the change is made, and licence-gated calls check the feature
    /// first so a refused call changes nothing and saves nothing.
    /// </summary>
    public class DispatchCalls : Ixledor.Plugin.Comms.XmlrpcCommsHandler, IDispatchCalls
    {
        static readonly ILog log = LogManager.GetLogger(typeof (DispatchCalls));
        /// <summary>
        /// Returned as the result string of the Enable calls; an empty string means success, so
        /// callers must treat any non-empty value as a refusal.
        /// </summary>
        private static string DISPATCH_NOT_ALLOWED = "Dispatch feature is not allowed.  Check your Dispatch licensing.";
        /// <summary>
        /// Returned by EnableLocalAggregation when automatic mode is set, not when client mode is
        /// set, despite the wording.
        /// </summary>
        private static string DISPATCH_CLIENT_ON = "Local Dispatching Attempted while Client Dispatching";
        private static string DISPATCH_LOCAL_ON = "Client Dispatching Attempted while Local Dispatching";

        /// <summary>
        /// Feature ids passed to DispatchLicense.allow; they must match the numbers the licence
        /// reports through LicenseGetAllowed.
        /// </summary>
        private const int FEATURE_LOCAL_DISPATCHING = 2;
        private const int FEATURE_CLIENT_DISPATCHING = 3;
        private const int FEATURE_AUTO_DISPATCHING = 4;
        private const int FEATURE_PINGING = 5;
        private const int FEATURE_NETWORK_USAGE = 6;
        private const int FEATURE_APP_DISPATCHING = 7;
        private const int FEATURE_INTELLIGENCE_DISPATCHING = 8;
        private const int FEATURE_ADVANCED_DNS = 9;
        private const int FEATURE_SHOW_BANDWIDTH = 10;

        public override string Name
        {
            get { return "DispatchCalls"; }
        }

        public override string Description
        {
            get { return "Provides access to Ixledor driver, handling requests like setting dispatching mode for client and local computers"; }
        }

        public DispatchCalls()
        {
        }

        #region Control Calls

        /// <summary>
        /// Determine if DispatchMethodLocal is running.
        /// </summary>
        /// <returns>true if running, false otherwise.</returns>
        public Boolean IsDispatchingLocal()
        {
            return DispatchControl.IsDispatchingLocal();
        }

        /// <summary>
        /// Determine if DispatchMethodServer is running.
        /// </summary>
        /// <returns>true if running, false otherwise.</returns>
        public Boolean IsDispatchingClient()
        {
            return DispatchControl.IsDispatchingClient();
        }

        /// <summary>
        /// Determine if DispatchMethodLocal is going to be started.
        /// </summary>
        /// <returns>true if running, false otherwise.</returns>
        public Boolean ShouldDispatchLocal()
        {
            return DispatchControl.ShouldDispatchLocal();
        }

        /// <summary>
        /// Determine if DispatchMethodServer is going to be started.
        /// </summary>
        /// <returns>true if running, false otherwise.</returns>
        public Boolean ShouldDispatchClient()
        {
            return DispatchControl.ShouldDispatchClient();
        }

        /// <summary>
        /// Determine if DispatchMethodAuto is going to be started.
        /// </summary>
        /// <returns>true if running, false otherwise.</returns>
        public Boolean ShouldDispatchAuto()
        {
            return DispatchControl.ShouldDispatchAuto();
        }

        /// <summary>
        /// Gets the list of adapters detected by Ixledor and extra data.
        /// </summary>
        /// <returns>
        /// Array of <see cref="Ixledor.NAT.Interfaces.TimestampedInterfaceData" /> containing the list of adapters, 
        /// and/or adapters and the timestamp and version of the list following some restrictions on the parameters.</returns>
        public TimestampedInterfaceData GetAdapters(int requestListIfNewerThan)
        {
            // The caller passes a timestamp so the provider can decide whether to send the full
            // list or only the timestamp and version.
            return InterfaceProvider.INST.GetAdapters(requestListIfNewerThan);
        }



        /// <summary>
        /// Gets whether tracking is enabled; always true.
        /// </summary>
        public Boolean GetTrackingInfo()
        {
            return true;
        }

        /// <summary>
        /// Gets the guids of all the active interfaces.
        /// </summary>
        public string[] GetAdaptersActive()
        {
            return DispatchControl.GetActiveInterfaces();
        }

        /// <summary>
        /// Gets the guids of all the configured nics.
        /// </summary>
        public DispatchControl.InterfaceConfigRetData[] GetAdaptersConfigured()
        {
            return DispatchControl.GetConfiguredInterfaces();
        }

        /// <summary>
        /// Get the status of all GUI interfaces.
        /// </summary>
        /// <param name="statsNewerThan">timestamp for what stats are new enough, if startup counter equal to inclOlderThanLastStartup</param>
        public DispatchControl.StatsSlice[] GetAdapterStats(Int32 statsNewerThan)
        {
            return PluginManager.GetStatsProvider().Get(statsNewerThan);
        }

        /// <summary>
        /// Gets the guids of the user defined bandwidth interfaces.
        /// </summary>
        public DispatchControl.InterfaceBwRetData[] GetAdaptersBwConfigured()
        {
            return DispatchControl.GetConfiguredBandwidthInterfaces();
        }

        /// <summary>
        /// Get Confgured usage limits
        /// </summary>
        public DispatchControl.UsageLimitStruct[] GetUserDefinedUsageLimits()
        {
            return DispatchControl.GetUserDefinedUsageLimits();
        }

        /// <summary>
        /// Enables dispatching to a client over the local network.
        /// </summary>
        /// <returns>Returns an error if any or an empty string</returns>
        public String EnableClientAggregation()
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_CLIENT_DISPATCHING))
                return DISPATCH_NOT_ALLOWED;
            // Client mode is refused while auto is set, as local mode is.
            if (DispatchControl.ShouldDispatchAuto())
                return DISPATCH_LOCAL_ON;
            DispatchControl.EnableClientAggregation();
            Settings.SaveNow();

            return string.Empty;
        }

        /// <summary>
        /// Disables dispatching to a client.
        /// </summary>
        public String DisableClientAggregation()
        {
            DispatchControl.DisableClientAggregation();
            Settings.SaveNow();
			return string.Empty;
        }

        /// <summary>
        /// Enables sharing your internet with another client on your network.
        /// </summary>
        /// <returns>Returns an error if any or an empty string</returns>
        public String EnableLocalAggregation()
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_LOCAL_DISPATCHING))
                return DISPATCH_NOT_ALLOWED;
            // Local mode is refused while auto is set, because auto picks between local and client
            // on its own.
            if (DispatchControl.ShouldDispatchAuto())
                return DISPATCH_CLIENT_ON;
            DispatchControl.EnableLocalAggregation();
            Settings.SaveNow();

            return string.Empty;
        }

        /// <summary>
        /// Disables sharing your internet with another client.
        /// </summary>
        public String DisableLocalAggregation()
        {
            // Local mode cannot be turned off by hand while auto is set; DisableAutoAggregation
            // has to run first.
            if (DispatchControl.ShouldDispatchAuto())
                return DISPATCH_LOCAL_ON;
            DispatchControl.DisableLocalAggregation();
            Settings.SaveNow();
			return string.Empty;
        }

        /// <summary>
        /// Enables automatically choosing whether to start dispatching client or local.
        /// </summary>
        /// <returns>Returns an error if any or an empty string</returns>
        public String EnableAutoAggregation()
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_AUTO_DISPATCHING))
                return DISPATCH_NOT_ALLOWED;

            // Both manual modes are switched off before auto is enabled, so auto never starts
            // while a manual mode is still set.
            DispatchControl.DisableClientAggregation();
            DispatchControl.DisableLocalAggregation();
            DispatchControl.EnableAutoAggregation();
            Settings.SaveNow();

            return string.Empty;
        }

        /// <summary>
        /// Stops automatically choosing whether to start dispatching client or local.
        /// </summary>
        public String DisableAutoAggregation()
        {
            DispatchControl.DisableAutoAggregation();
            Settings.SaveNow();
			return string.Empty;
        }

        /// <summary>
        /// Turn on and off adapters and override gateway pinging
        /// </summary>
        public Boolean SetDispatchInterfaceState(string guid, string gwmac, DispatchControl.DispatchConfigState state)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_PINGING))
                return false;

            // The gateway MAC must be six colon-separated hex octets, for example
            // "00:1a:2b:3c:4d:5e". Fewer parts throw IndexOutOfRangeException, and a bad octet
            // throws FormatException or OverflowException. Extra parts are ignored. The same
            // parsing is repeated in every method that takes gwmac.
            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = Byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            // USER_SELECTED is stored as DISPATCH, so a caller can never store USER_SELECTED
            // through this call.
            Boolean ret = DispatchControl.SetDispatchInterfaceState(guid, mac, state == DispatchControl.DispatchConfigState.USER_SELECTED ? DispatchControl.DispatchConfigState.DISPATCH : state);
            // Settings are saved only when the driver accepted the change.
            if (ret)
                Settings.SaveNow();
            return ret;
        }

        /// <summary>
        /// Clears the state flags on the adapters
        /// </summary>
        public Boolean ClearDispatchInterfaceState()
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_PINGING))
                return false;

            Boolean ret = DispatchControl.ClearDispatchInterfaceStates();
            if (ret)
                Settings.SaveNow();
            return ret;
        }
        #endregion

        #region Metric Getters and Setters

        /// <summary>
        /// Gets whether or not to take latency into account using adapter selection algorithms
        /// </summary>
        /// <returns>
        /// 1 if on, 0 if off</returns>
        public  Boolean GetMetricLatencyEnabled() {
            return DispatchControl.GetMetricLatencyEnabled();
        }

        /// <summary>
        /// Sets whether or not to take latency into account using adapter selection algorithms
        /// </summary>
        /// <param name="enabled">
        /// 1 for on, 0 for off</param>
        public  void SetMetricLatencyEnabled(Boolean enabled) {
            if (!DispatchLicense.getInstance().allow(FEATURE_INTELLIGENCE_DISPATCHING))
                return;
            log.Debug("enabling latency metric");
            DispatchControl.SetMetricLatencyEnabled(enabled);
            Settings.SaveNow();
        }

        /// <summary>
        /// Gets whether or not to take reliability into account using adapter selection alogrithms
        /// </summary>
        /// <returns>
        /// 1 if on, 0 if off</returns>
        public  Boolean GetMetricReliabilityEnabled() {
            return DispatchControl.GetMetricReliabilityEnabled();
        }

        /// <summary>
        /// Sets whether or not to take reliability into account using adapter selection algorithms
        /// </summary>
        /// <param name="enabled">
        /// 1 for on, 0 for off</param>
        public  void SetMetricReliabilityEnabled(Boolean enabled) {
            if (!DispatchLicense.getInstance().allow(FEATURE_INTELLIGENCE_DISPATCHING))
                return;
            DispatchControl.SetMetricReliabilityEnabled(enabled);
            Settings.SaveNow();
        }

        /// <summary>
        /// Report event with optional value to Google Analytics
        /// </summary>
        public void reportDispatchEvent(string strFeature, string strEvent, int value)
        {
            Analytics.Reporter reporter = Ixledor.Analytics.Reporter.GetDefaultReporter();
            reporter.ReportDispatchEvent(strFeature, strEvent, value);
        }
        /// <summary>
        /// Report event to Google Analytics
        /// </summary>
        public void reportDispatchEvent(string strFeature, string strEvent)
        {
            Analytics.Reporter reporter = Ixledor.Analytics.Reporter.GetDefaultReporter();
            reporter.ReportDispatchEvent(strFeature, strEvent, null);
        }
        /// <summary>
        /// Report page view to Google Analytics
        /// </summary>
        public void reportDispatchPage(string strPath, string strFeature, string strEvent)
        {
            Analytics.Reporter reporter = Ixledor.Analytics.Reporter.GetDefaultReporter();
            reporter.ReportDispatchPage(strPath, strFeature, strEvent);
        }
        /// <summary>
        /// Report path view to Google Analytics
        /// </summary>
        public void reportDispatchPagePath(string strPath)
        {
            Analytics.Reporter reporter = Ixledor.Analytics.Reporter.GetDefaultReporter();
            reporter.ReportDispatchPage(strPath);
        }

        /// <summary>
        /// Returns which method we currently believe we are using for bandwidth detection
        /// </summary>
        public DispatchControl.MetricBandwidthType GetMetricBandwidthType() {
            return DispatchControl.GetMetricBandwidthType();
        }

        /// <summary>
        /// Sets the bandwidth detection type
        /// </summary>
        public void SetMetricBandwidthType(DispatchControl.MetricBandwidthType type) {
            if (!DispatchLicense.getInstance().allow(FEATURE_INTELLIGENCE_DISPATCHING))
                return;

            DispatchControl.SetMetricBandwidthType(type);
            Settings.SaveNow();
        }

        /// <summary>
        /// Returns the adapter selection method
        /// </summary>
        public DispatchControl.SelectionMethod GetMetricSelectionMethod() {
            return DispatchControl.GetMetricSelectionMethod();
        }

        /// <summary>
        /// Sets the adapter selection method
        /// </summary>
        public void SetMetricSelectionMethod(DispatchControl.SelectionMethod method) {
            if (!DispatchLicense.getInstance().allow(FEATURE_INTELLIGENCE_DISPATCHING))
                return;
            DispatchControl.SetMetricSelectionMethod(method);
            Settings.SaveNow();
        }
        #endregion

        #region Misc.

        /// <summary>
        /// One round trip for the settings page. The values are read one by one, not as a single
        /// snapshot.
        /// </summary>
        public MetricSettings GetAllMetricSettings()
        {
            MetricSettings results = new MetricSettings();
            results.metricLatencyEnabled = GetMetricLatencyEnabled();
            results.metricReliabilityEnabled = GetMetricReliabilityEnabled();
            results.metricBandwidthType = GetMetricBandwidthType();
            results.metricSelectionMethod = GetMetricSelectionMethod();
            results.DnsOverrideEnabled = GetDnsServerOverride();
            results.DnsOverrideAddress = GetDnsServerAddress();
            results.DnsOverrideSelectionMethod = GetDnsServerOverrideSelectionMethod();
            results.SecureConnectionGrouping = GetSecureConnectionGrouping();
            results.ShouldDispatchAuto = ShouldDispatchAuto();

            return results;
        }

        /// <summary>
        /// Gets the latency measured for a given guid
        /// </summary>
        /// <returns>milliseconds latency</returns>
        public double GetLatency(string guid) {
            return DispatchControl.GetLatency(guid);
        }

        /// <summary>
        /// Gets the reliability measured for a given guid
        /// </summary>
        /// <returns>percent reliable pings in the last 30 seconds</returns>
        public double GetReliability(string guid) {
            return DispatchControl.GetReliability(guid);
        }

        /// <summary>
        /// Check to see if the adapter has had it's dispatch state altered.
        /// </summary>
        /// <returns>The state of the adapter: USER_SELECTED, DISPATCH or DETECTED.</returns>
        public DispatchControl.DispatchConfigState GetDispatchInterfaceState(String guid, string gwmac)
        {
            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = Byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            return DispatchControl.GetDispatchInterfaceState(guid, mac);
        }

        #endregion

        #region Custom Application Bandwidth Calls
        /// <summary>
        /// Collect all dispatch state and license information
        /// </summary>
        /// <returns>Dispatch state and license information</returns>
        public DispatchInfo GetAllDispatchInfo() {
            // The inner catch still returns a partly filled object: fields read before the failure
            // are set and the rest keep their defaults. The outer catch only covers building the
            // object, and then the result is null.
            try
            {
                DispatchInfo all = new DispatchInfo();
                try
                {
                    all.IsTrackingEnabled = GetTrackingInfo();
                    all.IsDispatchingClient = IsDispatchingClient();
                    all.IsDispatchingLocal = IsDispatchingLocal();
                    all.ShouldDispatchClient = ShouldDispatchClient();
                    all.ShouldDispatchLocal = ShouldDispatchLocal();
                    all.ShouldDispatchAuto = ShouldDispatchAuto();
                    all.LicenseState = LicenseState();
                    all.Allowed = LicenseGetAllowed();
                    all.usageLimits = GetUserDefinedUsageLimits();
                    all.userDefinedBandwidth = GetAdaptersBwConfigured();
                    // Override is recommended only while it is off and the driver suggests it.
                    all.DnsOverrideRecommended = !GetDnsServerOverride() && DispatchControl.GetIsDnsServerOverrideSuggested();

                    all.ClientSecondsSinceStart = DispatchControl.GetClientSecondsSinceStart();
                    all.LocalSecondsSinceStart = DispatchControl.GetLocalSecondsSinceStart();
                    // A missing or non-numeric AutoOffLimit setting leaves the limit at 0, because
                    // TryParse writes 0 on failure.
                    UInt32 limit = 0;
                    UInt32.TryParse(Controller.Instance.Get("Dispatch", "AutoOffLimit"), out limit);
                    all.AutoOffLimit = limit;
                }
                catch (Exception exc)
                {
                    log.Error("Error GetAllDispatchInfo", exc);
                }

                return all;
            }
            catch (Exception exc)
            {
                log.Error("Error GetAllDispatchInfo", exc);
            }
            return null;
        }

        /// <summary>
        /// Set the bandwidth using the Web
        /// </summary>
        /// <param name="guid">GUID of the adapter</param>
        /// <param name="bandwidth">New bandwidth to set</param>
        public Boolean SetBandwidthMetric(string guid, string gwmac, int bandwidth) {
            if (!DispatchLicense.getInstance().allow(FEATURE_SHOW_BANDWIDTH))
                return false;
            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = Byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            log.Debug("Setting " + guid + " to bandwidth: " + bandwidth);
            Boolean ret = DispatchControl.SetBandwidthMetric(guid, mac, bandwidth);
            if (ret)
                Settings.SaveNow();
           
            return ret;
        }

        /// <summary>
        /// Gets whether or not a user defined bandwidth is set on that adapter
        /// </summary>
        /// <param name="guid">GUID of the adapter</param>
        public Boolean GetIsSetUserDefined(string guid, string gwmac)
        {
            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = Byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            Boolean ret = DispatchControl.GetIsSetUserDefined(guid, mac);
            log.Debug("GetIsSetUserDefined: Guid: " + guid + ", Detected: " + ret);
            return ret;
        }

        /// <summary>
        /// Gets the user defined bandwidth for this adapter
        /// </summary>
        /// <param name="guid">GUID of the adapter</param>
        public int GetUserDefinedBandwidth(string guid, string gwmac)
        {
            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = Byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            double ret = DispatchControl.GetUserDefinedBandwidth(guid, mac);
            log.Debug("GetUserDefinedBandwidth: Guid: " + guid + ", Got User Defined: " + ret);
            // The double is truncated toward zero, so 1500.9 becomes 1500.
            return (int)ret;
        }

        /// <summary>
        /// Starts a check to see what the current bandwidth is for an adapter
        /// </summary>
        public void RetestBandwidth(string adapterGuid) {
            DispatchControl.RetestBandwidth(adapterGuid);
        }

        /// <summary>
        /// Sets dns server override for dispatching
        /// </summary>
        /// <param name="enable">true to override the dns server</param>
        public void SetDnsServerOverride(Boolean enable)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_ADVANCED_DNS))
                return;

            DispatchControl.SetDnsServerOverride(enable);
            Settings.SaveNow();
        }

        /// <summary>
        /// Gets the dns server override for dispatching
        /// </summary>
        public Boolean GetDnsServerOverride()
        {
            return DispatchControl.GetDnsServerOverride();
        }

        public void SetDnsServerAddress(string ipAddress) {
            if (!DispatchLicense.getInstance().allow(FEATURE_ADVANCED_DNS))
                return;

            // The address is converted to the driver's numeric form before it is stored;
            // GetDnsServerAddress converts it back to a string.
            DispatchControl.SetDnsServerAddress(IpFunctions.IpStringToUlong(ipAddress));
            Settings.SaveNow();
        }

        public string GetDnsServerAddress() {
            return IpFunctions.UlongToIpString(DispatchControl.GetDnsServerAddress());
        }

        public void SetDnsServerOverrideSelectionMethod(string interfaceGuidOrMode)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_ADVANCED_DNS))
                return;

            DispatchControl.SetDnsServerOverrideSelectionMethod(interfaceGuidOrMode);
            Settings.SaveNow();
        }

        public string GetDnsServerOverrideSelectionMethod()
        {
            return DispatchControl.GetDnsServerOverrideSelectionMethodString();
        }

        /// <summary>
        /// Set User Defined daily usage limits
        /// </summary>
        /// <param name="guid">GUID of the adapter</param>
        /// <param name="gwmac">MAC of gateway</param>
        /// <param name="value">Value in KB</param>
        /// <param name="day">Day</param>
        public bool SetUserDefinedUsageLimit(string guid, string gwmac, Int32 value, Int32 day)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_NETWORK_USAGE))
                return false;
            // KB to bytes: 5000 KB becomes 5,120,000 bytes. A negative value cast to ulong wraps
            // round to a very large number.
            ulong value64 = ((ulong)value) * 1024;
            // A negative day wraps round to a large uint.
            uint day32 = (uint)day;

            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            log.Debug("Setting " + guid + " to usage limit: " + value64);
            // Unlike the other setters, this one does not call Settings.SaveNow.
            bool ret = DispatchControl.SetUserDefinedUsageLimit(guid, mac, value64, day32);

            return ret;
        }


        /// <summary>
        /// Reset Usage count for interface, back to first status where we're probing for new daily limits
        /// </summary>
        /// <param name="guid">GUID of interface</param>
        /// <param name="gwmac">MAC of gateway</param>
        public void ResetNetworkUsage(string guid, string gwmac)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_NETWORK_USAGE))
                return;

            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            log.Debug("RESETTING USAGE FOR: " + guid);
            // Settings are not saved here.
            DispatchControl.DispatchResetNetworkUsage(guid, mac);
        }

        /// <summary>
        /// Sets the network usage to a specific value, so Ixledor will start counting at this amount
        /// It will count up to a usage limit set by the user
        /// </summary>
        /// <param name="guid">GUID of interface</param>
        /// <param name="gwmac">MAC of gateway</param>
        /// <param name="usageUp">Uploaded, in KB</param>
        /// <param name="usageDown">Downloaded, in KB</param>
        public void SetNetworkUsage(string guid, string gwmac, int usageUp, int usageDown)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_NETWORK_USAGE))
                return;

            // KB to bytes, done in ulong so large KB counts do not overflow: 2,000,000 KB becomes
            // 2,048,000,000 bytes.
            ulong usageUp64 = ((ulong)usageUp) * 1024;
            ulong usageDown64 = ((ulong)usageDown) * 1024;

            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            log.Debug("Setting usage" + guid + " and (" + usageUp64 + "+" + usageDown64);
            // Settings are not saved here.
            DispatchControl.DispatchSetNetworkUsage(guid, mac, usageUp64, usageDown64);
        }
        #endregion

        #region Dispatch Applications Options


        public DispatchControl.dispatchApplicationExtended[] GetDispatchApplicationData()
        {
            DispatchControl.dispatchApplicationExtended[] data = DispatchControl.GetDispatchApplicationData();
            // filter out data from installed Ixledor
            string installDir = Directories.Install(BuildVersion.ProductTag).ToLower();
            List<DispatchControl.dispatchApplicationExtended> ret = new List<DispatchControl.dispatchApplicationExtended>();
            foreach (DispatchControl.dispatchApplicationExtended entry in data)
            {
                // Only applications outside the install directory are returned.
                if (!entry.appName.ToLower().StartsWith(installDir))
                {
                    ret.Add(entry);
                }
            }
            return ret.ToArray();
        }

        public void AddApplicationFilter(string appPath, DispatchControl.PathSelector selectionMode, string interfaceGuid)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_APP_DISPATCHING))
                return;
            string installDir = Directories.Install(BuildVersion.ProductTag).ToLower();
            // Rules are never added for executables inside the install directory.
            if (!appPath.ToLower().StartsWith(installDir))
            {
                DispatchControl.AddApplicationFilter(appPath, (int)selectionMode, interfaceGuid);
                // Existing connections are reset so that the new rule applies to them. Connect-all
                // and pinned reset everywhere, pinned-to-interface resets only that adapter, and
                // excluded resets every active adapter except the one given.
                if (selectionMode == DispatchControl.PathSelector.PS_CONNECT_ALL || selectionMode == DispatchControl.PathSelector.PS_PINNED)
                {
                    ResetApplicationConnections(appPath);
                }
                else if (selectionMode == DispatchControl.PathSelector.PS_PINNED_TO_IFACE)
                {
                    ResetApplicationConnectionsOn(appPath, interfaceGuid);
                }
                else if (selectionMode == DispatchControl.PathSelector.PS_EXCLUDED)
                {
                    String[] actAdapters = GetAdaptersActive();
                    foreach(string ada in actAdapters)
                    {
                        // The GUID comparison goes through Comparators instead of plain string
                        // equality.
                        if (!Comparators.CompareGuidStrings(ada,interfaceGuid))
                        {
                            ResetApplicationConnectionsOn(appPath, ada);
                        }
                    }
                }
            }
        }

        public void ResetApplicationConnections(string appPath)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_APP_DISPATCHING))
                return;

            string installDir = Directories.Install(BuildVersion.ProductTag).ToLower();
            if (!appPath.ToLower().StartsWith(installDir))
            {
                try
                {
                    DispatchControl.ResetApplicationConnections(appPath);
                }
                catch (Exception exc)
                {
                    // Reset failures are logged and swallowed, so the remote caller never sees
                    // them.
                    log.Error(exc);
                }
            }
        }

        public void ResetApplicationConnectionsOn(string appPath, string interfaceGuid)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_APP_DISPATCHING))
                return;

            string installDir = Directories.Install(BuildVersion.ProductTag).ToLower();
            if (!appPath.ToLower().StartsWith(installDir))
            {
                try
                {
                    DispatchControl.ResetApplicationConnectionsOn(appPath, interfaceGuid);
                }
                catch (Exception exc)
                {
                    log.Error(exc);
                }
            }
        }

        public void ResetApplicationUsage(string appPath)
        {
            if (!DispatchLicense.getInstance().allow(FEATURE_APP_DISPATCHING))
                return;

            string installDir = Directories.Install(BuildVersion.ProductTag).ToLower();
            if (!appPath.ToLower().StartsWith(installDir))
            {
                try
                {
                    DispatchControl.ResetApplicationUsage(appPath);
                }
                catch (Exception exc)
                {
                    log.Error(exc);
                }
            }
        }

        #endregion

        #region Dispatch Application Stats

        public Stats.InterfaceData[] StatsGetInterfaceList()
        {
            return Stats.GetInterfaceList();
        }

        public DispatchAppInfo GetDispatchApplicationInfoAll()
        {
            DispatchAppInfo all = new DispatchAppInfo();

            all.appData = GetDispatchApplicationData();
            all.interfaceData = StatsGetInterfaceList();
            
            return all;
        }

        #endregion

        #region License
        public String LicenseState()
        {
            return DispatchLicense.getInstance().getReleaseName();
        }

        public Boolean LicenseAllow(Int32 feature)
        {
            return DispatchLicense.getInstance().allow(feature);
        }

        public int[] LicenseGetAllowed()
        {
            return DispatchLicense.getInstance().getAllowed();
        }
        #endregion

        /// <summary>
        /// Break sockets on this adapter, default computers require renewing of connection, will continue with codes that have built-in protection
        /// </summary>
        /// <param name="guid">adapter guid</param>
        public void BreakSocketsOnGuid(String guid)
        {
            NatControl.BreakSocketsOnGuid(guid);
        }

        /// <summary>
        /// Gets the max number of adapters that can be active in dispatching. (Used in GUI)
        /// </summary>
        public UInt32 GetMaxNumAdapters()
        {
            return DispatchControl.GetMaxActiveAdapters();
        }

        /// <summary>
        /// Gets the max number of bits that can be dispatched. (Used in GUI)
        /// </summary>
        public UInt64 GetMaxCombinedBandwidth()
        {
            return DispatchControl.GetMaxCombinedBandwidth();
        }

        /// <summary>
        /// Gets whether or not the user wants to resume dispatch on startup
        /// </summary>
        public Boolean StartupResume()
        {
            return DispatchControl.GetStartupResume();
        }

        /// <summary>
        /// Sets whether or not the user wants to resume dispatch on startup
        /// </summary>
        public void SetStartupResume(Boolean resume)
        {
            DispatchControl.SetStartupResume(resume);
            Settings.SaveNow();
        }

        public void SetSecureConnectionGrouping(Boolean enable)
        {
            DispatchControl.SetSecureConnectionGrouping(enable);
            Settings.SaveNow();
        }

        public Boolean GetSecureConnectionGrouping()
        {
            return DispatchControl.GetSecureConnectionGrouping();
        }
    }

    /// <summary>
    /// Data returned by GetAllDispatchInfo. If filling it fails partway, some fields keep their
    /// defaults.
    /// </summary>
    [Serializable]
    public class DispatchInfo
    {
        public Boolean IsDispatchingLocal;
        public long LocalSecondsSinceStart;
        public Boolean ShouldDispatchLocal;

        public Boolean IsTrackingEnabled;

        public Boolean IsDispatchingClient;
        public long ClientSecondsSinceStart;
        public Boolean ShouldDispatchClient;
        public Boolean ShouldDispatchAuto;

        //license info
        public String LicenseState;
        public int[] Allowed;
        public DispatchControl.UsageLimitStruct[] usageLimits;
        public DispatchControl.InterfaceBwRetData[] userDefinedBandwidth;

        public Boolean DnsOverrideRecommended;

        public UInt32 AutoOffLimit;
    }

    /// <summary>
    /// InterfaceData plus dispatch flags. A new instance starts inactive and DETECTED.
    /// </summary>
    [Serializable]
    public class DispatchInterfaceData : InterfaceData
    {
        private bool _dispatchActive;
        private DispatchControl.DispatchConfigState _dispatchConfigState;

        public DispatchInterfaceData()
            : base()
        {
            DispatchActive = false;
            DispatchConfigState = DispatchControl.DispatchConfigState.DETECTED;
        }

        /// <summary>
        /// Gets/sets whether or not this is UI Dispatch Active.
        /// </summary>
        public bool DispatchActive
        {
            get { return _dispatchActive; }
            set { _dispatchActive = value; }
        }

        /// <summary>
        /// Gets/sets the dispatch configuration state.
        /// </summary>
        public DispatchControl.DispatchConfigState DispatchConfigState
        {
            get { return _dispatchConfigState; }
            set { _dispatchConfigState = value; }
        }

        /// <summary>
        /// Copies the base fields one by one. A field added to InterfaceData is not carried over
        /// unless it is listed here.
        /// </summary>
        public static DispatchInterfaceData FromBase(InterfaceData id)
        {
            DispatchInterfaceData dat = new DispatchInterfaceData();
            dat.Name = id.Name;
            dat.Guid = id.Guid;
            dat.Index = id.Index;
            dat.Mac = id.Mac;
            dat.GwMac = id.GwMac;
            dat.Ip = id.Ip;
            dat.IpMask = id.IpMask;
            dat.Type = id.Type;
            dat.Speed = id.Speed;
            dat.hasInternet = id.hasInternet;
            dat.State = id.State;
            dat.ExtraData = id.ExtraData;
            return dat;
        }
    }

    public class DispatchWebServer : FileHandler
    {
        /// <summary>
        /// Serves files from the dispatch/webpage folder under the plugins directory.
        /// </summary>
        public DispatchWebServer() : base(Ixledor.Library.Directories.Plugins(BuildVersion.ProductTag) + @"dispatch/webpage")
        {
        }
        #region IPluginBase Members

        public override string Name
        {
            get { return "dispatch_web_content"; }
        }

        public override string Description
        {
            get { return "Starts Local Web Server With Ixledor Web Interface"; }
        }
        #endregion
    }
}
