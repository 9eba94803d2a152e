/*
 * Adapts a Parameter into the row object the parameter table shows, with values parsed to doubles,
 * a translated display name and the unit and limit data the descriptors read. FromParameter builds
 * one per Parameter and caches it in p.View; later calls return that same object after refreshing
 * only Value. Array parameters keep Value as NaN and hold their elements in ArrayValues, refreshed
 * through UpdateArrayValues, which ParameterDescriptor.Reset also calls.
 */
using System;
using System.Collections.Generic;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Logic.Projects;

namespace Sumo.GUI.Basic.TableViews
{
    internal class TableViewParameter : ITableViewParameter
    {
        public string Symbol
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public double Default
        {
            get;
            set;
        }

        public double Value
        {
            get;
            set;
        }

        public string CurrentUnit
        {
            get;
            set;
        }

        public string NativeUnit
        {
            get;
            set;
        }

        public int Decimals
        {
            get;
            set;
        }

        public double LowLimit
        {
            get;
            set;
        }

        public double HighLimit
        {
            get;
            set;
        }

        public bool Errorous
        {
            get;
            set;
        }

        public Object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Is this an array parameter
        /// </summary>
        public bool IsArray
        {
            get;
            set;
        }

        /// <summary>
        /// These values override the value and are only used by array parameters
        /// </summary>
        public List<double> ArrayValues
        {
            get;
            private set;
        }

        /// <summary>
        /// The rule of this parameter
        /// </summary>
        public string Rule
        {
            get;
            set;
        }

        /// <summary>
        /// Available on simulate tab
        /// </summary>
        public bool AOST
        {
            get;
            set;
        }

        /// <summary>
        /// Is it a textbased constant
        /// </summary>
        public bool Rule_Constant { get; set; }
        /// <summary>
        /// Comment inside table
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Display default command
        /// </summary>
        public string DefaultComment
        {
            get;
            set;
        }

        /// <summary>
        /// Private, so FromParameter is the only way to build one; CurrentUnit starts as the
        /// system-default sentinel that the descriptors resolve through the converter.
        /// </summary>
        private TableViewParameter()
        {
            ArrayValues = new List<double>();
            CurrentUnit = "!!SystemDefault!!";
        }

        public void UpdateArrayValues(Parameter owner)
        {
            // Without an array rule the existing values are left as they are.
            if(owner.Rule_Array.Count == 0)
            {
                return; //We don't need to update this
            }
            var i = 0;
            ArrayValues.Clear();
            // Each element is parsed with NaN passed as the fallback argument, and copying stops
            // after ArrayLength entries; with length 3 and texts "1", "x", "2", "4" the result is
            // 1, NaN, 2 if "x" does not parse.
            foreach (var str in owner.ArrayValues)
            {
                ArrayValues.Add(SumoConverter.ToDouble(str,double.NaN));

                i++;
                if(i >= owner.ArrayLength)
                {
                    break;
                }
            }
        }

        public static TableViewParameter FromParameter(Parameter p)
        {
            // Cached path: only Value is refreshed, so names, units, limits, Errorous and array
            // elements keep the values from the first build.
            if (p.View != null)
            {
                try
                {
                    if (p.Rule_Array.Count == 0)
                        p.View.Value = SumoConverter.ToDouble(p.Value);
                    else
                        p.View.Value = double.NaN;
                }
                catch (Exception ex)
                {
                    // Conversion failures are rethrown as InvalidCastException naming the
                    // parameter, its symbol and the offending text; the same pattern guards the
                    // default, value and decimals below.
                    throw new InvalidCastException(p.Name + "(" + p.Symbol + ") Value '" + p.Value + "' is not in a correct format", ex);
                }
                // The cast assumes p.View holds a TableViewParameter, as this method stores.
                return (TableViewParameter)p.View;
            }

            var res = new TableViewParameter();

            res.Rule_Constant = p.Rule_Constant;

            res.Symbol = p.Symbol;

            // Expanded parameters get their name from the original name run through translation,
            // the language replacement and the unit expander, taking the first expanded entry's
            // Name; without a model translation, or when expansion yields nothing, p.Name is used.
            if (p.SymbolBeforeExpansion != null)
            {
                if (BasicEnvironment.Instance.WorkingTable.GlobalModel.HasTranslation)
                {
                    var orgname = LanguageSupport.Instance().TranslateEntryWithDefault(p.Collection.LanguagePrefix + p.OriginalName, p.OriginalName);
                    orgname = Support.DataManipulation.Constants.SMT.LanguageReplacer.Replace(orgname, "MODEL.Translation." + LanguageSupport.Instance().CurrentLanguage);
                    var lst = BasicEnvironment.Instance.UnitExpander.ExpandName(p.ExpSymbol, orgname, BasicEnvironment.Instance.WorkingTable, BasicEnvironment.Instance.WorkingTable.GlobalModel);
                    if (lst != null && lst.Count > 0)
                        res.Name = lst[0].GetProperty("Name");
                    else
                        res.Name = p.Name;
                }
                else
                {
                    res.Name = p.Name;
                }
            }
            else
            {
                // A parameter without a collection uses the language prefix of the collection it
                // was cloned from; the untranslated name is the fallback.
                res.Name = p.Collection == null ? LanguageSupport.Instance().TranslateEntryWithDefault(p.ClonedFrom.Collection.LanguagePrefix + p.Name, p.Name) : LanguageSupport.Instance().TranslateEntryWithDefault(p.Collection.LanguagePrefix + p.Name, p.Name);
            }

            res.IsArray = p.Rule_Array.Count > 0;
            // Lowercased so checks like DefaultDescriptor's "dimension" test need not worry about
            // case.
            res.Rule = p.Rule.ToLowerInvariant();
            res.AOST = p.AvailableOnSimulateTab;
            res.Comment = p.Comment;
            res.DefaultComment = p.DefaultComment;

            try
            {
                res.Default = SumoConverter.ToDouble(p.DefaultValue);
            }
            catch (Exception ex)
            {
                throw new InvalidCastException(p.Name + "(" + p.Symbol + ") DefaultValue '" + p.DefaultValue + "' is not in a correct format", ex);
            }
            try
            {
                if (p.Rule_Array.Count == 0)
                {
                    res.Value = SumoConverter.ToDouble(p.Value);
                }
                else
                {
                    // For arrays Value is NaN, and the elements are created on the parameter
                    // first, then copied.
                    res.Value = double.NaN;
                    p.CreateArrayValues(false);
                    res.UpdateArrayValues(p);

                }
            }
            catch (Exception ex)
            {
                throw new InvalidCastException(p.Name + "(" + p.Symbol + ") Value '" + p.Value + "' is not in a correct format", ex);
            }
            res.NativeUnit = p.Unit;
            res.CurrentUnit = "!!SystemDefault!!";
            res.Tag = p;

            res.Errorous = p.Errorous;

            // Limits that cannot be read fall back to NaN instead of failing the build, unlike
            // decimals.
            try
            {
                res.HighLimit = p.HighLimit;
            }
            catch (Exception)
            {
                res.HighLimit = double.NaN;
            }

            try
            {
                res.LowLimit = p.LowLimit;
            }
            catch (Exception)
            {
                res.LowLimit = double.NaN;
            }

            try
            {
                res.Decimals = p.Decimals;
            }
            catch (Exception ex)
            {
                throw new InvalidCastException(p.Name + "(" + p.Symbol + ") Decimals '" + p.Decimals + "' is not in a correct format", ex);
            }

            // Cached only after every step succeeded; a throw earlier leaves p.View unset, so the
            // next call tries a full build again.
            p.View = res;
            return res;
        }
    }
}
