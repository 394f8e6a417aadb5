/*
 * Reads and writes single registry values addressed by a path string: its first four characters
 * pick the hive, and the rest after one separator character is the subkey. Both methods share the
 * same root selection, so only the HKLM and HKCU prefixes work; any other prefix throws
 * NotSupportedException before the registry is touched. Reads turn three value kinds into text,
 * and writes always store a string value.
 */
using Microsoft.Win32;
using System.Diagnostics;


namespace Quanotra.CresusToolkit.Internal
{
    public static class Win32Registry
    {
        public static string ReadStringValue(string path, string name)
        {
            // Precondition: path has at least five characters. For example, @"HKCU\Software\X"
            // gives rootName "HKCU" and path "Software\X", and the character at index 4 is dropped
            // unchecked.
            var rootName = path.Substring(0, 4);
            path = path.Substring(5);

            RegistryKey root;

            switch (rootName)
            {
                case "HKLM":
                    root = Registry.LocalMachine;
                    break;

                case "HKCU":
                    root = Registry.CurrentUser;
                    break;

                default:
                    throw new System.NotSupportedException(string.Format("Root {0} not supported", rootName));
            }

            using (var key = root.OpenSubKey(path))
            {
                // A missing subkey returns null instead of throwing, the same as a missing value
                // below.
                if (key == null)
                {
                    return null;
                }

                var value = key.GetValue(name);

                if (value == null)
                {
                    return null;
                }

                var valueKind = key.GetValueKind(name);

                switch (valueKind)
                {
                    case RegistryValueKind.String   : return (string) value;
                    // DWORD values come back as eight uppercase hex digits, so 255 gives
                    // "000000FF" and -1 gives "FFFFFFFF".
                    case RegistryValueKind.DWord    : return ((int) value).ToString ("X8");
                    // Multi-string entries are joined with a newline, so {"a", "b"} gives "a\nb".
                    case RegistryValueKind.MultiString: return string.Join ("\n", (string[]) value);
                    default:
                        throw new System.NotSupportedException("Unsupported value type");
                }
            }
        }

        public static bool WriteStringValue(string path, string name, string value)
        {
            var rootName = path.Substring(0, 4);
            path = path.Substring(5);

            RegistryKey root;

            switch (rootName)
            {
                case "HKLM":
                    root = Registry.LocalMachine;
                    break;

                case "HKCU":
                    root = Registry.CurrentUser;
                    break;

                default:
                    throw new System.NotSupportedException(string.Format("Root {0} not supported", rootName));
            }

            // CreateSubKey opens the key or creates every missing level of it, so a write does not
            // depend on the key already existing.
            using (var key = root.CreateSubKey(path))
            {
                if (key == null)
                {
                    Trace.WriteLine("Could not write to " + path);
                    return false;
                }

                key.SetValue(name, value, RegistryValueKind.String);
                return true;
            }
        }
    }
}
