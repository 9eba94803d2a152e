/*
 * Table view over a list of P. Rows come from DataSource, columns from IColumnDescriptor
 * instances, and per-row reset and formatting from an IParameterDescriptor. Edits are reported
 * through events for changes to value, unit, format and cell, and for expansion clicks.
 */
using System;
using System.Collections.Generic;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.TableViews.Interfaces
{
    interface ISumoTableView<P>
    {
        double FormatExponentialMaxLimit { set; }
        double FormatExponentialMinLimit { set; }


        List<P> DataSource { set; }
        List<IColumnDescriptor<P>> Columns { get; set; }
        IParameterDescriptor<P> ParameterDescriptor { get; set; }

        // events
        event EventHandler<EventArgsTableParameterArgs<P>> ValueChanged;
        event EventHandler<EventArgsFormatChanged<P>> FormatChanged;
        event EventHandler<EventArgsExpansionClicked<P>> ExpansionClicked;
        event EventHandler<EventArgsTableParameterArgs<P>> UnitChanged;
        event EventHandler<EventArgsTableGeneralArgs<P>> CellChanged;

        void Reset();
    }
}
