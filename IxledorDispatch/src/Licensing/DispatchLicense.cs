using System;

namespace Ixledor.Dispatch.Licensing
{
    /// <summary>
    /// The licence the plug-in runs under. MainPlugin.Initialize hands it the licence method that
    /// the licensing library returned; features are allowed only as that licence grants them.
    /// </summary>
    public sealed class DispatchLicense
    {
        private const string UNLICENSED = "Unlicensed";

        private static readonly DispatchLicense _instance = new DispatchLicense();

        private String _method;
        private String _methodUrl;
        private int[] _allowed = new int[0];

        private DispatchLicense()
        {
        }

        public static DispatchLicense getInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Takes the licence method the licensing library found; null means no licence, which
        /// grants no feature.
        /// </summary>
        public void useLicense(String method, String methodUrl)
        {
            _method = method;
            _methodUrl = methodUrl;
            _allowed = new int[0];
        }

        public Boolean allow(int feature)
        {
            return Array.IndexOf(_allowed, feature) >= 0;
        }

        public int[] getAllowed()
        {
            return (int[])_allowed.Clone();
        }

        public String getReleaseName()
        {
            return String.IsNullOrEmpty(_method) ? UNLICENSED : _method;
        }
    }
}
