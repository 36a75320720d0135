using Ixledor.Plugin;
using Ixledor.Plugin.Settings;
using Ixledor.Plugin.UI;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System;
using Ixledor.SettingsRepository;
using log4net;
using Ixledor.Licensing;
using Ixledor.Dispatch.Licensing;

namespace Ixledor.Dispatch
{
    public class MainPlugin : IClientPlugin, IUIPlugin, IDeviceIconPlugin
    {
        private IClientPluginHost _hostInstance;

        private static readonly ILog log = LogManager.GetLogger(typeof(MainPlugin));

        internal static Guid mainGuid = new Guid("16CFEAE6-C63E-42CB-8B6F-C8F2B9E863A3");
        private delegate void InitLicenseEvent();
        private String _name = "DispatchGUIPlugin";
        private String _description = "Plugin for starting and stopping Dispatching.";
        private String _author = "Example Labs Ltd.";
        private String _version = "1.0";
        private static MainPlugin _instance = null;

        public MainPlugin()
            : base()
        {
            // The most recently built instance wins. Instance stays null until the constructor has
            // run.
            _instance = this;
        }

        /// <summary>
        /// Singleton to return current instance.
        /// </summary>
        public static MainPlugin Instance
        {
            get { return _instance; }
        }

        #region IClientPlugin Members

        /// <summary>
        /// Gets a handle to the host of this plugin instance.
        /// </summary>
        public IClientPluginHost Host
        {
            // I don't really see the need to expose this to the other plugins, but
            // this does seem to be the standard.
            get { return _hostInstance; }
            set { _hostInstance = value; }
        }

        /// <summary>
        /// Called to allow plugin to initialize.  Note that when called the plugin settings have been read.
        /// </summary>
        public void Initialize()
        {
            // Initialize plugin license data before we need to ever use it, so it's in place before the UI URL loads
            String methodUrl = null, method = null;
            // The licence must be loaded here, before any call checks features, because allow()
            // depends on useLicense having been called.
            LicenseManager.GetLicense(out methodUrl, out method);
            DispatchLicense license = DispatchLicense.getInstance();
            license.useLicense(method, methodUrl);
        }

        /// <summary>
        /// Gets a value indicating the Plugin name.  When implementing new plugin
        /// types, the Name property of a plugin instance must be un
        /// unique or an error will be reported during the plugin load process.
        /// </summary>
        public String Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets a value indicating the Plugin description.
        /// </summary>
        public String Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Gets a value indicating the Plugin author.
        /// </summary>
        public String Author
        {
            get { return _author; }
        }

        /// <summary>
        /// Gets a value indicating the Plugin version.
        /// </summary>
        public String Version
        {
            get { return _version; }
        }

        /// <summary>
        /// Gets a value indicating the Plugin Globally Unique Identifier.
        /// </summary>
        public Guid GUID
        {
            get { return mainGuid; }
        }


        public void Dispose()
        {}

        #endregion

        #region IClientPluginSettings Members

        /// <summary>
        /// Called by the framework if this plugin is a IClientPluginSettings and one of its settings
        /// has changed.
        /// </summary>
        public void SettingChanged(PluginSetting setting)
        {
        }

        #endregion

        #region IDeviceIconPlugin Members
        public List<Tuple<string, Image>> DeviceIcons()
        {
            List<Tuple<string, Image>> device_icons = new List<Tuple<string, Image>>();
            Assembly thisAssembly;
            thisAssembly = System.Reflection.Assembly.GetAssembly(typeof(MainPlugin));
            // The resource name must match the embedded resource exactly, or the stream is null
            // and the Bitmap constructor throws.
            Tuple<string, Image> device_icon = new Tuple<string, Image>(DeviceIconType.NETWORK.ToString(), new Bitmap(thisAssembly.GetManifestResourceStream("dispatch.png")));
            device_icons.Add(device_icon);
            return device_icons;
        }
        #endregion
    }
}
