/*
 * Builds a model's state variable table from the code rows of its sheet and keeps three views of
 * the same StateVariable objects: Rows in sheet order, Table keyed by Symbol and SVFromSumoSymbol
 * keyed by SumoSymbol. LoadSheet fills all three together, so an entry appears in every view or in
 * none. Model.LoadModel swaps a null result for an empty table, so a model never holds a null
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Sumo.Logic.Projects;
using Sumo.Support.Initialization;
using ProcessCodeReader;
using Sumo.Support;


namespace Sumo.Logic.Models
{
    /// <summary>
    /// All three collections hold the same StateVariable instances, so a change made through one
    /// view is seen through the others.
    /// </summary>
    internal class StateVariableTable
    {
        /// <summary>
        /// Xml tag for saving project files.
        /// </summary>
        private const string xmlTag = "statevariabletable";

        /// <summary>
        /// Index by their sumo symbol
        /// </summary>
        public Dictionary<string, StateVariable> SVFromSumoSymbol { get; private set; }

        /// <summary>
        /// Indexed by symbol
        /// </summary>
        public Dictionary<string, StateVariable> Table { get; private set; }

        /// <summary>
        /// The rows in the static input model order.
        /// </summary>
        public List<StateVariable> Rows { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public StateVariableTable()
        {
            SVFromSumoSymbol = new Dictionary<string, StateVariable>();
            Rows = new List<StateVariable>();
            Table = new Dictionary<string, StateVariable>();
        }

        /// <summary>
        /// Load the StateVariableTable from a sheet in the excel
        /// </summary>
        /// <param name="lst">the codes of the sheet</param>
        /// <returns>the created state variable table</returns>
        public static StateVariableTable LoadSheet(IList<SumoCode> lst)
        {
            // An empty sheet gives null rather than an empty table, leaving the caller to supply
            // its own fallback.
            if (lst.Count == 0) { return null; }
            StateVariableTable svt = new StateVariableTable();
            foreach (var code in lst)
            {
              
                StateVariable sv = new StateVariable();
                sv.Symbol = code.GetProperty("Symbol");
                sv.SumoSymbol = code.GetProperty("ToSumoSymbol");
                // When no ToSumoSymbol is given, the row's own Symbol serves as its Sumo symbol;
                // for example, a row with Symbol "SA" and no mapping is indexed as "SA" in both
                // dictionaries.
                if (string.IsNullOrEmpty(sv.SumoSymbol))
                {
                    sv.SumoSymbol = sv.Symbol;
                }
                sv.Name = code.GetProperty("Name");
                sv.Handling = code.GetProperty("Handling");
                sv.Phase = code.GetProperty("Phase");
                sv.ChosenHandling = "default";
                // The Sumo symbol is checked first: rows "SA" with no mapping and "SB" mapped to
                // "SA" collide here, an error is broadcast and the whole table is discarded, not
                // just the second row.
                if (svt.SVFromSumoSymbol.ContainsKey(sv.SumoSymbol))
                {
                    TextBroadcaster.Broadcast(svt, new SumoMessage(SumoMessageCategory.Initialization,
                            LanguageSupport.Instance().Translate("ERROR_MODELSETUP_SVDUPLICATESS", sv.SumoSymbol),
                            LanguageSupport.Instance().Translate("ERROR_MODELSETUP_SVDUPLICATESS_SUGGESTION"),
                            BasicErrorTypes.Error));
                    return null;
                }
                else
                {
                    // Local symbols must also be unique; two rows with the same Symbol but
                    // different Sumo symbols fail at this point, again returning null for the
                    // whole sheet.
                    if (svt.Table.ContainsKey(sv.Symbol))
                    {
                        TextBroadcaster.Broadcast(svt, new SumoMessage(SumoMessageCategory.Initialization,
                            LanguageSupport.Instance().Translate("ERROR_MODELSETUP_SVDUPLICATE", sv.Symbol),
                            LanguageSupport.Instance().Translate("ERROR_MODELSETUP_SVDUPLICATE_SUGGESTION"),
                            BasicErrorTypes.Error));
                        return null;
                    }
                    else
                    {
                        // The row is added to the list and to both indexes only after both
                        // duplicate checks pass.
                        svt.Rows.Add(sv);
                        svt.SVFromSumoSymbol[sv.SumoSymbol] = sv;
                        svt.Table[sv.Symbol] = sv;
                    }
                }
            }
            return svt;
        }
    }
}
