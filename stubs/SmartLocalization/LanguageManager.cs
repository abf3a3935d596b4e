// Stand-in for the SmartLocalization plug-in's LanguageManager and SmartCultureInfo: texts come from
// flat JSON files Localization/Language.<code>.json (key -> text) next to the running assembly;
// English is loaded at first use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    public class LanguageManager
    {
        private static LanguageManager instance;
        private Dictionary<string, string> texts;

        public static LanguageManager Instance
        {
            get { return instance ?? (instance = new LanguageManager()); }
        }

        private LanguageManager()
        {
            texts = Load("en");
        }

        public string GetTextValue(string key)
        {
            string text;
            if (texts.TryGetValue(key, out text))
            {
                return text;
            }
            Debug.LogError("LanguageManager: no text for key " + key);
            return key;
        }

        public bool HasKey(string key)
        {
            return texts.ContainsKey(key);
        }

        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            var code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            if (!File.Exists(FilePath(code)))
            {
                return null;
            }
            return new SmartCultureInfo(code);
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo)
        {
            texts = Load(cultureInfo.languageCode);
        }

        private static Dictionary<string, string> Load(string languageCode)
        {
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath(languageCode)));
        }

        private static string FilePath(string languageCode)
        {
            return Path.Combine(AppContext.BaseDirectory, "Localization", "Language." + languageCode + ".json");
        }
    }
}
