/*
 * Builds the dashboard address: after the query mark it appends the URL decoration variables and
 * the dispatch variables as returned, then a theme_url_modifier parameter only when the default
 * theme's modifier is non-empty.
 */
using Ixledor.BuildProps;
using Ixledor.Dispatch;
using Ixledor.Library;
using Ixledor.Library.UrlServices;
using Ixledor.Plugin;
using Ixledor.Plugin.Comms;

using System;
using System.Web;

sealed class DashboardUrlBuilder {
    public static String BuildUrlWithVariables() {
        String themeUrlModifier = Ixledor.Branding.ThemeFactory.GetDefaultTheme().URLModifier;
        return string.Format(@"http://dashboard.example/dashboard?{0}{1}{2}",
                             UrlDecoration.GetUrlVariables(),
                             ClientInfo.GetDispatchVariables(),
                             string.IsNullOrEmpty(themeUrlModifier)? string.Empty: ("&theme_url_modifier=" + themeUrlModifier));
    }
}
