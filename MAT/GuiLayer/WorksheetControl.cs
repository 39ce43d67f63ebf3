/*
 * Shows a Worksheet as a Workbook control and keeps the two in step. Every size or location change
 * copies the control's bounds into the worksheet, and a click makes the worksheet the selected
 * item. Back color and lock state are read from the worksheet. The constructor that takes a
 * worksheet binds to it, takes its selection list and text, and leaves the control hidden. The
 * parameterless constructor leaves mWorksheet null, and most overrides then fall back to base
 * behavior. A static helper adds gauges to a worksheet or a panel gauge.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Common.Framework.Document;

using MAT.Gauges;

namespace MAT.GuiLayer
{

        /// <summary>
        /// The attribute names MAT.Worksheet as the type this control visualizes.
        /// </summary>
        [Common.Framework.Document.VisualizerAttribute(typeof(MAT.Worksheet))]
        public class WorksheetControl : Common.Controls.Workbook, IWorksheetControl, Common.Controls.SelectionFrame.ISelectionFrameParent
        {
                #region WorksheetControl ////////////////////////////////////////////////

                #region fields ///////////////////////////////////////////////////////////

                /// <summary>
                /// Null after the parameterless constructor; each override below except IsLocked
                /// checks for that.
                /// </summary>
                private Worksheet mWorksheet = null;
                private Common.Framework.IMainView mMainView = null;

                #endregion

                #region constructors /////////////////////////////////////////////////////

                public WorksheetControl()
                {
                        InitializeComponent();
                        this.Visible = false;
                }

                public WorksheetControl(Worksheet worksheet)
                {
                        // Hidden before anything else and again after InitializeComponent, since
                        // applying resources can set properties on the control.
                        this.Visible = false;
                        mWorksheet = worksheet;
                        mMainView = worksheet.Document.MainView;
		
                        // Selection state and text come from the worksheet before the component is
                        // initialized.
                        this.SelectedItems = worksheet.SelectedItems;
                        this.Text = worksheet.Text;

                        InitializeComponent();
                        this.Visible = false;

                        // The helper instance is not stored here.
                        new GaugeContainerHelper(this, worksheet);
                }
                #endregion

                #region properties ///////////////////////////////////////////////////////

                public Common.Framework.IMainView MainView
                {
                        get
                        {
                                return mMainView;
                        }
                }

                public IWorksheet Worksheet
                {
                        get
                        {
                                return mWorksheet;
                        }
                }

                /// <summary>
                /// Supplies the bound worksheet, or null when unbound, as this control's object.
                /// </summary>
                protected override object GetThisObject()
                {
                        return mWorksheet;
                }

                /// <summary>
                /// Write-only: false hides the control, true has no effect.
                /// </summary>
                public bool DocumentItemCreated
                {
                        set
                        {
                                if (value == false)
                                {
                                        this.Visible = false;
                                }
                        }
                }

                /// <summary>
                /// While bound, the getter reports the worksheet's color and ignores what the
                /// setter stored in the base.
                /// </summary>
                public override Color BackColor
                {
                        get
                        {
                                if (mWorksheet != null)
                                {
                                        return mWorksheet.BackColor;
                                }
                                else
                                {
                                        return base.BackColor;
                                }
                        }
			
                        set
                        {
                                base.BackColor = value;
                        }
                }

                #endregion

                #region methods //////////////////////////////////////////////////////////

                /// <summary>
                /// Base creation runs first in both branches; a bound worksheet with an empty
                /// selection then selects itself, so a newly created view starts with its worksheet
                /// selected.
                /// </summary>
                protected override void OnCreateControl()
                {
                        if (this.mWorksheet != null)
                        {
                                base.OnCreateControl();
                                if (this.mWorksheet.SelectedItems.Count == 0)
                                {
                                        mWorksheet.SelectedItem = this.mWorksheet;
                                }
                        }
                        else
                        {
                                base.OnCreateControl();
                        }
                }

                protected override void OnSizeChanged(EventArgs e)
                {
                        if (mWorksheet != null)
                        {
                                // The bounds are copied before the base raises its event, so
                                // handlers already see the worksheet updated.
                                mWorksheet.Bounds = this.Bounds;
                        }

                        base.OnSizeChanged(e);
                }

                protected override void OnLocationChanged(EventArgs e)
                {
                        if (mWorksheet != null)
                        {
                                mWorksheet.Bounds = this.Bounds;
                        }
			
                        base.OnLocationChanged(e);
                }

                protected override void OnMouseDown(MouseEventArgs e)
                {
                        // Base handling runs first; then the control takes focus and selects its
                        // worksheet.
                        base.OnMouseDown(e);

                        if (mWorksheet != null)
                        {
                                this.Select();
                                mWorksheet.SelectedItem = mWorksheet;
                        }
                }

                /// <summary>
                /// Reads the worksheet without a null check, so it needs a control built with a
                /// worksheet.
                /// </summary>
                public override bool IsLocked
                {
                        get
                        {
                                return mWorksheet.IsLocked;
                        }
                }

                public override void SetSelectionContainer(IList selectionContainer)
                {
                        // Assigns only when a main view exists and the list actually differs,
                        // avoiding redundant updates.
                        if (mMainView != null && mMainView.SelectionContainer != selectionContainer)
                        {
                                mMainView.SelectionContainer = selectionContainer;
                        }
                }

                #endregion
                #endregion
		
                #region GaugeContainerHelper methods /////////////////////////////////////
                /// <summary>
                /// Parents that are neither a Worksheet nor a PanelGauge are ignored, and the gauge
                /// is then added nowhere.
                /// </summary>
                public static void AddGauge(object parent, IGauge gauge)
                {
                        if (parent is Worksheet)
                        {
                                (parent as Worksheet).Gauges.Add(gauge);
                        }
                        else if (parent is PanelGauge)
                        {
                                (parent as PanelGauge).Gauges.Add(gauge);
                        }
                }
                #endregion

                #region component generated methods //////////////////////////////////////

                protected override void Dispose(bool disposing)
                {
                        if( disposing )
                        {
						
                                if(components != null)
                                {
                                        components.Dispose();
                                }
                        }
                        base.Dispose( disposing );
                }

                #region Windows Form Designer generated code
                private System.ComponentModel.IContainer components;

                /// <summary>
                /// Applies the resources stored under "$this" to the control while layout is
                /// suspended.
                /// </summary>
                private void InitializeComponent()
                {
                        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MAT.GuiLayer.WorksheetControl));
                        this.SuspendLayout();
                        // 
                        // WorksheetControl
                        // 
                        resources.ApplyResources(this, "$this");
                        this.ResumeLayout(false);

                }
                #endregion
                #endregion
        }
}
