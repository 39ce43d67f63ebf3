/*
 * Shows a display page as a WinForms control whose selection follows its child message controls.
 * As message controls are added or removed, it hooks or unhooks a property-change handler that
 * copies a message's Selected flag into SelectedItems. Selecting a grid item clears selection in
 * every child message control. As a visualizer, it attaches itself to its workbook control's
 * surface and disposes itself when destroyed.
 */
using System.Windows.Forms;

using MAT.Document;
using Common.Controls;
using Common.Framework.Document;
using System.ComponentModel;

namespace MAT.GuiLayer
{
    [VisualizerAttribute(typeof(DisplayPage))]
    public class DisplayPageControl : DisplayPageBaseControl, IVisualizer
    {
        private IContainer components;

        public DisplayPageControl() : base()
        {
            InitializeComponent();
        }

        public DisplayPageControl(DisplayPage displayPage) : base(displayPage)
        {
            InitializeComponent();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            DisplayMessageControl displayMessageControl = e.Control as DisplayMessageControl;
            if (displayMessageControl != null)
            {
                displayMessageControl.DisplayPage.PropertyChanged += new PropertyChangedEventHandler(DisplayMessage_PropertyChanged);
            }
            base.OnControlAdded(e);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            DisplayMessageControl displayMessageControl = e.Control as DisplayMessageControl;
            if (displayMessageControl != null)
            {
                // A new delegate still removes the earlier subscription, because delegates compare
                // equal by target and method.
                displayMessageControl.DisplayPage.PropertyChanged -= new PropertyChangedEventHandler(DisplayMessage_PropertyChanged);
            }
        }

        private void DisplayMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DisplayMessage displayMessage = sender as DisplayMessage;
            if (e.PropertyName == "Selected")
            {
                if (displayMessage.Selected)
                {
                    // The selection is rewritten only when it is not already exactly this sender:
                    // with [A, B] selected and A turning Selected, the list becomes [A]; with [A]
                    // it is left untouched.
                    if (this.SelectedItems.Count != 1 || this.SelectedItems[0] != sender)
                    {
                        this.SelectedItems.Clear();
                        this.SelectedItems.Add(sender);
                    }
                }
                else
                {
                    // Any message turning unselected clears the whole selection, not just that
                    // message.
                    this.SelectedItems.Clear();
                }
            }
        }

        protected override void OnGridItemSelected(object sender, GridEventArgs e)
        {
            base.OnGridItemSelected(sender, e);

            //a little drastic, but should make sure there is not multiple selection
            foreach (Control child in this.Controls)
            {
                DisplayMessageControl displayMessageControl = child as DisplayMessageControl;
                if (displayMessageControl != null)
                {
                    // Each message control is raised and loses its own selection, so only the grid
                    // item stays selected.
                    displayMessageControl.BringToFront();
                    displayMessageControl.SelectedItems.Clear();
                }
            }
        }

        #region IVisualizer Members

        void IVisualizer.Create()
        {
            // The workbook's visualizer must already be registered as a DisplayWorkbookControl;
            // otherwise the cast yields null and the next line throws.
            DisplayWorkbookControl containingControl = VisualizerStore.Get(DisplayPage.DisplayWorkbook) as DisplayWorkbookControl;

            this.Parent = containingControl.mDisplaySurface;
        }

        void IVisualizer.Destroy()
        {
            this.Dispose();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScroll = false;
            this.ResumeLayout(false);
        }
    }
}
