/*
 * Shows the value of one named property of an object as the text of a leaf tree node, read through
 * reflection. The text is read again when a property-change notification names that property. The
 * node exposes no data object and takes part in no drag or drop.
 */
using System.Reflection;
using System.Windows.Forms;
using Common.Framework;

namespace MAT.GuiLayer
{
    public class TreeNodeInformation : TreeNodeBaseClass
    {
        #region Private Props
        PropertyInfo mProperty;
        object mDataObject; 
        #endregion 
        #region Constructors
        public TreeNodeInformation(object dataObject, PropertyInfo propInfo)
        {
            // The property is looked up by name on the object's runtime type, not taken from
            // propInfo itself. If no property is found, Text and mDataObject stay unset.
            mProperty = dataObject.GetType().GetProperty(propInfo.Name);
            if (mProperty  != null)
            {
                // Convert.ToString turns a null value into an empty string, so a null property
                // shows as blank text.
                Text = System.Convert.ToString(mProperty.GetValue(dataObject, null));
                mDataObject = dataObject;
            }
        }
        public TreeNodeInformation(object dataObject, string propName)
        {
            mProperty = dataObject.GetType().GetProperty(propName);
            if (mProperty != null)
            {
                Text = System.Convert.ToString(mProperty.GetValue(dataObject, null));
                mDataObject = dataObject;
            }
        }
        #endregion
        #region Overrides

        protected override void PropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a notification for the tracked property refreshes the text. All others go to
            // the base handler.
            if (e.PropertyName == mProperty.Name)
            {
                Text = System.Convert.ToString(mProperty.GetValue(mDataObject, null));
            }
            else
            {
                base.PropertyChangedHandler(sender, e);
                
            }
            
        }
        public override object DataObject
        {
            get
            {
                // Returning null keeps the node from standing for any document object.
                return null;
            }
        }
        public override bool DoDrag(ClipboardData data, ref DragDropEffects allowedEffect)
        {
            return false;
        }
        public override void DoDrop(IDataObject dataObject, ClipboardData clipboardData)
        {
        }
        public override void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {
            e.Effect = DragDropEffects.None;
        } 
        #endregion

    }
}
