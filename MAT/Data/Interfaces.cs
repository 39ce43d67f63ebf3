/*
 * Declares the data model for measured values. A data provider exposes its named data elements,
 * its sample count and three axis channels, and each data channel returns values, raw values and
 * time, distance and sample stamps by local sample index. An IDataPair walks a channel along the
 * axis picked by AxisKind, as a cursor moved with Goto, Next and Prev. Online providers add device
 * connection control, calibration page moves, firmware and memory page download, and progress and
 * status events, while recorders start and stop recording into an IRecordingProvider and raise
 * events around this.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Common;
using MAT.Document;
using MAT.Comm;

namespace MAT.Data
{
	/// <summary>
	/// The three members parallel the provider's TimeChannel, DistChannel and SampleChannel, and
	/// they select the axis for GetAxisChannel, GetPositionDelegate and CreateDataPair.
	/// </summary>
	public enum AxisKind
	{
		Time,
		Distance,
		Samples
	}

	#region IDataChannel
	public interface IDataChannel : 
		IDataElement,
		IValueGet,
		INotifyPropertyChanged,
		ISmartObject
	{
        //Attributes
        sLocalSample Samples { get; }

		// Kind of this channel
		eSpecialChannelKind SpecialChannelKind{get;}

		// View
		sRange View{get;}

		// Operator
		double this[sLocalSample index]{get;set;}
		/// <summary>
		/// The indexer also has a setter, while these named accessors only read.
		/// </summary>
		double Values(sLocalSample index);
		double RawValues(sLocalSample index);
		double TimeStamps(sLocalSample index);
		double DistStamps(sLocalSample index);
		double SampleStamps(sLocalSample index);
		PositionDelegate GetPositionDelegate(AxisKind axisKind);
		IDataPair CreateDataPair(AxisKind axisKind);
        /// <summary>
        /// The parameterless overload is marked Obsolete, so each call to it gives a compiler
        /// warning; the overload above takes the axis kind explicitly.
        /// </summary>
        [Obsolete]
		IDataPair CreateDataPair();
    }
	#endregion IDataChannel

	#region IDataElement
	public interface IDataElement:IValueGet,INotifyPropertyChanged
	{
        // Attributes
        // reference to data provider
        IDataProvider DataProvider { get; }
        string Description { get; }
        object UserDefinedLabel { get; }
        LabelKind LabelKind { get; }
    }
	#endregion IDataElement

	#region IDataElements
	/// <summary>
	/// There are two indexers, one by label name and one by position; FindChannel instead returns
	/// IDataChannel, the narrower type, either by name or by special channel kind.
	/// </summary>
	public interface IDataElements:ISmartList
	{
		object Firmware{get;}

		IDataElement this[string LabelName]{get;}
		IDataElement this[int index]{get;}
		IDataChannel FindChannel(string LabelName);
		IDataChannel FindChannel(eSpecialChannelKind SpecialLabel);
		IDataElement[] ToArray();
    }
	#endregion IDataElements

	#region IDataPair
	/// <summary>
	/// A pair is IDisposable, so whoever creates it through CreateDataPair is the one who disposes
	/// it. GetMinMax takes sMinMax by reference, so the implementation writes its result into the
	/// caller's variable and uses the bool return to say whether a minimum and maximum were found.
	/// </summary>
	public interface IDataPair:IDisposable
	{
		// Current Position
		double Position{get;}
		// Current Value
		double Value{get;}
		// Set to Position
		void Goto(double position);
		// set to next position. Return false for last position
		bool Next();
		// set to prev position. Return false for first position
		bool Prev();
		// Return true if minimum and maximum is found
		bool GetMinMax(double ToPosition,ref sMinMax minMax);
		// return the value at the given position
		double ValueAt(double position);
	}
	#endregion IDataPair

	#region IDataProvider
	public interface IDataProvider:ISmartObject,IDisposable
	{
        //Attributes
		string Name{get;}
		string Url{get;}
        IFullDataSetup DataSetup { get; }
		IDataElements DataElements{get;}
        sGlobalSample Samples { get; }
		IDataChannel TimeChannel{get;}
		IDataChannel DistChannel{get;}
		IDataChannel SampleChannel{get;}

        //Operation
        event EventHandler     Opened;
        /// <summary>
        /// Opened, Closed and Disposed all use plain EventHandler, so they carry no event data.
        /// </summary>
        event EventHandler     Closed;
        event EventHandler     Disposed;
        IDataChannel GetAxisChannel(AxisKind axisKind);
        
        IHistoryLogSource HistoryLogSource { get; } 
    }
    #endregion IDataProvider

	#region IHistoryLogSource
	/// <summary>
	/// Items is a List of WinForms ListViewItem, so the log is handed over as ready-made list view
	/// rows, and the source points back to the online provider that owns the log.
	/// </summary>
	public interface IHistoryLogSource
    {
        string Name { get; }
        IOnlineDataProvider DataProvider { get; }
        List<ListViewItem> Items { get; }
    }
	#endregion IHistoryLogSource

	#region IOnlineDataProvider
	public interface IOnlineDataProvider:IDataProvider
    {
		//Attributes
		bool Online {get;set;}
		/// <summary>
		/// Online and ConnectionStatus can both be set, unlike the read-only properties of the base
		/// provider.
		/// </summary>
		eConnectionStatus ConnectionStatus {get;set;}

		//Operation
        bool ReadCharacteristicsFromDevice();
        bool WriteCharacteristicsToDevice();
        bool MoveReferenceToWorkPage();
        bool MoveWorkToReferencePage();
        bool DownloadFirmware();
        /// <summary>
        /// Takes the same Common.A2L.MemoryPage array type that IConnection.Program takes.
        /// </summary>
        bool DownloadMemoryPages(Common.A2L.MemoryPage[] memPages);
		event EventHandler<ProgressEventArgs> Progress;
        /// <summary>
        /// StatusUpdate and StatusChanged share the StatusChangedEventArgs type but are separate
        /// events.
        /// </summary>
        event EventHandler<StatusChangedEventArgs> StatusUpdate;
        event EventHandler<StatusChangedEventArgs> StatusChanged;
        eOperation CurrentOperation { get;}
        int       CurrentProgress { get;}
    }
	#endregion IOnlineDataProvider

    #region IQuantisationLinear
    /// <summary>
    /// Gives only the two coefficients of a linear conversion, an offset and a gain.
    /// </summary>
    public interface IQuantisationLinear
    {
        double ToPhysicalOffset { get; }
        double ToPhysicalGain { get; }
    }
    #endregion IQuantisationLinear

    #region IRawDataAccessor
    public interface IRawDataAccessor
    {
        // Attributes
        string Name { get; }
        sLocalSample Samples { get; }
        /// <summary>
        /// Raw samples come back as uint, without conversion to double.
        /// </summary>
        uint this[sLocalSample index] { get; }
    }
    #endregion IRawDataAccessor

    #region IRecorder
    public interface IRecorder
    {
        //Attributes
        IRecordingProvider DataProvider { get; }
        IRecordingSetup RecordingSetup {get;}
        bool IsRunning {get;}
        string URL { get; }

        //Operation
        bool Start();
        /// <summary>
        /// Start reports success as bool, while Stop returns nothing; stopping raises Stopping and
        /// Stopped as two separate events, next to Started for the start.
        /// </summary>
        void Stop();
        event EventHandler Started;
        event EventHandler Stopping;
        event EventHandler Stopped;
    }
	#endregion IRecorder
}
