/*
 * Defines layered value interfaces. IValueGet gives read-only name, unit, text, formatting, type
 * and limits, and raises change events. The scalar, double and array variants add typed reads, and
 * the GetSet variants add writes plus the read-only flags from IValueSet.
 */
using System;
using Common;
using Common.A2L;
using System.ComponentModel;

namespace MAT.Document
{
    public interface IValueGet : INotifyPropertyChanged
    {
        event EventHandler<ValueChangedEventArgs> ValueChanged;
        event EventHandler Disposed;

        string Name { get; }
        string Unit { get; }

        string Text { get; }
        IFormatter Formatter { get; }
        ePredefinedFormatter FormatterKind { get; set; }

        MAT.Data.Quantisation Quantisation { get; }
        eA2LDataType DataType { get; }

        double LowerLimit { get; }
        double UpperLimit { get; }
    }

    public interface IValueSet
    {
        bool ReadOnlyUI { get; }
        //Internal Read Only means that changes done in the data provider
        //will not be copied down to this DataSetupItem
        bool ReadOnlyInternal { get; }
    }

    public interface IValueGetDouble : IValueGetScalar
    {
        double Value { get; }
    }

    public interface IValueGetScalar : IValueGet
    {
        string GetText(IFormatter formatter);
    }

    public interface IValueGetArray : IValueGet
    {
        int Length { get; }
        string GetHeader(int index);
        double GetValue(int index);
        string GetText(int index);
        string GetText(int index, IFormatter formatter);
    }

    public interface IValueGetSetScalar : IValueGetScalar, IValueSet
    {
        /// <summary>
        /// Redeclaring Text with a setter hides the read-only IValueGet.Text. Callers typed as
        /// IValueGet see only the getter, and an implementer must serve both.
        /// </summary>
        string Text { get; set; }
        void SetText(string text, IFormatter formatter);
    }

    public interface IValueGetSetDouble : IValueGetSetScalar, IValueGetDouble
    {
        /// <summary>
        /// Value likewise hides the read-only IValueGetDouble.Value, so writes are possible only
        /// through a reference of this type.
        /// </summary>
        double Value { get; set; }
        double MinValue { get; }
        double MaxValue { get; }
    }

    public interface IValueGetSetArray : IValueGetArray, IValueSet
    {
        double GetMinValue(int index);
        double GetMaxValue(int index);

        void SetValue(int index, double value);
        void SetText(int index, string text);
        void SetText(int index, string text, IFormatter formatter);
    }
}
