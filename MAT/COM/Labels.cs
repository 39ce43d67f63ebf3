/*
 * Declares the COM-visible abstract label classes that concrete labels derive from. Label holds
 * what every label kind shares: name, unit, limits, text, its kind, and CreateObserver, whose
 * LabelObserver reports value changes to COM clients. LabelDouble adds a numeric Value, LabelArray
 * adds indexed text, value and header access plus Length, and LabelAscii adds nothing. Each class
 * fixes its own GUID and default COM interface, and ClassInterfaceType.None means COM clients
 * reach these classes only through those interfaces.
 */
namespace MAT.COM
{
    using MAT.Document;
    using System;
    using System.Runtime.InteropServices;

    [ComDefaultInterface(typeof(ILabel)), ClassInterface(ClassInterfaceType.None), Guid("5EA9AEAF-087C-4D59-B255-ED408E01D1C9"), ComVisible(true)]
    public abstract class Label : ILabel
    {
        protected Label()
        {
        }

        public abstract string Name { get; }

        public abstract string Unit { get; }

        public abstract double LowerLimit { get; }

        public abstract double UpperLimit { get; }

        public abstract LabelObserver CreateObserver();

        public abstract string Text { get; set; }

        public abstract string TextUI { get; set; }

        public abstract bool ReadOnlyUI { get; }

        public abstract LabelKind LabelKind { get; }
    }

    [ComDefaultInterface(typeof(ILabelDouble)), ClassInterface(ClassInterfaceType.None), Guid("DCB9921A-AC4B-448D-8394-C3DF998F909C"), ComVisible(true)]
    public abstract class LabelDouble : Label, ILabelDouble
    {
        protected LabelDouble()
        {
        }

        public abstract double Value { get; set; }
    }

    [ComDefaultInterface(typeof(ILabelAscii)), ClassInterface(ClassInterfaceType.None), Guid("DD2895FA-6E2D-4625-9464-E4498A792584"), ComVisible(true)]
    public abstract class LabelAscii : Label, ILabelAscii
    {
        protected LabelAscii()
        {
        }
    }

    [ComDefaultInterface(typeof(ILabelArray)), ClassInterface(ClassInterfaceType.None), Guid("03EF15A7-89D4-48AB-9A01-B46F6370C985"), ComVisible(true)]
    public abstract class LabelArray : Label, ILabelArray
    {
        protected LabelArray()
        {
        }

        /// <summary>
        /// The index methods and GetHeader take an element index; Length gives the number of
        /// elements.
        /// </summary>
        public abstract string GetText(int index);

        public abstract double GetValue(int index);

        public abstract void SetText(int index, string text);

        public abstract void SetValue(int index, double value);

        public abstract int Length { get; }

        public abstract string GetHeader(int index);
    }
}
