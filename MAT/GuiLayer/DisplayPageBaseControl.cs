/*
 * Hosts one display page as a workbook surface: it keeps the page, its workbook and that
 * workbook's main view, and pushes selection changes to the main view. Selection updates are held
 * back while the base mouse-down handling runs, after which the page itself is set as the
 * selection. Dragged arrays of data elements are accepted only if every element is a display data
 * element, and dropping them creates one value element per item, stacked downward, as a single
 * undo step. A static helper clips a gauge to its page before adding it.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using MAT.Data;
using MAT.Document;
using MAT.Gauges;
using Common;
using Common.Controls;
using Common.Framework;
using Common.Framework.CommandStack;
using Common.Framework.Document;
using App.Properties;

namespace MAT.GuiLayer
{
	public class DisplayPageBaseControl : Common.Controls.Workbook
	{
        private DisplayWorkbook mDisplayWorkbook;
        private IMainView mMainView;
		private DisplayPageBase mDisplayPage;
		private DisplayPageBase[] mDisplayPageSelectionContainer;
		private bool mInMouseDown = false;

		#region Component Designer generated code

		private IContainer components;
		#endregion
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
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DisplayPageBaseControl
			// 
			this.AutoScroll = false;
			this.ResumeLayout(false);

		}
		#endregion

        public DisplayWorkbook DisplayWorkbook
        {
            get { return mDisplayWorkbook; }
            // The cached main view is replaced only by a non-null workbook, so setting null leaves
            // the previous view in place.
            set
            {
                mDisplayWorkbook = value;
                if (mDisplayWorkbook != null)
                {
                    mMainView = mDisplayWorkbook.Document.MainView;
                }
            }
        }

		public DisplayPageBase DisplayPage
		{
			get { return mDisplayPage; }
		}

		/// <summary>
		/// Does nothing during mouse-down handling or before a workbook has supplied a main view,
		/// and assigns only when the container actually differs.
		/// </summary>
		public override void SetSelectionContainer(IList selectionContainer)
		{
			if (mInMouseDown)
				return;

            if (mMainView != null)
            {
                if (mMainView.SelectionContainer != selectionContainer)
                    mMainView.SelectionContainer = selectionContainer;
            }
		}

        /// <summary>
        /// Clips the gauge to the page: with page width 400 and a gauge at Left 350, Width 100,
        /// Right is 450, so Width becomes 400 - 350 = 50; height is clipped the same way from Top.
        /// </summary>
        public static void AddGauge(object parent, IGauge gauge)
        {
            DisplayPageBase displayPage = parent as DisplayPageBase;
            Rectangle bounds = gauge.Bounds;
            if (bounds.Right >= displayPage.Bounds.Width)
            {
                bounds.Width = displayPage.Bounds.Width - bounds.Left;
            }
            if (bounds.Bottom >= displayPage.Bounds.Height)
            {
                bounds.Height = displayPage.Bounds.Height - gauge.Bounds.Top;
            }
            // The gauge joins the page's elements first and receives its clipped bounds
            // afterwards.
            displayPage.DisplayElements.Add((IGauge)(gauge as DisplayElement));
            gauge.Bounds = bounds;
        }

		public DisplayPageBaseControl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		public DisplayPageBaseControl(DisplayPageBase displayPage)
		{
			mDisplayPage = displayPage;
			// A one-element array holding the page; mouse-down hands it to the main view so the
			// page itself becomes the selection.
			mDisplayPageSelectionContainer = new DisplayPageBase[] { displayPage };
			// The control and the page share one selected-items collection.
			this.SelectedItems = mDisplayPage.SelectedItems;
			new GaugeContainerHelper(this, mDisplayPage);

			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		protected override object GetThisObject()
		{
			return mDisplayPage;
		}

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The flag makes selection calls raised inside the base handler return early, so only
            // the page container below reaches the main view.
            mInMouseDown = true;
            base.OnMouseDown(e);
            mInMouseDown = false;
            this.SetSelectionContainer(mDisplayPageSelectionContainer);
        }

		#region OnDragDrop and OnDragEnter
        protected override void OnDragOver(DragEventArgs e)
        {
            // Starts at None so a locked page, or a drag with any non-display element, is refused;
            // an empty array still yields Copy.
            e.Effect = DragDropEffects.None;
            if (!IsLocked)
			{
				IDataElement[] dragData = e.Data.GetData("IDataElement[]") as IDataElement[];
                if (dragData != null)
                {
                    e.Effect = DragDropEffects.Copy;
                    foreach (IDataElement d in dragData)
                    {
                        if (!(d is DisplayDataElement))
                        {
                            e.Effect = DragDropEffects.None;
                            return;
                        }
                    }
                    return;
                }
			}
			// Drags that carry no data-element array fall through to the base handling.
			base.OnDragOver(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			if (!IsLocked)
			{
				IDataElement[] dragData = e.Data.GetData("IDataElement[]") as IDataElement[];
                if (dragData != null)
				{
                    // All elements created by this drop form one undo frame, so a single undo
                    // removes the whole drop.
                    using(CommandFrame commandFrame = mDisplayPage.Document.CommandStack.CreateFrame(new UndoCommand(Resources.strUndoDropItems)))
					{
                        var displayElementValue = default(DisplayElementValue);
                        var location = new Point(e.X, e.Y);
						// Drop coordinates arrive in screen space and are converted to this
						// control's client space.
						location = this.PointToClient(location);
						this.SelectedItems.Clear();
						foreach (IDataElement dataElement in dragData)
						{
							displayElementValue = (DisplayElementValue) DisplayElementValueVisualizer.CreateInstance(mDisplayPage, null, location);
							displayElementValue.Label = dataElement as DisplayDataElement;
							displayElementValue.Selected = true;
							// Move the location down so that consecutively added items do not overlap.
							location.Y = displayElementValue.Bounds.Bottom + this.Grid.Size.Height;
						}

                        // Focus goes to the control that shows the last created element, when that
                        // visualizer is a Control.
                        if (VisualizerStore.Get(displayElementValue) is Control visualizingControl)
                        {
                            visualizingControl.Focus();
                        }
					}
					return;
				}
			}
			base.OnDragDrop(e);
		}
		#endregion
	}
}
