using System.Windows.Forms;

using CodersLab.Windows.Controls;

using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Charts.Timecharts
{
    using Sumo.GUI.Basic.Drawingboards;
    using Sumo.GUI.Basic.Panels;
    using Sumo.GUI.Charts.Interfaces;
    using Sumo.Logic.Projects.V1;

    enum InitialPage { General = 0, Axes = 1, Lines = 2, Export = 3 }

    enum TimeChartState { None, Zooming }

    enum LegendExport
    {
        None,               // for nested charts, not exporting the plot
        ExternalFile,       // export in excel file, -> columns for x, par , x, par
        Left, Right,        // export directly into the figure, left or right from plot for default
        Max                 // max val used for looping
    }
}
