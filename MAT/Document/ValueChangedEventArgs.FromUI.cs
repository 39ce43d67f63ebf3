/*
 * Carries, with each value change event, a flag telling whether the change came from the user
 * interface.
 */
using System;
using Common;
using System.Windows.Forms;
using MAT.Data;
using Common.A2L;

namespace MAT.Document
{
    public partial class ValueChangedEventArgs : EventArgs
    {
        public bool FromUI;

        public ValueChangedEventArgs(bool fromUI)
        {
            this.FromUI = fromUI;
        }
    }

}
