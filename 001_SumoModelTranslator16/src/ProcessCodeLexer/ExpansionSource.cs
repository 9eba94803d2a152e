/*
 * Stores the loaded models by id, one regular expression per model for recognising model syntax,
 * and two caches keyed by strings joined with '/'. Add must be called for a model before any
 * pattern or code lookup for it. GetCodeLines reads a sheet from the model once and then serves it
 * from the cache, counting the hits. Lines stored with AddExpansion come back from GetExpansion as
 * clones.
 */
using ProcessCodeReader;
using System.Collections.Generic;
using System.Linq;
using Utl;

namespace ProcessCodeLexer
{
    /// <summary>
    /// ExpansionSource is an opaque type of the ProcessCodeLexer library. It is
    /// a repository of Sumo!-models used by the expander.
    /// </summary>
    public class ExpansionSource
    {
        private readonly Dictionary<string, SourceCode> models = new Dictionary<string, SourceCode>();
        private readonly GroupedList<SumoCode> modelSheetCache = new GroupedList<SumoCode>(); // cache of model+'/'+sheet
        /// <summary>
        /// Expansions keyed by CreateKey(name, modelName).
        /// </summary>
        private readonly GroupedList<SumoCode> expansionCache = new GroupedList<SumoCode>();
        /// <summary>
        /// One pattern per model id, built in Add.
        /// </summary>
        private readonly Dictionary<string, string> modelPatterns = new Dictionary<string, string>();
        public ExpansionSource() { }

        public int Count => models.Count;

        public int CacheHits { get; private set; }

        public IEnumerable<string> ModelIds => models.Keys;

        public IEnumerable<string> ModelNames => models.Values.Select(m => m.Name);

        /// <summary>
        /// A duplicate id makes the first Dictionary.Add throw before any pattern is stored. The
        /// pattern accepts optional a..b.. prefixes, then the id, a .Sheet. part, a column name or
        /// bracketed index, and optional [..] parts. For id M, the text M.Parameters.mu gives sheet
        /// Parameters and column mu.
        /// </summary>
        public void Add(string modelId, SourceCode model)
        {
            models.Add(modelId, model);
            modelPatterns.Add(modelId, SumoStringBuilderCache.GetStringAndRelease(SumoStringBuilderCache.Acquire(16)
            //DefaultPrefix
                .Append("([a-zA-Z][\\w]*\\.\\.)+".WrapIn('(', ')'))
            //ModelName
                .Append("*")
                .Append(modelId.WrapIn('(',')'))
            //.Sheet.
                .Append("\\.(\\w+[\\w\\s]*)\\.")
            //ColumnName
                .Append("(\\w+|\\[\\w*[\\+|\\-]*\\])")
            //Array notation
                .Append("(\\[[\\w\\s\\.\\+|\\-|\\*|/]*\\])*")
                ));
        }

        /// <summary>
        /// Throws for a null or empty id and returns null for an unknown one.
        /// </summary>
        public SourceCode Get(string modelId)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                throw new GUIFriendlyException(Messages.MissingModelInfo, "@ERROR_SMT_MISSINGMODELINFO", ExceptionSource.ProcessCode);
            }

            SourceCode result;
            if (models.TryGetValue(modelId, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Spaces become underscores before comparing with model names. Null is returned when no
        /// name matches.
        /// </summary>
        public SourceCode GetByName(string modelName)
        {
            if (string.IsNullOrEmpty(modelName))
            {
                throw new GUIFriendlyException(Messages.MissingModelInfo, "@ERROR_SMT_MISSINGMODELINFO", ExceptionSource.ProcessCode);
            }
            modelName = modelName.Replace(" ", "_");
            return models.FirstOrDefault(m => m.Value.Name == modelName).Value;
        }

        public SourceCode Get()
        {
            return models.First().Value;
        }

        public void AddExpansion(string name, string modelName, IEnumerable<SumoCode> codeLines)
        {
            var key = CreateKey(name, modelName);
            expansionCache.AddRange(key, codeLines);
        }

        public List<SumoCode> GetExpansion(string name, string modelName)
        {
            var key = CreateKey(name, modelName);
            // An unknown key gives an empty list, and each returned line is a clone.
            return (expansionCache.GetRange(key) ?? Utl.Empty<SumoCode>.Elements).Select(cl => cl.Clone()).ToList();
        }

        public string GetModelPattern(string modelId)
        {
            string result;
            if (modelPatterns.TryGetValue(modelId, out result))
            {
                return result;
            }
            return null;
        }

        public static string CreateKey(params string[] parts)
        {
            return string.Join("/", parts);
        }

        /// <summary>
        /// An empty id or unknown model gives an empty list that is not cached, so that lookup is
        /// repeated on each call.
        /// </summary>
        public IList<SumoCode> GetCodeLines(string modelId, string sheetName)
        {
            if (string.IsNullOrEmpty(modelId))
            {
                return Utl.Empty<SumoCode>.Elements;
            }
            var key = CreateKey(modelId, sheetName);
            var cached = modelSheetCache.GetRange(key);
            if (cached != null)
            {
                CacheHits++;
                return cached;
            }
            var model = Get(modelId);
            if (model == null)
            {
                return Utl.Empty<SumoCode>.Elements;
            }
            var lines = model.GetCode(sheetName);
            modelSheetCache.AddRange(key, lines);
            return lines;
        }

        /// <summary>
        /// Symbols from the Components sheet, with repeats merged.
        /// </summary>
        public ISet<string> GetStateVariables(string modelId)
        {
            return new HashSet<string>(GetCodeLines(modelId, "Components").Select(sv => sv.GetProperty("Symbol")));
        }
    }
}
