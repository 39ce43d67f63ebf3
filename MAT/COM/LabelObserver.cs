/*
 * Lets a COM client watch one label. While Enabled is true, the observer listens to the label's
 * ValueChanged event (IValueGet) and raises its own ValueChanged(label) for each change; COM
 * clients receive it through ILabelObserverEvents. Listening to a measurement is what makes the
 * data provider measure it. An observer starts disabled; Dispose stops listening for good.
 */
using System;
using System.Runtime.InteropServices;
using MAT.Document;

namespace MAT.COM
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ILabelObserver))]
    [ComSourceInterfaces(typeof(ILabelObserverEvents))]
    [Guid("101D27F9-AC2F-44D9-AEE7-4512F5D9FFEB")]
    public class LabelObserver : ILabelObserver
    {
        private ILabel mLabel;
        private bool mEnabled = false;
        private bool mDisposed = false;

        [ComVisible(false)]
        public delegate void ValueChangedEventHandler(ILabel label);

        public event ValueChangedEventHandler ValueChanged;

        public LabelObserver(ILabel label)
        {
            mLabel = label;
        }

        public ILabel Label
        {
            get { return mLabel; }
        }

        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                if (mDisposed)
                    value = false;
                if (mEnabled == value)
                    return;

                IValueGet valueGet = mLabel as IValueGet;
                if (valueGet != null)
                {
                    if (value)
                        valueGet.ValueChanged += new EventHandler<ValueChangedEventArgs>(Label_ValueChanged);
                    else
                        valueGet.ValueChanged -= new EventHandler<ValueChangedEventArgs>(Label_ValueChanged);
                }
                mEnabled = value;
            }
        }

        public void Dispose()
        {
            Enabled = false;
            mDisposed = true;
        }

        private void Label_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            ValueChangedEventHandler handler = ValueChanged;
            if (handler != null)
                handler(mLabel);
        }
    }
}
