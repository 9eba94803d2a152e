/*
 * Plots a variable against a second variable chosen as the X axis of an XYChart, not against time.
 * Each incoming value is paired with the engine's current value of the X-axis variable, found
 * through its Sumo-symbol name. Empty clears the series on the chart's UI thread and turns off
 * Fast mode. DrawAllowedNow only sets the chart's Redraw flag.
 */
using Sumo.Engine.Interfaces;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using System;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.Support;
using Sumo.Logic.Plants;

namespace Sumo.GUI.Charts.Timecharts
{
    class XYListener : IVariablesListener
    {
        public TimeLine Serie
        {
            get { return serie; }
        }

        private XYChart chart = null;

        private TimeLine serie = null;

        private IAsyncResult _endinvoke = null;

        private ProtoEngine _engine;

        public XYListener(XYChart chart, TimeLine tl, ProtoEngine engine)
        {
            this.serie = tl;
            this.chart = chart;
            this._engine = engine;
        }

        public void LoadSystemStateValue(double value)
        {

        }

        public void Empty()
        {
            if (_endinvoke != null)
            {
                chart.EndInvoke(_endinvoke);
                _endinvoke = null;
            }
            // Invoke blocks until the UI thread has cleared the points, so they are gone when
            // Empty returns.
            if (chart.InvokeRequired)
            {
                chart.Invoke((MethodInvoker)(() => {
                    doEmpty();
                }));
            }
            else
                doEmpty();
        }

        public void SetVariable(double time, double value)
        {
            // If the X-axis name isn't a known engine variable, the value is dropped. The time
            // argument is unused: a value of 7 while the X variable reads 3 adds the point (3, 7).
            if (_engine.Core.VariablesBySumoSymbols.ContainsKey(chart.SumoNameXAxle.FullNameWithSumoSymbol))
            {
                this.serie.Parent.AddDataPoint(this.serie,
                      new PointD(_engine.GetCurrentValue(_engine.Core.VariablesBySumoSymbols[chart.SumoNameXAxle.FullNameWithSumoSymbol].FullName), value));
            }
        }

        public void SetVariable(double time, string value)
        {
        }

        private void doEmpty()
        {
            this.serie.Points.Clear();
            this.chart.Chart.Fast = false;
        }

        public void DrawAllowedNow()
        {
            chart.Redraw = true;
        }

        public bool GetAlways()
        {
            return true;
        }
    }
}
