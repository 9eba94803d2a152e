/*
 * Adds model-aware lookups to ExpansionSource. It tests a string against each model's pattern and
 * extracts model syntax for the first model whose id occurs in the string. It also regroups code
 * lines by their $info value, with model ids replaced by model names. Models are tried in the
 * order ModelIds yields them, and the first hit wins.
 */
using ProcessCodeReader;
using System;
using System.Collections.Generic;
using System.Linq;
using Utl;

namespace ProcessCodeLexer
{
    public static class ExpansionSourceExtension
    {
        /// <summary>
        /// IsExpandable returns whether the argument is expandable with this model.
        /// </summary>
        /// <param name="xps"></param>
        /// <param name="source"></param>
        /// <returns>The first item is successful or not.  If it is successful,
        ///          the second item describes the Model id.
        ///          Otherwise it is null</returns>
        public static Tuple<bool, string> IsExpandable(this ExpansionSource xps, string source)
        {
            // With no models the result is false. A shorthand token alone makes it true with the
            // first model, because Expandable.IsExpandable checks shorthand before the pattern.
            foreach (var model in xps.ModelIds)
            {
                if (Expandable.IsExpandable(source, xps.GetModelPattern(model)))
                {
                    return Tuple.Create(true, model);
                }
            }
            return Tuple.Create(false, (string)null);
        }

        /// <summary>
        /// GetModelSyntaxSubstrings returns the model syntax expandables of the first model whose id the argument contains.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IList<Expandable.ModelSyntax> GetModelSyntaxSubstrings(this ExpansionSource xps, string source)
        {
            foreach (var model in xps.ModelIds)
            {
                // A plain substring test, so an id inside a longer word also counts.
                if (source.Contains(model))
                {
                    return Expandable.GetModelSyntaxExpandables(source, xps.GetModelPattern(model));
                }
            }
            return Utl.Empty<Expandable.ModelSyntax>.Elements;
        }

        public static GroupedList<SumoCode> RenameModelIdGroups(this ExpansionSource xps, GroupedList<SumoCode> groupedCode)
        {
           
            // An input with no groups is returned as is. Otherwise a new list is built, grouped by
            // $info.
            if (groupedCode.GroupCount == 0)
            {
                return groupedCode;
            }

            Dictionary<string, Dictionary<string, SumoCode>> hs = new Dictionary<string, Dictionary<string, SumoCode>>();

            foreach (string key in groupedCode.GroupNames)
            {
                foreach (var line in groupedCode.GetRange(key))
                {
                    var infoValue = line.GetProperty("$info");
                    // The first RegexArg match in $info is taken as the model id. If there is no
                    // match, the empty id makes Get throw.
                    var modelName = SourceCodeExtension.RegexArg.Match(infoValue).Value;
                    var lineByUser = line.Clone();
                    var model = xps.Get(modelName);
                    var name = lineByUser.GetProperty("Symbol");
                    if (model != null)
                    {
                        // For a known model the id in $info is replaced by the model name. A later
                        // line with the same symbol in that group overwrites the earlier one.
                        infoValue = SourceCodeExtension.RegexArg.Replace(infoValue, model.Name);
                        lineByUser.SetProperty("$info", infoValue);    
                        if (!hs.Keys.Contains(infoValue) || hs[infoValue] == null)
                            hs[infoValue] = new Dictionary<string, SumoCode>();

                        hs[infoValue][name] = lineByUser;
                    } else
                    {
                        // For an unknown model $info is kept unchanged, and only the first line
                        // for each symbol is kept.
                        if (!hs.Keys.Contains(infoValue) || hs[infoValue] == null)
                            hs[infoValue] = new Dictionary<string, SumoCode>();

                        if (!hs[infoValue].Keys.Contains(name))
                            hs[infoValue][name] = lineByUser;
                    }
                }
            }

            var retVal = new GroupedList<SumoCode>();

            // Each $info key becomes one group holding one line per symbol.
            foreach (string k in hs.Keys)
            {
                retVal.AddRange(k, hs[k].Values.Select(cl => cl));
            }

            return retVal; 
        }
    }
}
