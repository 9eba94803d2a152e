namespace Sumo.GUI.Panels.InputConfiguration
{
    /// <summary>
    /// What the input constants panel remembers per unit class: the table last shown and the
    /// cell last entered in it, to show them again when a unit of that class is selected.
    /// </summary>
    class StoredTableDate
    {
        public string Name { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
    }
}
