namespace Sumo.GUI.Charts.Timecharts.CustomCharts
{
    /// <summary>
    /// Max closes the enum, for looping.
    /// </summary>
    enum AutoMode { None, Growing, Window,
        // the names the charts use for None
        Off = None, Fixed = None }
    enum PointStyle { None, Circle, Diamond, Square, Max }
}
