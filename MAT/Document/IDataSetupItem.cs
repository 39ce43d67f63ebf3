/*
 * Defines label kinds and the contract for data setup items. Each item belongs to one setup, has a
 * name and texts, copies itself from another item or a byte buffer, and reports its kind and
 * read-only state.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Common.A2L;

namespace MAT.Document
{
    [ComVisible(true)]
    [Guid("4377159D-DA09-4a88-AB84-21CA996FAD32")]
    [Flags]
    public enum LabelKind
    {
        /// <summary>
        /// The low twelve bits hold the value type and the high four bits hold the kind. Double is
        /// zero, so HasFlag(Double) is true for every value, and the type must be tested as (kind
        /// &amp; TypeMask) == Double.
        /// </summary>
        Double = 0x0 | 0x0000,
        Array = 0x0 | 0x0001,
        Ascii = 0x0 | 0x0002,

        Measurement = 0x1000,
        Characteristic = 0x2000,

        TypeMask = 0x0FFF,
        KindMask = unchecked((int)0xF000),

        /// <summary>
        /// Combined values split with the masks: MeasurementArray is 0x1001, &amp; TypeMask gives
        /// 0x0001 (Array) and &amp; KindMask gives 0x1000 (Measurement).
        /// </summary>
        MeasurementDouble = LabelKind.Measurement | LabelKind.Double,
        MeasurementArray = LabelKind.Measurement | LabelKind.Array,
        MeasurementAscii = LabelKind.Measurement | LabelKind.Ascii,

        CharacteristicDouble = LabelKind.Characteristic | LabelKind.Double,
        CharacteristicArray = LabelKind.Characteristic | LabelKind.Array,
        CharacteristicAscii = LabelKind.Characteristic | LabelKind.Ascii,

    }

    public interface IDataSetupItem : IDisposable
    {
        IDataSetup DataSetup { get; }

        string Name { get; }
        string Text { get; set; }
        string TextUI { get; set; }
        
        bool AssignFrom(IDataSetupItem source);
        object Clone();

        A2LCharacteristic A2LCharacteristic { get; }
        bool AssignFrom(byte[] data, int index);

        bool ReadOnlyUI { get; }
        //Internal Read Only means that changes done in the data provider
        //will not be copied down to this DataSetupItem
        bool ReadOnlyInternal { get; }

        bool IgnoreLimits { get; set; }

        object UserDefinedLabel { get; }

        LabelKind LabelKind { get; }

    }
}
