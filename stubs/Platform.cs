// Stand-in for the rest of the maker's platform library used by the tray program: registry,
// commands, application info, errors, web cache, URL decoration, network helpers, build
// properties and branding. Each does its work from its inputs on this machine.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;

namespace Ixledor.BuildProps
{
    public static class Props
    {
        /// <summary>False in a release build; a test may switch it.</summary>
        public static bool beta = false;
        public static string webSub = "www";
        public static string baseUrl = ".dispatch-vendor.example";
        public static string supportSub = "support";
    }
}

namespace Ixledor.Branding
{
    public abstract class Theme
    {
        public abstract string NameShort { get; }
        public abstract string NameLong { get; }
        public abstract string URLModifier { get; }
        public abstract bool ShowUpdateCheck { get; }
    }

    public static class ThemeFactory
    {
        private static readonly Theme theme = new IxledorTheme.Theme();

        public static Theme GetDefaultTheme()
        {
            return theme;
        }
    }
}

namespace Ixledor.Branding
{
    public static class IxledorTheme
    {
        public class Theme : Ixledor.Branding.Theme
        {
            public override string NameShort { get { return "Dispatch"; } }
            public override string NameLong { get { return "Ixledor Dispatch"; } }
            public override string URLModifier { get { return ""; } }
            public override bool ShowUpdateCheck { get { return true; } }
            public bool UseLoginScreen { get { return true; } }
            public bool ShowHelp { get { return true; } }
        }
    }
}

namespace Ixledor.Library
{
    /// <summary>DWORD values through Microsoft.Win32, which Mono keeps in files.</summary>
    public static class Registry
    {
        /// <summary>The value, 0 where it is not set.</summary>
        public static uint ReadDword(RegistryHive hive, string path, string name)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(path))
                return key == null ? 0 : Convert.ToUInt32(key.GetValue(name, 0));
        }

        public static void WriteDword(RegistryHive hive, string path, string name, uint value)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).CreateSubKey(path))
                key.SetValue(name, unchecked((int)value), RegistryValueKind.DWord);
        }
    }

    public static class Commands
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Commands));

        /// <summary>Opens the address in the desktop's browser, where there is one.</summary>
        public static void LaunchUrl(string url)
        {
            log.Info("launch " + url);
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                log.Warn("no browser for " + url, e);
            }
        }
    }

    public sealed class AppInfo
    {
        private static readonly AppInfo instance = new AppInfo();

        public int LastLoadException;
        public string AssemblyVersion;
        public bool? IsDebug;
        public string AssemblyProduct;
        public string AssemblyDescription;
        public Copyright AssemblyCopyright;
        public string IdentityId;
        public string IdentityName;

        public static AppInfo GetInstance()
        {
            return instance;
        }

        public void SetIdentity(string id, string name)
        {
            IdentityId = id;
            IdentityName = name;
        }

        /// <summary>Read from the program's assembly; LastLoadException is 1 when it can't be.</summary>
        public static AppInfo getAppAssemblyInfo()
        {
            AppInfo info = new AppInfo();
            try
            {
                Assembly app = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
                info.AssemblyVersion = app.GetName().Version.ToString();
                DebuggableAttribute debug = app.GetCustomAttribute<DebuggableAttribute>();
                info.IsDebug = debug != null && debug.IsJITTrackingEnabled;
                AssemblyProductAttribute product = app.GetCustomAttribute<AssemblyProductAttribute>();
                info.AssemblyProduct = product == null ? null : product.Product;
                AssemblyDescriptionAttribute description = app.GetCustomAttribute<AssemblyDescriptionAttribute>();
                info.AssemblyDescription = description == null ? null : description.Description;
                AssemblyCopyrightAttribute copyright = app.GetCustomAttribute<AssemblyCopyrightAttribute>();
                Match year = Regex.Match(copyright == null ? "" : copyright.Copyright, @"\b(19|20)\d\d\b");
                if (year.Success)
                    info.AssemblyCopyright = new Copyright(int.Parse(year.Value));
            }
            catch (Exception)
            {
                info.LastLoadException = 1;
            }
            return info;
        }

        public sealed class Copyright
        {
            private readonly int year;

            public Copyright(int year)
            {
                this.year = year;
            }

            public DateTime Get_Year() { return new DateTime(year, 1, 1); }
            public string Get_Format() { return "'Copyright ©' yyyy"; }
            public string Get_Culture() { return "en-US"; }
        }
    }

    public sealed class Errors
    {
        public string errorText;
        public uint errorCode;
    }

    public static class Exceptions
    {
        /// <summary>Logs the failure and tells the user its text and code.</summary>
        public static void ShowErrorForException(Errors error, string title, ILog log, Exception ex)
        {
            string text = error.errorText + " (error 0x" + error.errorCode.ToString("X8") + ")";
            log.Error(text, ex);
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>Cached pages: one file each in the cache folder's webcache, named by escaped address.</summary>
    public static class WebCache
    {
        /// <summary>Removes the entries whose address starts with the prefix; returns the bytes freed.</summary>
        public static int RemoveEntriesUnder(string prefix)
        {
            string folder = Path.Combine(Directories.Cache(BuildVersion.ProductTag), "webcache");
            int bytes = 0;
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder))
                    if (Uri.UnescapeDataString(Path.GetFileName(file)).StartsWith(prefix))
                    {
                        bytes += (int)new FileInfo(file).Length;
                        File.Delete(file);
                    }
            return bytes;
        }
    }
}

namespace Ixledor.Library.UrlServices
{
    public static class UrlDecoration
    {
        /// <summary>The product and the user's identity as query variables.</summary>
        public static string GetUrlVariables()
        {
            return "product=" + BuildVersion.ProductTag + "&uid=" + Uri.EscapeDataString(AppInfo.GetInstance().IdentityId ?? "");
        }
    }

    public static class ClientInfo
    {
        public static string b2NoEm
        {
            get { return "&client=" + Uri.EscapeDataString(Environment.MachineName); }
        }

        public static string GetDispatchVariables()
        {
            return "&dispatch=1";
        }

        public static string BuildReport()
        {
            return "&os=" + Uri.EscapeDataString(Environment.OSVersion.ToString()) + "&clr=" + Environment.Version;
        }
    }
}

namespace Ixledor.Library.Network
{
    public static class Proxy
    {
        /// <summary>Web requests of this process go direct.</summary>
        public static bool DisableProxy()
        {
            WebRequest.DefaultWebProxy = null;
            return true;
        }
    }
}

namespace Ixledor.Library.Network.Adapter
{
    public static class Information
    {
        /// <summary>The interface whose default route reaches the address, "" when none has one.</summary>
        public static string GetBestIntefaceGuidForRoute(string ip)
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up &&
                n.GetIPProperties().GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork));
            return nic == null ? "" : nic.Id;
        }
    }
}
