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

    /// <summary>The tray icon while nothing is dispatching.</summary>
    public static Icon GetIcon()
    {
        return new Icon(Resource("tray.ico"));
    }

    /// <summary>The tray icon while dispatching.</summary>
    public static Icon GetIconAlt()
    {
        return new Icon(Resource("tray_active.ico"));
    }

    public static Image about_credits_header_img_new
    {
        get { return Image.FromStream(Resource("about_header.png")); }
    }
}
