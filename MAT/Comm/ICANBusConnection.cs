/*
 * Marks a connection that talks CCP over a CAN bus adapter. A firmware whose A2L has a CCP
 * IF_DATA block accepts any such connection (Firmware.IsConnectionSupported).
 */
namespace MAT.Comm
{
	public interface ICANBusConnection : IConnection
	{
	}
}
