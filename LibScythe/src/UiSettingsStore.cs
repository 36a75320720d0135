/*
 * Keeps the user's UI settings in one static object and moves it to and from XML files in the
 * product's settings folder, one main file and one backup per Windows user name. Load tries the
 * main file first, then the backup, and keeps the default object if both fail. After a good read,
 * the private Load writes the settings back through Save, which also remakes the backup. Both
 * public entry points hold the same lock.
 */
using System;
using System.Linq;
using Ixledor.Dispatch.UI.UISaveFile;
using log4net;
using System.IO;
using System.Xml.Serialization;
using Library = Ixledor.Library;
using BuildVersion = Ixledor.BuildVersion;

internal sealed class UiSettingsStore
{
    #region Fields
    protected static readonly ILog Log = LogManager.GetLogger(typeof(UiSettingsStore));

    /// <summary>
    /// Shared by Load and Save, so reads and writes of the settings files from different threads
    /// never interleave.
    /// </summary>
    private static object SyncRoot = new object();

    /// <summary>
    /// Starts as a default object. Deserialize replaces it only after a whole file has parsed, so a
    /// failed load leaves the earlier value in place.
    /// </summary>
    public static DispatchUISaveFileXml SaveFile = new DispatchUISaveFileXml();
    #endregion Fields

    #region Methods
    public static void Load()
    {
        lock (SyncRoot)
        {
            Log.Info("attempting to load ui settings");
            // Set only when a file both parses and passes through Save's rewrite. Save logs its
            // own errors instead of throwing, so a failed write still counts as loaded.
            bool loaded = false;
            if (File.Exists(Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".xml"))
            {
                try
                {
                    Load(Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".xml");
                    loaded = true;
                }
                catch (Exception ex)
                {
                    Log.Error("error loading the current ui_settings.  we will try to load from the backup", ex);
                }
            }
            else
            {
                Log.Debug("unable to find current ui_settings");
            }
            // Reached when the main file is missing or any exception came out of reading it, such
            // as an XML or IO error.
            if (!loaded)
            {
                if (File.Exists(Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".backup.xml"))
                {
                    try
                    {
                        Load(Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".backup.xml");
                        loaded = true;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("error loading the current ui_settings.  we will try to load from the backup", ex);
                    }
                }
                else
                {
                    Log.Debug("unable to find current backup ui_settings");
                }
            }
            if (!loaded)
            {
                Log.Debug("unable to load from backup or \"current\" save file.  we will use default settings");
            }
            Log.Info("attempting to load ui settings done");
        }
    }

    /// <summary>
    /// Runs while the public Load holds SyncRoot. The Save it calls takes that lock again, which C#
    /// allows on the same thread.
    /// </summary>
    private static void Load(string path)
    {
        try
        {
            Deserialize(path);
        }
        catch (InvalidOperationException ex)
        {
            Log.Debug("error deserializing the ui file", ex);
            // The caller then tries the backup, or keeps the defaults without writing them.
            throw;
        }
        // Runs only after a good read, so the file on disk is rewritten from the settings just
        // read and the backup is replaced by that copy.
        Save();
    }

    private static void Deserialize(string path)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(DispatchUISaveFileXml));
        DispatchUISaveFileXml dispatchUISaveFileXml;
        using (TextReader textReader = new StreamReader(path))
        {
            Log.Debug("trying to deserialize");
            dispatchUISaveFileXml = (DispatchUISaveFileXml)xmlSerializer.Deserialize(textReader);
        }
        SaveFile = dispatchUISaveFileXml;
    }

    public static void Save()
    {
        lock (SyncRoot)
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(DispatchUISaveFileXml));
                if (!Directory.Exists(Library.Directories.Settings(BuildVersion.ProductTag)))
                {
                    Directory.CreateDirectory(Library.Directories.Settings(BuildVersion.ProductTag));
                }
                // StreamWriter truncates an existing main file before the settings are written.
                using (TextWriter textWriter = new StreamWriter(Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".xml"))
                {
                    xmlSerializer.Serialize(textWriter, SaveFile);
                }
                // File.Copy without an overwrite flag throws if the target exists, so the old
                // backup is removed first. If serializing throws, control jumps to the catch
                // before this point and the old backup is kept.
                if (File.Exists(Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".backup.xml"))
                {
                    File.Delete(Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".backup.xml");
                }
                File.Copy(Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".xml", Library.Directories.Settings(BuildVersion.ProductTag) + "\\ui_settings_" + Environment.UserName + ".backup.xml");
            }
            catch (Exception ex)
            {
                Log.Error("error saving ui settings", ex);
            }
        }
    }
    #endregion Methods
}
