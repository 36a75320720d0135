using System.Drawing;
using System.IO;

/// <summary>
/// The tray icons and the About header, embedded in this assembly.
/// </summary>
internal static class ResourceImages
{
    private static Stream Resource(string name)
    {
        return typeof(ResourceImages).Assembly.GetManifestResourceStream(name);
    }

    /// <summary>
    /// One icon for each state: the monitor thread sets the tray icon at every poll, and the same
    /// icon leaves the one being painted alone.
    /// </summary>
    private static readonly Icon icon = new Icon(Resource("tray.ico"));
    private static readonly Icon iconAlt = new Icon(Resource("tray_active.ico"));

    /// <summary>The tray icon while nothing is dispatching.</summary>
    public static Icon GetIcon()
    {
        return icon;
    }

    /// <summary>The tray icon while dispatching.</summary>
    public static Icon GetIconAlt()
    {
        return iconAlt;
    }

    public static Image about_credits_header_img_new
    {
        get { return Image.FromStream(Resource("about_header.png")); }
    }
}
