/*
 * Declares the COM-visible automation model of the program: an application object exposes the
 * active document and device instance, the collections of device classes, device instances and
 * recording setups, and control over recording. From a device instance a client reaches firmware,
 * data setups and labels, and a label can create an observer. Each interface carries a fixed Guid
 * and every member a DispId, so late-bound COM clients bind by these numbers. The interfaces
 * marked InterfaceIsIDispatch are event (source) interfaces that a client implements to receive
 * application, device instance, data setup and label observer notifications.
 */
using System;
using System.Runtime.InteropServices ;
using System.Windows.Forms;

namespace MAT.COM
{
    /// <summary>
    /// Each member takes its number from the matching System.Windows.Forms.DialogResult member, so
    /// a value moves between the two enums by a plain int cast; for example Ok has the same number
    /// as DialogResult.OK. Inside this namespace the name DialogResult means this enum, which is
    /// why the initializers spell out the full WinForms name.
    /// </summary>
    [ComVisible(true)]
    [Guid("9525499C-22A6-44B5-B34E-58FB19D7F210")]
    public enum DialogResult
    {
        None = (int)System.Windows.Forms.DialogResult.None,
        Cancel = (int)System.Windows.Forms.DialogResult.Cancel,
        Ok = (int)System.Windows.Forms.DialogResult.OK,
        Yes = (int)System.Windows.Forms.DialogResult.Yes,
        No = (int)System.Windows.Forms.DialogResult.No,
        Retry = (int)System.Windows.Forms.DialogResult.Retry,
        Abort = (int)System.Windows.Forms.DialogResult.Abort,
        Ignore = (int)System.Windows.Forms.DialogResult.Ignore
    }

    #region IApplication
    /// <summary>
    /// The Guid and DispId values form the binary contract with registered COM clients; changing
    /// the Guid or renumbering a DispId breaks clients that bound by the old numbers.
    /// </summary>
    [ComVisible(true)]
	[Guid("AA82D48D-6F61-49EA-9A27-9CA230BF5D5D")]
	public interface IApplication
	{
		[DispId(0)] bool Visible{get;set;}
		[DispId(1)] IDocument	ActiveDocument{get;}
		[DispId(2)] IDeviceInstance	ActiveDeviceInstance{get;}
        /// <summary>
        /// These three collections are typed object, so a COM client receives them as an untyped
        /// VARIANT and has to find their members at run time.
        /// </summary>
        [DispId(3)] object DeviceClasses { get; }
        [DispId(4)] object DeviceInstances { get; }
        [DispId(5)] object RecordingSetups { get; }

        /// <summary>
        /// Recording takes a device instance and a recording setup from this model together with a
        /// connection target from MAT.Data; stopping needs only the device instance.
        /// </summary>
        [DispId(6)] void StartRecording(IDeviceInstance deviceInstance, IRecordingSetup iRecordingSetup, Data.eConnectionTarget connectionTarget);
        [DispId(7)] void StopRecording(IDeviceInstance deviceInstance);
        [DispId(8)] void OpenDocument(string filename);
        [DispId(9)] void Close();
    }
	#endregion IApplication

	#region IDocument
	[ComVisible(true)]
	[Guid("04115C16-F0C3-4C60-8945-01972EE0D59A")]
	public interface IDocument
	{
		[DispId(0)]string Name{get;}
		[DispId(1)]string FullName{get;}

        [DispId(2)] void Save();
        [DispId(3)] void SaveAs(string fileName);
	}
	#endregion IDocument

	#region IDataSetup
	/// <summary>
	/// IDataSetup, IFullDataSetup and IPartialDataSetup use the same DispIds 0 to 4 for Name,
	/// Firmware, FirmwareName, Items and GetItem, so a call by one of these ids means the same
	/// member on any of the three.
	/// </summary>
	[ComVisible(true)]
	[Guid("33795CD4-3F83-4E1A-8944-4BD856D53E35")]
	public interface IDataSetup
	{
		[DispId(0)]string Name{get;}
		[DispId(1)]IFirmware Firmware{get;}
		[DispId(2)]string FirmwareName {get;set;}
        [DispId(3)] object Items { get; }
        [DispId(4)] ILabel GetItem(string name);
    }
	#endregion IDataSetup

	#region IDataSetupEvents
	/// <summary>
	/// Dispatch-only source interface; a COM client implements it and receives LabelChanged with
	/// both the setup and the label that changed.
	/// </summary>
	[ComVisible(true)]	
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("2334BBF8-D78B-473D-855E-320AC2F8641C")]
	public interface IDataSetupEvents
	{
		[DispId(0)] void LabelChanged(IDataSetup dataSetup,ILabel label);
    }
	#endregion  IDataSetupEvents

	#region IDeviceClass
	[ComVisible(true)]
	[Guid("68C3FA3D-F13F-4B8C-B067-C1DF0F7E737A")]
	public interface IDeviceClass
	{
		[DispId(0)] string Name{get;}
		[DispId(1)] object FirmwareList{get;}
		[DispId(2)] IFirmware GetFirmware(string name);
    }
	#endregion IDeviceClass

	#region IDeviceInstance
	/// <summary>
	/// Unlike the other interfaces here, the DispIds of IDeviceInstance start at 1, not 0.
	/// </summary>
	[ComVisible(true)]
	[Guid("5B803A94-9236-49A8-A27E-63DB33D62B82")]
	public interface IDeviceInstance
	{
		[DispId(1)]string Name {get;}
		[DispId(2)]IFullDataSetup DataSetup {get;}
		[DispId(3)]IDeviceClass DeviceClass {get;}
		[DispId(4)]IFirmware Firmware {get;}               
		[DispId(5)]string FirmwareIdent {get;}               
		[DispId(6)]string SerialNo  {get;}               
		[DispId(7)]object PartialSetups {get;}               
		[DispId(8)]object Labels {get;}               
		[DispId(9)]ILabel GetLabel(string name);
        [DispId(10)]MAT.Data.eConnectionStatus ConnectionStatus { get;}
        /// <summary>
        /// Online is the only writable property of the device instance; ConnectionStatus is
        /// read-only and uses the eConnectionStatus type from MAT.Data.
        /// </summary>
        [DispId(11)]bool Online { get; set; }
        [DispId(12)]string RecordingToUrl { get; }
    }
	#endregion IDeviceInstance

	#region DeviceInstanceEvents
	[ComVisible(true)]	
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("02F3AF18-8E96-4F73-B355-73B4D43E7715")]
	public interface IDeviceInstanceEvents
	{
		[DispId(0)] void PropertyChanged(IDeviceInstance dataSetup, string propertyName);
    }
	#endregion DeviceInstanceEvents

	#region IApplicationEvents
	/// <summary>
	/// Source interface for application-level notifications: property changes by name, Quit, and
	/// DialogOpening.
	/// </summary>
	[ComVisible(true)]	
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("4172FC7D-FCCD-4809-B842-A7DC219F9F6D")]
	public interface IApplicationEvents
	{
		[DispId(0)] void PropertyChanged(IApplication sender,string propertyName);
        [DispId(1)] void Quit(IApplication sender);
        /// <summary>
        /// showDialog and dialogResult are passed by reference, so whatever a handler assigns to
        /// them is visible to the raising code after the call returns; dialogResult uses the COM
        /// DialogResult above, which converts to the WinForms value by cast.
        /// </summary>
        [DispId(2)] void DialogOpening(IApplication sender, string dialogName, ref bool showDialog, ref DialogResult dialogResult);
	}
	#endregion IApplicationEvents

	#region IFirmware
	[ComVisible(true)]
	[Guid("5D4F5B9F-A810-4B16-9BDD-F47C3F1EFCDC")]
	public interface IFirmware
	{
		[DispId(0)] string Name{get;}
		[DispId(1)] IFullDataSetup DefaultDataSetup{get;}
		[DispId(2)] IDeviceClass DeviceClass{get;}               
		[DispId(3)] string DeviceClassName{get;}               
		[DispId(4)] object FullSetups{get;}					
		[DispId(5)] object PartialSetups{get;}																													
    }
	#endregion IFirmware

	#region IFullDataSetup
	/// <summary>
	/// Keeps DispIds 0 to 4 of IDataSetup and adds IsDefault at 5.
	/// </summary>
	[ComVisible(true)]
	[Guid("C3DDF937-7FFD-4797-B30A-9E7080916C26")]
	public interface IFullDataSetup
	{
		[DispId(0)]string Name{get;}
		[DispId(1)]IFirmware Firmware {get;}
		[DispId(2)]string FirmwareName {get;set;}
		[DispId(3)]object Items {get;}
		[DispId(4)]ILabel GetItem(string name);                                                                          
		[DispId(5)]bool IsDefault {get;}               
    }
	#endregion IFullDataSetup

	#region IPartialDataSetup
	[ComVisible(true)]
	[Guid("DA144CBB-0BB4-4928-8B58-825F2E73BD27")]
	public interface IPartialDataSetup
	{
		[DispId(0)]string Name{get;}
		[DispId(1)]IFirmware Firmware {get;}
		[DispId(2)]string FirmwareName {get;set;}
		[DispId(3)]object Items {get;}
		[DispId(4)]ILabel GetItem(string name);                                                                          
    }
	#endregion IPartialDataSetup

	#region ILabel
	/// <summary>
	/// ILabel, ILabelArray, ILabelAscii and ILabelDouble give each shared member the same DispId:
	/// Name 0, Unit 1, LowerLimit 2, UpperLimit 3, CreateObserver 4, Text 5, TextUI 6, ReadOnlyUI
	/// 7, LabelKind 8. Interfaces that lack a member leave its number unused rather than shifting
	/// the others down.
	/// </summary>
	[ComVisible(true)]
	[Guid("36BC29F7-CFAE-4752-8BFB-B4A9C23485C2")]
	public interface ILabel
	{
		[DispId(0)]string Name{get;}               
		[DispId(1)]string Unit{get;}
		[DispId(2)]double LowerLimit{get;}
		[DispId(3)]double UpperLimit{get;}               
		[DispId(4)]LabelObserver CreateObserver();
		[DispId(5)]string Text{get;set;}               
		[DispId(6)]string TextUI{get;}               
		[DispId(7)]bool ReadOnlyUI{get;}               
		[DispId(8)]Document.LabelKind LabelKind{get;}               
    }
	#endregion ILabel

	#region ILabelArray
	[ComVisible(true)]
	[Guid("3EC2ACBB-C88C-4E0E-96D7-425C109B09B7")]
	public interface ILabelArray
	{
		[DispId(0)]string Name{get;}               
		[DispId(1)]string Unit{get;}
		[DispId(2)]double LowerLimit{get;}
		[DispId(3)]double UpperLimit{get;}               
		[DispId(4)]LabelObserver CreateObserver();
		[DispId(5)]string Text{get;set;}               
		[DispId(6)]string TextUI{get;}               
		[DispId(7)]bool ReadOnlyUI{get;}               
		[DispId(8)]Document.LabelKind LabelKind{get;}               
		/// <summary>
		/// The per-element members take ids 10 to 15; id 9 is not assigned in this interface.
		/// </summary>
		[DispId(10)]string GetText(int index);               
		[DispId(11)]void SetText(int index,string text);               
		[DispId(12)]double GetValue(int index);               
		[DispId(13)]void SetValue(int index,double value);               
		[DispId(14)]int Length{get;}               
        [DispId(15)]string GetHeader(int index);
    }
	#endregion ILabelArray

	#region ILabelAscii
	[ComVisible(true)]
	[Guid("047EEFDF-A390-4C82-88D7-CBB1E36F9A59")]
	public interface ILabelAscii
	{
		[DispId(0)]string Name{get;}
		[DispId(4)]LabelObserver CreateObserver();
		[DispId(5)]string Text{get;set;}               
		[DispId(7)]bool ReadOnlyUI{get;}               
		[DispId(8)]Document.LabelKind LabelKind{get;}               
    }
	#endregion ILabelAscii

	#region ILabelDouble
	[ComVisible(true)]
	[Guid("9EF13A37-2DD9-4D8B-8EE6-54AE19B7521D")]
	public interface ILabelDouble
	{
		[DispId(0)]string Name{get;}               
		[DispId(1)]string Unit{get;}
		[DispId(2)]double LowerLimit{get;}
		[DispId(3)]double UpperLimit{get;}               
		[DispId(4)]LabelObserver CreateObserver();
		[DispId(5)]string Text{get;set;}               
		[DispId(7)]bool ReadOnlyUI{get;}               
		[DispId(8)]Document.LabelKind LabelKind{get;}               
		/// <summary>
		/// Value sits at id 10, the same id ILabelArray uses for GetText, so from 10 upward a
		/// DispId means different members depending on the label interface.
		/// </summary>
		[DispId(10)]double Value{get;set;}               
    }
	#endregion ILabelDouble


	#region ILabelObserver
	/// <summary>
	/// Dispose is exposed as an ordinary dispatch method at id 0, so a COM client calls it by name
	/// like any other member.
	/// </summary>
	[ComVisible(true)]
	[Guid("7B953F81-E3A3-42BE-A3BA-DD793F464A65")]
	public interface ILabelObserver
	{
		[DispId(0)]void Dispose();
		[DispId(1)]ILabel Label{get;}               
		[DispId(2)]bool Enabled{get;set;}               
    }
	#endregion ILabelObserver

	#region ILabelObserverEvents
	[ComVisible(true)]	
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("04645D18-5928-4A96-BE6C-847C226784A1")]
	public interface ILabelObserverEvents
	{
		/// <summary>
		/// The event passes only the ILabel, not the observer that raised it.
		/// </summary>
		[DispId(0)] void ValueChanged(ILabel label);
    }
	#endregion ILabelObserverEvents

	#region IRecordingSetup
	/// <summary>
	/// All four members are read-write strings; an object of this type is what StartRecording
	/// takes.
	/// </summary>
	[ComVisible(true)]
	[Guid("7FDB9E9A-6181-4429-8C92-2CBF4A85DA53")]
	public interface IRecordingSetup
	{
		[DispId(0)]string Text{get;set;}               
		[DispId(1)]string FileFolder{get;set;}               
		[DispId(2)]string FileTemplate{get;set;}               
		[DispId(3)]string WdsTemplate{get;set;}               
    }
	#endregion IRecordingSetup
}
