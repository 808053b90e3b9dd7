/*
 * Loads a tab-separated localization table from Resources into one string dictionary per
 * recognised language column, and answers lookups for "$"-prefixed tags in the selected language.
 * Awake registers the manager with the engine and builds the tables. It then applies the player's
 * saved language, or else picks one from the system language. LanguageChanged turns a language
 * code into a column index stored in currentTagLanguage and asks LocalizedElement objects to
 * update. GetLocalizedEntry reads through that index, so the tables must be built before any
 * lookup; only the overload taking a language index builds them on demand.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using UI;

namespace UI
{
    public class LocalizationManager : MonoBehaviourSingleton<LocalizationManager>, ManagerInterface
    {
        /// <summary>
        /// Language codes matched case-insensitively against the header row; columns headed by any
        /// other text are not loaded.
        /// </summary>
        public static string es_ES = "esES";
        public static string en_GB = "enGB";
        public static string de_DE = "deDE";

        /// <summary>
        /// Ordered like TagLanguagesNames, which follows the order in which recognised language
        /// columns appear in the header row.
        /// </summary>
        private Dictionary<string,string>[] TagLanguages; //multidimensional languages, one dim per lang and one key-value dict of strings
        private String[] TagLanguagesNames;
        /// <summary>
        /// Index used both for duplicate-key checks while parsing and as the fallback language; 0
        /// is the first recognised column.
        /// </summary>
        private int defaultTagLanguage = 0; // this is for languages not implemented yet

        #region mem_mgment
        private void Awake()
        {
            MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);

            MonoBehaviourSingleton<LocalizationManager>.Instance.initTagBasedLocalization();

            // A stored "language" entry means the player chose a language before, so
            // PlayerManager's value is applied; otherwise the system language decides.
            if(MonoBehaviourSingleton<UserDataManager>.Instance.HasUserData("language"))
            {
                MonoBehaviourSingleton<LocalizationManager>.Instance.LanguageChanged(MonoBehaviourSingleton<PlayerManager>.Instance.Language);
            }
            else
            {
                MonoBehaviourSingleton<LocalizationManager>.Instance.ChooseNativeLanguage();
            }
        }
        #endregion

        public void Initialize()
        {

        }

        public void PostInitialize()
        {
            
        }
        
        public bool Ready()
        {
            return true;
        }

        #region Tag-based Localization
        public void initTagBasedLocalization()
        {
            // If the resource is missing or not a TextAsset, the method logs and returns, and
            // TagLanguages stays null.
            UnityEngine.Object resource = Resources.Load("FitTheFat_Localization");

            TextAsset csv = resource as TextAsset;

            StringReader file = csv != null ? new StringReader (csv.text) : null;

            if (file == null)
            {
                Debug.Log("[Localization] file not found or not readable");
                return;
            }

            Debug.Log("[Localization] file parsed");

            string line = file.ReadLine();
            int linecount = 1;
            // The first line is the header. For example, "key\tenGB\tesES" gives tagindexes [1,2]
            // and names ["enGB","esES"]; the key column is skipped because its header is not a
            // language code.
            string[] maintagcolumns = line.Split('\t');

            List<int> tagindexes = new List<int>();

            for(int i=0; i<maintagcolumns.Length; i++)
            {
                if(isValidTagLanguage(maintagcolumns[i]))
                    tagindexes.Add(i);
            }

            int tagcount = tagindexes.Count;
            TagLanguages = new Dictionary<string,string>[tagcount];
            TagLanguagesNames = new string[tagcount];
            
            for(int i=0; i<tagcount; i++)
            {
                TagLanguages[i] = new Dictionary<string,string>();
                TagLanguagesNames[i] = maintagcolumns[tagindexes[i]];
            }

            while((line = file.ReadLine())!=null)
            {
                linecount++;
                
                string[] tags = line.Split('\t');

                // Keys are lower-cased and trimmed so lookups ignore case. A key already present
                // in the default-language dictionary makes the whole row a duplicate that is
                // skipped with a warning. Rows with an empty key are skipped without a warning.
                if(!TagLanguages[defaultTagLanguage].ContainsKey(tags[0].ToLower().Trim()) && !string.IsNullOrEmpty(tags[0]))
                {
                    // Cell i goes to dictionary tagindexes.IndexOf(i). For example, the row
                    // "Menu.Play\tPlay\tJugar" adds "menu.play" with "Play" under enGB and "Jugar"
                    // under esES. A row shorter than the header leaves the later languages without
                    // that key.
                    for(int i=0; i<tags.Length;i++)
                    {
                        if(tagindexes.Contains(i))
                        {
                            int lang = tagindexes.IndexOf(i);
                            TagLanguages[lang].Add(tags[0].ToLower().Trim(),tags[i]);
                        }   
                    }
                }
                else if(tags[0].ToLower() != string.Empty)
                {
                    Debug.LogWarningFormat("Duplicated key on line {0}, it will be ignored",linecount);
                }
            }
        }

        /// <summary>
        /// Writes the code to GameEngine.Localization and does not touch currentTagLanguage: a
        /// Spanish system gets esES, every other system gets enGB.
        /// </summary>
        public void ChooseNativeLanguage()
        {
            SystemLanguage lang = Application.systemLanguage;

            switch(lang)
            {
                case SystemLanguage.Spanish:
                    MonoBehaviourSingleton<GameEngine>.Instance.Localization = es_ES;
                    break;
                default:
                    MonoBehaviourSingleton<GameEngine>.Instance.Localization = en_GB;
                    break;
            }
        }

        /// <summary>
        /// Matches the code case-insensitively against the header names. An unknown code falls back
        /// to defaultTagLanguage with a warning, and visible elements are refreshed in either case.
        /// </summary>
        public void LanguageChanged(string newLanguage)
        {
            bool found = false;
            for (int i = 0; i < TagLanguagesNames.Length; i++)
            {
                if (newLanguage.ToLower() == TagLanguagesNames[i].ToLower())
                {
                    currentTagLanguage = i;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                currentTagLanguage = defaultTagLanguage;
                Debug.LogWarningFormat("Language '{0}' not found setting default ({1}) as current", newLanguage, TagLanguagesNames[defaultTagLanguage]);
            }
            RefreshTagLocalizedElements();
        }
        /// <summary>
        /// Shared index into TagLanguages and TagLanguagesNames; it is also overwritten by the
        /// two-argument GetLocalizedEntry.
        /// </summary>
        public int currentTagLanguage = 0;

        public void RefreshTagLocalizedElements()
        {
            // Only LocalizedElement objects that exist when this runs are updated; elements
            // created later must localize themselves.
            LocalizedElement[] elements = FindObjectsOfType(typeof(LocalizedElement)) as LocalizedElement[];

            foreach(LocalizedElement e in elements)
            {
                e.UpdateLanguage();
            }
        }

        /// <summary>
        /// Builds the tables on first use. It sets currentTagLanguage permanently, so later
        /// single-argument lookups also use this language.
        /// </summary>
        public string GetLocalizedEntry(string tagEntry, int Language)
        {
            if(TagLanguages == null)
                initTagBasedLocalization();

            currentTagLanguage = Language;

            return GetLocalizedEntry(tagEntry);
        }
        /// <summary>
        /// Text without a leading "$" comes back trimmed but otherwise unchanged. "$Menu.Play" is
        /// looked up as "menu.play"; if the key is missing or its text is empty, the marker
        /// "Menu.Play.enGB" is returned instead. Literal backslash-n pairs in the table become real
        /// newlines.
        /// </summary>
        public string GetLocalizedEntry(string tagEntry)
        {
            tagEntry = tagEntry.Trim();

            if(tagEntry.StartsWith("$"))
            {
                tagEntry = tagEntry.Substring(1,tagEntry.Length - 1);

                string result = string.Empty;

                bool found = TagLanguages[currentTagLanguage].TryGetValue(tagEntry.ToLower(), out result); 

                if(!found || result.Length < 1)
                    result = tagEntry + "." + TagLanguagesNames[currentTagLanguage];

                result = result.Replace("\\n","\n");
        
                return result;
            }
            return tagEntry;
        }

        private bool isValidTagLanguage(string languagename)
        {
            bool result = false;

            if( languagename.ToLower() == es_ES.ToLower()
                || languagename.ToLower() == en_GB.ToLower()
                || languagename.ToLower() == de_DE.ToLower())
                result = true;
            return result;
        }

        #endregion
    }
}
