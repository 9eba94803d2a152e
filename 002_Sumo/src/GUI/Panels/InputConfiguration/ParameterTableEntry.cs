using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Panels.InputConfiguration
{
    /// <summary>
    /// An item of the table list of the input constants panel: the table, shown by its
    /// translated name.
    /// </summary>
    class ParameterTableEntry
    {
        public ParameterTable Table { get; private set; }

        public ParameterTableEntry(ParameterTable table)
        {
            Table = table;
        }

        public override string ToString()
        {
            return Table.TranslatedName;
        }
    }
}
