using System;

namespace Common.Framework
{
	[AttributeUsage( AttributeTargets.Property, AllowMultiple=false )]
	public class XmlReferenceAttribute : Attribute
	{
		public XmlReferenceAttribute()
		{
		}

		/// <summary>
		/// Does the given object represent a singleton object that is being
		/// Externally referenced.
		/// </summary>
		/// <param name="parent">object that owns the reference</param>
		/// <param name="toObject">actual object</param>
		/// <returns>ReferenceKey that will equal info later given in ResolveReferenceKey, or null</returns>
		public virtual string GetReferenceKey(object parent, object toObject)
		{
			return null;
		}

		/// <summary>
		/// This method is called when reading a serialised property from xml.
		/// If you serialised a reference using GetReferenceKey(), you must implement this method to return the
		/// Reference to the serialised object that you have stored externally.
		/// </summary>
		/// <param name="parent">object that owns the reference</param>
		/// <param name="refKey">this value was written by GetReferenceKey()</param>
		/// <returns>Object that the reference has been associated with</returns>
		public virtual object ResolveReferenceKey(object parent, string[] refKey)
		{
			return null;
		}
	}
}
