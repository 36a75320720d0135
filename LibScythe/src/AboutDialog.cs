using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using Ixledor.Library;
using Ixledor.Library.UrlServices;
using Ixledor.Branding;
using Ixledor.BuildProps;

internal sealed class AboutDialog : Ixledor.UiElements.AboutBox
{
	internal AboutDialog()
	{
	}

	protected override string AppNameTitle 
    {
        get 
        {                
            return ThemeFactory.GetDefaultTheme().NameLong;
        }
    }

    protected override string AppUrlDisplay
    {
        get
        {
            return @"https://" + Props.webSub + Props.baseUrl + @"/about";
        }
    }

    protected override string AppUrlDestination
    {
        get 
        {
            // The link target differs from the displayed URL. The result of
            // UrlDecoration.GetUrlVariables() is appended directly after "?", then
            // ClientInfo.b2NoEm is appended, and no separator is added here.
            return @"https://" + Props.webSub + Props.baseUrl +
                @"/about?" +
                UrlDecoration.GetUrlVariables() + 
                ClientInfo.b2NoEm;
        }
    }

    protected override string AppVersion
    {
        get
        {
            AppInfo myAssembly = AppInfo.getAppAssemblyInfo();
            // When LastLoadException equals 1, no version line is shown. Any exception while
            // building the string also yields an empty string.
            if (myAssembly.LastLoadException == 1)
                return string.Empty;

            try
            {
                // For example, version 1.2.3 with IsDebug true gives "Version: 1.2.3-debug".
                return @"Version: " + myAssembly.AssemblyVersion +
                    (myAssembly.IsDebug == true ? "-debug" : string.Empty);
            }
            catch (Exception)
            {
            }

            // default value
            return string.Empty;
        }
    }

    protected override string AppCopyright
    {
        get 
        {
            // Read straight from the executing assembly rather than through AppInfo. An assembly
            // with no such attribute yields an empty string.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;

            return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }
    }

    protected override string AppDescription
    {
        get
        {
            AppInfo myAssembly = AppInfo.getAppAssemblyInfo();
            if (myAssembly.LastLoadException == 1)
                return "For product information please visit: "
                    + @"https://" + Props.webSub + Props.baseUrl + @"/";

            try
            {
                String sDescription = string.Empty;
                // Each non-empty part gets its own line. If every part is missing, the result is
                // an empty string rather than the fallback text.
                if (!String.IsNullOrEmpty(myAssembly.AssemblyProduct))
                    sDescription += myAssembly.AssemblyProduct + System.Environment.NewLine;
                if (!String.IsNullOrEmpty(myAssembly.AssemblyDescription))
                    sDescription += myAssembly.AssemblyDescription + System.Environment.NewLine;
                if (myAssembly.AssemblyCopyright != null)
                {
                    sDescription += myAssembly.AssemblyCopyright.Get_Year().ToString(
                        myAssembly.AssemblyCopyright.Get_Format(),
                        CultureInfo.CreateSpecificCulture(myAssembly.AssemblyCopyright.Get_Culture()))
                        + System.Environment.NewLine;
                }

                return sDescription;
            }
            catch (Exception)
            {
            }

            // default text
            return "For product information please visit: "
                    + @"https://" + Props.webSub + Props.baseUrl + @"/";
        }
    }

    protected override String AppCreditsLocation
    {
        get
        {
            // A copy in the cache directory takes precedence. The install path is returned without
            // checking that it exists.
            if (File.Exists(Directories.Cache(Ixledor.BuildVersion.ProductTag) + @"\credits.html"))
                return Directories.Cache(Ixledor.BuildVersion.ProductTag) + @"\credits.html";
            else
                return Directories.Install(Ixledor.BuildVersion.ProductTag) + @"\credits.html";
        }
    }

    protected override Image AppAboutImage
    {
        get
        {
            return ResourceImages.about_credits_header_img_new;
        }
    }
}
