/*
 * Keeps a process-wide map from each document item to its visualizer and ties the visualizer's
 * lifetime to the item's events. Add stores the pair and subscribes to the item's
 * DisposeVisualizer event, and also to DoSelect when the visualizer is a WinForms control. Raising
 * DisposeVisualizer undoes those subscriptions, drops the map entry and tears the visualizer down.
 * Get is the lookup shared by VisualizerAttribute and the selection handler.
 */
using System;
using System.Collections.Generic;

namespace Common.Framework.Document
{
    /// <summary>
    /// Helper class for managing DocumentItem visualizers
    /// </summary>
    public static class VisualizerStore
    {
        #region private static void Item_DisposeVisualizer(object sender, System.EventArgs e)
        /// <summary>
        /// Item_DisposeVisualizer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Item_DisposeVisualizer(object sender, System.EventArgs e)
        {
            IDocumentItem item = (IDocumentItem) sender;
            // The visualizer is fetched before the entry is removed, because afterwards Get would
            // return null.
            IDisposable disposeable = Get(item);
            item.DisposeVisualizer -= new EventHandler(Item_DisposeVisualizer);
            // DoSelect is unsubscribed under the same Control test that Add used to subscribe it,
            // so both sides stay matched.
            if (disposeable is System.Windows.Forms.Control)
            {
                item.DoSelect -= new EventHandler(Item_DoSelect);
            }
            mVisualizedDocumentItems.Remove(item);
            IVisualizer visualizer = disposeable as IVisualizer;
            // IVisualizer objects are torn down through Destroy instead of Dispose; any other
            // visualizer is disposed.
            if (visualizer != null)
            {
                visualizer.Destroy();
                return;
            }
            else
            {
                disposeable.Dispose();
            }
        }
        #endregion

        #region internal static void Add(IDocumentItem Item, System.IDisposable DisposableObject)
        /// <summary>
        /// Add
        /// </summary>
        /// <param name="Item"></param>
        /// <param name="DisposableObject"></param>
        static internal void Add(IDocumentItem Item, System.IDisposable DisposableObject)
        {
            // Dictionary.Add throws ArgumentException if the item already has a visualizer, so an
            // item must raise DisposeVisualizer before it can be visualized again.
            mVisualizedDocumentItems.Add(Item, DisposableObject);
            Item.DisposeVisualizer += new EventHandler(Item_DisposeVisualizer);
            if (DisposableObject is System.Windows.Forms.Control)
            {
                Item.DoSelect += new EventHandler(Item_DoSelect);
            }
        }
        #endregion

        #region private static void Item_DoSelect(object sender, EventArgs e)
        /// <summary>
        /// Item_DoSelect
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Item_DoSelect(object sender, EventArgs e)
        {
            System.Windows.Forms.Control control = Get(sender as IDocumentItem) as System.Windows.Forms.Control;
            // Only a visualizer that is a Control can take focus; other kinds are ignored here.
            if (control != null)
            {
                control.Select();
            }
        }
        #endregion

        #region public static System.IDisposable Get(IDocumentItem Item)
        /// <summary>
        /// Get
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static System.IDisposable Get(IDocumentItem Item)
        {
            System.IDisposable returnValue;
            // An item with no registered visualizer gives null rather than an exception.
            if (!mVisualizedDocumentItems.TryGetValue(Item, out returnValue))
            {
                return null;
            }
            return returnValue;
        }
        #endregion

        /// <summary>
        /// Static, so entries live until the item raises DisposeVisualizer; keys are matched by the
        /// items' own equality.
        /// </summary>
        private static Dictionary<IDocumentItem, System.IDisposable> mVisualizedDocumentItems = new Dictionary<IDocumentItem, IDisposable>();
    }
}
