using System;
using Ixledor.NAT;
using Ixledor.NAT.Dispatch;

namespace Ixledor.Dispatch
{
    public static class DispatchConstants
    {
        /// <summary>
        /// The pipe the host publishes DispatchCalls under.
        /// </summary>
        public const String NamedPipe = "Dispatch";
    }

    /// <summary>
    /// Data returned by GetDispatchApplicationInfoAll.
    /// </summary>
    [Serializable]
    public class DispatchAppInfo
    {
        public DispatchControl.dispatchApplicationExtended[] appData;
        public Stats.InterfaceData[] interfaceData;
    }
}
