/*
 * Wraps one registry key or value so a list can show and edit it, holding only its root key, the
 * path of its containing key below that root, and its name. Path, icon, summary text and value
 * data are derived on demand by opening the containing key, reading from it and closing it again;
 * the summary text and the value type are cached after the first lookup. Writing ValueData stores
 * DWORD or string values through the static Registry methods at Path, refreshes the cached summary
 * and raises change notifications. The three icons are loaded once and shared by every item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using NativeAccess.Registry;
using RegistryEditor.Resources;

namespace RegistryEditor
{
    public class RegistryItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Loaded by the static constructor and shared by all items, so each image is read from
        /// resources only once.
        /// </summary>
        private static BitmapImage IconRegistryKey;
        private static BitmapImage IconRegistryBinary;
        private static BitmapImage IconRegistryString;

        private string name;

        /// <summary>
        /// Runs once before the first item is created; Icon only returns one of these three fields.
        /// </summary>
        static RegistryItem()
        {
            IconRegistryKey = LoadIcon("RegistryKey");
            IconRegistryBinary = LoadIcon("RegistryBinary");
            IconRegistryString = LoadIcon("RegistryString");
        }

        /// <summary>
        /// Items built this way have no RootKey, so Info shows empty for keys and Path is the name
        /// alone; for values, the Path, ValueType and Info getters would dereference a null RootKey.
        /// </summary>
        public RegistryItem(string name, bool isRegistryKey)
        {
            RootKey = null;
            SubKey = null;
            Name = name;
            IsRegistryKey = isRegistryKey;
        }

        /// <summary>
        /// subKey is the path of the containing key relative to rootKey, and name is the key or
        /// value name inside it; the search passes null for subKey when the item sits directly
        /// under a hive.
        /// </summary>
        public RegistryItem(RegistryKey rootKey, string subKey, string name, bool isRegistryKey)
        {
            RootKey = rootKey;
            SubKey = subKey;
            Name = name;
            IsRegistryKey = isRegistryKey;
        }

        public RegistryKey RootKey { get; private set; }

        public string SubKey { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public bool IsRegistryKey { get; private set; }

        /// <summary>
        /// For a value, Path is the containing key; for a key, it includes the key's own name.
        /// Example: root "HKLM", SubKey "Software", name "Foo" gives "HKLM\Software\Foo" for a key
        /// and "HKLM\Software" for a value. A hive on the root list has no RootKey, and its name is
        /// its path.
        /// </summary>
        public string Path
        {
            get
            {
                if (IsRegistryKey == false)
                {
                    // A value lives in the key at SubKey, so its own name is not part of the path.
                    return string.Format("{0}\\{1}", RootKey.Path, SubKey);
                }
                else
                {
                    if (RootKey == null) return name;
                    return string.Format("{0}\\{1}\\{2}", RootKey.Path, SubKey, name);
                }
            }
        }

        public BitmapImage Icon
        {
            get
            {
                if (IsRegistryKey)
                {
                    // String-like types get the string icon; every other type, DWORD included,
                    // gets the binary icon. Reading ValueType here may open the registry once to
                    // learn the type.
                    return IconRegistryKey;
                }
                else if (ValueType == RegistryValueType.REG_SZ || ValueType == RegistryValueType.REG_MULTI_SZ || ValueType == RegistryValueType.REG_EXPAND_SZ)
                {
                    return IconRegistryString;
                }
                else
                {
                    return IconRegistryBinary;
                }
            }
        }

        /// <summary>
        /// Cache for Info: null means not yet computed, so the registry is read at most once per
        /// item unless the setter or the ValueData setter replaces the text.
        /// </summary>
        private string info;

        public string Info
        {
            get
            {
                if (info == null)
                {
                    if (IsRegistryKey)
                    {
                        if (RootKey == null)
                        {
                            info = string.Empty;
                        }
                        else
                        {
                            // The key's own name is appended to SubKey to open the key itself
                            // rather than its parent.
                            RegistryKey key = RootKey.OpenSubKey(string.Format("{0}\\{1}", SubKey, name));
                            if (key == null)
                            {
                                info = Resources.Resources.UnavailableInfo;
                            }
                            else
                            {
                                // The key is opened only to count its subkeys and values, then
                                // closed at once.
                                info = string.Format(Resources.Resources.RegistryKeyInfo, key.SubKeyCount, key.ValueCount);
                                key.Close();
                            }
                        }
                    }
                    else
                    {
                        RegistryKey key = RootKey.OpenSubKey(SubKey);
                        if (key == null)
                        {
                            info = Resources.Resources.UnavailableInfo;
                        }
                        else
                        {
                            // Stores the type in the cached field as a side effect, so a later
                            // ValueType or ValueData setter call does not have to look it up
                            // again.
                            valueType = key.GetValueType(name);
                            switch (valueType)
                            {
                                case RegistryValueType.REG_DWORD:
                                    // Shows the number in hex and decimal, e.g. 255 becomes
                                    // "0x000000FF (255)".
                                    info = string.Format("0x{0:X8} ({0})", key.GetDwordValue(name));
                                    break;
                                case RegistryValueType.REG_SZ:
                                    info = key.GetStringValue(name);
                                    break;
                                case RegistryValueType.REG_MULTI_SZ:
                                    // Strings are joined with two spaces, e.g. {"a", "b"} becomes
                                    // "a  b".
                                    info = string.Join("  ", key.GetMultiStringValue(name));
                                    break;
                                case RegistryValueType.REG_BINARY:
                                    // Bytes are shown as dash-separated hex pairs, e.g. {1, 10}
                                    // becomes "01-0A".
                                    info = BitConverter.ToString(key.GetBinaryValue(name));
                                    break;
                                case RegistryValueType.REG_NONE:
                                    info = Resources.Resources.UndefinedValue;
                                    break;
                                // Types without a case here, REG_EXPAND_SZ among them, show the
                                // unavailable text.
                                default:
                                    info = Resources.Resources.UnavailableInfo;
                                    break;
                            }
                            key.Close();
                        }
                    }
                }
                return info;
            }
            set
            {
                if (info != value)
                {
                    info = value;
                    NotifyPropertyChanged("Info");
                }
            }
        }

        public string Action
        {
            get
            {
                if (IsRegistryKey)
                {
                    return Resources.Resources.Open;
                }
                else
                {
                    return Resources.Resources.Edit;
                }
            }
        }

        public object ValueData
        {
            get
            {
                // SubKey is checked because items built without a root key have no containing key
                // to open.
                if (IsRegistryKey == false && SubKey != null)
                {
                    RegistryKey key = RootKey.OpenSubKey(SubKey);
                    if (key != null)
                    {
                        try
                        {
                            // Caches the type for the setter, which switches on the field rather
                            // than reading the registry.
                            valueType = key.GetValueType(name);
                            switch (valueType)
                            {
                                case RegistryValueType.REG_DWORD:
                                    // Unlike Info, a DWORD is returned in decimal only, so the
                                    // text can be edited and parsed back by the setter.
                                    return key.GetDwordValue(name).ToString();
                                case RegistryValueType.REG_SZ:
                                    return key.GetStringValue(name);
                                case RegistryValueType.REG_MULTI_SZ:
                                    return string.Join("  ", key.GetMultiStringValue(name));
                                case RegistryValueType.REG_BINARY:
                                    return BitConverter.ToString(key.GetBinaryValue(name));
                            }
                        }
                        finally
                        {
                            // The listed cases return from inside the try, so the key is closed
                            // here for every type.
                            key.Close();
                        }
                    }
                }
                // Reached for keys, for a containing key that cannot be opened and for types
                // without a case above.
                return string.Empty;
            }
            set
            {
                if (IsRegistryKey == false)
                {
                    // Only DWORD and string values are written; for any other type, or a type not
                    // yet read, nothing is stored but the notifications below still fire.
                    switch (valueType)
                    {
                        case RegistryValueType.REG_DWORD:
                            {
                                uint dwordValue;
                                // Only plain decimal text parses: "255" is stored, while "0xFF" or
                                // "-1" fails and shows the error box.
                                if (uint.TryParse(value.ToString(), out dwordValue))
                                {
                                    // Path already holds the root and containing key, e.g.
                                    // "HKLM\Software", with the value name passed apart.
                                    if (Registry.SetDwordValue(Path, name, dwordValue))
                                    {
                                        // Updates the cache directly so the Info notification
                                        // below shows the new number without reopening the key.
                                        info = string.Format("0x{0:X8} ({0})", dwordValue);
                                    }
                                    else
                                    {
                                        MessageBox.Show(string.Format(Resources.Resources.SetValueError, name), Resources.Resources.Error, MessageBoxButton.OK);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(string.Format(Resources.Resources.SetValueError, name), Resources.Resources.Error, MessageBoxButton.OK);
                                }
                            }
                            break;
                        case RegistryValueType.REG_SZ:
                            {
                                if (Registry.SetStringValue(Path, name, value.ToString()))
                                {
                                    info = value.ToString();
                                }
                                else
                                {
                                    MessageBox.Show(string.Format(Resources.Resources.SetValueError, name), Resources.Resources.Error, MessageBoxButton.OK);
                                }
                            }
                            break;
                    }
                    NotifyPropertyChanged("ValueData");
                    NotifyPropertyChanged("Info");
                }
            }
        }

        /// <summary>
        /// REG_NONE doubles as the not-yet-read marker, so a value whose stored type is REG_NONE is
        /// looked up again on each ValueType read.
        /// </summary>
        private RegistryValueType valueType;

        public RegistryValueType ValueType
        {
            get
            {
                if (valueType == RegistryValueType.REG_NONE)
                {
                    // Opens the containing key only to read the type, then closes it.
                    RegistryKey key = RootKey.OpenSubKey(SubKey);
                    if (key != null)
                    {
                        valueType = key.GetValueType(name);
                        key.Close();
                    }
                }
                return valueType;
            }
            set
            {
                if (valueType != value)
                {
                    valueType = value;
                    NotifyPropertyChanged("ValueType");
                }
            }
        }

        public string Value
        {
            get
            {
                if (IsRegistryKey)
                {
                    return Path;
                }
                else
                {
                    // Gives one line with path, name and data, e.g. "HKLM\Software\Foo = 5" for a
                    // value Foo holding 5 in HKLM\Software.
                    return string.Format("{0}\\{1} = {2}", Path, name, ValueData);
                }
            }
        }

        /// <summary>
        /// Builds a resource path from the icon name, e.g. "RegistryKey" gives
        /// "/RegistryEditor;component/Images/Icon_RegistryKey.png", and fills a bitmap from its
        /// stream, which the using block then disposes.
        /// </summary>
        public static BitmapImage LoadIcon(string iconName)
        {
            StreamResourceInfo resource = Application.GetResourceStream(new Uri(string.Format("/RegistryEditor;component/Images/Icon_{0}.png", iconName), UriKind.Relative));
            using (System.IO.Stream stream = resource.Stream)
            {
                BitmapImage image = new BitmapImage();
                image.SetSource(stream);
                return image;
            }
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify that a property changed
        public void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied first so that a subscriber leaving between the null check and
            // the call cannot make the call fail.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
