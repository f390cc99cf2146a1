// Stand-in for I2 Localization (I2.Loc): the current language, set by the host as the device language
// would set it, and translations read from the terms file Resources/I2Terms (tab-separated: a header
// "Term" then language codes, then one term a line). A missing translation falls back to English.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { "en", "English" }, { "ru", "Russian" }, { "he", "Hebrew" }, { "cs", "Czech" },
            { "tr", "Turkish" }, { "hy", "Armenian" }, { "kk", "Kazakh" },
        };
        static Dictionary<string, Dictionary<string, string>> terms;

        public static string CurrentLanguageCode { get; set; } = "en";
        public static string CurrentLanguage
        {
            get { return names.TryGetValue(CurrentLanguageCode, out var n) ? n : CurrentLanguageCode; }
            set { CurrentLanguageCode = names.FirstOrDefault(p => p.Value == value).Key ?? value; }
        }

        public static string GetTranslation(string term)
        {
            if (terms == null) Load();
            if (string.IsNullOrEmpty(term) || !terms.TryGetValue(term, out var row)) return null;
            return row.TryGetValue(CurrentLanguageCode, out var t) && t.Length > 0 ? t : row.TryGetValue("en", out var en) ? en : null;
        }

        static void Load()
        {
            terms = new Dictionary<string, Dictionary<string, string>>();
            var file = Resources.Load<TextAsset>("I2Terms");
            if (file == null) return;
            var lines = file.text.Replace("\r", "").Split('\n').Where(l => l.Length > 0).ToArray();
            var codes = lines[0].Split('\t');
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split('\t');
                var row = new Dictionary<string, string>();
                for (int i = 1; i < cells.Length && i < codes.Length; i++) row[codes[i]] = cells[i];
                terms[cells[0]] = row;
            }
        }
    }

    /// <summary>Fills the Text on its object with its term's translation (the term itself when it has none).</summary>
    public class Localize : MonoBehaviour
    {
        public string Term = "";
        public void SetTerm(string term)
        {
            Term = term ?? "";
            var text = GetComponent<UnityEngine.UI.Text>();
            if (text) text.text = Term.Length == 0 ? "" : LocalizationManager.GetTranslation(Term) ?? Term;
        }
        void Start() { if (Term.Length > 0) SetTerm(Term); }
    }
}
