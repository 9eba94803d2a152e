/*
 * Tracks selected parameters as a tree of owner, table and parameter. A reverse index leads from
 * each parameter to its TableSelection, so removal needs no search. Add builds any missing branch
 * and Remove prunes branches left empty. As long as the tree is changed only through these two
 * methods, every branch in it holds at least one parameter. CollectionModified fires only when a
 * call changes the selection.
 */
using System;
using System.Collections.Generic;

namespace Sumo.Support.DataManipulation
{
    internal class ParameterSelection
    {
        public Dictionary<object, OwnerSelection> Owners { get; private set; }
        public Dictionary<Parameter, TableSelection> Parameters { get; private set; }

        public event EventHandler CollectionModified;

        public ParameterSelection()
        {
            Owners = new Dictionary<object, OwnerSelection>();
            Parameters = new Dictionary<Parameter, TableSelection>();
        }

        public void Add(object owner, ParameterTable table, Parameter p)
        {
            // A parameter can be selected only once; adding it again under another owner or table
            // is ignored.
            if (Parameters.ContainsKey(p))
                return;
            if (!Owners.ContainsKey(owner))
                Owners[owner] = new OwnerSelection(owner);
            OwnerSelection os = Owners[owner];
            if (!os.SelectedTables.ContainsKey(table))
                os.SelectedTables[table] = new TableSelection(table, os);
            TableSelection ts = os.SelectedTables[table];
            ts.SelectedParameters.Add(p);
            Parameters.Add(p, ts);
            if (CollectionModified != null)
                CollectionModified(this, EventArgs.Empty);
        }
        public void Remove(Parameter p)
        {
            if (!Parameters.ContainsKey(p))
                return;
            TableSelection ts = Parameters[p];
            ts.SelectedParameters.Remove(p);
            // A table selection left empty is dropped, and an owner left with no tables is dropped
            // with it.
            if (ts.SelectedParameters.Count == 0)
            {
                OwnerSelection os = ts.OwnerSelection;
                os.SelectedTables.Remove(ts.Table);
                if (os.SelectedTables.Count == 0)
                    Owners.Remove(os.Owner);
            }
            Parameters.Remove(p);
            if (CollectionModified != null)
                CollectionModified(this, EventArgs.Empty);
        }

        public class OwnerSelection
        {
            public object Owner { get; private set; }
            public Dictionary<ParameterTable, TableSelection> SelectedTables { get; private set; }

            public OwnerSelection(object o)
            {
                Owner = o;
                SelectedTables = new Dictionary<ParameterTable,TableSelection>();
            }
        }

        /// <summary>
        /// Links back to its OwnerSelection so that Remove can climb from a parameter to its owner.
        /// </summary>
        public class TableSelection
        {
            public OwnerSelection OwnerSelection { get; private set; }
            public ParameterTable Table { get; private set; }
            public List<Parameter> SelectedParameters { get; private set; }

            public TableSelection(ParameterTable pt, OwnerSelection sel)
            {
                Table = pt;
                OwnerSelection = sel;
                SelectedParameters = new List<Parameter>();
            }
        }
    }
}
