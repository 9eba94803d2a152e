using System;
using System.Collections.Generic;
using Sumo.Engine;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// The variables dragged from a variable tree; SuggestedName names the table they came from
    /// (null for single variables).
    /// </summary>
    class VariableItemsArgs : EventArgs
    {
        public List<VariableItem> Variables { get; private set; }

        public string SuggestedName { get; private set; }

        public VariableItemsArgs(List<VariableItem> variables)
            : this(variables, null)
        {
        }

        public VariableItemsArgs(List<VariableItem> variables, string suggestedName)
        {
            Variables = variables;
            SuggestedName = suggestedName;
        }
    }
}
