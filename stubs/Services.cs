// Stand-ins for the outside services the tray program reaches: the update server and the sign-in
// service (neither can be had: updates fail, sign-in is refused), the licence server (always
// refuses), and the Twitter and Facebook sharing services, which keep a local sign-in file in the
// cache folder and append each post to a local outbox file there.
using System;
using System.IO;
using System.Net;
using Ixledor.BuildProps;
using Ixledor.Library;
using Ixledor.Licensing;
using log4net;

namespace Ixledor
{
    public static class Lib
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Lib));

        public static bool DoLicenseCheck()
        {
            string methodUrl, method;
            bool licensed = LicenseManager.GetLicense(out methodUrl, out method);
            log.Info("licence check: " + (licensed ? method : "no licence"));
            return licensed;
        }

        public static bool DoActivate(object owner)
        {
            log.Warn("activation refused: the licence server grants no licence");
            return false;
        }

        public static void DoUpdate(bool interactive, object owner)
        {
            throw new WebException("no update server can be reached");
        }

        public static bool DoLogin(object owner)
        {
            log.Warn("sign-in refused: no sign-in service");
            return false;
        }
    }

    public static class LicenseGateway
    {
        /// <summary>The licence never changes here, so the handler is never called.</summary>
        public static void AddChangedHandler(Action handler)
        {
        }
    }

    public static class SharePayloadBuilder
    {
        private static string IdentityFile
        {
            get { return Path.Combine(Directories.Settings(BuildVersion.ProductTag), "identity.txt"); }
        }

        /// <summary>The identity saved in the settings folder: its id on the first line, its name on the second.</summary>
        public static bool TryLoadIdentity(out string name, out string id)
        {
            name = id = null;
            if (!File.Exists(IdentityFile))
                return false;
            string[] lines = File.ReadAllLines(IdentityFile);
            id = lines.Length > 0 ? lines[0] : null;
            name = lines.Length > 1 ? lines[1] : null;
            return true;
        }

        /// <summary>Nothing changes the identity here, so the handler is never called.</summary>
        public static void AddValuesChangedHandler(Action<string, string> handler)
        {
        }

        public static void GetProductUrlAndShortUrl(out string url, out string shortUrl)
        {
            url = "https://" + Props.webSub + Props.baseUrl + "/";
            shortUrl = url;
        }

        public static void GetAppLinks(out string android, out string iphone)
        {
            android = "https://" + Props.webSub + Props.baseUrl + "/android";
            iphone = "https://" + Props.webSub + Props.baseUrl + "/iphone";
        }
    }

    /// <summary>A local sign-in file holding the account name, and an outbox file.</summary>
    internal sealed class LocalShare
    {
        private readonly string signIn, outbox;

        public LocalShare(string signInName, string outboxName)
        {
            signIn = signInName;
            outbox = outboxName;
        }

        private static string InCache(string name)
        {
            return Path.Combine(Directories.Cache(BuildVersion.ProductTag), name);
        }

        public bool HaveAuthentication() { return File.Exists(InCache(signIn)); }
        public string Account() { return HaveAuthentication() ? File.ReadAllText(InCache(signIn)) : null; }

        public bool Authenticate()
        {
            File.WriteAllText(InCache(signIn), Environment.UserName);
            return true;
        }

        public void Invalidate() { File.Delete(InCache(signIn)); }

        /// <summary>Appends the post to the outbox; refused when not signed in.</summary>
        public bool Post(string text, byte[] image, string link)
        {
            if (!HaveAuthentication())
                return false;
            File.AppendAllText(InCache(outbox), Account() + "\t" + text + "\t" + link + "\t" + (image == null ? "no image" : image.Length + " byte image") + Environment.NewLine);
            return true;
        }
    }

    public static class TwitterUpdate
    {
        private static readonly LocalShare share = new LocalShare("twitter_account.png", "twitter_outbox.txt");

        public static bool HaveAuthentication() { return share.HaveAuthentication(); }
        public static string GetScreenName() { return share.Account(); }
        public static bool Authenticate() { return share.Authenticate(); }
        public static void InvalidateTwitterAuthFile() { share.Invalidate(); }
        public static bool PostUpdate(string text, string url) { return share.Post(text, null, url); }
        public static bool PostUpdateWithMedia(string text, byte[] image, string url) { return share.Post(text, image, url); }
    }

    public static class FacebookUpdate
    {
        private static readonly LocalShare share = new LocalShare("facebook.cache", "facebook_outbox.txt");

        public static bool HaveAuthentication() { return share.HaveAuthentication(); }
        public static string GetUserName() { return share.Account(); }
        public static string GetUserLink() { return "https://www.facebook.com/" + share.Account(); }
        public static bool Authenticate() { return share.Authenticate(); }
        public static void InvalidateFacebookAuthFile() { share.Invalidate(); }
        public static bool PostToFacebook(string text, string link) { return share.Post(text, null, link); }
        public static bool PostToFacebookWithImage(string text, byte[] image, string link) { return share.Post(text, image, link); }
    }
}
