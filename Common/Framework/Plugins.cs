using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using TD.SandDock;
using System.Xml.Serialization;
using Common.Framework.Document;
using Common.Framework;
using Common.Framework.Localisation;

namespace Common.Framework
{
    public interface IAppPlugin : IDisposable
    {
        /// <summary>
        /// Determines if this plugin can be loaded it is based on other subsystems initialisations
        /// This is typically used for a plugin to determine by itself if certain initialisation's are present
        /// before loading.
        /// </summary>
        /// <returns></returns>
        bool CanLoad();

        /// <summary>
        /// Initialises the plugin.
        /// </summary>
        void Initialize();
    }


	/// <summary>
	/// This help code is to make the cut, copy and paste code easier to maintain and add features
	/// </summary>
	public interface IClipboardCommands
	{
        /// <summary>
        /// Can this control be copied
        /// </summary>
		bool CanCopy{get;}

        /// <summary>
        /// Can this control be pasted
        /// </summary>
        bool CanPaste(Type pasteType);

        /// <summary>
        /// Can this control be deleted
        /// </summary>
        bool CanDelete( bool quietDelete );

        /// <summary>
        /// Copy this control
        /// </summary>
		void Copy(ClipboardData Data);

        /// <summary>
        /// Called before paste - to give the control a chance to carry out any necessary action needed
        /// to prepare for paste
        /// </summary>
		void OnBeforePaste(PasteEventArgs eventArgs);

        /// <summary>
        /// Paste this item in - return true if successful
        /// </summary>
		bool Paste(object pasteChild);

        /// <summary>
        /// Delete this item and all children
        /// </summary>
		void Delete();

        IClipboardCommands Parent { get; }

		bool Selected{get;}
	}


	/// <summary>
	/// Every window has a MainView server. This can be located to do detailed
	/// Activity on the main screen such as receiving importing or exporting data.
	/// </summary>
	public interface IMainView
	{
		/// <summary>
		/// The Form that is associated with the MainView.
		/// </summary>
		Form Form{get;}

		/// <summary>
		/// The PropertyGrid that currently has focus
		/// </summary>
		PropertyGrid PropertyGrid{get;}

		/// <summary>
		/// Set SelectedObjects == null to clear the selection
		/// SelectedObjects always returns a list - even if it is empty!
		/// </summary>
		IList SelectionContainer{get;set;}

		/// <summary>
		/// The DockingSandBar!
		/// </summary>
		SandDockManager SandDockManager{get;}

		Document.Document Document{get;}

		SmartList<IMainViewPlugIn> PlugIns{get;}
		IMainViewPlugIn GetPlugIn(Type type);

		/// <summary>
		/// Default is called first for default layout definition
		/// </summary>
		/// <param name="serializedLayout">Call PlugIn's SerializeLayout method to get their layout for each item.
		/// Use this knowledge to determine a common layout schema</param>
		void SetLayoutDefaults(string layoutName, string serializedLayout, Guid[] availableGuids);

		/// <summary>
		/// Activate a different layout
		/// </summary>
		void SelectLayout(string layoutName);

		/// <summary>
		/// Save the current layout
		/// </summary>
		void SaveLayout();

		event FormClosingEventHandler FormClosing;
		event FormClosedEventHandler FormClosed;
		event EventHandler DocumentChanged;

		/// <summary>
        /// Merge the plugins menu stuff with the main menus
		/// </summary>
		void MergeMenu(bool bMerge, MenuStrip Menu);

		/// <summary>
		/// Apply a common command on the selection
		/// </summary>
		void DoCommandOnSelection(string commandName);

		/// <summary>
		/// Apply a common command on the given object
		/// </summary>
		void DoCommandOn(string commandName, object selectedObject, IEnumerable selection);

		/// <summary>
		/// Perform an import on a specific object, or allow user to select object
		/// At least one of importDestination or restrictType must be set
		/// (this is for item plugins to call)
		/// </summary>
		object Import(object importDestination, Type restrictType);

		/// <summary>
		/// Perform an export on a specific object
		/// </summary>
		/// <param name="exportObject">The Object to export</param>
		void Export(object exportObject);

		/// <summary>
		/// This is a work around for controls that do not support this behaviour
		/// Inheriting form MainView all dialogs must call this method for file dialogs
		/// </summary>
		/// <returns></returns>
		DialogResult ShowFileDialog(FileDialog fileDialog);

		/// <summary>
		/// Allow the user to search for text. If there is an open document then
		/// it will be searched. Otherwise the user is given the choice of filename.
		/// Results can be written to a toolwindow
		/// </summary>
		void SearchFor(string searchText);


		event EventHandler<DockControlActivatedEventArgs> TabbedDocumentActivating;
		event EventHandler<DockControlActivatedEventArgs> TabbedDocumentActivated;


		event EventHandler CultureChanged;
	}
}
