/*
 * Defines the contract between the program and a device connection. An IConnection downloads,
 * uploads and programs memory, builds checksums, switches calibration pages and runs measurements
 * over a MeasurementList, and reports its current operation and progress. Measurement elements are
 * split into parts that each carry an address and a size and accept data through PutData, while an
 * IMeasurementListener is called through OnDataReceived with a timestamp.
 */
using System;

using Common.A2L;
using Common.Controls;
using MAT.Document ;

namespace MAT.Comm
{
	#region IMeasurementElement
	public interface IMeasurementElement
	{
		string Name{get;}
		IMeasurementElementPart GetMeasurementPart(int currOffset, int maxSize, int maxPaketSize);
	}
	#endregion IMeasurementElement
	#region IMeasurementElementPart [only interface]
	public interface IMeasurementElementPart
	{
		IMeasurementElement MeasurementElement{get;}
		int Address {get;}
		/// <summary>
		/// Size is a byte, so a single part can state at most 255.
		/// </summary>
		byte Size {get;}
		void PutData(byte[] data, int index, int size);
	}
	#endregion IMeasurement
	#region IMeasurementListener
	public interface IMeasurementListener
	{
		void OnDataReceived(long timestamp);
	}
	#endregion IMeasurementListener
	#region eOperation
	public enum eOperation
	{
		None,
		FirmwareUpload,
		FirmwareProgram,
		FirmwareClearMemory,
		DataSetupDownload,
		DataSetupUpload,
        WaitingForBootloaderMode,
        WaitingForNormalOperationMode
    }
	#endregion eOperation
	#region IConnection
	public interface IConnection:IDisposable
	{
        event EventHandler Disposing;
		bool Download(int DeviceAddress, byte[] Data);
		uint CalcChecksum(int deviceAddress, int deviceSize);		         
		bool InUse{get;}
		bool MoveReferenceToWorkPage();
		bool MoveWorkToReferencePage();
		/// <summary>
		/// Program, Download, Upload, SelectCalibrationPage and the page moves report success as
		/// bool, while StopMeasurement returns nothing.
		/// </summary>
		bool Program(MemoryPage[]memoryPages);
		string Name	{get;}
        IMeasurementListener MeasurementListener { get; set; }
		A2LModule A2LModule	{get;set;}
		eOperation CurrentOperation	{get;}
		int CurrentProgress {get;}
		bool SelectCalibrationPage(int deviceAddress);
		bool StartMeasurement(MeasurementList list);
		void StopMeasurement(MeasurementList list);
		DateTime LastResponseTime {get;}
		bool Upload(int DeviceAddress, byte[] Data);
		bool Test();
	}
	#endregion IConnection
}
