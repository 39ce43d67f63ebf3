using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Common.Framework.ImportExport;

namespace Common.Framework.Document
{
	/// <summary>
	/// A document: a list of sections, saved to and opened from one file. Adding a section to a
	/// created document creates the section's items and visualizers; removing it destroys them.
	/// Undo runs on FrameworkManager.CommandStack, which is the document's stack too.
	/// </summary>
	public class Document : IXmlSerializable, INotifyPropertyChanged, IDisposable
	{
		SmartList<IDocumentSection> mSections = new SmartList<IDocumentSection>();
		string mFullName;
		bool mCreated, mCreating, mDestroying;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Asks whether an item may be deleted; handlers set Cancel to refuse
		/// </summary>
		public event EventHandler<CancelEventArgs> CanDeleteEvent;

		/// <summary>
		/// An item is about to be deleted
		/// </summary>
		public event EventHandler<CancelEventArgs> BeforeDelete;

		public Document()
		{
			mSections.ItemAdded += Sections_ItemAdded;
			mSections.ItemRemoved += Sections_ItemRemoved;
		}

		public static T Open<T>(string fileName) where T : Document, new()
		{
			T document = Importer.FromFile(null, fileName) as T;
			if (document != null)
				document.mFullName = fileName;
			return document;
		}

		public static Document Open(string fileName)
		{
			return Open<Document>(fileName);
		}

		/// <summary>
		/// Writes the document to the file and makes it the document's file
		/// </summary>
		public void SaveAs(string fileName)
		{
			Exporter.ToStream(this, OpenFileStreamEvent.OpenFile(this, this, fileName));
			if (mFullName != fileName)
			{
				mFullName = fileName;
				OnPropertyChanged("FullName");
				OnPropertyChanged("Name");
			}
		}

		/// <summary>
		/// The extension of document files
		/// </summary>
		[XmlIgnore]
		public string FileExtension
		{
			get { return ".matdoc"; }
		}

		/// <summary>
		/// The file of the document, or null while it was never saved
		/// </summary>
		[XmlIgnore]
		public string FullName
		{
			get { return mFullName; }
		}

		[XmlIgnore]
		public string Name
		{
			get { return mFullName == null ? "Document" : Path.GetFileNameWithoutExtension(mFullName); }
		}

		[XmlElement]
		public SmartList<IDocumentSection> Sections
		{
			get { return mSections; }
		}

		/// <summary>
		/// The caption of the workbook that was active when the document was saved
		/// </summary>
		[XmlAttribute]
		[DefaultValue(null)]
		public string ActiveWorkbook { get; set; }

		[XmlIgnore]
		public IMainView MainView { get; set; }

		[XmlIgnore]
		public CommandStack.CommandStack CommandStack
		{
			get { return FrameworkManager.CommandStack; }
		}

		[XmlIgnore]
		public bool Created
		{
			get { return mCreated; }
		}

		[XmlIgnore]
		public bool Creating
		{
			get { return mCreating; }
		}

		[XmlIgnore]
		public bool Destroying
		{
			get { return mDestroying; }
		}

		/// <summary>
		/// The first section of exactly that type
		/// </summary>
		public IDocumentSection GetSection(Type type)
		{
			foreach (IDocumentSection section in mSections)
				if (section.GetType() == type)
					return section;
			return null;
		}

		/// <summary>
		/// The first section of that type or one derived from it
		/// </summary>
		public IDocumentSection GetDerivedSection(Type type)
		{
			foreach (IDocumentSection section in mSections)
				if (type.IsInstanceOfType(section))
					return section;
			return null;
		}

		/// <summary>
		/// Creates the sections, their items and visualizers
		/// </summary>
		public void Create()
		{
			if (mCreated || mCreating)
				return;
			mCreating = true;
			try
			{
				foreach (IDocumentSection section in mSections.ToArray())
					section.Create();
				mCreated = true;
			}
			finally
			{
				mCreating = false;
			}
			OnPropertyChanged("Created");
		}

		public void Destroy()
		{
			if (!mCreated || mDestroying)
				return;
			mDestroying = true;
			try
			{
				foreach (IDocumentSection section in mSections.ToArray())
					section.Destroy();
			}
			finally
			{
				mDestroying = false;
				mCreated = false;
			}
			OnPropertyChanged("Created");
		}

		public void Dispose()
		{
			Destroy();
			foreach (IDocumentSection section in mSections.ToArray())
			{
				IDisposable disposable = section as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		internal bool OnCanDelete(CancelEventArgs e)
		{
			if (CanDeleteEvent != null)
				CanDeleteEvent(this, e);
			return !e.Cancel;
		}

		internal bool OnBeforeDelete(CancelEventArgs e)
		{
			if (BeforeDelete != null)
				BeforeDelete(this, e);
			return !e.Cancel;
		}

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		void Sections_ItemAdded(object sender, SmartListEventArgs e)
		{
			DocumentItem section = e.Item as DocumentItem;
			if (section != null)
				section.Document = this;
			if (mCreated)
				(e.Item as IDocumentSection).Create();
		}

		void Sections_ItemRemoved(object sender, SmartListEventArgs e)
		{
			(e.Item as IDocumentSection).Destroy();
			DocumentItem section = e.Item as DocumentItem;
			if (section != null)
				section.Document = null;
		}

		System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
		{
			Common.Framework.Serialisation.AppXmlReader.ReadXml(reader, this);
		}

		void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
		{
			Common.Framework.Serialisation.AppXmlWriter.WriteXml(writer, this);
		}
	}
}
