using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace pelnovel
{
    /// <summary>
    /// A settings file of "key=value" lines.
    /// </summary>
    public class Settings
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Creates the settings of the given file; nothing is read before <see cref="Open"/>.
        /// </summary>
        /// <param name="fileName">path of the settings file</param>
        public Settings(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Gets or sets the path of the settings file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Reads the file; a missing file gives no keys.
        /// </summary>
        public void Open()
        {
            keys.Clear();
            values.Clear();

            if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
                return;

            foreach (string line in File.ReadAllLines(FileName))
            {
                int separator = line.IndexOf('=');
                if (separator <= 0)
                    continue;

                string key = line.Substring(0, separator).Trim();
                if (key.Length > 0)
                    Store(key, line.Substring(separator + 1).Trim());
            }
        }

        /// <summary>
        /// Writes all keys into the file, creating its folder if needed.
        /// </summary>
        public void Save()
        {
            string folder = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            List<string> lines = new List<string>();
            foreach (string key in keys)
                lines.Add(key + "=" + values[key]);

            File.WriteAllLines(FileName, lines.ToArray());
        }

        /// <summary>
        /// Sets a text value.
        /// </summary>
        public void Write(string key, string value)
        {
            Store(key, value ?? string.Empty);
        }

        /// <summary>
        /// Sets a whole number.
        /// </summary>
        public void Write(string key, int value)
        {
            Store(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets a number (invariant culture).
        /// </summary>
        public void Write(string key, double value)
        {
            Store(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets a yes/no value.
        /// </summary>
        public void Write(string key, bool value)
        {
            Store(key, value.ToString());
        }

        /// <summary>
        /// Gets a text value, or the default when the key is missing.
        /// </summary>
        public string Read(string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Gets a whole number, or the default when the key is missing or holds no whole number.
        /// </summary>
        public int Read(string key, int defaultValue)
        {
            int result;
            string value;
            if (values.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// Gets a number (invariant culture), or the default when the key is missing or holds no number.
        /// </summary>
        public double Read(string key, double defaultValue)
        {
            double result;
            string value;
            if (values.TryGetValue(key, out value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// Gets a yes/no value ("True"/"False"), or the default when the key is missing or holds neither.
        /// </summary>
        public bool Read(string key, bool defaultValue)
        {
            bool result;
            string value;
            if (values.TryGetValue(key, out value) && bool.TryParse(value, out result))
                return result;
            return defaultValue;
        }

        private void Store(string key, string value)
        {
            if (!values.ContainsKey(key))
                keys.Add(key);
            values[key] = value;
        }
    }
}
