/*
 * A container gauge that owns a list of child gauges plus background and grid settings. The child
 * list is registered with the base in the constructor, and is unregistered and disposed along with
 * the panel. CanPaste only accepts types that are both IGauge and ICloneable, and only while the
 * panel is unlocked. Paste appends such an object to the children and selects it, and hands
 * anything else to the base. Each appearance setter skips equal values and records an undo frame
 * before storing the new value and raising a change event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using System.Drawing.Design;
using Common.Framework.Localisation;
using Common.Framework.Document;
using Common;

namespace MAT.Gauges
{
	[LocalizedObject("App.MAT.Document.DocumentItems", typeof(PanelGauge))]
	public class PanelGauge : Gauge, IGaugeContainer
	{
		/// <summary>
		/// Child gauges; registered with the base so list changes are tracked as part of the
		/// document.
		/// </summary>
		private SmartList<IGauge> mGauges = new SmartList<IGauge>();
		private Color mBackColor = SystemColors.Window;
		private Color mGridColor = Color.LightGray;
		/// <summary>
		/// 8 by 8 matches the DefaultValue attribute, so the default is not written to XML.
		/// </summary>
		private Size mGridSize = new Size(8, 8);
		private bool mGridEnabled = true;
		private bool mGridVisible = false;

		public PanelGauge()
			: base()
		{ RegisterList(mGauges); }

		protected override void Dispose(bool bDisposing)
		{
			// The list is unregistered before its children are disposed, then the base is
			// disposed.
			UnregisterList(mGauges);
			mGauges.DisposeAll();
			base.Dispose(bDisposing);
		}

		public override bool CanPaste(Type pasteType)
		{ return typeof(IGauge).IsAssignableFrom(pasteType) && typeof(ICloneable).IsAssignableFrom(pasteType) && !IsLocked; }

		public override bool Paste(object pasteChild)
		{
			if (pasteChild is IGauge && pasteChild is ICloneable)
			{
				// The object is added as is, not cloned; the ICloneable check only limits which
				// objects are accepted.
				this.Gauges.Add(pasteChild as IGauge);
				(pasteChild as IDocumentItem).Select();
				return true;
			}

			return base.Paste(pasteChild);
		}

		// *************************************************
		// PROPERTIES
		// *************************************************

		public IList<IGauge> Gauges
		{ get { return mGauges; } }

		/// <summary>
		/// Selection is the worksheet's list, shared with every item on that sheet.
		/// </summary>
		[XmlIgnore]
		SmartList<IDocumentItem> IGaugeContainer.SelectedItems
		{ get { return this.Worksheet.SelectedItems; } }

		#region BackColor

		[XmlAttribute, RuntimeProperty, Category("Appearance2"), DefaultValue(typeof(Color), "Window")]
		public Color BackColor
		{
			get { return mBackColor; }
			set
			{
				if (mBackColor == value)
				{ return; }

				// The undo description is built from the color held before the change.
				using (CreateCommandStackFrame("BackColor", mBackColor, string.Format("Change sheet background to '{0}'", mBackColor.ToString())))
				{
					mBackColor = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("BackColor", value));
				}
			}
		}

		#endregion

		#region GridColor

		[XmlAttribute, RuntimeProperty, Category("Grid"), DefaultValue(typeof(Color), "LightGray")]
		public Color GridColor
		{
			get { return mGridColor; }
			set
			{
				if (mGridColor == value)
				{ return; }

				using (CreateCommandStackFrame("GridColor", mGridColor, string.Format("Change gridcolor to '{0}'", mGridColor.ToString())))
				{
					mGridColor = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("GridColor", value));
				}
			}
		}

		#endregion

		#region GridSize

		[XmlAttribute, RuntimeProperty, Category("Grid"), DefaultValue(typeof(Size), "8, 8")]
		public Size GridSize
		{
			get { return mGridSize; }
			set
			{
				if (mGridSize == value)
				{ return; }

				using (CreateCommandStackFrame("GridSize", mGridSize, string.Format("Change grid size to '{0}'", mGridSize.ToString())))
				{
					mGridSize = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("GridSize", value));
				}
			}
		}

		#endregion

		#region GridEnabled

		[XmlAttribute, RuntimeProperty, Category("Grid"), DefaultValue(true)]
		public bool GridEnabled
		{
			get { return mGridEnabled; }
			set
			{
				if (mGridEnabled == value)
				{ return; }

				using (CreateCommandStackFrame("GridEnabled", mGridEnabled, string.Format("{0} grid", GridEnabled ? "Enable" : "Disable")))
				{
					mGridEnabled = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("GridEnabled", value));
				}
			}
		}

		#endregion

		#region GridVisible

		[XmlAttribute, RuntimeProperty, Category("Grid"), DefaultValue(false)]
		public bool GridVisible
		{
			get { return mGridVisible; }
			set
			{
				if (mGridVisible == value)
				{ return; }

				using (CreateCommandStackFrame("GridVisible", mGridVisible, string.Format("{0} grid", mGridVisible ? "Show" : "Hide")))
				{
					mGridVisible = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("GridVisible", value));
				}
			}
		}

		#endregion

		#region ScrollPosition

		[XmlIgnore]
		public Point ScrollPosition
		{
			// Always reports Point.Empty and ignores assignments, so the panel keeps no scroll
			// state.
			get { return Point.Empty; }
			set {}
		}

		#endregion
	}
}
