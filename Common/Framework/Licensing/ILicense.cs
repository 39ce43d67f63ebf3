using System.Xml.Serialization;

namespace Common.Framework.Licensing
{
	/// <summary>
	/// Implements a user visible license item, that other parts of the system
	/// are bound to
	/// </summary>
	public interface ILicense
	{
		/// <summary>
		/// Name of the license
		/// </summary>
		string Name { get; }

		/// <summary>
		/// User readable description
		/// </summary>
		string Description { get; }

		/// <summary>
		/// When set, the license is pretended not to exist
		/// </summary>
		bool Disabled { get; set; }
	}
}
