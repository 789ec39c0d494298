// Replacement for Microsoft.Win32.Registry.GetValue, which throws PlatformNotSupportedException
// on Linux. It reads the keys from a Windows registry export, registry.reg in the working
// directory (UTF-16 as regedit writes it, or UTF-8/ASCII), and answers as Windows does.
using System;
using System.IO;
using System.Text;

namespace Microsoft.Win32
{
    public static class Registry
    {
        private const string ExportFile = "registry.reg";

        /// <summary>
        /// Returns the string value valueName of key keyName (full path, such as
        /// HKEY_LOCAL_MACHINE\SOFTWARE\...); null when the key is absent, defaultValue when only
        /// the value is. Key and value names compare case-insensitively.
        /// </summary>
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            if (!File.Exists(ExportFile))
            {
                return null;
            }
            bool keyFound = false;
            bool inKey = false;
            string wantedName = "\"" + (valueName ?? "") + "\"";
            foreach (string rawLine in File.ReadAllText(ExportFile).Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inKey = string.Equals(line.Substring(1, line.Length - 2), keyName.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase);
                    keyFound |= inKey;
                }
                else if (inKey && line.StartsWith(wantedName + "=\"", StringComparison.OrdinalIgnoreCase) && line.EndsWith("\""))
                {
                    return unescape(line.Substring(wantedName.Length + 2, line.Length - wantedName.Length - 3));
                }
            }
            return keyFound ? defaultValue : null;
        }

        /// <summary>
        /// Undoes the export's escaping: a backslash takes the next character as it is.
        /// </summary>
        private static string unescape(string text)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                }
                result.Append(text[i]);
            }
            return result.ToString();
        }
    }
}
