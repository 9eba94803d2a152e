using System.Collections.Generic;
using System.Text;
using Sumo.Support.DataManipulation;

namespace Sumo.Logic.Plants
{
    /// <summary>
    /// Class used to find multiple uses of a parameter in dynamic inputs
    /// NOTE: does not consider data comm. protection on or off
    /// </summary>
    internal static class DynamicInputChecker
    {
        private static void AddTable(InputDataTable idt , Dictionary<Parameter , List<InputDataTable>> dict )
        {
            foreach (InputDataColumn idc in idt.Columns)
            {
                Parameter p = idc.GetHostParameter();
                // Columns with no host parameter are skipped.
                if(p != null)
                {
                    if(!dict.ContainsKey(p))
                    {
                        dict[p] = new List<InputDataTable>();
                    }
                    dict[p].Add(idt);
                }
            }
            return;
        }

        /// <summary>
        /// Checks both the dynamic inputs of the network and all processunits for potential parameter overlap
        /// in the available inputdatatables.
        /// </summary>
        /// <param name="table">WorkingTable</param>
        public static string Check(WorkingTable table)
        {
            Dictionary<Parameter, List<InputDataTable>> dict = new Dictionary<Parameter, List<InputDataTable>>();

            foreach(InputDataTable idt in table.PlantDynamics)
            {
                if(idt.Enabled)
                {
                    AddTable(idt, dict);
                }
            }

            foreach(ProcUnit procunit in table.Units.Values)
            {
                foreach(InputDataTable idt in procunit.InputData)
                {
                    if(idt.Enabled)
                    {
                        AddTable(idt, dict);
                    }
                }
            }

            StringBuilder sb = new StringBuilder();

            foreach(KeyValuePair<Parameter,List<InputDataTable>> kvp in dict)
            {
                // more than one, print
                if(kvp.Value.Count > 1)
                {
                    sb.Append(kvp.Key.Name);
                    sb.Append(" (");
                    sb.Append(kvp.Key.Symbol);
                    sb.Append(") - ");
                    bool first = true;
                    foreach(InputDataTable idt in kvp.Value)
                    {
                        if(!first)
                        {
                            sb.Append(", ");
                        }
                        else
                        {
                            first = false;
                        }

                        sb.Append(idt.Fullname);
                    }
                    sb.Append("\n");
                }
            }

            return sb.ToString();
        }
    }
}
