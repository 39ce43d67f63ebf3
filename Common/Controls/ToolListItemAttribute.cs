/*
 * Attributes on a class that describe tool list entries by resource and category aliases and
 * create controls for them. The base attribute builds an instance of a given type through its
 * parameterless constructor. The image variant builds a ToolListItemImage and fills its image and
 * text from LocalizedStore, using aliases prefixed with the resource alias.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Common.Framework;
using Common.Framework.Localisation;
using System.Reflection;

namespace Common.Controls
{
	/// <summary>
	/// A class may carry several of these.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=true)]
	public class ToolListItemAttribute : Attribute
	{
		public readonly Type ClassType;
		public readonly Type ContainerType;
		public readonly string ResourceAlias;
		public readonly string CategoryAlias;

		public ToolListItemAttribute(string resourceAlias, string categoryAlias, Type classType, Type containerType)
		{
			ClassType = classType;
			ContainerType = containerType;
			ResourceAlias = resourceAlias;
            // ResourceAlias must already be assigned, because MakeAlias prefixes with it.
            CategoryAlias = MakeAlias(categoryAlias);
		}

		public virtual Control CreateToolListItem(Type type)
		{
			// The type needs a public parameterless constructor.
			return (Control)type.GetConstructor(Type.EmptyTypes).Invoke(null);
		}

		public virtual void Localize(Control control)
        {
        }

        /// <summary>
        /// Joins the aliases with a dot, so "Tools" and "Pen" give "Tools.Pen". A null or empty
        /// alias gives null, so unset aliases stay null.
        /// </summary>
        protected string MakeAlias(string alias)
        {
            if (string.IsNullOrEmpty(alias))
                return null;

            return string.Format("{0}.{1}", ResourceAlias, alias);
        }

	}

	public class ToolListItemImageAttribute : ToolListItemAttribute
	{
		public readonly string TextAlias;
		public readonly string ImageAlias;

		public ToolListItemImageAttribute(string resourceAlias, string categoryAlias, 
            string imageAlias, string textAlias, Type classType, Type containerType)
			: base(resourceAlias, categoryAlias, classType, containerType)
		{
            ImageAlias = MakeAlias(imageAlias);
            TextAlias = MakeAlias(textAlias);
		}

		/// <summary>
		/// The type argument is ignored, and a ToolListItemImage is always made.
		/// </summary>
		public override Control CreateToolListItem(Type type)
		{
			ToolListItemImage control = new ToolListItemImage();
			Localize(control);
			return control;
		}

		public override void Localize(Control control)
		{
			ToolListItemImage toolListItemImage = control as ToolListItemImage;
			if (toolListItemImage != null)
			{
				if (!string.IsNullOrEmpty(ImageAlias))
					toolListItemImage.Image = LocalizedStore.GetObject(ImageAlias) as Image;

				if (!string.IsNullOrEmpty(TextAlias))
					toolListItemImage.Text = LocalizedStore.GetString(TextAlias);
            }
		}
	}
}
