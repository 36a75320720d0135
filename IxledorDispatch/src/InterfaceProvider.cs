using System;
using System.Collections.Generic;
using Ixledor.NAT;
using Ixledor.NAT.Dispatch;
using Ixledor.NAT.Interfaces;

namespace Ixledor.Dispatch
{
    /// <summary>
    /// Builds the adapter list for GetAdapters: the driver's adapters as DispatchInterfaceData,
    /// with the driver's dispatch flags.
    /// </summary>
    public sealed class InterfaceProvider
    {
        public static readonly InterfaceProvider INST = new InterfaceProvider();

        private InterfaceProvider()
        {
        }

        /// <summary>
        /// A caller that already holds the list of this timestamp or a later one gets the
        /// timestamp alone.
        /// </summary>
        public TimestampedInterfaceData GetAdapters(int requestListIfNewerThan)
        {
            TimestampedInterfaceData current = NatControl.GetInterfaces();
            TimestampedInterfaceData result = new TimestampedInterfaceData();
            result.timestamp = current.timestamp;
            if (requestListIfNewerThan >= current.timestamp)
                return result;

            List<string> active = new List<string>(DispatchControl.GetActiveInterfaces());
            List<InterfaceData> adapters = new List<InterfaceData>();
            foreach (InterfaceData id in current.adapters)
            {
                DispatchInterfaceData dat = DispatchInterfaceData.FromBase(id);
                dat.DispatchActive = active.Contains(id.Guid);
                dat.DispatchConfigState = DispatchControl.GetDispatchInterfaceState(id.Guid, ParseMac(id.GwMac));
                adapters.Add(dat);
            }
            result.adapters = adapters.ToArray();
            return result;
        }

        private static byte[] ParseMac(string gwmac)
        {
            byte[] mac = new byte[6];
            string[] macStrings = gwmac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = Byte.Parse(macStrings[i], System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            return mac;
        }
    }
}
