using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ProcessCodeReader;
using Sumo.Support.Logging;

namespace Sumo.Support.Conversion
{
    /// <summary>
    /// Singleton that translates the "@KEY" texts of the program. The language file (langGUI.tsv)
    /// is tab separated: the first row names the languages (its first cell is the key column
    /// title), every further row holds a key followed by its text in each language. Process code
    /// files add their own entries through AddFileBasedLanguage. A key missing in the current
    /// language falls back to the default language, and a key missing there is returned as it is.
    /// </summary>
    class LanguageSupport
    {
        #region setters for AddControl
        public static readonly Action<object, string> ControlText = (x, val) => ((Control)x).Text = val;

        public static readonly Action<object, string> MenuItemText = (x, val) => ((ToolStripItem)x).Text = val;

        public static readonly Action<object, string> ToolStripStatusLabelText = (x, val) => ((ToolStripStatusLabel)x).Text = val;

        public static readonly Action<object, string> DataGridViewColumnHeaderText = (x, val) => ((DataGridViewColumn)x).HeaderText = val;
        #endregion

        private static LanguageSupport _instance;
        private static readonly object _instanceLock = new object();

        private readonly object _sync = new object();
        // language -> key -> text
        private readonly Dictionary<string, Dictionary<string, string>> _texts = new Dictionary<string, Dictionary<string, string>>();
        // languages in the order of the language file's columns
        private readonly List<string> _languages = new List<string>();
        // registered controls with their setter and key, re-translated on every language change
        private readonly Dictionary<object, KeyValuePair<Action<object, string>, string>> _controls = new Dictionary<object, KeyValuePair<Action<object, string>, string>>();
        private string _languageFile;

        public event EventHandler LanguageChanged;

        /// <summary>
        /// The language whose texts stand in for the ones the current language lacks. When the
        /// language file has no column of that name, its first language column is used.
        /// </summary>
        public string DefaultLanguage { get; set; }

        public string CurrentLanguage { get; private set; }

        /// <summary>
        /// Setting the path reads the file at once; the current language stays as it is.
        /// </summary>
        public string LanguageFile
        {
            get { return _languageFile; }
            set
            {
                _languageFile = value;
                LoadFile(value);
            }
        }

        public static LanguageSupport Instance()
        {
            lock (_instanceLock)
            {
                if (_instance == null)
                    _instance = new LanguageSupport();
                return _instance;
            }
        }

        private LanguageSupport()
        {
            InitDefault();
        }

        /// <summary>
        /// Forgets every text read so far and returns to the default language, so until a language
        /// file is read each key translates to itself.
        /// </summary>
        public void InitDefault()
        {
            lock (_sync)
            {
                _texts.Clear();
                _languages.Clear();
                CurrentLanguage = DefaultLanguage;
            }
        }

        private void LoadFile(string path)
        {
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            if (lines.Length == 0)
                return;
            string[] header = lines[0].Split('\t');
            lock (_sync)
            {
                for (int c = 1; c < header.Length; c++)
                {
                    string language = header[c].Trim();
                    if (!_languages.Contains(language))
                        _languages.Add(language);
                }
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] cells = lines[i].Split('\t');
                    string key = cells[0].Trim();
                    if (key.Length == 0)
                        continue;
                    // An empty cell leaves the key to the fallback of that language.
                    for (int c = 1; c < cells.Length && c < header.Length; c++)
                    {
                        if (cells[c].Length > 0)
                            SetText(header[c].Trim(), key, cells[c].Replace("\\n", "\n"));
                    }
                }
            }
        }

        private void SetText(string language, string key, string text)
        {
            Dictionary<string, string> table;
            if (!_texts.TryGetValue(language, out table))
            {
                table = new Dictionary<string, string>();
                _texts[language] = table;
            }
            table[key] = text;
        }

        /// <summary>
        /// Adds the rows of a process code "Translation" sheet: the key is prefix + Symbol, every
        /// other column (but the "$" tags) is a language.
        /// </summary>
        public void AddFileBasedLanguage(string prefix, IList<SumoCode> codes)
        {
            if (codes == null)
                return;
            lock (_sync)
            {
                foreach (SumoCode code in codes)
                {
                    string symbol = code.GetProperty("Symbol");
                    if (string.IsNullOrEmpty(symbol))
                        continue;
                    foreach (string language in code.PropertyNames)
                    {
                        if (language == "Symbol" || language.StartsWith("$"))
                            continue;
                        string text = code.GetProperty(language);
                        if (!string.IsNullOrEmpty(text))
                            SetText(language, prefix + symbol, text);
                    }
                }
            }
        }

        public IEnumerable<string> GetLanguages()
        {
            lock (_sync)
            {
                return new List<string>(_languages);
            }
        }

        /// <summary>
        /// Throws when the language file has no such language; callers fall back to English.
        /// </summary>
        public void ChangeLanguage(string language)
        {
            lock (_sync)
            {
                if (!_languages.Contains(language))
                    throw new ArgumentException("Unknown language: " + language);
                CurrentLanguage = language;
            }
            foreach (var entry in _controls.ToList())
                entry.Value.Key(entry.Key, Translate(entry.Value.Value));
            if (LanguageChanged != null)
                LanguageChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the text of obj through setter now and again after every language change.
        /// </summary>
        public void AddControl(object obj, Action<object, string> setter, string key)
        {
            _controls[obj] = new KeyValuePair<Action<object, string>, string>(setter, key);
            setter(obj, Translate(key));
        }

        public void RemoveControl(object obj)
        {
            _controls.Remove(obj);
        }

        private string Lookup(string key)
        {
            if (string.IsNullOrEmpty(key))
                return key;
            lock (_sync)
            {
                Dictionary<string, string> table;
                string text;
                if (CurrentLanguage != null && _texts.TryGetValue(CurrentLanguage, out table) && table.TryGetValue(key, out text))
                    return text;
                string fallback = DefaultLanguage != null && _languages.Contains(DefaultLanguage) ? DefaultLanguage : _languages.FirstOrDefault();
                if (fallback != null && _texts.TryGetValue(fallback, out table) && table.TryGetValue(key, out text))
                    return text;
                return null;
            }
        }

        private static string Fill(string text, string[] args)
        {
            if (args == null)
                return text;
            for (int i = 0; i < args.Length; i++)
                text = text.Replace("{" + i + "}", args[i]);
            return text;
        }

        /// <summary>
        /// The text of key with {0}, {1}, ... replaced by args. An unknown key comes back as it
        /// is, followed by the args.
        /// </summary>
        public string Translate(string key, params string[] args)
        {
            string text = Lookup(key);
            if (text == null)
                return args == null || args.Length == 0 ? key : key + " " + string.Join(" ", args);
            return Fill(text, args);
        }

        /// <summary>
        /// Like Translate, but an unknown key gives defaultText.
        /// </summary>
        public string TranslateEntryWithDefault(string key, string defaultText, params string[] args)
        {
            return Fill(Lookup(key) ?? defaultText, args);
        }

        public string EntryWithFallback(string key, string fallback, params string[] args)
        {
            return TranslateEntryWithDefault(key, fallback, args);
        }

        /// <summary>
        /// Logs every "@KEY" used in the .cs files under codedirectory (or under the folder of a
        /// given .cs file) that the language file does not know.
        /// </summary>
        public void AnalyzeCode(string codedirectory)
        {
            if (codedirectory.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
                codedirectory = Path.GetDirectoryName(codedirectory);
            var keyPattern = new Regex("\"(@[A-Z][A-Z0-9_]*)\"");
            var missing = new SortedSet<string>();
            foreach (string file in Directory.GetFiles(codedirectory, "*.cs", SearchOption.AllDirectories))
            {
                foreach (Match m in keyPattern.Matches(File.ReadAllText(file)))
                {
                    if (Lookup(m.Groups[1].Value) == null)
                        missing.Add(m.Groups[1].Value);
                }
            }
            foreach (string key in missing)
                SumoLogger.LogInfo(LogCategory.GUI_OPERATION, "Language key missing: " + key);
        }
    }
}
