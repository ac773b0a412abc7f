// Stand-in for the native-access library, which can't be had: the value types of its registry.
namespace NativeAccess.Registry
{
    public enum RegistryValueType
    {
        REG_NONE = 0,
        REG_SZ = 1,
        REG_EXPAND_SZ = 2,
        REG_BINARY = 3,
        REG_DWORD = 4,
        REG_MULTI_SZ = 7,

        // The names that the pages use for the same types.
        Default = REG_NONE,
        String = REG_SZ,
        Binary = REG_BINARY,
        Dword = REG_DWORD,
        MultiString = REG_MULTI_SZ
    }
}
