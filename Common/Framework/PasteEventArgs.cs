
namespace Common.Framework
{
	/// <summary>
	/// An object from the clipboard is about to be pasted into a target; handlers may cancel it
	/// </summary>
	public class PasteEventArgs : System.ComponentModel.CancelEventArgs
	{
		public PasteEventArgs(ClipboardData data, IClipboardCommands target, object pasteObject)
		{
			Data = data;
			Target = target;
			PasteObject = pasteObject;
		}

		public ClipboardData Data { get; private set; }

		public IClipboardCommands Target { get; private set; }

		public object PasteObject { get; private set; }
	}
}
