/*
 * Collects a time column and a set of value columns, then builds an InputDataTable from them with
 * one time column followed by one column per entry.
 */
using System.Collections.Generic;
using Sumo.Logic.Plants;
using Sumo.Support.Conversion;

namespace Sumo.Plugins.PRITAVIK
{
    class DynamicTableEntry
    {
        /// <summary>
        /// The InputDataTable
        /// </summary>
        public InputDataTable DataTable { get; set; }

        /// <summary>
        /// The values initially are stacked in this family, where one list
        /// represents a column with no gaps.
        /// </summary>
        public List<DynamicInputEntry> Columns { get; private set; }

        /// <summary>
        /// The times and intervals as extracted
        /// </summary>
        public List<double> Times { get; private set; }

        public DynamicTableEntry(string title, Logic.Projects.V1.BasicProject project)
        {
            Columns = new List<DynamicInputEntry>();
            Times = new List<double>();
            DataTable = new InputDataTable(project);
            DataTable.Project = project;
            DataTable.Name = title;
        }

        /// <summary>
        /// Each call appends columns to DataTable, so it is meant to run once, after Times and
        /// every column's Values are filled.
        /// </summary>
        public void InitializeDataTable()
        {
            InputDataColumn idc = new InputDataTimeColumn();
            // Times are stored in days with an identity conversion.
            idc.UnitConversion = UnitConverter.MasterInstance.GetConversion("d", "d");
            DataTable.Columns.Add(idc);
            for (int i = 0; i < Times.Count; i++)
            {
                idc.Data.Add(Times[i]);
            }

            for (int i = 0; i < Columns.Count; i++)
            {
                // Column 0 of the table is time, so value columns are numbered from 1.
                Columns[i].ColumnIndex=i+1;
                InputDataColumn idc2 = new InputDataColumn();
                DataTable.Columns.Add(idc2);
                idc2.UnitConversion = new UnitConverter.Conversion("","","",1);
                // The header is resolved from FullName against the project's plant.
                idc2.ParseTSVHeader(DataTable.Project.PlantSetup.Plant, null, Columns[i].FullName);
                // Only the first Times.Count values of each column are copied, so each column
                // needs at least that many.
                for (int j = 0; j < Times.Count; j++)
                {
                    idc2.Data.Add(Columns[i].Values[j]);
                }
            }
        }
    }
}
