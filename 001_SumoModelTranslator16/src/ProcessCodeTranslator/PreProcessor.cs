/*
 * Rewrites named string properties of one object, or of each object in a list, by applying the
 * base class's replacement table and then, for every property except "Symbol", passing any value
 * containing '^' to Common.InfixToPrefix with "pow". When "Expression" is requested, every
 * property whose name starts with "Expression" is processed too. The list overload calls the
 * single-object overload for each element with the same names.
 */
using SumoModelTranslator16;
using ProcessCodeLexer;
using ProcessCodeReader;
using System;
using System.Collections.Generic;
using System.Linq;
using Utl;

namespace ProcessCodeTranslator
{
    public sealed class PreProcessor : SimplePreprocessor, IPreProcess
    {
        public PreProcessor(Dictionary<string, string> replacements) : base(replacements) { }
       
        public void ExecuteOn<T>(T source, params string[] propertyNames) where T : IProvideSumoProperty<string>, IClone<T>
        {
            // An empty name list is an error rather than a no-op.
            if (!propertyNames.Any()) { throw new GUIFriendlyException(Messages.PropertyError, "@ERROR_SMT_ZEROEXPANDED", ExceptionSource.Sumo); }

            if (propertyNames.Contains("Expression"))
            {
                // if the processed property names contain Expression also
                // scan the rest of the properties to see if they also
                // contain expression substrings and, if so, process them too
                var xPropertyNames = (source.PropertyNames.Where(pn => pn.StartsWith("Expression"))).ToList();
                // Union drops duplicates, so {"Expression","Symbol"} joined with
                // {"Expression","Expression2"} gives {"Expression","Symbol","Expression2"}, and
                // each is processed once.
                propertyNames = propertyNames.Union(xPropertyNames).ToArray();
            }

            foreach (var propertyName in propertyNames)
            {
                var expression = source.GetProperty(propertyName);

                // Null or empty values are skipped and left untouched.
                if (!string.IsNullOrEmpty(expression))
                {
                    expression = Replace(expression);

                    // Replacements have already been applied by this point, so Symbol gets them
                    // but skips the power conversion.
                    if(propertyName == "Symbol")
                    {
                        // no power conversion for symbols
                        source.SetProperty(propertyName, expression);
                    }
                    else
                    { 

                        // expression contains ^
                        if (expression.Contains('^'))
                        {
                            // convert ^ to function
                            expression = Common.InfixToPrefix(expression, '^', "pow", true);
                        
                        }

                        source.SetProperty(propertyName, expression);
                    }
                }
            }
        }

        public void ExecuteOn<T>(IList<T> source, params string[] propertyNames) where T : IProvideSumoProperty<string>, IClone<T>
        {
            foreach (var element in source)
            {
                // An empty list returns without checking propertyNames, so empty names only throw
                // when there is at least one element.
                ExecuteOn(element, propertyNames);
            }
        }
    }
}
