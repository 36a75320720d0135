/*
 * Plain serializable holders for dispatch settings and license results. MetricSettings is filled
 * field by field by DispatchCalls.GetAllMetricSettings, one getter per field.
 */
using System;
using Ixledor.Licensing;

namespace Ixledor.Dispatch
{
    /// <summary>
    /// Stores the metric settings for dispatching.
    /// </summary>
    [Serializable]
    public class MetricSettings
    {
        public Boolean metricLatencyEnabled;
        public Boolean metricReliabilityEnabled;
        public Ixledor.NAT.Dispatch.DispatchControl.MetricBandwidthType metricBandwidthType;
        public Ixledor.NAT.Dispatch.DispatchControl.SelectionMethod metricSelectionMethod;

        public Boolean DnsOverrideEnabled;
        /// <summary>
        /// Holds the address as a dotted string, converted by IpFunctions.UlongToIpString from the
        /// numeric value that DispatchControl stores.
        /// </summary>
        public String DnsOverrideAddress;
        public String DnsOverrideSelectionMethod;

        public Boolean SecureConnectionGrouping;

        public Boolean ShouldDispatchAuto;
    }

    public class LicenseInformation
    {
        public String email;
        public String key;
        public String error;

        public LicenseInformation()
        {
            email = null;
            key = null;
            error = null;
        }
    }

    public class LicenseReturn
    {
        public Boolean good;
        public String message;
        public LicenseAction action;
        public String actionExtra;

        public LicenseReturn()
        {
            // The defaults mean a result left unfilled reads as a failure, with an empty message
            // and no action.
            good = false;
            message = "";
            action = LicenseAction.NONE;
            actionExtra = null;
        }
    }
}
