/*
 * Holds the registry browser's navigation state and the list the page shows for the current
 * location. Assigning CurrentPath is what drives everything: the setter splits the path into a
 * hive and a subkey, records the previous path in LastPath, raises change notifications and then
 * calls Refresh to rebuild Items. Refresh either lists the four hives or reads subkey and value
 * names from the opened key. GoBack and GoForward only compute a new path and assign it, so they
 * go through the same setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NativeAccess.Registry;
using System.Collections.ObjectModel;

namespace RegistryEditor
{
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backslash-separated path that starts with a hive name, for example
        /// "HKEY_CURRENT_USER\\System". The empty string means the hive list. The field stays null
        /// until CurrentPath is first assigned.
        /// </summary>
        private string currentPath;
        /// <summary>
        /// One step of history: the path that was current before the most recent change.
        /// </summary>
        private string lastPath;

        /// <summary>
        /// Items and Results start empty and are never replaced, so bindings made to them stay
        /// valid. Items is filled only by Refresh.
        /// </summary>
        public MainViewModel()
        {
            this.Items = new ObservableCollection<RegistryItem>();
            this.Results = new ObservableCollection<RegistryItem>();
            this.Search = string.Empty;
        }

        /// <summary>
        /// A collection for RegistryItem objects.
        /// </summary>
        public ObservableCollection<RegistryItem> Items { get; private set; }

        /// <summary>
        /// A collection for RegistryItem search results.
        /// </summary>
        public ObservableCollection<RegistryItem> Results { get; private set; }

        /// <summary>
        /// Search pattern
        /// </summary>
        public string Search { get; set; }

        /// <summary>
        /// Selected RegistryItem object.
        /// </summary>
        public RegistryItem SelectedItem { get; set; }

        /// <summary>
        /// Combined path of the RegistryKey where user is browsing.
        /// </summary>
        public string CurrentPath
        {
            get
            {
                return currentPath;
            }
            set
            {
                // Assigning the same path does nothing: there is no notification, no reload and
                // LastPath is left as it was. Call Refresh directly to reload in place.
                if (value != currentPath)
                {
                    // Every change stores the path being left, not only GoBack. Opening
                    // "HKEY_LOCAL_MACHINE\\System" from "HKEY_LOCAL_MACHINE" sets LastPath to
                    // "HKEY_LOCAL_MACHINE".
                    LastPath = currentPath;
                    currentPath = value;
                    if (currentPath == string.Empty)
                    {
                        RootKey = null;
                        SubKey = null;
                    }
                    else
                    {
                        // The path is split at its first backslash:
                        // "HKEY_LOCAL_MACHINE\\System\\Platform" gives the root name
                        // "HKEY_LOCAL_MACHINE" and the SubKey "System\\Platform". A path with no
                        // backslash is a hive alone, and SubKey stays null.
                        int separator = currentPath.IndexOf('\\');
                        if (separator > 0)
                        {
                            RootKey = NativeAccess.Registry.Registry.GetRootKeyFromName(currentPath.Substring(0, separator));
                            SubKey = currentPath.Substring(separator + 1);
                        }
                        else
                        {
                            RootKey = NativeAccess.Registry.Registry.GetRootKeyFromName(currentPath);
                            SubKey = null;
                        }
                    }
                    NotifyPropertyChanged("CurrentPath");
                    // CurrentKeyName is derived from RootKey, SubKey and currentPath, so it is
                    // announced together with CurrentPath.
                    NotifyPropertyChanged("CurrentKeyName");
                    // Items is rebuilt synchronously on every real path change, after the
                    // listeners have seen the new path.
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Previous path of the RegistryKey for GoForward command.
        /// </summary>
        public string LastPath
        {
            get
            {
                return lastPath;
            }
            set
            {
                if (value != lastPath)
                {
                    lastPath = value;
                    NotifyPropertyChanged("LastPath");
                }
            }
        }

        /// <summary>
        /// Name of the current RegistryKey for PageTitle output.
        /// </summary>
        public string CurrentKeyName
        {
            get
            {
                // With no hive the title is the device resource string, and for a hive alone it is
                // the full path. Otherwise it is the last segment of SubKey, so "System\\Platform"
                // gives "Platform".
                if (RootKey == null)
                {
                    return Resources.Resources.MyDevice;
                }
                if (SubKey == null)
                {
                    return currentPath;
                }
                return SubKey.Substring(SubKey.LastIndexOf('\\')+1);
            }
        }

        /// <summary>
        /// RootKey of the RegistryKey where user is browsing.
        /// </summary>
        public RegistryKey RootKey { get; private set; }

        /// <summary>
        /// SubKey of the RegistryKey where user is browsing.
        /// </summary>
        public string SubKey { get; private set; }

        /// <summary>
        /// Refreshes the collection of RegistryItem objects based on the current path.
        /// </summary>
        public void Refresh()
        {
            // Items is cleared first, so a failed open leaves only the injected names and
            // "Default" shown.
            Items.Clear();
            if (RootKey == null)
            {
                Items.Add(new RegistryItem("HKEY_CLASSES_ROOT", true));
                Items.Add(new RegistryItem("HKEY_CURRENT_USER", true));
                Items.Add(new RegistryItem("HKEY_LOCAL_MACHINE", true));
                Items.Add(new RegistryItem("HKEY_USERS", true));
            }
            else
            {
                List<string> subkeys = new List<string>();
                List<string> values = new List<string>();
                // A null SubKey means the hive itself is listed. Otherwise a subkey is opened, and
                // it is null when it can't be opened.
                RegistryKey key = SubKey == null ? RootKey : RootKey.OpenSubKey(SubKey);
                if (key == null)
                {
                    // After the message, listing carries on with empty name lists rather than
                    // returning.
                    MessageBox.Show(string.Format(Resources.Resources.RestricedAccess, currentPath));
                }
                else
                {
                    subkeys.AddRange(key.GetSubKeyNames());
                    values.AddRange(key.GetValueNames());
                    // A null SubKey means the hive itself, which is not closed like an opened subkey.
                    if (SubKey != null) key.Close();
                }

                // workaround for one standard registry value in each of these restricted standard keys
                if (currentPath == "HKEY_CURRENT_USER\\System")
                {
                    // The Contains check keeps a name from appearing twice when enumeration has
                    // already returned it.
                    if (!subkeys.Contains("Input")) subkeys.Add("Input");
                    if (!subkeys.Contains("Phone")) subkeys.Add("Phone");
                    if (!subkeys.Contains("State")) subkeys.Add("State");
                }
                else if (currentPath == "HKEY_LOCAL_MACHINE\\Comm")
                {
                    if (!subkeys.Contains("Connmgr")) subkeys.Add("Connmgr");
                    if (!subkeys.Contains("Tcpip")) subkeys.Add("Tcpip");
                }
                else if (currentPath == "HKEY_LOCAL_MACHINE\\Security")
                {
                    if (!subkeys.Contains(".NETCompactFramework")) subkeys.Add(".NETCompactFramework");
                    if (!subkeys.Contains("SwMgmt")) subkeys.Add("SwMgmt");
                }
                else if (currentPath == "HKEY_LOCAL_MACHINE\\System")
                {
                    if (!subkeys.Contains("AutoDataConfig")) subkeys.Add("AutoDataConfig");
                    if (!subkeys.Contains("DeviceFeedback")) subkeys.Add("DeviceFeedback");
                    if (!subkeys.Contains("ErrorReporting")) subkeys.Add("ErrorReporting");
                    if (!subkeys.Contains("GDI")) subkeys.Add("GDI");
                    if (!subkeys.Contains("GWE")) subkeys.Add("GWE");
                    if (!subkeys.Contains("Input")) subkeys.Add("Input");
                    if (!subkeys.Contains("Platform")) subkeys.Add("Platform");
                    if (!subkeys.Contains("State")) subkeys.Add("State");
                    if (!subkeys.Contains("SQM")) subkeys.Add("SQM");
                    if (!subkeys.Contains("StorageManager")) subkeys.Add("StorageManager");
                    if (!subkeys.Contains("CurrentControlSet")) subkeys.Add("CurrentControlSet");
                }
                else if (currentPath == "HKEY_LOCAL_MACHINE\\System\\Platform")
                {
                    if (!subkeys.Contains("DeviceTargetingInfo")) subkeys.Add("DeviceTargetingInfo");
                }
                // Sorting happens after the names are injected, so added names fall into order
                // with the enumerated ones.
                subkeys.Sort();
                foreach (string item in subkeys)
                {
                    // Subkey rows carry the hive and the current SubKey, so each row can address
                    // itself relative to the current location.
                    Items.Add(new RegistryItem(RootKey, SubKey, item, true));
                }
                // "Default" is removed and then put back at index 0. It therefore appears exactly
                // once and first among the values, even when the key has no such value or could
                // not be opened.
                if (values.Contains("Default")) values.Remove("Default");
                values.Sort();
                values.Insert(0, "Default");
                foreach (string item in values)
                {
                    Items.Add(new RegistryItem(RootKey, SubKey, item, false));
                }
            }
        }

        /// <summary>
        /// Moves up to the next parent.
        /// </summary>
        public void GoBack()
        {
            // At the hive list this does nothing. Otherwise it drops the last segment:
            // "HKEY_LOCAL_MACHINE\\System" becomes "HKEY_LOCAL_MACHINE", and "HKEY_LOCAL_MACHINE"
            // becomes the empty string, which is the hive list.
            if (currentPath != string.Empty)
            {
                int separator = currentPath.LastIndexOf('\\');
                CurrentPath = (separator > 0) ? currentPath.Substring(0, separator) : string.Empty;
            }
        }

        /// <summary>
        /// Moves back to the previous path.
        /// </summary>
        public void GoForward()
        {
            // Trace from "A\\B": GoBack sets the path to "A" and LastPath to "A\\B". GoForward
            // then assigns "A\\B", which makes the setter store "A" in LastPath. The next line
            // clears it, so forward history is only one step deep.
            CurrentPath = lastPath;
            LastPath = string.Empty;
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check lets notifications be raised safely before any view has subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
