// Stand-in for the native-access library, which can't be had: the four hives of an in-memory
// registry and the calls that change it by full path ("HIVE\key\key"). Nothing is kept after the app
// ends. Empty path segments are skipped.
using System;

namespace NativeAccess.Registry
{
    public static class Registry
    {
        public static readonly RegistryKey ClassesRoot = new RegistryKey("HKEY_CLASSES_ROOT");
        public static readonly RegistryKey CurrentUser = new RegistryKey("HKEY_CURRENT_USER");
        public static readonly RegistryKey LocalMachine = new RegistryKey("HKEY_LOCAL_MACHINE");
        public static readonly RegistryKey Users = new RegistryKey("HKEY_USERS");

        /// <summary>
        /// Gives the hive of that full name, or null for any other name.
        /// </summary>
        public static RegistryKey GetRootKeyFromName(string name)
        {
            foreach (RegistryKey root in new RegistryKey[] { ClassesRoot, CurrentUser, LocalMachine, Users })
            {
                if (string.Equals(root.Path, name, StringComparison.OrdinalIgnoreCase))
                {
                    return root;
                }
            }
            return null;
        }

        /// <summary>
        /// Makes every missing key on the path; a path that names only a hive fails.
        /// </summary>
        public static bool CreateKey(string path)
        {
            string[] names = Split(path);
            RegistryKey key = names.Length < 2 ? null : GetRootKeyFromName(names[0]);
            if (key == null)
            {
                return false;
            }
            for (int i = 1; i < names.Length; i++)
            {
                key = key.CreateSubKey(names[i]);
            }
            return true;
        }

        /// <summary>
        /// Removes the key with all under it; a missing key or a hive fails.
        /// </summary>
        public static bool DeleteKey(string path)
        {
            string[] names = Split(path);
            RegistryKey parent = names.Length < 2 ? null : OpenKey(string.Join("\\", names, 0, names.Length - 1));
            return parent != null && parent.DeleteSubKey(names[names.Length - 1]);
        }

        public static bool DeleteValue(string path, string name)
        {
            RegistryKey key = OpenKey(path);
            return key != null && key.DeleteValue(name);
        }

        public static bool SetDwordValue(string path, string name, uint value)
        {
            return SetValue(path, name, RegistryValueType.REG_DWORD, value);
        }

        public static bool SetStringValue(string path, string name, string value)
        {
            return SetValue(path, name, RegistryValueType.REG_SZ, value);
        }

        internal static string[] Split(string path)
        {
            return (path ?? string.Empty).Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The setters fail when the key doesn't exist.
        /// </summary>
        private static bool SetValue(string path, string name, RegistryValueType type, object data)
        {
            RegistryKey key = OpenKey(path);
            if (key == null)
            {
                return false;
            }
            key.SetValue(name, type, data);
            return true;
        }

        private static RegistryKey OpenKey(string path)
        {
            string[] names = Split(path);
            RegistryKey root = names.Length == 0 ? null : GetRootKeyFromName(names[0]);
            return root == null ? null : root.OpenSubKey(string.Join("\\", names, 1, names.Length - 1));
        }
    }
}
