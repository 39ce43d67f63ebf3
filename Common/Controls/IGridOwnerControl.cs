/*
 * Contract for a control that owns grid items: it reports the selected items and their controls,
 * and signals selection changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Controls
{
    public interface IGridOwnerControl
    {
        event EventHandler<SmartListEventArgs> SelectedItemsChanged;
        int SelectedGridItemsCount { get; }
        IEnumerable SelectedGridItems { get; }
        IEnumerable SelectedGridItemControls { get; }
    }
}
