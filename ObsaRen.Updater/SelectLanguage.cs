/*
 * Decides which help and resource files the updater downloads, based on the languages the user
 * chose. The static constructor fills the known-language table. AddLanguageManual copies entries
 * into the selected set. CheckFileDownload tests file names against that set, so languages must be
 * added before filtering.
 */
using System;
using System.Collections.Generic;

namespace ObsaRen.Updater
{
    public class SelectLanguage
    {
        /// <summary>
        /// Known languages, display name mapped to two-letter code, filled once by the static
        /// constructor.
        /// </summary>
        static Dictionary<string, string> languageDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Languages chosen for download. It starts empty, so language-specific files are rejected
        /// until AddLanguageManual runs.
        /// </summary>
        static Dictionary<string, string> selectedLanguageDictionary = new Dictionary<string, string>();

        static SelectLanguage()
        {
            FillAvailableLanguageList();
        }

        static void FillAvailableLanguageList()
        {
            languageDictionary = new Dictionary<string, string>();
            languageDictionary.Add("Slovenščina", "sl"); // Slovenian
            languageDictionary.Add("English", "en");
        }

        public static void AddLanguageManual(string language)
        {
            foreach (KeyValuePair<string, string> j in languageDictionary)
            {
                // With only the two built-in entries, both match the hard-coded names, so every
                // call selects Slovenian and English whatever the argument.
                if ((j.Key.ToUpper() == "SLOVENŠČINA") || (j.Key.ToUpper() == "ENGLISH") || (j.Key.ToUpper() == language.ToUpper()))
                {
                    if (!selectedLanguageDictionary.ContainsKey(j.Key))
                    {
                        selectedLanguageDictionary.Add(j.Key, j.Value);
                    }
                }
            }
        }

        public static bool CheckFileDownload(string filename)
        {
            if (filename.ToUpper().EndsWith(".CHM"))
            {
                if (!filename.ToUpper().Contains("PRIVITOR"))
                    return true;
                if (filename.ToUpper() == "PRIVITOR.CHM")
                    filename = "PRIVITOR_SL.chm";
                // The code follows the nine-character prefix "PRIVITOR_", so "PRIVITOR_EN.chm"
                // gives "EN", lowered to "en". The unsuffixed file is mapped above to the
                // Slovenian one.
                string languageCode = filename.Substring(9, 2);
                return selectedLanguageDictionary.ContainsValue(languageCode.ToLower());
            }
            else if (filename.ToUpper().EndsWith("RESOURCES.DLL"))
            {
                //Resources\sl\ResXPlusClient.resources.dll

                bool foundLang = false;
                // A DLL counts as language-specific only if its path holds a known code as a
                // folder between forward slashes, e.g. "Resources/sl/x.resources.dll".
                foreach (KeyValuePair<string, string> j in languageDictionary)
                {
                    if (filename.Contains("/" + j.Value + "/"))
                    {
                        foundLang = true;
                        break;
                    }

                }
                if (foundLang)
                {
                    foreach (KeyValuePair<string, string> j in selectedLanguageDictionary)
                    {
                        if (filename.Contains("/" + j.Value + "/"))
                            return true;
                    }
                    return false;
                }

            }
            else
                return true;
            // Resource DLLs outside any known language folder are downloaded.
            return true;

        }
    }
}
