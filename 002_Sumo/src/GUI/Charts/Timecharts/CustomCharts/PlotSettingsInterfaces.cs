namespace Sumo.GUI.Charts.Timecharts.CustomCharts
{
    /// <summary>
    /// Max closes the enum, for looping.
    /// </summary>
    enum AutoMode { Off, Growing, Window, Fixed = Off }
    enum PointStyle { None, Circle, Diamond, Square, Max }
}
