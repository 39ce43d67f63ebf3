/*
 * Event data for a value change, built from either a data setup item or a value object; each
 * constructor sets one field and leaves the other null.
 */
using System;

namespace MAT.Document
{
    public partial class ValueChangedEventArgs : EventArgs
    {
        public readonly IDataSetupItem Item;
        public readonly IValueGet ValueObject;

        public ValueChangedEventArgs( IDataSetupItem item )
        {
            Item = item;
        }

        public ValueChangedEventArgs( IValueGet valueObject )
        {
            ValueObject = valueObject;
        }
    }
}
