/*
 * Describes one table column over rows of type P. It gives the column's title, kind, editability,
 * width and sort behaviour. For each row it also supplies text, combo box choices, an image, a
 * tooltip, and whether the cell is highlighted or in error. Reads and writes pass through the
 * given formatter and unit converter.
 */
using System;
using System.Collections.Generic;
using Sumo.Support.Conversion;
using System.Drawing;

namespace Sumo.GUI.Basic.TableViews.Interfaces
{
    enum ColumnType
    {
        Text,
        ComboBox,
        PictureColumn,
        CheckBox
    }

    interface IColumnDescriptor<P>
    {
        string Title { get; }
        bool Editable { get; }
        bool Formatable { get; }
        ColumnType ColumnType { get; }
        bool CustomSort { get; }

        float ColumnWidth { get; set; } // this has to be in Column Descriptor.
        int AutoSizeColumnMinWidth { get; }

        List<string> GetComboBox(P parameter, IUnitConverter conv);
        string GetStringValue(P parameter, IFormatter format, IUnitConverter conv);
        /// <summary>
        /// Returns SetEvent flags, and SetEvent.Failed is zero, so a failed set carries no other
        /// bits.
        /// </summary>
        SetEvent SetStringValue(P parameter, IFormatter format, IUnitConverter conv, string value);
        IComparable GetSortingValue(P parameter, IUnitConverter conv);
        bool Highlighted(P parameter);

        bool Errorous(P parameter);
        string GetToolTip(P parameter);
        Image GetImage(P parameter);
        bool Extendable(P parameter);
    } 
}
