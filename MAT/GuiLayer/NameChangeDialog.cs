/*
 * Asks for a name in a modal form and decides on OK whether it may close. The OK click builds a
 * CancelEventArgs, pre-set to cancel when the trimmed name is empty, and hands it to Ok
 * subscribers and then to the callback stored by the ShowDialog overload used. A refusal puts
 * focus back in the text box; otherwise DialogResult OK closes the form.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.ComponentModel;

using System.Resources;

using System.Drawing;
using System.Drawing.Text;


#endregion

namespace MAT.GuiLayer {
  public class NameChangeDialog : Form {

    #region Nested Types

    public delegate bool OnOkCallback( NameChangeDialog dlg );

    #endregion

    #region Events

    public event CancelEventHandler Ok;

    #endregion

    #region Constructor

    public NameChangeDialog() {
      InitializeComponent();
    }

    #endregion

    #region Public Members

    public DialogResult ShowDialog() {
      // Clears any callback left from an earlier showing, so a reused dialog runs no stale check.
      mOnOkCallback = null;
      return base.ShowDialog();
    }

    public DialogResult ShowDialog( OnOkCallback onOkDelegate ) {
      mOnOkCallback = onOkDelegate;
      return base.ShowDialog();
    }

    public string NewName {
      get {
        // Trimmed, so a name of only spaces counts as empty on OK.
        return edlName.Text.Trim();
      }
      set {
        edlName.Text = value;
      }
    }

    public string InfoText {
      get {
        return lDescription.Text;
      }
      set {
        lDescription.Text = value;
      }
    }

    #endregion

    #region Event Handling

    private void btnOK_Click( object sender, EventArgs e ) {
      // Ok subscribers may set Cancel either way, even for an empty name.
      CancelEventArgs ce = new CancelEventArgs( NewName == "" );
      if( Ok != null ) {
        Ok( this, ce );
      }
      if( !ce.Cancel && mOnOkCallback != null ) {
        // Runs only while nothing has cancelled; a false return refuses the name.
        ce.Cancel = !mOnOkCallback( this );
      }
      if( ce.Cancel ) {
        edlName.Focus();
      } else {
        DialogResult = DialogResult.OK;
      }
    }

    protected override void Dispose( bool disposing ) {
      if( disposing && (components != null) ) {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #endregion

    #region Designer

    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager( typeof( NameChangeDialog ) );
      this.lDescription = new Label();
      this.edlName = new TextBox();
      this.btnAbort = new Button();
      this.btnOK = new Button();
      this.SuspendLayout();
      // 
      // lDescription
      // 
      this.lDescription.AccessibleDescription = null;
      this.lDescription.AccessibleName = null;
      resources.ApplyResources( this.lDescription, "lDescription" );
      this.lDescription.Font = null;
      this.lDescription.Name = "lDescription";
      // 
      // edlName
      // 
      this.edlName.AccessibleDescription = null;
      this.edlName.AccessibleName = null;
      resources.ApplyResources( this.edlName, "edlName" );
      this.edlName.BackgroundImage = null;
      this.edlName.Font = null;
      this.edlName.Name = "edlName";
      // 
      // btnAbort
      // 
      this.btnAbort.AccessibleDescription = null;
      this.btnAbort.AccessibleName = null;
      resources.ApplyResources( this.btnAbort, "btnAbort" );
      this.btnAbort.BackgroundImage = null;
      this.btnAbort.DialogResult = DialogResult.Cancel;
      this.btnAbort.Font = null;
      this.btnAbort.Name = "btnAbort";
      this.btnAbort.UseVisualStyleBackColor = true;
      // 
      // btnOK
      // 
      this.btnOK.AccessibleDescription = null;
      this.btnOK.AccessibleName = null;
      resources.ApplyResources( this.btnOK, "btnOK" );
      this.btnOK.BackgroundImage = null;
      this.btnOK.Font = null;
      this.btnOK.Name = "btnOK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new EventHandler( this.btnOK_Click );
      // 
      // NameChangeDialog
      // 
      this.AcceptButton = this.btnOK;
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackgroundImage = null;
      this.CancelButton = this.btnAbort;
      this.Controls.Add( this.btnOK );
      this.Controls.Add( this.btnAbort );
      this.Controls.Add( this.edlName );
      this.Controls.Add( this.lDescription );
      this.Font = null;
      this.FormBorderStyle = FormBorderStyle.FixedSingle;
      this.Icon = null;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "NameChangeDialog";
      this.ResumeLayout( false );
      this.PerformLayout();
    }

    #endregion

    #region Private Fields

    private OnOkCallback mOnOkCallback = null;
    private System.ComponentModel.IContainer components;
    private Label lDescription;
    private TextBox edlName;
    private Button btnAbort;
    private Button btnOK;

    #endregion
  }
}
