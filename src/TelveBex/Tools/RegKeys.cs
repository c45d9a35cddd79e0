/*
 * Default values of the registry settings that RegistryKeys reads and resets: no user name and no
 * password stored.
 */
namespace TelveBex.Tools
{
    public static class RegKeys
    {
        public const string RegUserNameDefaultValue = "";
        public const string RegPasswordDefaultValue = "";
    }
}
