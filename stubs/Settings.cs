// Stand-in for the settings repository (Ixledor.SettingsRepository): section/key values kept in
// the file settings.txt under the settings folder, one "section<TAB>key<TAB>value" line each.
using System.Collections.Generic;
using System.IO;
using Ixledor.Library;

namespace Ixledor.SettingsRepository
{
    public sealed class Controller
    {
        private static readonly Controller instance = new Controller();
        private readonly object sync = new object();

        public static Controller Instance
        {
            get { return instance; }
        }

        internal static string FilePath
        {
            get { return Path.Combine(Directories.Settings(BuildVersion.ProductTag), "settings.txt"); }
        }

        internal Dictionary<string, string> Read()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 3)
                        values[parts[0] + "\t" + parts[1]] = parts[2];
                }
            return values;
        }

        /// <summary>The stored value, or null when the section has no such key.</summary>
        public string Get(string section, string key)
        {
            lock (sync)
            {
                string value;
                return Read().TryGetValue(section + "\t" + key, out value) ? value : null;
            }
        }

        internal void Write()
        {
            lock (sync)
            {
                Dictionary<string, string> values = Read();
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> pair in values)
                    lines.Add(pair.Key + "\t" + pair.Value);
                File.WriteAllLines(FilePath, lines.ToArray());
            }
        }
    }

    public static class Settings
    {
        /// <summary>Writes the repository's file now.</summary>
        public static void SaveNow()
        {
            Controller.Instance.Write();
        }
    }
}
