namespace Common.Framework.Document
{
	/// <summary>
	/// The visual representation of a document item
	/// </summary>
	public interface IVisualizer
	{
		void Create();

		void Destroy();
	}
}
