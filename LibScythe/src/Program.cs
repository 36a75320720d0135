using System;
using System.Windows.Forms;

static class Program
{
    /// <summary>
    /// Starts the tray program: logging, the tray icon with its monitor, then the message loop
    /// until Exit.
    /// </summary>
    [STAThread]
    static void Main()
    {
        log4net.Config.BasicConfigurator.Configure();
        new ClientObject();
        Application.Run();
    }
}
