/*
 * Shows a value gauge on a worksheet as a caption above a text box that holds the value, with a
 * side panel where the unit is painted. OnDataElementChanged sets editability and alignment for
 * the bound value, OnValueUpdate shows new values, and OnCalcLayout sizes both fonts to fit the
 * panels. A light green background marks a typed edit; Return or leaving the box writes it to the
 * value, and Escape drops it. The unit panel's width is kept in the gauge's UnitWidth and mirrored
 * through the splitter.
 */
using App.Properties;
using Common.Controls;
using Common.Framework;
using Common.Framework.Document;
using MAT.Data;
using MAT.Document;
using MAT.Gauges;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MAT.GuiLayer
{
  /// <summary>
  /// The attribute names this class as the toolbox factory and WorksheetControl as the accepting
  /// container, so a drop calls the static CreateInstance below.
  /// </summary>
  [ToolListItemImage("MAT", "Toolbox_Category_Gauges", "ValueGaugeToolItem", "Toolbox_ValueGauge", typeof (ValueGaugeVisualizer), typeof (WorksheetControl))]
  [Visualizer(typeof (MAT.Gauges.ValueGauge))]
  internal class ValueGaugeVisualizer : LabelVisualizer
  {
    /// <summary>
    /// Where the unit is painted inside the unit panel, set by OnCalcLayout; while mUnitFont is
    /// null the panel paints nothing.
    /// </summary>
    private Rectangle mUnitBounds;
    private Font mUnitFont;
    private IContainer components;
    private TextBox edlValue;
    private SplitContainer spcValueUnit;
    /// <summary>
    /// Stops OnEnter from running its selection again while it is already running.
    /// </summary>
    private bool mEntering;

    /// <summary>
    /// Makes a gauge with a placeholder label, moves its top-left corner to the drop point while
    /// keeping its default size, and adds it to the parent.
    /// </summary>
    public static ValueGauge CreateInstance(object parent, IToolListItem item, Point location)
    {
            ValueGauge valueGauge = new ValueGauge();
      valueGauge.LabelName = "<Label>";
      valueGauge.Bounds = new Rectangle(location, valueGauge.Bounds.Size);
      WorksheetControl.AddGauge(parent, valueGauge);
      return valueGauge;
    }

    public MAT.Gauges.ValueGauge Gauge
    {
      get
      {
        return this.mGauge as MAT.Gauges.ValueGauge;
      }
    }

    public ValueGaugeVisualizer(MAT.Gauges.ValueGauge valueGauge)
      : base(valueGauge)
    {
      this.InitializeComponent();
      this.BackColor = SystemColors.Control;
      // The unit is painted beside the value in the unit panel, so the header does not show it.
      this.HeaderUnitTextVisible = false;
    }

    protected override void OnDataElementChanged()
    {
      IValueSet valueSet = this.mGauge.Value as IValueSet;
      // The box is editable only when the value can be set and does not ask for a read-only UI; a
      // null value leaves it read-only.
      this.edlValue.ReadOnly = valueSet == null || valueSet.ReadOnlyUI;
      // Text values fill the whole width, left-aligned, with no unit panel; other values are
      // right-aligned next to the unit.
      if (this.mGauge.Value is IValueGetAscii)
      {
        this.edlValue.TextAlign = HorizontalAlignment.Left;
        this.spcValueUnit.Panel2Collapsed = true;
      }
      else
      {
        this.edlValue.TextAlign = HorizontalAlignment.Right;
        this.spcValueUnit.Panel2Collapsed = false;
      }
      this.spcValueUnit.Panel2.Refresh();
      base.OnDataElementChanged();
    }

    protected override void OnValueUpdate(ValueChangedEventArgs e)
    {
      // Scalars are shown through the gauge's formatter, other values by their own text, and no
      // value as an empty box.
      IValueGetScalar scalarValue = this.mGauge.Value as IValueGetScalar;
      if (scalarValue != null)
        this.edlValue.Text = scalarValue.GetText(this.mGauge.Formatter);
      else if (this.mGauge.Value != null)
        this.edlValue.Text = this.mGauge.Value.Text;
      else
        this.edlValue.Text = string.Empty;
      base.OnValueUpdate(e);
    }

    protected override void OnUpdateLayoutProperties()
    {
      base.OnUpdateLayoutProperties();
      // For example, a container 362 wide with the splitter at 269 stores a unit width of 93.
      this.Gauge.UnitWidth = this.spcValueUnit.Width - this.spcValueUnit.SplitterDistance;
    }

    public int UnitWidth
    {
      set
      {
        // The width is read from the gauge, so a container 362 wide with UnitWidth 93 puts the
        // splitter at 269.
        this.spcValueUnit.SplitterDistance = this.spcValueUnit.Width - this.Gauge.UnitWidth;
      }
    }

    public int FontSize
    {
      set
      {
        this.OnCalcLayout();
      }
    }

    public bool Multiline
    {
      set
      {
        // Multiline boxes take their font size from FontSize and single-line ones from the panel
        // height, so the layout is recomputed after this change.
        this.edlValue.Multiline = this.Gauge.Multiline;
        this.OnCalcLayout();
      }
    }

    public bool ShowCaption
    {
      set
      {
        this.splitContainer.Panel1Collapsed = !this.Gauge.ShowCaption;
        this.PerformLayout();
      }
    }

    private void spcValueUnit_Panel2_Paint(object sender, PaintEventArgs e)
    {
      if (this.mUnitFont == null)
        return;
      StringFormat format = new StringFormat();
      format.Trimming = StringTrimming.Character;
      format.FormatFlags = StringFormatFlags.NoWrap;
      format.Alignment = StringAlignment.Near;
      using (SolidBrush solidBrush = new SolidBrush(this.ChannelNameColor))
        e.Graphics.DrawString(this.Unit, this.mUnitFont, solidBrush, this.mUnitBounds, format);
      format.Dispose();
    }

    protected override void OnCalcLayout()
    {
      // Nothing is sized before the gauge is created or while it is being destroyed.
      if (!this.mGauge.Created || this.mGauge.Destroying)
        return;
      base.OnCalcLayout();
      using (Graphics graphics = this.CreateGraphics())
      {
        float valueFontSize;
        // Multiline uses the gauge's point size in pixels, so 12 pt at 96 dpi gives 16 px; a
        // single line fills 37/40 of the panel height less two 3D borders, so 94 px with 2 px
        // borders gives 94*37/40 = 86 by integer division, minus 4, which is 82 px, never below 1.
        if (this.Gauge.Multiline)
          valueFontSize = (float) this.Gauge.FontSize / 72f * graphics.DpiY;
        else
          valueFontSize = Math.Max(1f, (float) (this.edlValue.Parent.ClientRectangle.Height * 37 / 40 - 2 * SystemInformation.Border3DSize.Height));
        Font oldFont = this.edlValue.Font;
        this.edlValue.Font = new Font("Arial", valueFontSize, GraphicsUnit.Pixel);
        // A font that is the parent's own object is not disposed.
        if (oldFont != this.edlValue.Parent.Font)
          oldFont.Dispose();
        // The unit is measured once at 100 px; its width scales with the size, so the size that
        // fits follows by proportion.
        Font measureFont = new Font("Arial", 100f, GraphicsUnit.Pixel);
        float unitFitSize;
        try
        {
          int unitAreaWidth = this.spcValueUnit.Panel2.Width - 4;
          float width = graphics.MeasureString(this.Unit, measureFont).Width;
          // For example, a 93 px panel leaves 89 px, and a unit 200 px wide at 100 px fits at 44.5
          // px; a panel narrower than 4 px or an empty unit gives 1.
          unitFitSize = unitAreaWidth < 0 || width == 0f ? 1f : (float) (unitAreaWidth * 100) / width;
        }
        finally
        {
          if (measureFont != null)
            measureFont.Dispose();
        }
        // The unit gets 70 percent of the value's size unless it must shrink to fit, and at least
        // 1 px: an 82 px value gives 57.4, which is capped here at 44.5.
        float em = Math.Max(1f, Math.Min(this.edlValue.Font.Size * 0.7f, unitFitSize));
        if (this.mUnitFont != null)
          this.mUnitFont.Dispose();
        this.mUnitFont = new Font("Arial", em, GraphicsUnit.Pixel);
        SizeF sizeF = graphics.MeasureString(this.Unit, this.mUnitFont);
        float valueDescent = (float) this.edlValue.Font.FontFamily.GetCellDescent(FontStyle.Regular) * this.edlValue.Font.Size / (float) this.edlValue.Font.FontFamily.GetEmHeight(FontStyle.Regular);
        float unitDescent = (float) this.mUnitFont.FontFamily.GetCellDescent(FontStyle.Regular) * this.mUnitFont.Size / (float) this.mUnitFont.FontFamily.GetEmHeight(FontStyle.Regular);
        // The unit's top is the panel height less its text height, the border and the descent
        // difference, which puts the unit's baseline the value font's descent plus the border
        // above the panel bottom.
        this.mUnitBounds = new Rectangle(0, (int) (this.spcValueUnit.Panel2.Bounds.Height - sizeF.Height - (valueDescent - unitDescent) - SystemInformation.Border3DSize.Height), this.spcValueUnit.Panel2.Bounds.Width, this.spcValueUnit.Panel2.Bounds.Height);
      }
    }

    protected override bool CanDrop(IDataElement[] dragElements, IDataElement element)
    {
            // Only elements with a scalar value can be dropped; the other dragged elements are not
            // checked.
            return typeof(IValueGetScalar).IsAssignableFrom(element.GetType());
    }

    private void edlValue_TextChanged(object sender, EventArgs e)
    {
      // The green background is the only mark of a pending edit; text set while mValueUpdating is
      // true does not count as an edit.
      if (this.mValueUpdating || this.edlValue.BackColor == Color.LightGreen)
        return;
      this.edlValue.BackColor = Color.LightGreen;
    }

    private void edlValue_KeyDown(object sender, KeyEventArgs e)
    {
      // Keys do nothing unless an edit is pending, and keys other than Return and Escape keep it
      // pending.
      bool editPending = this.edlValue.BackColor == Color.LightGreen;
      if (editPending)
      {
        switch (e.KeyCode)
        {
          case Keys.Return:
            if (editPending)
            {
              // A parse error is shown, and then the box is reloaded from the value either way, so
              // a rejected entry falls back to the current value; the reload is not marked as an
              // edit because the background is still green.
              try
              {
                (this.mGauge.Value as IValueGetSetScalar).SetText(this.edlValue.Text, this.mGauge.Formatter);
              }
              catch (Exception ex)
              {
                MessageBox.Show(ex.Message, Resources.msgInputErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              }
              this.edlValue.Text = (this.mGauge.Value as IValueGetSetScalar).GetText(this.mGauge.Formatter);
              editPending = false;
            }
            break;
          case Keys.Escape:
            if (editPending)
            {
              // Restores the value's text without marking it as an edit.
              this.mValueUpdating = true;
              this.edlValue.Text = (this.mGauge.Value as IValueGetSetScalar).GetText(this.mGauge.Formatter);
              this.mValueUpdating = false;
              editPending = false;
            }
            break;
        }
        if (editPending)
          return;
        // Once the edit is committed or dropped, the normal background ends the pending state.
        this.edlValue.BackColor = SystemColors.Window;
      }
    }

    private void edlValue_Leave(object sender, EventArgs e)
    {
      // Leaving the box commits a pending edit as Return would.
      this.edlValue_KeyDown(this.edlValue, new KeyEventArgs(Keys.Return));
    }

    private void edlValue_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      switch (e.KeyData)
      {
        case Keys.C | Keys.Control:
          ClipboardData.CurrentCopyData.DataObject.SetData(DataFormats.Text, this.edlValue.Text);
          break;
        case Keys.V | Keys.Control:
          if (this.edlValue.ReadOnly || !Clipboard.ContainsText())
            break;
          // Clearing first makes the pasted text replace the whole value, and the clear also marks
          // an edit as pending; IsInputKey lets the box handle the key.
          this.edlValue.Text = string.Empty;
          e.IsInputKey = true;
          break;
      }
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      // Mono raises Enter on this control again while the text box takes the focus
      if (this.mEntering)
        return;
      this.mEntering = true;
      try
      {
        // Focusing the gauge moves the caret into the box and selects its text, so typing replaces
        // the value.
        this.edlValue.Select();
        this.edlValue.SelectAll();
      }
      finally
      {
        this.mEntering = false;
      }
    }

    private void spcValueUnit_SplitterMoved(object sender, SplitterEventArgs e)
    {
      // A moved splitter saves the new unit width to the gauge and lays the control out again.
      this.UpdateLayoutProperties();
      this.PerformLayout();
    }

    protected override void SaveDefaultSettings()
    {
      // The current gauge's sizes become the label defaults stored in settings.
      Settings.Current.Label_CaptionHeight = this.Gauge.CaptionHeight;
      Settings.Current.Label_UnitWidth = this.Gauge.UnitWidth;
      Settings.Current.Label_Size = this.Size;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Nests the value/unit splitter in the second panel of the inherited caption splitter, with
    /// the box in its first panel and the unit painted in its second; minimum sizes of 1 keep every
    /// panel at least one pixel wide.
    /// </summary>
    private void InitializeComponent()
    {
      this.edlValue = new TextBox();
      this.spcValueUnit = new SplitContainer();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.spcValueUnit.Panel1.SuspendLayout();
      this.spcValueUnit.SuspendLayout();
      this.SuspendLayout();
      this.splitContainer.Panel1MinSize = 1;
      this.splitContainer.Panel2.Controls.Add(this.spcValueUnit);
      this.splitContainer.Panel2MinSize = 1;
      this.splitContainer.Size = new Size(362, 147);
      this.splitContainer.SplitterDistance = 49;
      this.edlValue.Dock = DockStyle.Fill;
      this.edlValue.Location = new Point(0, 0);
      this.edlValue.Name = "edlValue";
      this.edlValue.Size = new Size(269, 20);
      this.edlValue.TabIndex = 0;
      this.edlValue.TextAlign = HorizontalAlignment.Right;
      this.edlValue.TextChanged += new EventHandler(this.edlValue_TextChanged);
      this.edlValue.PreviewKeyDown += new PreviewKeyDownEventHandler(this.edlValue_PreviewKeyDown);
      this.edlValue.KeyDown += new KeyEventHandler(this.edlValue_KeyDown);
      this.edlValue.Leave += new EventHandler(this.edlValue_Leave);
      this.spcValueUnit.Dock = DockStyle.Fill;
      this.spcValueUnit.Location = new Point(0, 0);
      this.spcValueUnit.Name = "spcValueUnit";
      this.spcValueUnit.Panel1.Controls.Add(this.edlValue);
      this.spcValueUnit.Panel1MinSize = 1;
      this.spcValueUnit.Panel2.Paint += new PaintEventHandler(this.spcValueUnit_Panel2_Paint);
      this.spcValueUnit.Panel2MinSize = 1;
      this.spcValueUnit.Size = new Size(362, 94);
      this.spcValueUnit.SplitterDistance = 269;
      this.spcValueUnit.TabIndex = 2;
      this.spcValueUnit.SplitterMoved += new SplitterEventHandler(this.spcValueUnit_SplitterMoved);
      this.Name = "ValueGaugeVisualizer";
      this.Size = new Size(364, 149);
      this.splitContainer.Panel2.ResumeLayout(false);
      this.splitContainer.ResumeLayout(false);
      this.spcValueUnit.Panel1.ResumeLayout(false);
      this.spcValueUnit.Panel1.PerformLayout();
      this.spcValueUnit.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
