/*
 * Hosts a workbook's worksheets inside a SandDock tabbed document and ties the tab's title and
 * lifetime to the workbook. The workbook constructor builds the tab around this control using the
 * workbook's text, and keeps the control hidden until the framework reports the item created or
 * activates it. Worksheet controls added as children fill the control, and a change to the
 * workbook's Text renames the tab. Closing the tab destroys the workbook item; destroying the
 * visualizer closes and disposes the tab and then this control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TD.SandDock;
using Common.Framework.Document;

namespace MAT.GuiLayer
{
	[Visualizer(typeof(MeasurementWorkbook))]
	public class MeasurementWorkbookControl : UserControl, IDocumentView, IVisualizer
	{
		public MeasurementWorkbookControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public MeasurementWorkbookControl(MeasurementWorkbook workbook)
		{
			// The control stays hidden until DocumentItemCreated or Activate sets Visible.
			this.Visible = false;
			this.mWorkbook = workbook;
			mWorkbook.PropertyChanged += new PropertyChangedEventHandler(Workbook_PropertyChanged);
			mTabbedDocument = new TabbedDocument(mWorkbook.Document.MainView.SandDockManager, this, mWorkbook.Text);
			mTabbedDocument.Closed += new EventHandler(TabbedDocument_Closed);
			InitializeComponent();

		}

		/// <summary>
		/// The workbook item is destroyed only while it still has a parent.
		/// </summary>
		void TabbedDocument_Closed(object sender, EventArgs e)
		{
			if (WorkbookItem != null && WorkbookItem.Parent != null)
				WorkbookItem.Destroy();
		}

		/// <summary>
		/// Selecting the control activates its enclosing tab instead of moving focus to a child; if
		/// the parent is not a TabbedDocument, null is assigned.
		/// </summary>
		protected override void Select(bool directed, bool forward)
		{
			MATPlugin.PlugIn.MainView.SandDockManager.ActiveTabbedDocument = Parent as TabbedDocument;
		}

		void Workbook_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Text":
					TabbedDocument.Text = mWorkbook.Text;
					break;
			}
		}

		#region Pages

		/// <summary>
		/// Only children that implement IWorksheetControl become pages; other controls are left as
		/// they were added.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);

			IWorksheetControl worksheetControl = e.Control as IWorksheetControl;
			if (worksheetControl != null)
			{
				this.AddPage(worksheetControl);
			}
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			IWorksheetControl worksheetControl = e.Control as IWorksheetControl;
			if (worksheetControl != null)
			{
				this.RemovePage(e.Control);
			}

			base.OnControlRemoved(e);
		}

		/// <summary>
		/// The page must also be a Control, because the cast result is used without a check.
		/// </summary>
		protected void AddPage(IWorksheetControl page)
		{
			Control pageAsControl = page as Control;

			pageAsControl.Dock = DockStyle.Fill;
			pageAsControl.Parent = this;
		}

		protected void RemovePage(Control Page)
		{
			Page.Parent = null;
		}

		#endregion	

		#region Public Members

		TabbedDocument mTabbedDocument;

		public TabbedDocument TabbedDocument
		{
			get
			{
				return (this.mTabbedDocument);
			}
		}

		MeasurementWorkbook mWorkbook;

		public MeasurementWorkbook WorkbookItem
		{
			get
			{
				return (this.mWorkbook);
			}
		}


		#endregion

		#region IDocumentView Members

		public bool DocumentItemCreated
		{
			set
			{
				this.Visible = value;
			}
		}

		/// <summary>
		/// The main view switches to the MAT layout before the control is shown.
		/// </summary>
		public void Activate(bool activate)
		{
			if (activate)
			{
				MATPlugin.PlugIn.MainView.SelectLayout(MATPlugin.PlugIn.MATLayoutName);
			}
			this.Visible = activate;

		}

		void Common.Framework.Document.IVisualizer.Create()
		{
			this.TabbedDocument.Open(WindowOpenMethod.OnScreenSelect);
		}

		/// <summary>
		/// The tab is closed and disposed before the control itself is disposed.
		/// </summary>
		void Common.Framework.Document.IVisualizer.Destroy()
		{
			this.TabbedDocument.Close();
			this.TabbedDocument.Dispose();
			this.Dispose();
		}

		#endregion

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (this.components != null)
				{
					this.components.Dispose();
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
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "MeasurementWorkbookControl";
			this.Size = new System.Drawing.Size(170, 159);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
}
