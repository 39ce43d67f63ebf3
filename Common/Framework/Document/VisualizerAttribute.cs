/*
 * Declares on a class which visualizer types can represent it, and builds such a visualizer by
 * reflection for a document item. Building needs the item to have a visual parent and the
 * visualizer type to offer a public constructor that accepts the item. The new object is
 * registered in VisualizerStore before it is set up, so the store's lifetime and selection
 * handling cover it from the start.
 */
using System;

namespace Common.Framework.Document
{
    /// <summary>
    /// Class
    /// </summary>
    [AttributeUsage( AttributeTargets.Class, AllowMultiple=true, Inherited=false)]
    public class VisualizerAttribute : Attribute
    {
        private Type mClassType;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="classtype"></param>
        public VisualizerAttribute(Type classtype)
        {
            mClassType = classtype;
        }

        /// <summary>
        /// ClassType
        /// </summary>
        public Type ClassType
        {
            get
            {
                return mClassType;
            }
        }

        /// <summary>
        /// CreateVisualizer
        /// </summary>
        /// <param name="VisualizerType"></param>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static object CreateVisualizer(Type VisualizerType, IDocumentItem Item)
        {
            // An item without a visual parent is not shown, so no visualizer is built and null is
            // returned.
            if(Item.VisualParent == null)
            {
                // No visibility
                return null;
            }
            System.Reflection.ConstructorInfo conInfo = VisualizerType.GetConstructor(new Type []{ Item.GetType() });
            // A visualizer type with no constructor accepting the item's type yields null instead
            // of an exception.
            if(conInfo == null)
            {
                return null;
            }
            // The cast throws if the created object does not implement IDisposable. Registering
            // before Create or parenting means the item's DisposeVisualizer and DoSelect handlers
            // already reach this visualizer.
            IDisposable newVisualizer = (IDisposable)conInfo.Invoke( new object[] { Item });
            VisualizerStore.Add(Item, newVisualizer);
            IVisualizer visualizer = newVisualizer as IVisualizer;
            // IVisualizer objects build themselves through Create and skip the control parenting
            // below.
            if(visualizer != null)
            {
                visualizer.Create();
                return newVisualizer;
            }
            System.Windows.Forms.Control control = newVisualizer as System.Windows.Forms.Control;
            // The parent item's visualizer is looked up in the store, so a control is attached
            // only when the parent item already has a Control registered as its visualizer.
            System.Windows.Forms.Control parentControl = VisualizerStore.Get(Item.VisualParent) as System.Windows.Forms.Control;
            if(control != null && parentControl!= null)
            {
                control.Parent = parentControl;
            }
            return newVisualizer;
        }
    }
}
