/*
 * Shows the licenses of the shared LicenseManager.Current in a grid via a BindingSource, with
 * Description read-only and Disabled editable. Importing, removing and ticking a checkbox each
 * change that shared manager, save it straight away and call OnLicensesChanged. That method shows
 * the notice on the first change only.
 */
namespace Common.Framework.Licensing
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class LicenseManagerDialog : Form
    {
        /// <summary>
        /// Set on the first change so the notice shows once per dialog, not once per edit.
        /// </summary>
        bool mChangeMsgShowed = false;

        private IContainer components;
        private DataGridView dgvLicenses;
        private Button btnClose;
        private Button btnImport;
        private Button btnRemove;
        private OpenFileDialog ofnSelectLicenseFile;
        private BindingSource licenseManagerBindingSource;
        private DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn disabledDataGridViewCheckBoxColumn;

        public LicenseManagerDialog()
        {
            InitializeComponent();
            // Replaces the design-time type source with the live instance, whose Licenses member
            // the grid reads.
            licenseManagerBindingSource.DataSource = LicenseManager.Current;
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // On cancel the manager is left untouched.
            if (ofnSelectLicenseFile.ShowDialog() != DialogResult.OK) return;

            foreach (var _file in ofnSelectLicenseFile.FileNames)
            {
                LicenseManager.Current.Import(_file);
            }
            // Saves once, after all chosen files are imported.
            LicenseManager.Current.Save();
            // Makes the grid reread the list after entries are added or removed.
            licenseManagerBindingSource.ResetBindings(false);
            OnLicensesChanged();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow _row in dgvLicenses.SelectedRows)
            {
                LicenseManager.Current.Remove(_row.DataBoundItem as ILicense);
            }
            // With no row selected, this still saves and shows the notice.
            LicenseManager.Current.Save();
            licenseManagerBindingSource.ResetBindings(false);
            OnLicensesChanged();
        }

        private void OnLicensesChanged()
        {
            if (!mChangeMsgShowed)
            {
                mChangeMsgShowed = true;
                MessageBox.Show(Properties.Resources.msgLicenseChangeNotification, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        private void dgvLicenses_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgvLicenses.IsCurrentCellDirty)
            {
                // A checkbox edit otherwise commits only when the cell loses focus; committing
                // here writes Disabled into the bound license before Save.
                dgvLicenses.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
            LicenseManager.Current.Save();
            OnLicensesChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseManagerDialog));
            dgvLicenses = new DataGridView();
            btnClose = new Button();
            btnImport = new Button();
            btnRemove = new Button();
            ofnSelectLicenseFile = new OpenFileDialog();
            descriptionDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            disabledDataGridViewCheckBoxColumn = new DataGridViewCheckBoxColumn();
            licenseManagerBindingSource = new BindingSource(components);
            ((ISupportInitialize)dgvLicenses).BeginInit();
            ((ISupportInitialize)licenseManagerBindingSource).BeginInit();
            SuspendLayout();
            // 
            // dgvLicenses
            // 
            dgvLicenses.AllowUserToAddRows = false;
            dgvLicenses.AllowUserToDeleteRows = false;
            dgvLicenses.AllowUserToResizeColumns = false;
            dgvLicenses.AllowUserToResizeRows = false;
            resources.ApplyResources(dgvLicenses, "dgvLicenses");
            dgvLicenses.AutoGenerateColumns = false;
            dgvLicenses.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvLicenses.Columns.AddRange(new DataGridViewColumn[] {
                descriptionDataGridViewTextBoxColumn,
                disabledDataGridViewCheckBoxColumn});
            dgvLicenses.DataMember = "Licenses";
            dgvLicenses.DataSource = licenseManagerBindingSource;
            dgvLicenses.Name = "dgvLicenses";
            dgvLicenses.RowHeadersVisible = false;
            dgvLicenses.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvLicenses.CurrentCellDirtyStateChanged += new EventHandler(dgvLicenses_CurrentCellDirtyStateChanged);
            // 
            // btnClose
            // 
            resources.ApplyResources(btnClose, "btnClose");
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Name = "btnClose";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // btnImport
            // 
            resources.ApplyResources(btnImport, "btnImport");
            btnImport.Name = "btnImport";
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += new EventHandler(btnImport_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(btnRemove, "btnRemove");
            btnRemove.Name = "btnRemove";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += new EventHandler(btnRemove_Click);
            // 
            // ofnSelectLicenseFile
            // 
            ofnSelectLicenseFile.DefaultExt = "matlic";
            resources.ApplyResources(ofnSelectLicenseFile, "ofnSelectLicenseFile");
            ofnSelectLicenseFile.Multiselect = true;
            ofnSelectLicenseFile.RestoreDirectory = true;
            // 
            // descriptionDataGridViewTextBoxColumn
            // 
            descriptionDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            descriptionDataGridViewTextBoxColumn.DataPropertyName = "Description";
            resources.ApplyResources(descriptionDataGridViewTextBoxColumn, "descriptionDataGridViewTextBoxColumn");
            descriptionDataGridViewTextBoxColumn.Name = "descriptionDataGridViewTextBoxColumn";
            descriptionDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // disabledDataGridViewCheckBoxColumn
            // 
            disabledDataGridViewCheckBoxColumn.DataPropertyName = "Disabled";
            resources.ApplyResources(disabledDataGridViewCheckBoxColumn, "disabledDataGridViewCheckBoxColumn");
            disabledDataGridViewCheckBoxColumn.Name = "disabledDataGridViewCheckBoxColumn";
            // 
            // licenseManagerBindingSource
            // 
            licenseManagerBindingSource.DataSource = typeof(LicenseManager);
            // 
            // LicenseManagerDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnClose;
            Controls.Add(btnRemove);
            Controls.Add(btnImport);
            Controls.Add(btnClose);
            Controls.Add(dgvLicenses);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LicenseManagerDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((ISupportInitialize)dgvLicenses).EndInit();
            ((ISupportInitialize)licenseManagerBindingSource).EndInit();
            ResumeLayout(false);
        }
    }
}
