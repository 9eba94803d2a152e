/*
 * Table view over ITableViewParameter items that reports where its extend button ends, in the
 * parent's coordinates.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sumo.Support.Conversion;

using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Support;
using Sumo.Engine;

namespace Sumo.GUI.Basic.TableViews
{
  class SumoFinalTableView : SumoTableView<ITableViewParameter>
  {
    public SumoFinalTableView()
      : base(null)
    {
      
    }

    public int ExpansionX
    {
      get
      {
        // Adding Left turns the button's right edge inside this control into parent coordinates;
        // ExpansionY does the same with Top and Bottom.
        return Left + bt_extend.Right;
      }
    }
    public int ExpansionY
    {
      get
      {
        return Top + bt_extend.Bottom;
      }
    }

    #region Component Designer generated code
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// The designer container is disposed only when called from Dispose, then the base releases the
    /// rest.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
    #endregion
  }
}
