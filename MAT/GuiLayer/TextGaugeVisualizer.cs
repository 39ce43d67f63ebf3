/*
 * Displays a TextGauge as a bordered label and lets the user edit its text in place.
 * Double-clicking docks a multiline text box over the label. Return or losing focus copies the box
 * text into the gauge, and Escape discards it. Either way the box is detached and focus returns to
 * the label. Text set on the control is also pushed to the firmware resource helper, which is told
 * when the culture changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Common.Framework;
using Common.Framework.Document;
using Common.Framework.Localisation;
using Common.Controls;

using MAT.Gauges;

namespace MAT.GuiLayer
{
  //Uses name of Img. Any document item that has an attached visualiser should have this.
  [ToolListItemImage("MAT", "Toolbox_Category_Gauges", "TextGaugeToolItem", "Toolbox_TextGauge",typeof(TextGaugeVisualizer),typeof(WorksheetControl))]
  [Visualizer(typeof(TextGauge))]
  public class TextGaugeVisualizer : System.Windows.Forms.Label,ILocalizable,IGridItemControl
  {
    private FirmwareResourceHelper mFirmwareResourceHelper;
    private System.Windows.Forms.TextBox mEditTextbox = new System.Windows.Forms.TextBox();
    private System.Windows.Forms.ToolTip mToolTipContainer = new System.Windows.Forms.ToolTip();
    private Color mBorderColor;

    /// <summary>
    /// Only the model is built and registered with the parent, at 100 by 100 from the drop point.
    /// </summary>
    public static object CreateInstance(object parent,IToolListItem item,Point location)
    {
      TextGauge textGauge = new TextGauge();
      textGauge.Bounds = new System.Drawing.Rectangle(location,new Size(100,100));
      WorksheetControl.AddGauge(parent,textGauge);
      return textGauge;
    }

    public TextGaugeVisualizer()
    {
      InitializeComponent();
      BackColor = System.Drawing.SystemColors.Control;
      Padding = new Padding(2);
    }

    public TextGaugeVisualizer(TextGauge textGauge)
    {
      mGauge = textGauge;
      // Both helpers get this control and the gauge before InitializeComponent runs. Only the
      // firmware helper is kept, because Text, ResourceName and CultureChanged call it.
      mFirmwareResourceHelper = new FirmwareResourceHelper(this,mGauge);

      new PropertyValueHelper(this,mGauge);

      InitializeComponent();

      Padding = new Padding(2);
      BackColor = System.Drawing.SystemColors.Control;
      SetStyle(ControlStyles.ResizeRedraw,true);
      // Selectable lets the label take focus, which CancelUserEdit relies on when it hands focus
      // back.
      SetStyle(ControlStyles.Selectable,true);
      // AutomaticDelay is set first because assigning it resets the other delays, which the next
      // two lines then override.
      mToolTipContainer.AutomaticDelay = 500;//The default is 500
      mToolTipContainer.AutoPopDelay = 5000;//defualt is 5000
      mToolTipContainer.InitialDelay = 1000;//the default is 500

      mToolTipContainer.SetToolTip(mEditTextbox, String.Format("Options :\n_______________________\nESC = Abort editing\nReturn = Apply editing\nShift+Return = New Line"));
    }

    #region In place editor
    
    private void BeginUserEdit()
    {
      // The guard stops a repeated call from subscribing the handlers twice. The box is filled
      // from the gauge model.
      if (!Controls.Contains(mEditTextbox))
      {
        mEditTextbox.Text = mGauge.Text;
        mEditTextbox.Size = ClientRectangle.Size;
        mEditTextbox.KeyPress += new KeyPressEventHandler(mEditTextbox_KeyPress);
        mEditTextbox.LostFocus += new EventHandler(mEditTextbox_LostFocus);
        mEditTextbox.Multiline = true;
        mEditTextbox.Dock = DockStyle.Fill;
        // Multiline with AcceptsReturn lets Shift+Return insert a line break, while plain Return
        // is intercepted in mEditTextbox_KeyPress.
        mEditTextbox.AcceptsReturn = true;
        Controls.Add(mEditTextbox);
        mEditTextbox.Focus();
      }
    }

    private void CancelUserEdit()
    {
      if (Controls.Contains(mEditTextbox))
      {
        // Handlers are detached before the box is removed, so the focus change from removal and
        // from Focus() cannot re-enter ApplyUserEdit.
        mEditTextbox.KeyPress -= new KeyPressEventHandler(mEditTextbox_KeyPress);
        mEditTextbox.LostFocus -= new EventHandler(mEditTextbox_LostFocus);
        Controls.Remove(mEditTextbox);
        Focus();
      }
    }

    private void ApplyUserEdit()
    {
      if (Controls.Contains(mEditTextbox))
      {
        // The text goes to the gauge model before the box is torn down. A later call finds no box
        // and does nothing.
        mGauge.Text = mEditTextbox.Text;
        CancelUserEdit();
      }
    }

    #endregion In place editor
    #region Event handlers
       
    private void mEditTextbox_LostFocus(object sender,EventArgs e)
    {
      ApplyUserEdit();
    }

    private void mEditTextbox_KeyPress(object sender,KeyPressEventArgs e)
    {
      //13 is return
      if (e.KeyChar == '\r')
      {
        // ModifierKeys must equal Shift exactly, so Ctrl+Shift+Return still applies the edit.
        // Returning leaves the key unhandled, and the box inserts the new line.
        if (Control.ModifierKeys == Keys.Shift)
        {
          return;//just a simple return
        }
        ApplyUserEdit();
        // Marking the key handled keeps the return character out of the text.
        e.Handled = true;
      }

      //ESC
      if (e.KeyChar == 27)
      {
        if (Controls.Contains(mEditTextbox))
        {
          CancelUserEdit();
          e.Handled = true;
        }
      }
    }
    
    #endregion

    #region Edit

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      if (!Controls.Contains(mEditTextbox))
      {
        BeginUserEdit();
      }
      base.OnMouseDoubleClick (e);
    }

    #endregion Edit 

    #region Drawing

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
        
      // An empty BorderColor means no border. DrawRectangle covers one pixel more than the given
      // width and height, so subtracting one keeps the frame inside: a 100 by 60 client area is
      // framed from (0,0) to (99,59).
      if (!mGauge.BorderColor.IsEmpty)
      {
        using (Pen sPen = new Pen(mGauge.BorderColor))
        {
          e.Graphics.DrawRectangle(sPen, 0, 0, ClientRectangle.Width-1, ClientRectangle.Height-1);
        }
      }
    }

    #endregion Drawing

    #region Interface methods

    public Color BorderColor
    {
      set
      {
        mBorderColor = value;
        Invalidate(false);
      }
    }
    
    [FirmwareResource()]
    public override string Text
    {
      set
      {
        base.Text = value;
        // The value is also stored under the "Text" key in the firmware resource helper.
        mFirmwareResourceHelper.Set("Text",value);
      }
      get
      {
        return base.Text;
      }
    }

    public string ResourceName
    {
      set
      {
        mFirmwareResourceHelper.ResourceName = value;
      }
    }

    public Color TextColor
    {
      set
      {
        ForeColor = value;
      }
    }

    public TextGauge Gauge
    {
      get
      {
        return mGauge;
      }
    }
    #endregion Interface methods

    #region ILocalizable Members
    void ILocalizable.CultureChanged()
    {
      mFirmwareResourceHelper.CultureChanged();
    }

    IGridItem IGridItemControl.GridItem
    {
      get{ return mGauge;}
    }
    #endregion

    #region standard code
    private TextGauge mGauge;
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The edit box and tooltip are created by this control and are not added to components, so
      // they are disposed separately.
      mEditTextbox.Dispose();
      mToolTipContainer.Dispose();
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    
    #region Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }
    #endregion

    #region IGridItemControl Members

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
    private System.ComponentModel.IContainer components = null;
    #endregion standard code
  }

}
