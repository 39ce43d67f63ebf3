namespace Common.Framework
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Contains the data about the dialog that is opening
    /// </summary>
    public class DialogOpeningEventArgs : EventArgs
    {
        /// <summary>Gets the dialog.</summary>
        /// <value>The dialog that is opening.</value>
        public readonly object Dialog;        

        /// <summary>Gets the name of the dialog.</summary>
        /// <value>The name of the dialog.</value>
        public readonly string DialogName;

        /// <summary>Gets or sets the DialogResult.</summary>
        /// <value>The return result for the dialog.</value>
        public DialogResult DialogResult;

        /// <summary>Whether or not to show the dialog</summary>
        /// <value>True if the dialog should be shown; otherwise, False.</value>
        public bool ShowDialog;
       

        /// <summary>Constructor DialogOpeningEventArgs</summary>
        /// <param name="dialogName">Name of the dialog.</param>
        /// <param name="dialog">The dialog that is opening.</param>
        /// <param name="defaultResult">The default dialog result.</param>
        public DialogOpeningEventArgs(string dialogName, object dialog, DialogResult defaultResult)
        {
            this.Dialog = dialog;
            this.DialogName = dialogName;
            this.DialogResult = defaultResult;
            this.ShowDialog = true;
        }

        /// <summary>Constructor DialogOpeningEventArgs</summary>
        /// <param name="dialogName">Name of the dialog.</param>
        /// <param name="defaultResult">The default dialog result.</param>
        public DialogOpeningEventArgs(string dialogName, DialogResult defaultResult)
            : this(dialogName, null, defaultResult)
        { }
    }
}
