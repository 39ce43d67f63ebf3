/*
 * A cancellable request about one object, such as a deletion; Quiet asks handlers not to ask the
 * user.
 */
namespace Common
{
	public class CancelEventArgs : System.ComponentModel.CancelEventArgs
	{
		public CancelEventArgs(object affectedObject, bool quiet)
		{
			AffectedObject = affectedObject;
			Quiet = quiet;
		}

		public object AffectedObject { get; private set; }

		public bool Quiet { get; private set; }
	}
}
