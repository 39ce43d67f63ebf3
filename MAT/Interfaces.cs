/*
 * Declares the plug-in and worksheet contracts of the main view. A plug-in reaches the main view,
 * the project and the current device instance; a workbook holds its worksheets in a SmartList; and
 * a gauge worksheet is both a worksheet and a gauge container with bounds, a selected item and a
 * list of gauges.
 */
using System.Drawing;
using System.Collections.Generic;

using MAT.Document;
using MAT.Gauges;
using Common;
using Common.Framework;
using Common.Framework.Document;

namespace MAT
{
	#region IMATPlugIn
	public interface IMATPlugIn:IMainViewPlugIn
	{
		IMainView MainView{get;}
        MAT.Document.Project Project { get; }
        MAT.Document.DeviceInstance CurrentDeviceInstance { get; }
    }
	#endregion IMATPlugIn

	public enum eTableAlignment
	{
		Horizontal,
		Vertical
	}
	#region IWorkbook
	public interface IWorkbook:IDocumentItem
	{
	    SmartList<IWorksheet> Worksheets {get;}
    }
	#endregion IWorkbook

	#region IWorksheet
	public interface IWorksheet:IDocumentItem
	{
        string Text { get; }
        bool IsDefault { get; }
        void Delete();
    }
	#endregion IWorksheet

	#region IWorksheetControl
	public interface IWorksheetControl
	{
	    IWorksheet Worksheet {get;}
	}
	#endregion IWorksheetControl

	#region IGaugeWorksheet
	public interface IGaugeWorksheet:IWorksheet,IGaugeContainer
	{
        Rectangle Bounds { get; }
		IDocumentItem SelectedItem{get;set;}
		IList<IGauge> Gauges {get;}
    }
	#endregion IGaugeWorksheet
}
