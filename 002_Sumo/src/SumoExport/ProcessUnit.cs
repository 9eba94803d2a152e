using Sumo.Logic.Plants;

namespace Sumo.SumoExport
{
    /// <summary>
    /// A process unit of the plant as a plugin sees it, found again by its id on each access.
    /// </summary>
    public class ProcessUnit
    {
        WorkingTable _table;

        /// <summary>
        /// Gets the unit ID.
        /// </summary>
        public int Id { get; private set; }

        internal ProcessUnit(SumoAPI api, WorkingTable table, int id)
        {
            this._table = table;
            this.Id = id;
        }

        /// <summary>
        /// Gets the Sumo name of the unit.
        /// </summary>
        public string SumoName
        {
            get { return this._table.Units[this.Id].Name; }
        }

        /// <summary>
        /// Gets the label the unit shows on the plant.
        /// </summary>
        public string GUIName
        {
            get { return this._table.Units[this.Id].Label.Text; }
        }
    }
}
