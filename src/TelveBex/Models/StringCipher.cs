/*
 * Password with which the password-type setup strings are stored encrypted in setup files.
 */
namespace TelveBex.Models
{
    public static class StringCipher
    {
        public static readonly string _password = string.Empty; // hidden text, not in the source
    }
}
