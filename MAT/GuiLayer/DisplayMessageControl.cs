using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MAT.Document;
using Common;
using Common.Framework;
using Common.Framework.Document;
using Common.Controls;

namespace MAT.GuiLayer
{
	[VisualizerAttribute(typeof(DisplayMessage))]
	public class DisplayMessageControl : DisplayPageBaseControl, Common.Framework.Document.IVisualizer, IGridItemControl
	{
		#region Designer Generated Code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

        #region Constructors

        public DisplayMessageControl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		public DisplayMessageControl(DisplayMessage displayMessage)
			: base(displayMessage)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}
        #endregion

        protected override void OnGridItemSelected(object sender, GridEventArgs e)
        {
            this.DisplayPage.Selected = true;
            this.BringToFront();
            base.OnGridItemSelected(sender, e);
        }

        #region IVisualizer Interface
		void Common.Framework.Document.IVisualizer.Create()
		{
            DisplayWorkbookControl parentControl = VisualizerStore.Get(this.DisplayPage.DisplayWorkbook) as DisplayWorkbookControl;
			this.Parent = parentControl.mDisplaySurface.Controls[0];
			this.BringToFront();
		}

		void Common.Framework.Document.IVisualizer.Destroy()
		{
			this.Dispose();
		}
        #endregion

		#region IGridItemControl Interface
		IGridItem IGridItemControl.GridItem
		{
			get
			{
				return this.DisplayPage as IGridItem;
			}
		}

		Rectangle IGridItemControl.Bounds
		{
			get { return this.Bounds; }
			set
			{
				this.Bounds = value;
			}
		}
		#endregion

		#region Designer Generated Code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                if (components != null)
                    components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // DisplayMessageControl
            // 
            this.AutoScroll = false;
            this.ResumeLayout(false);

        }
		#endregion
		#endregion

	}
}
