using System;
using System.Collections.ObjectModel;

namespace Ixledor.Dispatch.UI.UISaveFile
{
    /// <summary>
    /// The tray program's options and its pop-up windows' places, as saved in ui_settings_*.xml.
    /// </summary>
    [Serializable]
    public class DispatchUISaveFileXml
    {
        public bool showPopups = true;
        public bool useInternalDashboard;
        public bool useDashboardViaFile;
        public WindowStates windowStates = new WindowStates();
    }

    /// <summary>
    /// Where a window of one kind was last: -1 where it is not known.
    /// </summary>
    [Serializable]
    public class WindowState
    {
        public string name;
        public bool maximized;
        public int pos_x = -1;
        public int pos_y = -1;
        public int size_x = -1;
        public int size_y = -1;
    }

    /// <summary>
    /// Window states by window name. A keyed collection, since XmlSerializer takes a collection
    /// but no Dictionary.
    /// </summary>
    [Serializable]
    public class WindowStates : KeyedCollection<string, WindowState>
    {
        protected override string GetKeyForItem(WindowState item)
        {
            return item.name;
        }

        public bool ContainsKey(string name)
        {
            return Contains(name);
        }
    }
}
