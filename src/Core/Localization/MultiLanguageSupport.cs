using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.UI;

namespace LionOfNemea.Core.Localization
{
    /// <summary>
    /// The game's texts in the language of the UI culture: German for German, English otherwise.
    /// Each language is a file Content/Strings/LANG.txt of "key=text" lines; a key on several
    /// lines is a list. Localized textures stand in a folder of their language.
    /// </summary>
    public static class MultiLanguageSupport
    {
        #region Fields

        private static readonly string[] languages = { "en", "de" };
        private static Dictionary<string, List<string>> strings;
        private static string language = "en";

        #endregion

        #region Properties

        public static string Language
        {
            get { return language; }
        }

        public static CultureInfo Culture
        {
            get { return CultureInfo.GetCultureInfo(language); }
        }

        #endregion

        #region Methods

        public static void Initialize()
        {
            language = Array.IndexOf(languages, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) >= 0
                ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
                : languages[0];
            var table = new Dictionary<string, List<string>>();
            using (var reader = new StreamReader(TitleContainer.OpenStream(Path.Combine("Content", "Strings", language + ".txt"))))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int split = line.IndexOf('=');
                    if (split <= 0 || line.StartsWith("#"))
                        continue;
                    string key = line.Substring(0, split).Trim();
                    if (!table.ContainsKey(key))
                        table[key] = new List<string>();
                    table[key].Add(line.Substring(split + 1));
                }
            }
            strings = table;
        }

        public static void UnInitialize()
        {
            strings = null;
        }

        /// <summary>
        /// The text of the key (the lines of a list joined by "/n"), or the key itself when it has none.
        /// </summary>
        public static string GetLocalizedString(string key)
        {
            List<string> lines;
            if (strings == null || !strings.TryGetValue(key, out lines))
                return key;
            return string.Join("/n", lines);
        }

        /// <summary>
        /// The lines of the key, each formatted with the arguments.
        /// </summary>
        public static string[] GetLocalizedStringList(string key, string[] args)
        {
            List<string> lines;
            if (strings == null || !strings.TryGetValue(key, out lines))
                return new[] { key };
            var result = new string[lines.Count];
            for (int i = 0; i < lines.Count; i++)
                result[i] = string.Format(lines[i], args);
            return result;
        }

        /// <summary>
        /// The asset name of a localized texture: folder/LANG/name.
        /// </summary>
        public static string FormatLocalizedTexture(string folder, string name)
        {
            return folder + "/" + language + "/" + name;
        }

        /// <summary>
        /// The number in the language's format, with the characters the font lacks as spaces.
        /// </summary>
        public static string FormatNumber(double value, SpriteFont font, string format)
        {
            return TextHelper.Printable(font, value.ToString(format, Culture));
        }

        #endregion
    }
}
