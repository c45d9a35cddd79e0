/*
 * Static pass-through helpers for string length and comparison, type checks, a new text file's
 * writer and the valid-value background colour. Each makes one framework call and returns its
 * result; the trailing key arguments are ignored.
 */
namespace XamlGeneratedNamespace {

    public sealed partial class GeneratedInternalTypeHelper {

        [System.Security.SecuritySafeCritical]
        internal static int GetStringLength<T0>(T0 text, char key1, char key2) where T0 : class {
            return (text as string).Length;
        }

        [System.Security.SecuritySafeCritical]
        internal static bool AreTypesEqual<T0, T1>(T0 first, T1 second, int key1, char key2) where T0 : System.Type where T1 : System.Type {
            return first == second;
        }

        [System.Security.SecuritySafeCritical]
        internal static int CompareValues<T0, T1>(T0 first, T1 second, char key1, int key2) where T0 : class where T1 : class {
            return string.Compare(first as string, second as string);
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Type GetExceptionType<T0>(T0 exception, int key1, int key2) where T0 : System.Exception {
            return exception.GetType();
        }

        [System.Security.SecuritySafeCritical]
        internal static System.IO.StreamWriter CreateStreamWriter<T0>(T0 path, char key1, int key2) where T0 : class {
            // Creates the file, or empties an existing one, and writes UTF-8.
            return System.IO.File.CreateText(path as string);
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Media.Color ResolveColor(char key1, int key2) {
            return System.Windows.Media.Colors.Transparent;
        }
    }
}
