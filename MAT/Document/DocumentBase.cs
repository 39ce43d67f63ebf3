/*
 * Serves as the base for project document items with a serialised, localised Name whose changes go
 * through the command stack.
 */
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using Common.Framework.Localisation;
using Common.Framework.Document;

namespace MAT.Document
{
    [LocalizedObject("App.MAT.Project.Properties.DocumentItems", typeof(DocumentBase))]
    public abstract class DocumentBase : DocumentItem
    {
        #region Attributes

        protected string mName;

        [Category("Common")]
        [Common.RuntimePropertyAttribute]
        [Browsable(true)]
        [DefaultValue("")]
        [XmlAttribute]
        public virtual string Name
        {
            get { return mName; }
            set
            {
                // The previous name is handed to the frame before the assignment, and the change
                // notice is raised inside the same frame, after the new value is stored.
                using (CreateCommandStackFrame("Name", mName, "Name changed"))
                {
                    mName = value;
                    OnPropertyChanged("Name", mName);
                }
            }
        }


        #endregion
    }
}
