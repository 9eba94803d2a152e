using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.Logic.Plants;

namespace Sumo.SumoExport
{
    public class Plant
    {
        SumoAPI _api;
        private SumoMenu _contextmenu = null;

        internal Plant(SumoAPI api)
        {
            this._api = api;
        }


        /// <summary>
        /// Gets the right click context menu
        /// </summary>
        public SumoMenu ContextMenu
        {
            get
            {
                // The context menu wrapper is created on first access, so the drawing board must
                // exist by then.
                if (this._contextmenu == null)
                    this._contextmenu = new SumoMenu(this._api, this._api.Environment.DrawingBoard.cm_space.Items);
                return this._contextmenu;
            }
        }

        /// <summary>
        /// Gets the specified ProcessUnit
        /// </summary>
        /// <param name="id">Unit ID</param>
        /// <returns>An ProcessUnit or null</returns>
        public ProcessUnit GetProcessUnitById(int id)
        {
            if (this._api.Environment.WorkingTable.Units.ContainsKey(id))
                return new ProcessUnit(this._api, this._api.Environment.WorkingTable, id);
            else
                return null;
        }

        /// <summary>
        /// Gets the process unit with the specified name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ProcessUnit GetProcessUnitBySumoName(string name)
        {
            // The first unit with a matching name wins, and null is returned when none matches.
            foreach (ProcUnit pu in this._api.Environment.WorkingTable.Units.Values)
            {
                if (pu.Name == name)
                    return new ProcessUnit(this._api, this._api.Environment.WorkingTable,pu.Identifier);
            }
            return null;
        }

        /// <summary>
        /// Gets the specified label on a process unit
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ProcessUnit GetProcessUnitByGUIName(string name)
        {
            foreach (ProcUnit pu in this._api.Environment.WorkingTable.Units.Values)
            {
                if (pu.Label.Text == name)
                    return new ProcessUnit(this._api, this._api.Environment.WorkingTable, pu.Identifier);
            }
            return null;
        }

        /// <summary>
        /// Clears the selection of the process unit
        /// </summary>
        public void ClearSelection()
        {
            this._api.Environment.DrawingBoard.PlantView.ClearUnitSelection();
            // Listeners are only told about the new selection through this explicit event.
            this._api.Environment.DrawingBoard.PlantView.Ev_SelectionChanged();
        }

        /// <summary>
        /// Appends the process unit to the selection
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public bool SelectUnit(int unitId)
        {
            if (this._api.Environment.WorkingTable.Units.ContainsKey(unitId))
            {
                var pu = this._api.Environment.WorkingTable.Units[unitId];
                // An already selected unit is left as it is, yet still reports true.
                if (!this._api.Environment.DrawingBoard.PlantView.SelectedUnits.Contains(pu))
                {
                    this._api.Environment.DrawingBoard.PlantView.Selected = pu;
                    this._api.Environment.DrawingBoard.PlantView.AddUnitToSelection(pu);
                    this._api.Environment.DrawingBoard.PlantView.Ev_SelectionChanged();
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Gets A list of the currently selected units
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ProcessUnit> GetSelectedUnits()
        {
            var res = new List<ProcessUnit>();
            foreach (var i in this._api.Environment.DrawingBoard.PlantView.SelectedUnits)
                res.Add(new ProcessUnit(this._api, this._api.Environment.WorkingTable, i.Identifier));
            return res;
        }

        
    }
}
