/*
 * Receives a callback when a new value has arrived.
 */
namespace MAT.Document
{
	public interface IValueChangedListener
	{
		void OnValueReceived();
	}
}
