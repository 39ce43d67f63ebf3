/*
 * A panel gauge that adds a caption text, a resource name, a text color and a font, each as an
 * undoable property. Each setter returns early on an unchanged value. Otherwise it opens a
 * command-stack frame with the old value, stores the new value and raises a property change inside
 * that frame, so the edit and its notice form one undo step.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Xml.Serialization;
using Common;
using Common.Framework.Document;
using App.Properties;
using System.ComponentModel;
using Common.Framework.Localisation;

namespace MAT.Gauges
{
	[LocalizedObject("App.MAT.Document.DocumentItems", typeof(GroupGauge))]
	public class GroupGauge : MAT.Gauges.PanelGauge
	{
		private string mResourceName = string.Empty;
		private string mText;
		private Color mForeColor = Color.Black;
		private Font mFont = SystemFonts.DefaultFont;
		
		public GroupGauge()
			: base()
		{ }

		// *************************************************
		// PROPERTIES
		// *************************************************

		#region Text

		[RuntimeProperty, Category("Gauge"), DefaultValue("")]
		public string Text
		{
			get { return mText; }

			set
			{
				if (mText != value)
				{
					// The undo text is formatted with the old text, so it names the value being
					// replaced.
					using (CreateCommandStackFrame("Text", mText, string.Format(Resources.strUndoTextChanged, mText)))
					{
						mText = value;
						OnPropertyChanged(new ItemPropertyChangedEventArgs("Text", mText));
					}
				}
			}
		}

		#endregion

		#region ResourceName

		/// <summary>
		/// Serialized under the XML attribute name Name, not ResourceName.
		/// </summary>
		[XmlAttribute("Name"), RuntimeProperty(RuntimePropertyKind.Resource), Category("Gauge"), DefaultValue("")]
		public string ResourceName
		{
			get { return mResourceName; }

			set
			{
				if (mResourceName != value)
				{
					using (CreateCommandStackFrame("ResourceName", mResourceName, "ToTranslate: ResourceName changed"))
					{
						mResourceName = value;
						OnPropertyChanged(new ItemPropertyChangedEventArgs("ResourceName", mResourceName));
					}
				}
			}
		}

		#endregion

		#region ForeColor

		/// <summary>
		/// Color compares by value, so assigning an equal color records nothing.
		/// </summary>
		[XmlAttribute, RuntimeProperty, Category("Appearance2"), DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
		{
			get { return mForeColor; }
			set
			{
				if (mForeColor != value)
				{
					using (CreateCommandStackFrame("ForeColor", mForeColor, "Translate: 'Text color' changed"))
					{
						mForeColor = value;
						OnPropertyChanged(new ItemPropertyChangedEventArgs("ForeColor", mForeColor));
					}
				}
			}
		}

		#endregion

		#region Font

		[RuntimeProperty, Category("Appearance2"), DefaultValue(typeof(Font), "DefaultFont")]
		public Font Font
		{
			get { return mFont; }
			set
			{
				// Font does not overload !=, so this compares references: assigning an equal but
				// separate Font instance still records an undo step.
				if (mFont != value)
				{
					using (CreateCommandStackFrame("Font", mFont, "Translate: 'Font' changed"))
					{
						mFont = value;
						OnPropertyChanged(new ItemPropertyChangedEventArgs("Font", mFont));
					}
				}
			}
		}

		#endregion
	}
}
