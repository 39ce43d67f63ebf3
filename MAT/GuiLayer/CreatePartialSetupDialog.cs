/*
 * Hosts a compare grid that builds a destination data setup from a source setup, and controls when
 * the grid's edits are committed. Grid events turn Apply on, while Apply and OK commit through
 * ApplyChanges and turn it off again. OK stays open if a commit leaves the destination with no
 * items, and Abort asks before closing when edits are still pending. The window's location and
 * size are written to application settings on close and read back on load.
 */
namespace MAT.GuiLayer
{
    using System;
    using System.Windows.Forms;
    using MAT;
    using MAT.GuiLayer;
    using MAT.Document;
    using System.Drawing;

    public class CreatePartialSetupDialog : System.Windows.Forms.Form
    {
        #region Fields

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panBottom;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnAbort;
        private System.Windows.Forms.Button btnApply;
        public MATDataSetupCompareControl dgwMain;

        #endregion

        #region Constructors
        public CreatePartialSetupDialog()
        {
            InitializeComponent();

            // This must come after InitializeComponent, because dgwMain is created there and would
            // still be null before it.
            RegisterEvents();
        }

        void RegisterEvents()
        {
            dgwMain.ActionCellClicked +=this.dgwMain_ActionCellClicked;
            dgwMain.CompareItemSourceValueChanged += this.dgwMain_CompareItemValueChanged;
            dgwMain.CompareItemDestValueChanged += this.dgwMain_CompareItemValueChanged;
        }

        void DeregisterEvents()
        {
            dgwMain.ActionCellClicked -= this.dgwMain_ActionCellClicked;
            dgwMain.CompareItemSourceValueChanged -= this.dgwMain_CompareItemValueChanged;
            dgwMain.CompareItemDestValueChanged -= this.dgwMain_CompareItemValueChanged;
        }

        #endregion

        #region Public Methods

        public DataSetup SourceDataSetup
        {
            get
            {
                return this.dgwMain.SourceDataSetup;
            }
            set
            {
                // Passing the instance the grid already holds skips the assignment.
                if (dgwMain.SourceDataSetup != value)
                {
                    this.dgwMain.SourceDataSetup = value;
                }
            }
        }

        public bool IsA2LCompatible
        {
            get
            {
                return dgwMain.A2LCompatible;
            }
        }

        public DataSetup DestDataSetup
        {
            get
            {
                return dgwMain.DestDataSetup;
            }
            set
            {
                dgwMain.DestDataSetup = value;
            }
        }
        #endregion

        #region Private Methodes

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // The empty check runs only after a commit here; with no pending change, OK closes
            // without inspecting the destination.
            if (dgwMain.ItemWasChanged)
            {
                dgwMain.ApplyChanges();
                this.btnApply.Enabled = false;

                // This is checked after ApplyChanges, so it sees the committed items. Returning
                // leaves DialogResult unset, so the modal dialog stays open and Apply stays
                // disabled.
                if (DestDataSetup.Items.Count == 0)
                {
                    MessageBox.Show("You can not save emtpy partial setups", "Warning");
                    return;
                }
            }

            this.DialogResult = DialogResult.OK;
        }

        private void btnAbort_Click(object sender, System.EventArgs e)
        {
            if (dgwMain.ItemWasChanged)
            {
                // On Cancel, DialogResult stays unset, so the dialog stays open with its
                // uncommitted edits intact.
                if (MessageBox.Show("Do you want to discard your changes ?", "Warning", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    this.DialogResult = DialogResult.Abort;
                }
                else
                {
                    return;
                }
            }
            else
            {
                this.DialogResult = DialogResult.Abort;
            }

            
        }

        private void btnApply_Click(object sender, System.EventArgs e)
        {
            if (dgwMain.ItemWasChanged)
            {
                dgwMain.ApplyChanges();
                btnApply.Enabled = false;
            }
        }

        private void dgwMain_CompareItemValueChanged(object sender, CompareItemValueChangedEventArgs e)
        {
            // Apply is enabled only while the grid reports a pending change; this handler never
            // disables it.
            if (dgwMain.ItemWasChanged)
            {
                this.btnApply.Enabled = true;
            }
        }

        private void dgwMain_ActionCellClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Unlike a value change, an action cell click enables Apply without consulting
            // ItemWasChanged.
            this.btnApply.Enabled = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            // An empty stored size means no geometry was saved yet, so the designer layout is
            // kept. Location and size are restored together, before base.OnLoad raises Load.
            if (!(App.Properties.Settings.Current.PartialSetupCreateDialog_Size.IsEmpty))
            {
                this.Location = App.Properties.Settings.Current.PartialSetupCreateDialog_Location;
                this.Size = App.Properties.Settings.Current.PartialSetupCreateDialog_Size;
            }

            base.OnLoad(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The window's bounds are saved on every close, whatever the DialogResult.
            App.Properties.Settings.Current.PartialSetupCreateDialog_Location = this.Location;
            App.Properties.Settings.Current.PartialSetupCreateDialog_Size = this.Size;
            App.Properties.Settings.Current.Save();
            
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // Removes the handlers that RegisterEvents attached to the grid.
            DeregisterEvents();

            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// The Apply button is wired to btnApply_Click here. The grid starts in CreateFromSource
        /// mode with null setups, which are supplied later through SourceDataSetup and
        /// DestDataSetup.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreatePartialSetupDialog));
            this.panBottom = new System.Windows.Forms.Panel();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnAbort = new System.Windows.Forms.Button();
            this.dgwMain = new MATDataSetupCompareControl();
            this.panBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panBottom
            // 
            this.panBottom.Controls.Add(this.btnApply);
            this.panBottom.Controls.Add(this.btnOK);
            this.panBottom.Controls.Add(this.btnAbort);
            resources.ApplyResources(this.panBottom, "panBottom");
            this.panBottom.Name = "panBottom";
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
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnAbort
            // 
            resources.ApplyResources(this.btnAbort, "btnAbort");
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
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
            this.dgwMain.ViewMode = eDataSetupViewMode.CreateFromSource;
            this.dgwMain.WorkingDestSetup = null;
            this.dgwMain.WorkingSourceSetup = null;
            // 
            // CreatePartialSetupDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgwMain);
            this.Controls.Add(this.panBottom);
            this.Name = "CreatePartialSetupDialog";
            this.panBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }

}
