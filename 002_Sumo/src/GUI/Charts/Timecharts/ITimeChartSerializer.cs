/*
 * Saves a time chart to a named file, or loads it from one, in the context of a project.
 */
namespace Sumo.GUI.Charts.Timecharts
{

    interface ITimeChartSerializer
    {
        void Save(Timecharts.CustomCharts.TimeChart chart, Logic.Projects.V1.BasicProject project, string filename);
        void Load(Timecharts.CustomCharts.TimeChart chart, Logic.Projects.V1.BasicProject project, string filename);
    }
}
