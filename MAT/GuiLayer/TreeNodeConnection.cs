/*
 * Keeps a tree node's label and Tag in step with the connection of a MATDataProvider. Assigning
 * the provider moves the StatusUpdate subscription from the old provider to the new one and runs
 * the handler once right away, so the node shows the current connection before any update arrives.
 * Dispose clears the provider to drop that subscription before the base class removes the node.
 */
using System;
using MAT.Data;
using System.Windows.Forms;
using MAT.Document;
using Common;

namespace MAT.GuiLayer
{
    public class TreeNodeConnection : TreeNodeBaseClass
    {
        public override object DataObject
        {
            get { return Tag; }
        }

        public static TreeNodeConnection CreateObject(MATDataProvider dataProvider)
        {

            return new TreeNodeConnection() { Text = "<not connected>", MATDataProvider = dataProvider };
        }

        public override void Dispose()
        {
            MATDataProvider = null;
            base.Dispose();
        }

        #region member variables

        private MATDataProvider mMATDataProvider;
        protected MATDataProvider MATDataProvider
        {
            get
            {
                return mMATDataProvider;
            }
            set
            {
                if (mMATDataProvider == value)
                {
                    return;
                }
                if (mMATDataProvider != null)
                {
                    mMATDataProvider.StatusUpdate -= new EventHandler<StatusChangedEventArgs>(MATDataProvider_StatusUpdate);
                }
                mMATDataProvider = value;
                if (mMATDataProvider != null)
                {
                    // The handler ignores its arguments and reads mMATDataProvider, so calling it
                    // with null arguments is enough to sync the node now.
                    MATDataProvider_StatusUpdate(mMATDataProvider, null);
                    mMATDataProvider.StatusUpdate += new EventHandler<StatusChangedEventArgs>(MATDataProvider_StatusUpdate);
                }
            }
        }

        private void MATDataProvider_StatusUpdate(object sender, StatusChangedEventArgs e)
        {
            // Only a change of the connection object updates the node; a null connection shows the
            // same placeholder text that CreateObject sets.
            if (mMATDataProvider.Connection != Tag)
            {
                Text = (mMATDataProvider.Connection != null) ? mMATDataProvider.Connection.Name : "<not connected>";
                Tag = mMATDataProvider.Connection;
            }
        }
        #endregion
    }
}
