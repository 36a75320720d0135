// Stand-in for the host's plug-in SDK (Ixledor.Plugin): the interfaces a plug-in implements and the
// comms transport. The real host serves comms handlers over named pipes with XML-RPC; this one uses
// .NET Remoting over TCP on 127.0.0.1, on the port named by IXLEDOR_COMMS_PORT (default 47810).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace Ixledor.Plugin
{
    public interface IPluginBase
    {
        string Name { get; }
        string Description { get; }
        string Author { get; }
        string Version { get; }
        Guid GUID { get; }
    }

    /// <summary>What the host hands a plug-in; the plug-in calls nothing on it.</summary>
    public interface IClientPluginHost
    {
    }

    public interface IClientPlugin : IPluginBase, IDisposable
    {
        IClientPluginHost Host { get; set; }
        void Initialize();
        void SettingChanged(Settings.PluginSetting setting);
    }
}

namespace Ixledor.Plugin.Settings
{
    public class PluginSetting
    {
    }
}

namespace Ixledor.Plugin.UI
{
    public enum DeviceIconType
    {
        NETWORK
    }

    public interface IUIPlugin : IPluginBase
    {
    }

    public interface IDeviceIconPlugin
    {
        List<Tuple<string, Image>> DeviceIcons();
    }
}

namespace Ixledor.Plugin.License
{
    public struct LicenseInformation
    {
        public string author;
        public string company;
        public string product;
        public string licenseName;
        public string licenseText;
    }

    public interface ILicensePlugin
    {
        LicenseInformation[] GetLicenses();
    }
}

namespace Ixledor.Plugin.Comms
{
    /// <summary>A remote-call handler; the host publishes it under a pipe name.</summary>
    public abstract class XmlrpcCommsHandler : MarshalByRefObject
    {
        public abstract string Name { get; }
        public abstract string Description { get; }

        /// <summary>Published handlers live as long as the host.</summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>A folder that the host serves over HTTP on 127.0.0.1.</summary>
    public abstract class FileHandler
    {
        protected FileHandler(string root)
        {
            Root = root;
        }

        public string Root { get; private set; }
        public abstract string Name { get; }
        public abstract string Description { get; }

        /// <summary>The HTTP port: IXLEDOR_HTTP_PORT, default 47811.</summary>
        public static int Port
        {
            get { return Proxy.PortSetting("IXLEDOR_HTTP_PORT", 47811); }
        }
    }

    public static class Proxy
    {
        private static readonly object channelLock = new object();

        /// <summary>The comms port: IXLEDOR_COMMS_PORT, default 47810.</summary>
        public static int Port
        {
            get { return PortSetting("IXLEDOR_COMMS_PORT", 47810); }
        }

        internal static int PortSetting(string name, int fallback)
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out port) ? port : fallback;
        }

        public static T GetProxyFor<T>(string pipeName)
        {
            lock (channelLock)
            {
                if (ChannelServices.GetChannel("tcp") == null)
                    ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            }
            return (T)Activator.GetObject(typeof(T), "tcp://127.0.0.1:" + Port + "/" + pipeName);
        }
    }
}
