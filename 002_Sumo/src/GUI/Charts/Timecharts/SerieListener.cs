/*
 * Feeds engine values into one TimeLine of a TimeChart, plotting each value against simulation
 * time. Empty clears the line's points and turns off the chart's Fast mode. DrawAllowedNow only
 * flags the chart for redraw. String values and system state values are ignored, and GetAlways
 * always returns true.
 */
using Sumo.Engine.Interfaces;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using System;
using System.Windows.Forms;

namespace Sumo.GUI.Charts.Timecharts
{
    class SerieListener : IVariablesListener
    {
        public TimeLine Serie
        {
            get { return serie; }
        }

        private TimeChart chart = null;

        private TimeLine serie = null;
        
        private IAsyncResult _endinvoke = null;
        
        public SerieListener(TimeChart chart, TimeLine tl)
        {
            this.serie = tl;
            this.chart = chart;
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
            // Clearing runs on the caller's thread here, with no Invoke onto the chart's thread.
            doEmpty();
        }
        
        public void SetVariable(double time, double value)
        {
            // The point goes through the series' parent, not the Points list; for example,
            // SetVariable(2.5, 10) adds (2.5, 10).
            this.serie.Parent.AddDataPoint(this.serie, new PointD(time, value));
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
