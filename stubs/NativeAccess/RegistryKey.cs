// Stand-in for the native-access library, which can't be had: one key of an in-memory registry that
// lasts while the app runs. Key and value names compare without regard to case.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NativeAccess.Registry
{
    public class RegistryKey
    {
        private readonly Dictionary<string, RegistryKey> subKeys = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, KeyValuePair<RegistryValueType, object>> values = new Dictionary<string, KeyValuePair<RegistryValueType, object>>(StringComparer.OrdinalIgnoreCase);

        internal RegistryKey(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Full path of the key, such as "HKEY_LOCAL_MACHINE\Software".
        /// </summary>
        public string Path { get; private set; }

        public int SubKeyCount
        {
            get { return subKeys.Count; }
        }

        public int ValueCount
        {
            get { return values.Count; }
        }

        /// <summary>
        /// Opens a key below this one. Empty segments are skipped, so null, "" and "\Foo" are
        /// accepted; a missing key gives null.
        /// </summary>
        public RegistryKey OpenSubKey(string subKey)
        {
            RegistryKey key = this;
            foreach (string name in Registry.Split(subKey))
            {
                if (!key.subKeys.TryGetValue(name, out key))
                {
                    return null;
                }
            }
            return key;
        }

        public string[] GetSubKeyNames()
        {
            return subKeys.Keys.ToArray();
        }

        public string[] GetValueNames()
        {
            return values.Keys.ToArray();
        }

        /// <summary>
        /// A missing value's type is REG_NONE.
        /// </summary>
        public RegistryValueType GetValueType(string name)
        {
            KeyValuePair<RegistryValueType, object> value;
            return values.TryGetValue(name, out value) ? value.Key : RegistryValueType.REG_NONE;
        }

        public uint GetDwordValue(string name)
        {
            return (uint)values[name].Value;
        }

        public string GetStringValue(string name)
        {
            return (string)values[name].Value;
        }

        public string[] GetMultiStringValue(string name)
        {
            return (string[])values[name].Value;
        }

        public byte[] GetBinaryValue(string name)
        {
            return (byte[])values[name].Value;
        }

        /// <summary>
        /// Nothing is held open in memory, so a closed key, a hive too, stays usable.
        /// </summary>
        public void Close()
        {
        }

        internal RegistryKey CreateSubKey(string name)
        {
            RegistryKey key;
            if (!subKeys.TryGetValue(name, out key))
            {
                key = new RegistryKey(Path + "\\" + name);
                subKeys.Add(name, key);
            }
            return key;
        }

        internal bool DeleteSubKey(string name)
        {
            return subKeys.Remove(name);
        }

        internal void SetValue(string name, RegistryValueType type, object data)
        {
            values[name] = new KeyValuePair<RegistryValueType, object>(type, data);
        }

        internal bool DeleteValue(string name)
        {
            return values.Remove(name);
        }
    }
}
