// Stand-in for the maker's platform library (Ixledor.Library and Ixledor.BuildVersion): folders,
// IP and GUID helpers. All folders sit under one root: IXLEDOR_ROOT, default ~/.ixledor.
using System;
using System.IO;
using System.Net;

namespace Ixledor
{
    public static class BuildVersion
    {
        public const string ProductTag = "Ixledor";
    }
}

namespace Ixledor.Library
{
    public static class Directories
    {
        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("IXLEDOR_ROOT");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ixledor");
                return root;
            }
        }

        private static string Folder(string productTag, string name)
        {
            return Path.Combine(Root, productTag, name);
        }

        public static string Install(string productTag)
        {
            return Folder(productTag, "install");
        }

        /// <summary>Ends with a separator: callers append a relative path.</summary>
        public static string Plugins(string productTag)
        {
            return Folder(productTag, "plugins") + "/";
        }

        public static string Settings(string productTag)
        {
            return Folder(productTag, "settings");
        }

        /// <summary>Created when asked for: file watchers are set on it.</summary>
        public static string Cache(string productTag)
        {
            return Directory.CreateDirectory(Folder(productTag, "cache")).FullName;
        }
    }

    public static class IpFunctions
    {
        /// <summary>"a.b.c.d" as a number with a in the highest byte.</summary>
        public static ulong IpStringToUlong(string ip)
        {
            ulong value = 0;
            foreach (byte b in IPAddress.Parse(ip).GetAddressBytes())
                value = (value << 8) | b;
            return value;
        }

        public static string UlongToIpString(ulong ip)
        {
            return new IPAddress(new byte[] { (byte)(ip >> 24), (byte)(ip >> 16), (byte)(ip >> 8), (byte)ip }).ToString();
        }
    }

    public static class Comparators
    {
        /// <summary>Same GUID whatever the case and braces.</summary>
        public static bool CompareGuidStrings(string a, string b)
        {
            Guid ga, gb;
            if (Guid.TryParse(a, out ga) && Guid.TryParse(b, out gb))
                return ga == gb;
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
