namespace Common.Framework
{
	/// <summary>
	/// A plug-in of the main view, listed in IMainView.PlugIns
	/// </summary>
	public interface IMainViewPlugIn
	{
	}
}
