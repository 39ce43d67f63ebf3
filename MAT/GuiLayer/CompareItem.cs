/*
 * Drives one row of a side-by-side comparison grid between a source (left) and a destination
 * (right) data setup, with subclasses for tables, single table cells and scalars. Each CompareItem
 * holds the stored items from the control's SourceDataSetup and DestDataSetup, plus working copies
 * kept in WorkingSourceSetup and WorkingDestSetup. Edits and chosen actions change only the
 * working copies until ApplyValueChanges writes them back. Setting CompareResult, normally through
 * Compare, recomputes the allowed actions and picks a default Action. Setting Action first resets
 * the side the action does not write, then applies the copy, replace or remove to the working
 * copies, then redraws the row. A table row lazily creates one CompareItemTableItem per array
 * index; each reads the parent's arrays and is shown only while the table is expanded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using MAT.Document;
using Common.Controls;

namespace MAT.GuiLayer
{
    /// <summary>
    /// The Event arguments of the CompareItemValueChanged event
    /// </summary>
    public class CompareItemValueChangedEventArgs : EventArgs
    {
        private readonly CompareItem mCompareItem;

        public string OriginalValue
        {
            // Reads DestText at the moment it is called, so it is not a snapshot taken when the
            // event was raised.
            get { return mCompareItem.DestText; }
        }

        public CompareItemValueChangedEventArgs(CompareItem compareItem)
        {
            mCompareItem = compareItem;
        }

        public CompareItem CompareItem
        {
            get { return mCompareItem; }
        }
    }

    /// <summary>
    /// The Event arguments of the CompareItemApply event
    /// </summary>
    public class CompareItemApplyEventArgs : EventArgs
    {
        private readonly CompareItem mCompareItem;
        private readonly IDataSetupItem mSourceItem;
        private readonly IDataSetupItem mDestItem;
        private readonly eCompareAction mAction;

        /// <summary>
        /// Stores the row, both stored data setup items and the action exactly as given, without
        /// checks.
        /// </summary>
        public CompareItemApplyEventArgs(CompareItem compareItem, IDataSetupItem sourceItem, IDataSetupItem destItem, eCompareAction action)
        {
            mCompareItem = compareItem;
            mSourceItem = sourceItem;
            mDestItem = destItem;
            mAction = action;
        }

        public CompareItem CompareItem
        {
            get { return mCompareItem; }
        }

        public IDataSetupItem SourceItem
        {
            get { return mSourceItem; }
        }

        public IDataSetupItem DestItem
        {
            get { return mDestItem; }
        }

        public eCompareAction Action
        {
            get { return mAction; }
        }
    }

    /// <summary>
    /// Compare for a single IDataSetup item
    /// </summary>
    public class CompareItem
    {
        protected MATDataSetupCompareControl mControl;
        private DataGridViewRow mDataGridRow;
        private bool mSelected;
        /// <summary>
        /// Working copies live in the control's working setups and receive every edit. mSourceItem
        /// and mDestItem are the stored items in the real setups, and their contents change only
        /// inside the ApplyValueChanges methods.
        /// </summary>
        private IDataSetupItem mWorkingSourceItem;
        private IDataSetupItem mSourceItem;
        private bool mSourceIsA2LIncompatible;
        /// <summary>
        /// True when the working copy differs from the stored item or the item is new. It decides
        /// the light green value cell and what ApplyValueChanges writes.
        /// </summary>
        protected bool mSourceItemChanged;
        protected bool mDestItemChanged;
        private eCompareAction mAction = eCompareAction.NotDefined;
        private eCompareAction mAllowedAction = eCompareAction.NotDefined;

        private IDataSetupItem mWorkingDestItem;
        private bool mDestIsA2LIncompatible;
        private IDataSetupItem mDestItem;
        /// <summary>
        /// Records which side was last edited through SourceText or DestText, so the mirrored side
        /// of an active copy action shows the edited value.
        /// </summary>
        protected bool LastChangeWasDest = false;

        /// <summary>
        /// Shared by all rows and loaded once, on the first use of ActionImage.
        /// </summary>
        static private Bitmap mDataGridIgnore;
        static private Bitmap mDataGridShiftLeft;
        static private Bitmap mDataGridShiftRight;
        static private Bitmap mDataGridDeleteLeft;
        static private Bitmap mDataGridDeleteRight;

        private eCompareResult mCompareResult;

        public CompareItem(MATDataSetupCompareControl control)
        {
            mControl = control;
            // The row's Tag points back to this item, and its cells are created to match the
            // grid's current columns.
            mDataGridRow = new DataGridViewRow();
            mDataGridRow.Tag = this;
            mDataGridRow.CreateCells(control.DataGrid);
        }

        public virtual string Path
        {
            get { return SourceName; }
        }

        #region UI
        //---------------------------
        // UI:
        // returns the equivalent UI color
        // depending on the CompareResult
        //---------------------------
        /// <summary>
        /// Get the equivalent color of the current compare result
        /// </summary>
        private Color GetCompareColor()
        {
            switch ( CompareResult )
            {
                case eCompareResult.Equal:
                    return Color.White;
                case eCompareResult.MissingLeft:
                    return Color.Thistle;
                case eCompareResult.MissingRight:
                    return Color.MistyRose;
                case eCompareResult.UnEqualTypes:
                    return Color.MistyRose;
                case eCompareResult.DifferentValues:
                    return Color.Wheat;
                case eCompareResult.A2LIncompatible:
                    return Color.Tomato;
                case eCompareResult.Unknown:
                    return Color.Pink;
            }
            // Any result not listed above paints transparent.
            return Color.Transparent;
        }

        //---------------------------
        // UI:
        // refresases the color values of the current row
        //---------------------------
        // default: white, mSelected: mix with SystemColors.Highlight
        private Color GetBackgroundColor(Color color)
        {
            if (!mSelected)
                return color;
            // A selected row keeps its state color but mixes it with SystemColors.Highlight, using
            // a weight of 30 in MixColor.
            return SelectionColors.MixColor(30, color, SystemColors.Highlight);
        }

        /// <summary>
        /// Update the canes of the current row
        /// </summary>
        public void UpdateRow()
        {
            // Cells are filled left to right, and index advances only for column groups that are
            // shown, so the cell layout must match the grid's columns for the current ViewMode.
            // Example: with the source hidden and the action column shown, the action image goes
            // to cell 0, the dest name to cell 1 and the dest value to cell 2.
            int index = 0;               // fill index depending of the view mode

            if ((mControl.ViewMode & eDataSetupViewMode.SourceVisible) != 0)
            {

                // name
                mDataGridRow.Cells[index].Value = SourceName;
                // Both name cells share the compare color. A value cell turns light green only
                // while its side has unapplied changes.
                mDataGridRow.Cells[index].Style.BackColor = GetBackgroundColor(GetCompareColor());
                index++;

                // value
                mDataGridRow.Cells[index].Value = SourceText;
                mDataGridRow.Cells[index].Style.BackColor = GetBackgroundColor((SourceItemChanged) ? Color.LightGreen : Color.White);
                index++;

            }

            // action
            if ((mControl.ViewMode & eDataSetupViewMode.NoAction) == 0)
            {
                mDataGridRow.Cells[index].Value = ActionImage;
                mDataGridRow.Cells[index].Style.BackColor = GetBackgroundColor(Color.White);
                index++;
            }

            if ((mControl.ViewMode & eDataSetupViewMode.DestVisible) != 0)
            {

                // name
                mDataGridRow.Cells[index].Value = DestName;
                mDataGridRow.Cells[index].Style.BackColor = GetBackgroundColor(GetCompareColor());
                index++;

                // value
                mDataGridRow.Cells[index].Value = DestText;
                mDataGridRow.Cells[index].Style.BackColor = GetBackgroundColor((DestItemChanged) ? Color.LightGreen : Color.White);
                index++;

            }
        }
        #endregion UI

        #region Action
        //---------------------------
        // Action:
        // reset, get actions and apply
        //---------------------------
        /// <summary>
        /// Sets the ComparetItemActions taking in consideration the
        /// captions of the Source and Dest items.
        /// </summary>
        public virtual void SetCompareItemActions()
        {
            // Actions that write the left side are gathered separately from those that write the
            // right side, then combined at the end.
            eCompareAction allowedSourceActions = eCompareAction.None;
            eCompareAction allowedDestActions = eCompareAction.None;

            // check if all fields should be locked
            bool readonlyDestFields = ( ( DestItem != null ) && ( ( WorkingDestItem ?? DestItem ).DataSetup is FullDataSetup ) && ( ( ( WorkingDestItem ?? DestItem ).DataSetup as FullDataSetup ).IsDefault ) );
            bool readonlySourceFields = ( ( SourceItem != null ) && ( ( WorkingSourceItem ?? SourceItem ).DataSetup is FullDataSetup ) && ( ( ( WorkingSourceItem ?? SourceItem ).DataSetup as FullDataSetup ).IsDefault ) );

            // check if the items could be deleted (no default items)
            bool isPartialSrc = ( ( SourceItem != null ) && ( ( WorkingSourceItem ?? SourceItem ).DataSetup is PartialDataSetup ) );
            bool isPartialDest = ( ( DestItem != null ) && ( ( WorkingDestItem ?? DestItem ).DataSetup is PartialDataSetup ) );

            bool readOnlySource = readonlySourceFields | ((mControl.ViewMode & eDataSetupViewMode.SourceReadOnly) != 0);
            bool readOnlyDestination = readonlyDestFields | ((mControl.ViewMode & eDataSetupViewMode.DestReadOnly) != 0);

            // An A2L-incompatible item can only be removed, and only from a partial setup; the
            // read-only checks are not applied on this path.
            if (CompareResult == eCompareResult.A2LIncompatible)
            {

                if (isPartialSrc)
                    allowedSourceActions |= eCompareAction.RemoveLeft;
                if (isPartialDest)
                    allowedDestActions |= eCompareAction.RemoveRight;

            }

            else
            {

                // A => D
                if (!readOnlySource)
                {
                    if (DestItem != null && ((mControl.ViewMode & eDataSetupViewMode.DestVisible) != 0))
                    {
                        // Items of different types are replaced rather than copied. Example: a
                        // writable source with an existing, visible dest of the same type gets
                        // CopyToLeft.
                        if (CompareResult == eCompareResult.UnEqualTypes)
                            allowedSourceActions |= eCompareAction.ReplaceLeft;
                        else
                            allowedSourceActions |= eCompareAction.CopyToLeft;
                    }

                    // delete A, if it not exists in D
                    if (isPartialSrc && CompareResult != eCompareResult.MissingLeft)
                        allowedSourceActions |= eCompareAction.RemoveLeft;
                }

                // A <= D
                if (!readOnlyDestination)
                {
                    // Mirror of the block above for the right side: copy or replace needs a stored
                    // source and a visible source column.
                    if (SourceItem != null && ((mControl.ViewMode & eDataSetupViewMode.SourceVisible) != 0))
                    {
                        if (CompareResult == eCompareResult.UnEqualTypes)
                            allowedDestActions |= eCompareAction.ReplaceRight;
                        else
                            allowedDestActions |= eCompareAction.CopyToRight;
                    }

                    // delete D, if it not exists in A
                    if (isPartialDest && CompareResult != eCompareResult.MissingRight)
                        allowedDestActions |= eCompareAction.RemoveRight;
                }
            }

            // The first allowed action becomes current through the Action setter, which also
            // resets and applies the working copies.
            AllowedAction = allowedSourceActions | allowedDestActions;
            Action = GetFirstAction();
        }

        /// <summary>
        /// Get the first enabled action
        /// </summary>
        private eCompareAction GetFirstAction()
        {
            // Writes AllowedAction as name text with the general format, which joins the names of
            // several set flags with commas. It then parses the first name back, so the default
            // action is the one listed first in that text.
            string[] enabledActions = Enum.Format(typeof(eCompareAction), AllowedAction, "G").Split(new char[] { ',' });
            if (enabledActions.Length > 0)
                return (eCompareAction)(Enum.Parse(typeof(eCompareAction), enabledActions[0]));
            return eCompareAction.NotDefined;
        }
        #endregion action


        #region properties

        //---------------------------
        // Row:
        // the row and its visibility
        //---------------------------
        public DataGridViewRow DataGridRow
        {
            get { return mDataGridRow; }
        }

        public Boolean Visible
        {
            // A row counts as visible exactly when it belongs to a grid.
            get { return mDataGridRow.DataGridView != null; }
            set
            {
                if (Visible == value)
                    return;

                // Adds or removes the grid row; OnVisibleChanged then lets tables show or hide
                // their cell rows.
                if (value)
                    mControl.DataGrid.Rows.Add(mDataGridRow);
                else
                    mControl.DataGrid.Rows.Remove(mDataGridRow);
                OnVisibleChanged();
            }
        }

        protected virtual void OnVisibleChanged()
        {
        }

        /// <summary>
        /// Selection
        /// </summary>
        public Boolean Selected
        {
            get { return mSelected; }
            set
            {
                if (mSelected != value)
                {
                    // The row is redrawn only on a real change, because selection changes the
                    // background of every cell.
                    mSelected = value;
                    UpdateRow();
                }
            }
        }
       
        public virtual IDataSetupItem WorkingSourceItem
        {
            get { return mWorkingSourceItem; }
            set
            {
                mWorkingSourceItem = value;
                // The changed flag is true for a new item with no stored item, even when the
                // working copy is also null. Otherwise it is true when a non-null working copy
                // differs from the stored item.
                mSourceItemChanged = ( mSourceItem == null ) || 
                    ( ( mWorkingSourceItem != null ) && ( !( SourceItem.Equals( mWorkingSourceItem ) ) ) );
                UpdateRow();
            }
        }

        public virtual IDataSetupItem SourceItem
        {
            get { return mSourceItem; }
            set
            {
                mSourceItem = value;
            }
        }

        public bool SourceIsReadOnly
        {
            get
            {
                // False when there is no working copy.
                return (mWorkingSourceItem != null && mWorkingSourceItem.ReadOnlyUI);
            }
        }

        /// <summary>
        /// Check if the source item is incompatible to the A2l
        /// </summary>
        public bool SourceIsA2LIncompatible
        {
            get { return mSourceIsA2LIncompatible; }
            set { mSourceIsA2LIncompatible = value; }
        }

        /// <summary>
        /// Get the name of the work or last change item
        /// </summary>
        public virtual string SourceName
        {
            get { return (WorkingSourceItem == null) ? string.Empty : WorkingSourceItem.Name; }
        }

        /// <summary>
        /// Get the value of the work or last change item (as text)
        /// </summary>
        public virtual string SourceText
        {
            get
            {
                // While a copy-to-left action is active and the dest side was edited last, the
                // source value cell shows the dest text that the copy will produce. The opposite
                // LastChangeWasDest test in DestText keeps the two getters from calling each other
                // in a loop.
                if (LastChangeWasDest && (Action == eCompareAction.CopyToLeft || Action == eCompareAction.ReplaceLeft))
                {
                    return DestText;
                }

                return (WorkingSourceItem == null) ? string.Empty : WorkingSourceItem.TextUI;
            }
            set
            {
                // Text that fails with FormatException is dropped. The finally block still
                // mirrors, recomputes the flags and redraws.
                if (SourceText != value)
                {
                    try
                    {
                        WorkingSourceItem.TextUI = value;
                        LastChangeWasDest = false;
                    }
                    catch (FormatException)
                    {
                    }
                    finally
                    {
                        // With a copy-to-right action active, the dest working copy follows every
                        // source edit, so both sides stay equal.
                        if ((Action == eCompareAction.CopyToRight || Action == eCompareAction.ReplaceRight) && WorkingDestItem != null && WorkingSourceItem != null)
                        {
                            WorkingDestItem.AssignFrom(WorkingSourceItem);
                            mDestItemChanged = (DestItem != null) && !DestItem.Equals(WorkingDestItem);
                        }

                        mSourceItemChanged = (SourceItem != null) && !SourceItem.Equals(WorkingSourceItem);
                        UpdateRow();
                    }
                }
            }
        }

        public bool SourceItemChanged
        {
            get { return mSourceItemChanged; }
        }

        public bool DestItemChanged
        {
            get { return mDestItemChanged; }
        }

        public Type SourceType
        {
            get { return (WorkingSourceItem == null) ? null : WorkingSourceItem.GetType(); }
        }

        public virtual IDataSetupItem WorkingDestItem
        {
            get { return mWorkingDestItem; }
            set
            {
                mWorkingDestItem = value;
                // Same rule as in WorkingSourceItem, applied to the dest side.
                mDestItemChanged = (mDestItem == null) ||
                    ((mWorkingDestItem != null) && (!(DestItem.Equals(mWorkingDestItem))));
                UpdateRow();
            }
        }

        public bool DestIsReadOnly
        {
            get
            {
                return (mWorkingDestItem != null && mWorkingDestItem.ReadOnlyUI);
            }
        }

        /// <summary>
        /// Check if the destination item is incompatible to the A2l
        /// </summary>
        public bool DestIsA2LIncompatible
        {
            get { return mDestIsA2LIncompatible; }
            set { mDestIsA2LIncompatible = value; }
        }

        public virtual IDataSetupItem DestItem
        {
            get { return mDestItem; }
            set
            {
                mDestItem = value;
            }
        }

        public virtual string DestName
        {
            get { return (WorkingDestItem == null) ? string.Empty : WorkingDestItem.Name; }
        }

        public virtual string DestText
        {
            get
            {
                // Mirror of SourceText: with a copy-to-right action active and the source edited
                // last, the dest cell shows the source text.
                if (!LastChangeWasDest && (Action == eCompareAction.ReplaceRight || Action == eCompareAction.CopyToRight))
                {
                    return SourceText;
                }

                return (WorkingDestItem == null) ? string.Empty : WorkingDestItem.TextUI;
            }
            set
            {
                if (DestText != value)
                {
                    try
                    {
                        WorkingDestItem.TextUI = value;
                        LastChangeWasDest = true;
                    }
                    catch (FormatException)
                    {
                    }
                    finally
                    {
                        // With a copy-to-left action active, the source working copy follows every
                        // dest edit.
                        if ((Action == eCompareAction.CopyToLeft || Action == eCompareAction.ReplaceLeft) && WorkingSourceItem != null && WorkingDestItem != null)
                        {
                            WorkingSourceItem.AssignFrom(WorkingDestItem);
                            mSourceItemChanged = (SourceItem != null) && !SourceItem.Equals(WorkingSourceItem);
                        }

                        mDestItemChanged = (DestItem != null) && !DestItem.Equals(WorkingDestItem);
                        UpdateRow();
                    }
                }
            }
        }

        public Type DestType
        {
            get { return (WorkingDestItem == null) ? null : WorkingDestItem.GetType(); }
        }

        /// <summary>
        /// Current action
        /// </summary>
        public eCompareAction Action
        {
            get { return mAction; }
            set
            {
                // Values equal to the current action, or sharing no bit with AllowedAction, are
                // ignored. Reset must run before apply: reset restores the side the action does
                // not write from its stored item, then apply writes the working copies.
                if ((value != mAction) && ((value & AllowedAction) != 0))
                {
                    mAction = value;
                    OnActionChangedReset();
                    OnActionChangedApply();
                    UpdateRow();
                }
            }
        }

        /// <summary>
        /// Get the allowed actions of the current action
        /// </summary>
        public eCompareAction AllowedAction
        {
            get { return mAllowedAction; }
            set { mAllowedAction = value; }
        }

        public Bitmap ActionImage
        {
            get
            {
                // A null mDataGridIgnore means no image is loaded yet. All five images are then
                // loaded and their white made transparent, once for every row.
                if (mDataGridIgnore == null)
                {
                    mDataGridIgnore = App.Properties.Resources.DataGridIgnore;
                    mDataGridShiftLeft = App.Properties.Resources.DataGridShiftLeft;
                    mDataGridShiftRight = App.Properties.Resources.DataGridShiftRight;
                    mDataGridDeleteLeft = App.Properties.Resources.DataGridDeleteLeft;
                    mDataGridDeleteRight = App.Properties.Resources.DataGridDeleteRight;

                    mDataGridIgnore.MakeTransparent(Color.White);
                    mDataGridShiftLeft.MakeTransparent(Color.White);
                    mDataGridShiftRight.MakeTransparent(Color.White);
                    mDataGridDeleteLeft.MakeTransparent(Color.White);
                    mDataGridDeleteRight.MakeTransparent(Color.White);
                }

                // Copy and replace share the arrow images, and NotDefined looks like None.
                switch (Action)
                {
                    case eCompareAction.None: return mDataGridIgnore;
                    case eCompareAction.CopyToLeft: return mDataGridShiftLeft;
                    case eCompareAction.CopyToRight: return mDataGridShiftRight;
                    case eCompareAction.ReplaceLeft: return mDataGridShiftLeft;
                    case eCompareAction.ReplaceRight: return mDataGridShiftRight;
                    case eCompareAction.RemoveLeft: return mDataGridDeleteLeft;
                    case eCompareAction.RemoveRight: return mDataGridDeleteRight;
                    case eCompareAction.NotDefined: return mDataGridIgnore;
                }
                return null;
            }
        }


        public eCompareResult CompareResult
        {
            get { return mCompareResult; }
            set
            {
                // Setting a result, even the same one, recalculates the allowed actions and
                // requests the first allowed action again, so a previously chosen action can
                // change.
                mCompareResult = value;
                // ReEnable Actions
                SetCompareItemActions();
                UpdateRow();
            }
        }
        #endregion actionselection

        #region Apply
        //---------------------------
        // Apply:
        // apply all changes to the sources
        //---------------------------
        /// <summary>
        /// Apply all changes to the sources
        /// </summary>
        public virtual void ApplyValueChanges()
        {
            // source item: create / delete
            if (SourceItem == null && WorkingSourceItem != null)
            {
                // For a new item, a clone of the working copy is added to the real source setup,
                // and the flag is forced so the cleanup below runs.
                SourceItem = WorkingSourceItem.Clone() as IDataSetupItem;
                mControl.SourceDataSetup.Items.Add(SourceItem);

                mSourceItemChanged = true;
            }
            else if (SourceItem != null && mWorkingSourceItem == null)
            {
                // The working copy was removed by a remove action, so the stored item is removed
                // from the source setup as well.
                mControl.SourceDataSetup.Items.Remove(SourceItem);
                SourceItem = null;
            }
            else if (mSourceItemChanged && (SourceItem != null))
            {
                SourceItem.AssignFrom(mWorkingSourceItem);
            }

            // dest item: create / delete
            if (DestItem == null && WorkingDestItem != null)
            {
                DestItem = WorkingDestItem.Clone() as IDataSetupItem;
                mControl.DestDataSetup.Items.Add(DestItem);

                mDestItemChanged = true;
            }
            else if (DestItem != null && mWorkingDestItem == null)
            {
                mControl.DestDataSetup.Items.Remove(DestItem);
                DestItem = null;
            }
            else if (mDestItem != null)
            {
                // Copies whenever both the stored and the working dest item exist.
                mDestItem.AssignFrom(mWorkingDestItem);
            }

            if (mSourceItemChanged || mDestItemChanged)
            {
                mSourceItemChanged = false;
                mDestItemChanged = false;

                // After a write, the row asks to return to the None action, which passes only the
                // Action setter's checks, and is redrawn.
                Action = eCompareAction.None;
                UpdateRow();
            }

        }
        #endregion

        #region WorkItem
        //---------------------------
        // Work item:
        // set the values of work or last change items
        //---------------------------
        /// <summary>
        /// Reset changes done to the copies of the dataSetup's item
        /// to their original state before applying the new changes
        /// </summary>
        protected virtual void OnActionChangedReset()
        {
            // Actions that write the left side leave the right side as stored. Its working copy is
            // restored from DestItem, or a clone is added to the working dest setup if the copy is
            // missing, or the copy is removed if there is no stored item. None appears in both
            // switches and resets both sides.
            switch (Action)
            {
                case eCompareAction.None:
                case eCompareAction.CopyToLeft:
                case eCompareAction.RemoveLeft:
                case eCompareAction.ReplaceLeft:
                    {        // dest reset
                        if (DestItem != null)
                        {
                            if (WorkingDestItem != null)
                                WorkingDestItem.AssignFrom(DestItem);
                            else
                            {
                                WorkingDestItem = DestItem.Clone() as IDataSetupItem;
                                mControl.WorkingDestSetup.Items.Add(WorkingDestItem);
                            }
                        }
                        else if (WorkingDestItem != null)
                        {
                            WorkingDestItem.DataSetup.Items.Remove(WorkingDestItem);
                            WorkingDestItem = null;
                        }
                        mDestItemChanged = false;
                    }
                    break;
            }

            // Mirror for actions that write the right side: the source working copy is restored
            // from SourceItem.
            switch (Action)
            {
                case eCompareAction.None:
                case eCompareAction.CopyToRight:
                case eCompareAction.RemoveRight:
                case eCompareAction.ReplaceRight:
                    {        // source reset
                        if (SourceItem != null)
                        {
                            if (WorkingSourceItem != null)
                                WorkingSourceItem.AssignFrom(SourceItem);
                            else
                            {
                                WorkingSourceItem = SourceItem.Clone() as IDataSetupItem;
                                mControl.WorkingSourceSetup.Items.Add(WorkingSourceItem);
                            }
                        }
                        else if (WorkingSourceItem != null)
                        {
                            WorkingSourceItem.DataSetup.Items.Remove(WorkingSourceItem);
                            WorkingSourceItem = null;
                        }
                        mSourceItemChanged = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the action of both parts to apply the new action
        /// </summary>
        protected virtual void OnActionChangedApply()
        {
            switch (Action)
            {
                case eCompareAction.None:
                    break;
                // The source working copy takes the dest working copy's content, or a clone of it
                // is added to the working source setup. The flag is then computed against the
                // stored item.
                case eCompareAction.CopyToLeft:     // just copy the caption
                case eCompareAction.ReplaceLeft:
                    {
                        if (WorkingSourceItem != null)
                            WorkingSourceItem.AssignFrom(WorkingDestItem);
                        else
                        {
                            WorkingSourceItem = WorkingDestItem.Clone() as IDataSetupItem;
                            mControl.WorkingSourceSetup.Items.Add(WorkingSourceItem);
                        }
                        mSourceItemChanged = ((SourceItem != null) && !SourceItem.Equals(WorkingSourceItem));
                    }
                    break;
                case eCompareAction.CopyToRight:    // just copy the caption
                case eCompareAction.ReplaceRight:
                    {
                        if (WorkingDestItem != null)
                            WorkingDestItem.AssignFrom(WorkingSourceItem);
                        else
                        {
                            WorkingDestItem = WorkingSourceItem.Clone() as IDataSetupItem;
                            mControl.WorkingDestSetup.Items.Add(WorkingDestItem);
                        }
                        mDestItemChanged = ((DestItem != null) && !DestItem.Equals(WorkingDestItem));
                    }
                    break;
                // Removal deletes only the working copy from its setup. ApplyValueChanges later
                // finds a stored item without a working copy and removes the stored item.
                case eCompareAction.RemoveLeft:     // just delete the caption
                    {
                        if (WorkingSourceItem != null)
                        {
                            WorkingSourceItem.DataSetup.Items.Remove(WorkingSourceItem);
                            WorkingSourceItem = null;
                        }
                    }
                    break;
                case eCompareAction.RemoveRight:     // just delete the caption
                    {
                        if (WorkingDestItem != null)
                        {
                            WorkingDestItem.DataSetup.Items.Remove(WorkingDestItem);
                            WorkingDestItem = null;
                        }
                    }
                    break;
            }
        }
        #endregion WorkItem

        #region Compare

        //---------------------------
        // Compare:
        // check for changes of the current item
        //---------------------------
        /// <summary>
        /// Compares the current dataSetupitem
        /// </summary>
        public void Compare()
        {
            // Checks run in priority order: incompatibility first, then a view with either side
            // hidden, which is always Equal, then missing items, then types, then values. Example:
            // two present items of the same type with different contents give DifferentValues.
            if (SourceIsA2LIncompatible || DestIsA2LIncompatible)
            {
                CompareResult = eCompareResult.A2LIncompatible;
            }
            else if((mControl.ViewMode & eDataSetupViewMode.SourceVisible) == 0 ||
               (mControl.ViewMode & eDataSetupViewMode.DestVisible) == 0)
            {
                CompareResult = eCompareResult.Equal;
            }
            else if (string.IsNullOrEmpty(SourceName) && string.IsNullOrEmpty(DestName))
            {
                // Both working copies are missing or unnamed.
                CompareResult = eCompareResult.Unknown;
            }
            else if (SourceItem == null)
            {
                // With no stored source, the result depends on the dest: a present dest gives
                // MissingLeft.
                if (DestItem != null)
                    CompareResult = eCompareResult.MissingLeft;
                else
                    CompareResult = eCompareResult.Unknown;
            }
            else if (DestItem == null)
            {
                CompareResult = eCompareResult.MissingRight;
            }
            else if (!SourceType.Equals(DestType))
            {
                CompareResult = eCompareResult.UnEqualTypes;
            }
            else if(!SourceValueEqualsDestValue())
            {
                CompareResult = eCompareResult.DifferentValues;
            }
            else
            {
                CompareResult = eCompareResult.Equal;
            }
        }

        /// <summary>
        /// Check if the current values are equal
        /// </summary>
        protected virtual bool SourceValueEqualsDestValue()
        {
            // Base rows compare the stored items, not the working copies.
            return SourceItem.Equals(DestItem);
        }
        #endregion

    }


    /// <summary>
    /// Compare for a table item
    /// </summary>
    public class CompareItemTable : CompareItem
    {
        private bool mExpanded;
        /// <summary>
        /// Created on the first access to TableItems and kept from then on.
        /// </summary>
        private CompareItemTableItem[] mTableItems;

        public bool Expanded
        {
            get { return mExpanded; }
            set
            {
                // Expand and Collapse do nothing when the state already matches.
                if (value)
                    Expand();
                else
                    Collapse();
            }
        }

        public CompareItemTable(MATDataSetupCompareControl control)
            : base(control)
        {
        }

        /// <summary>
        /// Collapse the current item
        /// </summary>
        public void Collapse()
        {
            if (mExpanded)
            {
                mExpanded = false;
                OnVisibleChanged();
            }
        }

        /// <summary>
        /// Structure with subitems
        /// </summary>
        private CompareItemTableItem[] TableItems
        {
            get
            {
                if (mTableItems == null)
                {
                    // The number of cell rows is the length of the longer working array, or zero
                    // when neither side is an array. Example: source length 5 and dest length 3
                    // give 5 rows, and rows 3 and 4 have no dest array. Each row is compared right
                    // away. The array is not rebuilt if the working arrays change length later.
                    DataSetupItemArray sourceArray = WorkingSourceItem as DataSetupItemArray;
                    DataSetupItemArray destArray = WorkingDestItem as DataSetupItemArray;

                    int items = 0;
                    if (sourceArray != null)
                        items = sourceArray.Length;
                    if ((destArray != null) && (destArray.Length > items))
                        items = destArray.Length;

                    mTableItems = new CompareItemTableItem[items];

                    // fill the table items
                    for (int i = 0; i < items; i++)
                    {
                        CompareItemTableItem tableItem = new CompareItemTableItem(mControl, this, i);
                        tableItem.Compare();
                        mTableItems[i] = tableItem;
                    }
                }
                return mTableItems;
            }
        }

        /// <summary>
        /// Expand the current item
        /// </summary>
        public void Expand()
        {
            if (!mExpanded)
            {
                mExpanded = true;
                OnVisibleChanged();
            }
        }

        protected override void OnVisibleChanged()
        {
            // Cell rows are visible only while this row is in the grid and expanded. Reading
            // TableItems here builds them on the first call.
            foreach (CompareItemTableItem tableItem in TableItems)
                tableItem.Visible = Visible && mExpanded;
        }

        /// <summary>
        /// The base copies whole working arrays first. Then each cell row receives the same action,
        /// which its own Action setter accepts only if that action is allowed for the cell.
        /// </summary>
        protected override void OnActionChangedApply()
        {
            // first do the Table-Rows
            base.OnActionChangedApply();

            // second apply the actions to the table items
            foreach (CompareItemTableItem tableItem in TableItems)
                tableItem.Action = Action;
        }

        /// <summary>
        /// Only whole stored arrays are created or removed here. Values reach the stored arrays
        /// through each cell row's ApplyValueChanges, which runs afterwards so that newly added
        /// stored arrays already exist. Cell rows that were never built are skipped.
        /// </summary>
        public override void ApplyValueChanges()
        {
            // source item: create / delete
            if (SourceItem == null && WorkingSourceItem != null)
            {
                SourceItem = WorkingSourceItem.Clone() as IDataSetupItem;
                mControl.SourceDataSetup.Items.Add(SourceItem);
            }
            else if (SourceItem != null && WorkingSourceItem == null)
            {
                mControl.SourceDataSetup.Items.Remove(SourceItem);
                SourceItem = null;
            }

            // dest item: create / delete
            if (DestItem == null && WorkingDestItem != null)
            {
                DestItem = WorkingDestItem.Clone() as IDataSetupItem;
                mControl.DestDataSetup.Items.Add(DestItem);
            }
            else if (DestItem != null && WorkingDestItem == null)
            {
                mControl.DestDataSetup.Items.Remove(DestItem);
                DestItem = null;
            }

            // after work copies where updated
            if (mTableItems != null)
            {
                foreach (CompareItemTableItem tableItem in mTableItems)
                    tableItem.ApplyValueChanges();
            }

        }
    }

    /// <summary>
    /// Compare for a subitem of a table item
    /// </summary>
    public class CompareItemTableItem : CompareItem
    {
        // reference to the table item
        private CompareItemTable mCompareItem;
        /// <summary>
        /// Position of this cell in the parent's arrays.
        /// </summary>
        private int mIndex = -1;

        public CompareItemTableItem(MATDataSetupCompareControl control, CompareItemTable compareItem, int index)
            : base(control)
        {
            mIndex = index;
            mCompareItem = compareItem;
        }

        public override string Path
        {
            // Combines the table's path, a tab and the index padded to six digits; for example,
            // index 3 of table T gives T, a tab, then 000003.
            get { return string.Format("{0}\t{1:000000}", mCompareItem.Path, mIndex); }
        }

        public int Index
        {
            get { return mIndex; }
        }

        public override IDataSetupItem WorkingDestItem
        {
            // Cell rows read the parent's working arrays and forward assignments to the parent, so
            // setting these changes the whole table row.
            get { return WorkingDestArray; }
            set { mCompareItem.WorkingDestItem = value; }
        }

        public override IDataSetupItem WorkingSourceItem
        {
            get { return WorkingSourceArray; }
            set { mCompareItem.WorkingSourceItem = value; }
        }

        public override IDataSetupItem DestItem
        {
            get { return DestArray; }
            set { mCompareItem.DestItem = value; }
        }

        public override IDataSetupItem SourceItem
        {
            // Only the getter is replaced, so reads of the stored source go to the parent's array.
            get { return SourceArray; }
        }

        // array caption, but invaild if total items are reached
        public DataSetupItemArray WorkingDestArray
        {
            get
            {
                DataSetupItemArray item = mCompareItem.WorkingDestItem as DataSetupItemArray;
                // Returns null when this index lies past the array's end, so a shorter array acts
                // as a missing item for this cell. Example: a length of 3 and an index of 4 give
                // null. A parent item that is not an array also gives null.
                return (item != null && mIndex >= item.Length) ? null : item;
            }
        }

        // array caption, null if total items are reached
        public DataSetupItemArray WorkingSourceArray
        {
            get
            {
                DataSetupItemArray item = mCompareItem.WorkingSourceItem as DataSetupItemArray;
                return (item != null && mIndex >= item.Length) ? null : item;
            }
        }

        // array caption, null if total items are reached
        public DataSetupItemArray DestArray
        {
            get
            {
                DataSetupItemArray item = mCompareItem.DestItem as DataSetupItemArray;
                return (item != null && mIndex >= item.Length) ? null : item;
            }
        }

        // array caption, but invaild if total items are reached
        public DataSetupItemArray SourceArray
        {
            get
            {
                DataSetupItemArray item = mCompareItem.SourceItem as DataSetupItemArray;
                return (item != null && mIndex >= item.Length) ? null : item;
            }
        }



        /// <summary>
        /// Get: current value of the work or last change item (as text)
        /// Set: change the value of the current work or last change item
        /// </summary>
        public override string SourceText
        {
            get
            {
                if (LastChangeWasDest && (Action == eCompareAction.CopyToLeft || Action == eCompareAction.ReplaceLeft))
                {
                    return DestText;
                }

                // Shows the text of this single cell from the working array.
                return (WorkingSourceArray == null) ? string.Empty : WorkingSourceArray.GetText(mIndex);
            }
            set
            {
                // Without a working array at this index the cell cannot be edited, and the value
                // is ignored.
                if (WorkingSourceArray == null)
                    return;
                if (SourceText != value)
                {
                    try
                    {
                        WorkingSourceArray.SetText(mIndex, value);
                        LastChangeWasDest = false;
                    }
                    catch (FormatException)
                    {
                    }
                    finally
                    {
                        // The changed flags compare the cell text with the stored array's cell.
                        // Without a stored array, any non-empty text counts as changed. Both flags
                        // are recomputed because the other side may be mirroring this one.
                        mSourceItemChanged = ((SourceArray != null) && (SourceArray.GetText(mIndex) != SourceText)) ||
                            ((SourceArray == null) && (!String.IsNullOrEmpty(SourceText)));
                        mDestItemChanged = ((DestArray != null) && (DestArray.GetText(mIndex) != DestText)) ||
                            ((DestArray == null) && (!String.IsNullOrEmpty(DestText)));
                        UpdateRow();
                    }
                }
            }
        }

        /// <summary>
        /// Get: current value of the work or last change item (as text)
        /// Set: change the value of the current work or last change item
        /// </summary>
        public override string DestText
        {
            get
            {
                if (!LastChangeWasDest && (Action == eCompareAction.CopyToRight || Action == eCompareAction.ReplaceRight))
                {
                    return SourceText;
                }

                return (WorkingDestArray == null) ? string.Empty : WorkingDestArray.GetText(mIndex);
            }
            set
            {
                if (WorkingDestArray == null)
                    return;
                if (DestText != value)
                {
                    try
                    {
                        WorkingDestArray.SetText(mIndex, value);
                        LastChangeWasDest = true;
                    }
                    catch (FormatException)
                    {
                    }
                    finally
                    {
                        // Same recalculation as in SourceText, since a dest edit can change the
                        // mirrored source text.
                        mSourceItemChanged = ((SourceArray != null) && (SourceArray.GetText(mIndex) != SourceText)) ||
                            ((SourceArray == null) && (!String.IsNullOrEmpty(SourceText)));
                        mDestItemChanged = ((DestArray != null) && (DestArray.GetText(mIndex) != DestText)) ||
                            ((DestArray == null) && (!String.IsNullOrEmpty(DestText)));
                        UpdateRow();
                    }
                }
            }
        }

        /// <summary>
        /// Name of the work or last change item
        /// </summary>
        public override string SourceName
        {
            get
            {
                // Indented by three spaces to sit under the table row, followed by the array name
                // and this index's header in brackets.
                return (WorkingSourceArray == null) ? string.Empty :
                    string.Format("   {0} [{1}]", WorkingSourceArray.Name, WorkingSourceArray.GetHeader(mIndex));
            }
        }

        /// <summary>
        /// Name of the work or last change item
        /// </summary>
        public override string DestName
        {
            get
            {
                return (WorkingDestArray == null) ? string.Empty :
                    string.Format("   {0} [{1}]", WorkingDestArray.Name, WorkingDestArray.GetHeader(mIndex));
            }
        }

        //---------------------------
        // Set
        //---------------------------

        protected override bool SourceValueEqualsDestValue()
        {
            // A missing side counts as equal here; Compare already reports missing stored arrays
            // before reaching this method. Values are compared as doubles with exact equality.
            if ((DestArray == null) || (SourceArray == null))
            {
                return true;
            }

            double sourceValue = SourceArray.GetValue(mIndex);
            double destValue = DestArray.GetValue(mIndex);
            return (sourceValue == destValue);
        }

        /// <summary>
        /// Disable actions for non-values
        /// </summary>
        public override void SetCompareItemActions()
        {
            base.SetCompareItemActions();

            // A cell with a missing side allows only None. Otherwise removals are dropped, so
            // single cells are never offered for removal.
            if (SourceArray == null || DestArray == null)
            {
                AllowedAction = eCompareAction.None;
            }
            else
            {
                AllowedAction = AllowedAction & ~(eCompareAction.RemoveLeft | eCompareAction.RemoveRight);
            }
        }

        /// <summary>
        /// Copy values from item to work item
        /// </summary>
        protected override void OnActionChangedReset()
        {
            switch (Action)
            {
                case eCompareAction.None:
                case eCompareAction.CopyToLeft:
                case eCompareAction.ReplaceLeft:
                    {
                        if (DestArray != null)
                        {
                            // Resetting goes through the DestText setter, which writes the working
                            // array, sets LastChangeWasDest and redraws; the flag is cleared
                            // afterwards. For None both sides are reset, source last, so
                            // LastChangeWasDest ends false.
                            DestText = DestArray.GetText(mIndex);
                            mDestItemChanged = false;
                        }
                    }
                    break;
            }

            switch (Action)
            {
                case eCompareAction.None:
                case eCompareAction.CopyToRight:
                case eCompareAction.ReplaceRight:
                    {
                        if (SourceArray != null)
                        {
                            SourceText = SourceArray.GetText(mIndex);
                            mSourceItemChanged = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Copy values from work item to item
        /// </summary>
        protected override void OnActionChangedApply()
        {
            switch (Action)
            {
                case eCompareAction.None:
                    break;
                case eCompareAction.CopyToLeft:     // just copy the caption
                case eCompareAction.ReplaceLeft:
                    {
                        if (WorkingDestArray != null && WorkingSourceArray != null)
                        {
                            // Copies the numeric value, not the text, from the other working
                            // array. SetCompareItemActions narrows AllowedAction to None when
                            // either stored array is missing, and the flag check below reads the
                            // stored array.
                            WorkingSourceArray.SetValue(Index, WorkingDestArray.GetValue(Index));
                            mSourceItemChanged = (SourceArray.GetValue(Index) != WorkingSourceArray.GetValue(Index));
                        }
                    }
                    break;
                case eCompareAction.CopyToRight:     // just copy the caption
                case eCompareAction.ReplaceRight:
                    {
                        if (WorkingDestArray != null && WorkingSourceArray != null)
                        {
                            // Mirror for the right side: the dest cell takes the source cell's
                            // value.
                            WorkingDestArray.SetValue(Index, WorkingSourceArray.GetValue(Index));
                            mDestItemChanged = (DestArray.GetValue(Index) != WorkingDestArray.GetValue(Index));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Apply all changes from the work item to the item
        /// </summary>
        public override void ApplyValueChanges()
        {
            // Writes the shown cell text into the stored array for each changed side. Under a
            // copy-to-left action SourceText may be the mirrored dest text, so the stored array
            // receives what the cell displays.
            if (mSourceItemChanged && SourceArray != null)
            {
                SourceArray.SetText(mIndex, SourceText);
            }

            if (mDestItemChanged && DestArray != null)
            {
                DestArray.SetText(mIndex, DestText);
            }

            if (mSourceItemChanged || mDestItemChanged)
            {
                mSourceItemChanged = false;
                mDestItemChanged = false;
            }

            // Returns the row to None through the Action setter, whether or not anything was
            // written.
            Action = eCompareAction.None;
        }
    }


    /// <summary>
    /// Compare for a scalar item
    /// </summary>
    public class CompareItemScalar : CompareItem
    {
        /// <summary>
        /// Adds nothing to CompareItem, so scalar rows use the base behavior.
        /// </summary>
        public CompareItemScalar(MATDataSetupCompareControl control)
            : base(control)
        {
        }

    }


}
