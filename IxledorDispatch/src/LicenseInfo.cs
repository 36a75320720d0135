using System;
using Ixledor.Plugin.License;
using Ixledor.Plugin;

namespace Ixledor.Dispatch
{
    /// <summary>
    /// Plugin that provides license details.
    /// </summary>
    public class LicenseInfo : IPluginBase, ILicensePlugin
    {
        public LicenseInfo() { }

        #region ILicencePlugin Members

        /// <summary>
        /// Returns a single entry. If LicenseInformation is a struct, the element assignments below
        /// write into the array slot.
        /// </summary>
        public Ixledor.Plugin.License.LicenseInformation[] GetLicenses()
        {

            Ixledor.Plugin.License.LicenseInformation[] l = new Ixledor.Plugin.License.LicenseInformation[1];
            l[0].author = "Example Labs Ltd.";
            l[0].company = "";                  // leave blank if not applicable
            l[0].product = "Dispatch Plugin";
            l[0].licenseName = "TODO";                  // can be name of license or name of EULA, leave blank if no license
            l[0].licenseText = "TODO Won't be displayed since licenseName is null.";

            return l;
        }

        #endregion

        #region IPluginBase Members

        /// <summary>
        /// Gets a value indicating the Plugin name.
        /// </summary>
        public String Name
        {
            get { return "DispatchGUIPlugin"; }
        }

        /// <summary>
        /// Gets a value indicating the Plugin description.
        /// </summary>
        public String Description
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets a value indicating the Plugin author.
        /// </summary>
        public String Author
        {
            get { return "Example Labs Ltd."; }
        }

        /// <summary>
        /// Gets a value indicating the Plugin version.
        /// </summary>
        public String Version
        {
            get { return "1.0"; }
        }

        /// <summary>
        /// Gets a value indicating the Plugin Globally Unique Identifier.
        /// </summary>
        public Guid GUID
        {
            // This is a different GUID from MainPlugin's, so the two plugins are identified
            // separately.
            get { return new Guid("4BB7BE52-D22B-4B34-8221-40CC7C0B073C"); }
        }
        #endregion
    }
}
