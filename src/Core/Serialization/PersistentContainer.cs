using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LionOfNemea.Core.Serialization
{
    /// <summary>
    /// A key/value store that reads and writes itself as "key=value" lines, from a reader or a file.
    /// </summary>
    public class PersistentContainer
    {
        /// <summary>
        /// Every access locks this dictionary; Read takes the lock once per line.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string key]
        {
            get { return GetString(key, null); }
            set { SetValue(key, value); }
        }

        public bool Contains(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public string GetString(string key, string defaultValue)
        {
            string value;
            lock (values)
                return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public int GetInt(string key, int defaultValue)
        {
            int value;
            // Parsed with the invariant culture, as SetValue writes; a missing or unreadable value
            // gives the default.
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public void SetValue(string key, object value)
        {
            // Values are stored as invariant-culture text. A bool becomes "True" or "False", which
            // GetBool reads back.
            lock (values)
                values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void Read(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int split = line.IndexOf('=');
                // Splits at the first '=', so values may contain '=' but keys may not. Lines
                // without '=' or with an empty key are skipped, and a key read twice keeps the
                // later value.
                if (split > 0)
                    SetValue(line.Substring(0, split), line.Substring(split + 1));
            }
        }

        public void Write(TextWriter writer)
        {
            // The lock is held for the whole write.
            lock (values)
                foreach (var pair in values)
                    writer.WriteLine(pair.Key + "=" + pair.Value);
        }

        /// <summary>
        /// Reads the file; false when there is none.
        /// </summary>
        public bool Load(string path)
        {
            if (!File.Exists(path))
                return false;
            using (var reader = new StreamReader(path))
                Read(reader);
            return true;
        }

        public void Save(string path)
        {
            // Creates the folder first, so saving into a folder that does not exist yet works.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var writer = new StreamWriter(path))
                Write(writer);
        }
    }
}
