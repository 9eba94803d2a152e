/*
 * Default column behaviour for table views over rows of type P. A concrete descriptor only has to
 * give a Title and format a row's value as text. Every other member acts as a plain read-only text
 * column: not editable, extendable or formattable, no custom sort, combo box, image, tooltip or
 * highlight. Setting a value reports SetEvent.Failed.
 */
using System.Collections.Generic;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Support.Conversion;
using System.Drawing;

namespace Sumo.GUI.Basic.TableViews
{
  abstract class DescriptorBase<P> : IColumnDescriptor<P>
  {
    float _columnwidth = 100;

    #region IColumnDescriptor<T> Members
    public abstract string Title { get; }
    public abstract string GetStringValue(P parameter, IFormatter format, IUnitConverter conv);

    public virtual bool Editable { get { return false; } }
    public virtual bool Extendable(P parameter) { return false; }
    public virtual bool Formatable { get { return false; } }
    public virtual ColumnType ColumnType { get { return ColumnType.Text; } }
    public virtual bool CustomSort { get { return false; } }
    /// <summary>
    /// Width starts at 100 and, unlike the other defaults, can be changed through the setter.
    /// </summary>
    public virtual float ColumnWidth { get { return _columnwidth; } set { _columnwidth = value; } }
    public virtual int AutoSizeColumnMinWidth { get { return 20; } }
    public virtual List<string> GetComboBox(P parameter, IUnitConverter conv) { return null; }
    public virtual string GetToolTip(P parameter) { return string.Empty; }
    public virtual SetEvent SetStringValue(P parameter, IFormatter format, IUnitConverter conv, string value) { return SetEvent.Failed; }
    public virtual System.IComparable GetSortingValue(P parameter, IUnitConverter conv) { return null; }
    public virtual bool Highlighted(P parameter) { return false; }
    public virtual bool Errorous(P parameter) { return false;}
    public virtual System.Drawing.Image GetImage(P parameter) { return null; }
    #endregion
  }
}
