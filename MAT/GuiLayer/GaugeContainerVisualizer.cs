/*
 * Shows a PanelGauge as a scrollable control that is both a grid host and a grid item.
 * CreateInstance builds the gauge model at a drop point. The gauge constructor then wires a
 * helper, builds the grid and points the grid back at this control.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Common.Collections;
using Common.Controls;
using Common.Framework.Document;

using MAT.Gauges;

namespace MAT.GuiLayer
{
  //Uses name of Img. Any document item that has an attached visualiser should have this.
  [ToolListItemImage("MAT", "Toolbox_Category_Gauges", "PanelGaugeToolItem", "Toolbox_PanelGauge",typeof(GaugeContainerVisualizer),typeof(WorksheetControl))]
  [Visualizer(typeof(PanelGauge))]
  public class GaugeContainerVisualizer : System.Windows.Forms.ScrollableControl,IGridControl,IGridItemControl
  {

    protected Common.Controls.IGridItem GridItem
    {
      get { return mGauge; }
    }

    /// <summary>
    /// Only the model is created here: a 100 by 100 gauge whose top-left corner is the drop
    /// location, registered with the parent through WorksheetControl.AddGauge.
    /// </summary>
    public static PanelGauge CreateInstance(object parent,IToolListItem item,Point location)
    {
      PanelGauge pnlGauge = new PanelGauge();
      pnlGauge.Bounds = new System.Drawing.Rectangle(location,new Size(100,100));
      WorksheetControl.AddGauge(parent,pnlGauge);
      return pnlGauge;
    }

    #region IGridControl Members
    Common.Controls.Grid IGridControl.Grid
    {
      get { return mGrid; }
    }

    /// <summary>
    /// The lock state is read from the gauge model, not kept on the control.
    /// </summary>
    bool IGridControl.IsLocked
    {
      get { return mGauge.IsLocked; }
    }
    #endregion

    IGridItem IGridItemControl.GridItem
    {
      get { return GridItem; }
    }

    public GaugeContainerVisualizer()
    {
      InitializeComponent();

      this.AllowDrop = true;
      SetStyle(ControlStyles.ResizeRedraw, true);
      // InitializeComponent creates mGrid and sets its GridControl to null, so this back-reference
      // must be assigned afterwards or it would be lost.
      mGrid.GridControl = this;
    }

    public GaugeContainerVisualizer(PanelGauge gauge)
    {
      mGauge = gauge;
      // The helper is given this control and the gauge, and no reference to it is kept here.
      new GaugeContainerHelper(this,gauge);
      InitializeComponent();
      ResizeRedraw = true;
      // Same ordering rule as in the parameterless constructor.
      mGrid.GridControl = this;
    }
    

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.mGrid = new Common.Controls.Grid();
      this.SuspendLayout();
      //
      // mGrid
      //
      this.mGrid.GridControl = null;
      this.mGrid.GridController = null;
      // 
      // GaugeContainerVisualizer
      // 
      this.AutoScroll = true;
      this.AutoScrollMinSize = new System.Drawing.Size(50, 20);
      this.ResumeLayout(false);
    }
    #endregion

    private PanelGauge mGauge;
    private System.ComponentModel.IContainer components = null;
    private Common.Controls.Grid mGrid ;

    #region IGridItemControl Members

    /// <summary>
    /// Grid moves and resizes act directly on the control's own Bounds.
    /// </summary>
    Rectangle IGridItemControl.Bounds
    {
      get
      {
        return this.Bounds;
      }
      set
      {
        this.Bounds = value;
      }
    }

    #endregion
  }

}
