/*
 * Hosts a MATDataSetupCompareControl in a dialog that compares a source and a destination data
 * setup, and passes the setups, read-only flags and view mode straight through to that control.
 * Edits reported by the control enable Apply. Apply and OK both call ApplyChanges, while any other
 * close asks before discarding unapplied changes. Window size and position are read from the
 * settings on load and saved on every close.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
namespace MAT.GuiLayer
{
  public class DataSetupCompareDialog : Form
  {
    private IContainer components;
    private Panel panButton;
    private Button btnOK;
    private Button btnAbort;
    private Button btnApply;
    public Label InfoLabel;
    public MATDataSetupCompareControl dgwMain;


    #region Constructor

    public DataSetupCompareDialog()
    {
      InitializeComponent();
      // Set on the control directly, not through the ViewMode property, so InfoLabel keeps the
      // visibility the resources give it until ViewMode is assigned.
      this.dgwMain.ViewMode = eDataSetupViewMode.Compare;
      // Must follow InitializeComponent, which creates dgwMain; Dispose detaches these handlers
      // again.
      RegisterEvents();
    }
    #endregion

    #region Properties

    public eDataSetupViewMode ViewMode
    {
      get { return this.dgwMain.ViewMode; }
      // InfoLabel shows only when the mode includes the SourcePrevious bit; the test reads the
      // control's value back after the assignment.
      set { this.dgwMain.ViewMode = value; InfoLabel.Visible = (this.dgwMain.ViewMode & eDataSetupViewMode.SourcePrevious) != 0; }
    }
    #endregion

    #region Private methods

    private void RegisterEvents()
    {
      this.dgwMain.CompareItemSourceValueChanged += new EventHandler<CompareItemValueChangedEventArgs>(dgwMain_CompareItemValueChanged);
      this.dgwMain.CompareItemDestValueChanged += new EventHandler<CompareItemValueChangedEventArgs>(dgwMain_CompareItemValueChanged);
      this.dgwMain.ActionCellClicked += new EventHandler<DataGridViewCellEventArgs>(dgwMain_ActionCellClicked);
    }
    private void DeregisterEvents()
    {
      this.dgwMain.CompareItemSourceValueChanged -= new EventHandler<CompareItemValueChangedEventArgs>(dgwMain_CompareItemValueChanged);
      this.dgwMain.CompareItemDestValueChanged -= new EventHandler<CompareItemValueChangedEventArgs>(dgwMain_CompareItemValueChanged);
      this.dgwMain.ActionCellClicked -= new EventHandler<DataGridViewCellEventArgs>(dgwMain_ActionCellClicked);
    }

    #endregion

    #region Event handlers
    private void btnOK_Click(object sender, EventArgs e)
    {
      // No ItemWasChanged check is needed here: btnOK carries DialogResult.OK, so the form closes
      // after this click and OnClosing skips the discard prompt.
      this.dgwMain.ApplyChanges();
    }

    private void btnApply_Click(object sender, EventArgs e)
    {
      // Applies only pending edits, then disables Apply until one of the control's change events
      // enables it again.
      if (this.dgwMain.ItemWasChanged)
      {
        this.dgwMain.ApplyChanges();
        this.btnApply.Enabled = false;
      }
    }
    protected override void OnLoad(EventArgs e)
    {
      // An empty size (0 by 0) means nothing was saved yet. Size and location are restored
      // together, before base.OnLoad, so Load handlers see the final bounds.
      if (!App.Properties.Settings.Current.DataSetupCompareDialog_Size.IsEmpty)
      {
        this.Size = App.Properties.Settings.Current.DataSetupCompareDialog_Size;
        this.Location = App.Properties.Settings.Current.DataSetupCompareDialog_Location;
      }
      base.OnLoad(e);
    }
    protected override void OnClosing(CancelEventArgs e)
    {
      if (this.DialogResult != DialogResult.OK)
      {
        // Button2 makes No the default, and any answer other than Yes cancels the close. Returning
        // early also skips base.OnClosing, so Closing subscribers are not raised for a cancelled
        // close.
        if (this.dgwMain.ItemWasChanged && (MessageBox.Show(App.Properties.Resources.strDiscardChanges, this.Text,
                                             MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes))
        {
          e.Cancel = true;
          return;
        }
      }
      base.OnClosing(e);
    }

    protected override void OnClosed(System.EventArgs e)
    {
      App.Properties.Settings.Current.DataSetupCompareDialog_Location = this.Location;
      App.Properties.Settings.Current.DataSetupCompareDialog_Size = this.Size;
      App.Properties.Settings.Current.Save();
      base.OnClosed(e);
    }
    #endregion

    #region Data Properties

    /// <summary>
    /// These properties only forward to dgwMain; the dialog keeps no copy of the setups or flags.
    /// </summary>
    public MAT.Document.DataSetup SourceDataSetup
    {
      get { return this.dgwMain.SourceDataSetup; }
      set { this.dgwMain.SourceDataSetup = value; }
    }
    public MAT.Document.DataSetup DestDataSetup
    {
      get { return this.dgwMain.DestDataSetup; }
      set { this.dgwMain.DestDataSetup = value; }
    }
    public bool SourceSetupReadOnly
    {
      get { return this.dgwMain.SourceIsReadOnly; }
      set { this.dgwMain.SourceIsReadOnly = value; }
    }
    public bool DestSetupReadOnly
    {
      get { return this.dgwMain.DestIsReadOnly; }
      set { this.dgwMain.DestIsReadOnly = value; }
    }
    public bool IsA2LCompatible { get { return this.dgwMain.A2LCompatible; } }
    #endregion


    void dgwMain_CompareItemValueChanged(object sender, CompareItemValueChangedEventArgs e)
    {
      // Apply is enabled only while the control reports unapplied edits; only btnApply_Click
      // disables it again.
      if (this.dgwMain.ItemWasChanged)
      {
        this.btnApply.Enabled = true;
      }
    }

    void dgwMain_ActionCellClicked(object sender, DataGridViewCellEventArgs e)
    {
      if (this.dgwMain.ItemWasChanged)
      {
        this.btnApply.Enabled = true;
      }
    }

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      // Runs outside the disposing check, so the handlers are detached from dgwMain on both the
      // Dispose and the finalizer path.
      DeregisterEvents();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MAT.GuiLayer.DataSetupCompareDialog));
      this.panButton = new System.Windows.Forms.Panel();
      this.InfoLabel = new System.Windows.Forms.Label();
      this.btnApply = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnAbort = new System.Windows.Forms.Button();
      this.dgwMain = new MAT.GuiLayer.MATDataSetupCompareControl();
      this.panButton.SuspendLayout();
      this.SuspendLayout();
      // 
      // panButton
      // 
      this.panButton.Controls.Add(this.InfoLabel);
      this.panButton.Controls.Add(this.btnApply);
      this.panButton.Controls.Add(this.btnOK);
      this.panButton.Controls.Add(this.btnAbort);
      resources.ApplyResources(this.panButton, "panButton");
      this.panButton.Name = "panButton";
      // 
      // InfoLabel
      // 
      resources.ApplyResources(this.InfoLabel, "InfoLabel");
      this.InfoLabel.Name = "InfoLabel";
      // 
      // btnApply
      // 
      resources.ApplyResources(this.btnApply, "btnApply");
      this.btnApply.Name = "btnApply";
      this.btnApply.UseVisualStyleBackColor = true;
      this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
      // 
      // btnOK
      // 
      resources.ApplyResources(this.btnOK, "btnOK");
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Name = "btnOK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnAbort
      // 
      resources.ApplyResources(this.btnAbort, "btnAbort");
      this.btnAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnAbort.Name = "btnAbort";
      this.btnAbort.UseVisualStyleBackColor = true;
      // 
      // dgwMain
      // 
      this.dgwMain.BackColor = System.Drawing.SystemColors.Control;
      this.dgwMain.DestDataSetup = null;
      this.dgwMain.DestIsReadOnly = false;
      resources.ApplyResources(this.dgwMain, "dgwMain");
      this.dgwMain.Filter = "";
      this.dgwMain.Name = "dgwMain";
      this.dgwMain.Project = null;
      this.dgwMain.SourceDataSetup = null;
      this.dgwMain.SourceIsReadOnly = false;
      this.dgwMain.ViewMode = MAT.GuiLayer.eDataSetupViewMode.Compare;
      this.dgwMain.WorkingDestSetup = null;
      this.dgwMain.WorkingSourceSetup = null;
      // 
      // DataSetupCompareDialog
      // 
      this.AcceptButton = this.btnOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnAbort;
      this.Controls.Add(this.dgwMain);
      this.Controls.Add(this.panButton);
      this.Name = "DataSetupCompareDialog";
      this.panButton.ResumeLayout(false);
      this.panButton.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
