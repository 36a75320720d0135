// Stand-in for the licensing library and its licence server (Ixledor.Licensing). The server is not
// to be had here, so every request is refused: no licence is ever handed out.
namespace Ixledor.Licensing
{
    public enum LicenseAction
    {
        NONE
    }

    public static class LicenseManager
    {
        /// <summary>Asks for the stored licence; the stand-in always answers that there is none.</summary>
        public static bool GetLicense(out string methodUrl, out string method)
        {
            methodUrl = null;
            method = null;
            return false;
        }
    }
}
