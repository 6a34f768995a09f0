/*
 * Converts between the Languages enum and short language strings, and reads per-language noise
 * word files into a shared dictionary keyed by language. The two conversion methods are
 * independent of each other. LoadNoiseWords fills a dictionary the caller supplies, adding one
 * inner word set for each language that has a file.
 */
namespace SearchEngine.Searching
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal class Language
    {
        public enum Languages { none, daDK, enUS, deDE, nnNO };

        /// <summary>
        /// Unmapped values, including none, fall back to "uk", which is the same string enUS gives.
        /// </summary>
        public string GetLanguageShortString(Languages language)
        {
            switch (language)
            {
                case Languages.daDK:
                    return "dk";

                case Languages.deDE:
                    return "de";

                case Languages.enUS:
                    return "uk";

                case Languages.nnNO:
                    return "no";

                default:
                    return "uk";
            }
        }

        /// <summary>
        /// The prefix and suffix checks run before the exact-match switch and in this order, so
        /// "de-no" gives deDE and "nb-NO" gives nnNO. A bare "en" matches nothing and returns none,
        /// and a null argument throws on ToLower.
        /// </summary>
        public Languages GetLanguageFromShortString(string language)
        {
            if (language.ToLower().StartsWith("de-"))
                return Languages.deDE;

            if (language.ToLower().StartsWith("en-"))
                return Languages.enUS;

            if (language.ToLower().EndsWith("-no"))
                return Languages.nnNO;

            switch (language.ToLower())
            {
                case "da":
                case "dk":
                case "da-dk":
                    return Languages.daDK;

                case "de":
                    return Languages.deDE;

                case "uk":
                    return Languages.enUS;

                case "no":
                    return Languages.nnNO;

                default:
                    return Languages.none;
            }
        }

        internal void LoadNoiseWords(string dataFolder, Dictionary<string, Dictionary<string, string>> noiseWords, List<string> searchLanguages)
        {
            foreach (string lang in searchLanguages)
            {
                //Only load noisewords if a file for the language exists
                var langFile = new FileInfo(dataFolder + @"\noisewords\" + lang + ".txt");
                if (!langFile.Exists) continue;

                // Keys are trimmed, lower-cased lines with blank lines and repeats dropped, and
                // each value is the language name.
                Dictionary<string, string> nw = new Dictionary<string, string>();

                using (StreamReader reader = new StreamReader(langFile.FullName))
                {
                    string line;

                    while ((line = reader.ReadLine()) != null)
                    {
                        string w = line.Trim().ToLower();
                        if (!w.Equals(""))
                            if(!nw.ContainsKey(w))
                                nw.Add(w, lang);
                    }
                }

                // Add throws if lang is already a key, so a language repeated in searchLanguages,
                // or one the caller preloaded, fails here.
                noiseWords.Add(lang, nw);
            }
        }
    }
}
