/*
 * Process-wide display settings kept as public static fields that any code can read or change at
 * run time, grouped into GUI and working-table sections.
 */
using System.Windows.Forms;
using Sumo.Support.Conversion;
using System.Drawing;

namespace Sumo.Support.DataManipulation
{
    static class SumoSettings
    {
        #region Enums inside

        /// <summary>
        /// Picks what VariableItem.FormattedName shows for a variable.
        /// </summary>
        public enum VarIdentifier_e { Name, Symbol }

        #endregion

        #region Re tail - like organization

        public static class GUISettings
        {
            public static ZoomType ZoomType = ZoomType.MousePosition;
            public static float ZoomStep = 0.01f; //as percentage of 1 so 2% => 0.02f
            public static float MouseWheelMultiplier = 1f / 12; //   0.0833f
            // colors for symbols, pipes and variables (an others) text are different.
            public static Color SumoNameColor = Color.Navy;
            public static Color SimulationModeSelectedColor = Color.LightBlue;
            public static Color NormalColor = Color.Black;
            public static Color InactiveColor = Color.Gray;
            public static Color SelectedColor = Color.Blue;
            public static bool PullExamples = false;
            /// <summary>
            /// Starts null, so code that reads it must handle the unset case.
            /// </summary>
            public static DPIHandler DPIHandler =null;
            public static bool DebugBreakpoint = false;
            /// <summary>
            /// Name makes VariableItem.FormattedName return the referred variable's FormattedName
            /// when one is set; otherwise the item's Symbol is shown.
            /// </summary>
            public static VarIdentifier_e VariableIdentifier = VarIdentifier_e.Name;
        }

        public static class WorkingTableSettings
        {
            public static bool PipeLabelVisible = true;
            public static bool UnitLabelVisible = true;
            public static bool ShowPipeNames = false;
            public static bool ShowProcUnitNames = true;
            public static bool ShowConnCircles = false;
        }
    }
    #endregion
}
