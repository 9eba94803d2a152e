using System;
using Sumo.Engine;
using Sumo.Engine.Interfaces;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Logic.Projects.V1;

namespace Sumo.GUI.Charts.Timecharts
{
    /// <summary>
    /// Time chart whose X axis is the value of a chosen variable instead of time; the XYListener
    /// of each line reads that variable from the engine for every value it gets.
    /// </summary>
    internal class XYChart : TimeChart
    {
        public VariableItem SumoNameXAxle { get; private set; }

        public XYChart(BasicProject project, Double stoptime)
            : base(project, stoptime)
        {
        }

        public void SetXAxle(VariableItem reference)
        {
            this.SumoNameXAxle = reference;
            this._chart.XAxle = reference.FormattedName;
            this._chart.Fast = false;
        }

        protected override void InitCharts(Double stoptime)
        {
            base.InitCharts(stoptime);

            // X values are the variable's values as the engine gives them, not days.
            this._chart.XAxle = "X";
            this._chart.XAxleConversion = null;
        }

        protected override IVariablesListener GetNewVariableListener(TimeLine tl)
        {
            return new XYListener(this, tl, this._project.Engine);
        }

        public override void Scale(Double stopTime)
        {
            // X is not time, so the stop time only locks or unlocks the chart; the X range grows
            // with the data.
            this._chart.Locked = stopTime <= 0.0f;

            if (stopTime > 0.0f)
            {
                this._chart.AutoScale = true;
            }
        }

        public override Object Clone()
        {
            XYChart ret = new XYChart(this._project, this._chart.MaxX);

            this._chart.CloneTo(ret.Chart);
            ret.Chart.TimeLines.Clear();

            if (this.SumoNameXAxle != null)
            {
                ret.SetXAxle(this.SumoNameXAxle);
            }

            foreach (TimeLine serie in this._chart.TimeLines)
            {
                if (serie.Reference != null)
                {
                    ret.AddSimulatedParameter(serie.Reference, serie.ArrayIndex);
                }
                else
                {
                    // A measured line has no reference; it is copied with its points.
                    ret.AddMeasuredLine(serie.Clone(ret.Chart));
                }
            }

            return ret;
        }
    }
}
