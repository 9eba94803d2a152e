namespace Sumo.GUI.Charts.Timecharts.CustomCharts
{
    /// <summary>
    /// Max closes the enum, for looping.
    /// </summary>
    enum AutoMode { None, Growing, Window }
    enum PointStyle { None, Circle, Diamond, Square, Max }
}
