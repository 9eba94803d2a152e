/*
 * Gives model option conditions a true or false value: one checks whether a table's current
 * selection is a given option, the other reads the pH flag of the current project's global model.
 */
using System;
using Sumo.Support.DataManipulation.BinaryLogic;

namespace Sumo.Logic.SystemCodes
{
    internal class ModelOptionCondition : ILogicMethod
    {
        public ModelOptionCondition(ModelOptionTable table, ModelOptionParameter param)
        {
            _table = table;
            _param = param;
        }

        public bool GetValue(object parameter = null)
        {
            // This is a reference comparison, so it is false while the table has no selection.
            return (_table.Selected == _param); 
        }

        private ModelOptionTable _table;
        private ModelOptionParameter _param;

    }
    internal class ModelOptionConditionPh : ILogicMethod
    {
        public ModelOptionConditionPh()
        {}

        public bool GetValue(object parameter = null)
        {
            try{
                // Any exception along this chain, such as a missing project, gives false.
                return Sumo.GUI.Main.MainForm.CurrentProject.PlantSetup.Plant.GlobalModel.pHModel;
            }
            catch (Exception)
            {
                return false;
            }
            
        }
    }
}
