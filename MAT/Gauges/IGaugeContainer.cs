/*
 * Describes a gauge container document: background and grid colours, grid size, grid on/off flags,
 * scroll position and the selected items.
 */
using Common.Framework.Document;
using System.Drawing;
using Common;
using System.ComponentModel;

namespace MAT.Gauges
{
    public interface IGaugeContainer : IDocumentItem, INotifyPropertyChanged
    {
        Color BackColor { get; }
        Color GridColor { get; }
        Size GridSize { get; }
        bool GridEnabled { get; }
        bool GridVisible { get; }

        Point ScrollPosition { get; set; }

        SmartList<IDocumentItem> SelectedItems { get; }
    }    
}
