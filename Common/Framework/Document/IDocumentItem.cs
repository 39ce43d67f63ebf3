using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using Common.Framework.CommandStack;

namespace Common.Framework.Document
{
	/// <summary>
	/// Anything that can appear within a document. Every object appears here
	/// as an IDocumentItem.
	/// </summary>
	public interface IDocumentItem : INotifyPropertyChanged
	{
		/// <summary>
		/// This is fired before a property changes to enable the
		/// commandstack to work properly
		/// </summary>
		event EventHandler<ItemPropertyChangedEventArgs> PropertyChanging;

		/// <summary>
		/// Fired when the visualizer of this item is to be disposed
		/// </summary>
		event EventHandler DisposeVisualizer;

		/// <summary>
		/// Fired when the item is to be selected
		/// </summary>
		event EventHandler DoSelect;

		/// <summary>
		/// The Parent or Document has changed.
		/// </summary>
		event EventHandler<ParentChangeEventArgs> ParentChanged;

		/// <summary>
		/// The item is going to be docked with another parent?
		/// </summary>
		event EventHandler<PasteEventArgs> BeforePaste;

		/// <summary>
		/// If this document is created - or still loading?
		/// </summary>
		bool Created { get; }

		/// <summary>
		/// The Document that contains this object at any level...
		/// </summary>
		Document Document { get; }

		/// <summary>
		/// The Parent - exact, one level up - of where this object is situated
		/// setting the parent means the object has been moved!
		/// </summary>
		IDocumentItem Parent { get; set; }

		/// <summary>
		/// The visual parent is the IDocumentItem that a visualizer will use
		/// to attach itself to...
		/// </summary>
		IDocumentItem VisualParent { get; }

		/// <summary>
		/// Is this item Selected?
		/// </summary>
		bool Selected { get; set; }

		bool IsLocked { get; }

		/// <summary>
		/// Create a visualizer for this object if there isn't one already!
		/// </summary>
		void Create();

		/// <summary>
		/// Destroy the visualizer if there is one
		/// Called when the document needs to be reloaded or when 
		/// the object has been disabled from within the main system
		/// </summary>
		void Destroy();

		/// <summary>
		/// Very simple from a simple select to deep project advanced selection
		/// </summary>
		void Select();


		/// <summary>
		/// Searching implementations are free to ignore the SearchText
		/// The call is to serve a wide variety of search requirements.
		/// </summary>
		void SearchFor(ISearch results);
	}
}
