namespace Common.Framework
{
	/// <summary>
	/// Names of the attributes used for object mapping in xml
	/// </summary>
	internal struct XmlConstants
	{
		public const string Id = "Id";
		public const string RefId = "RefId";
	}
}
