/*
 * Keeps string settings in memory and mirrors them to a key=value text file. The constructor loads
 * the file if it exists, Get converts a stored string to the requested type with the invariant
 * culture, and Set stores one value and rewrites the entire file from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace App.MailRules
{
    /// <summary>
    /// Key/value settings in a text file of key=value lines, read when the store is made and
    /// written whole on every change.
    /// </summary>
    internal class SettingsStore
    {
        private readonly string path;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public SettingsStore(string path)
        {
            this.path = path;

            if (!File.Exists(path))
                return;

            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c"; lines with no
                // '=' or a leading '=' are skipped, and a repeated key keeps its last value.
                if (i > 0)
                    values[line.Substring(0, i)] = line.Substring(i + 1);
            }
        }

        public T Get<T>(string key, T defaultValue)
        {
            string value;
            if (!values.TryGetValue(key, out value))
                return defaultValue;

            return (T) Convert.ChangeType(value, typeof (T), CultureInfo.InvariantCulture);
        }

        public void Set<T>(string key, T value)
        {
            values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);

            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> item in values)
                lines.Add(item.Key + "=" + item.Value);

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines.ToArray());
        }
    }
}
