/*
 * Stands in for the CCP connection over a LevelX CAN adapter. The adapter's driver API is not
 * in the code, so nothing creates this class (LevelXDriver finds no adapter); it exists for the
 * connection-type tests (A2LMegaModuleIfData.Connection, Firmware.IsConnectionSupported). Had
 * it an adapter, it would send CAN frames of 8 bytes; as it has none, every command fails.
 */
using System;
using MAT.Comm.CCP;

namespace MAT.Comm.LevelX
{
	public class LevelXConnection : CCPConnection, ICANBusConnection
	{
		private const byte CAN_FRAME_SIZE = 8;

		public override string Name
		{
			get { return "CAN: LevelX"; }
		}

		protected override bool Send_CRO(CRO cro, DTO dto, int Timeout_ms)
		{
			// No adapter: the command cannot be sent
			return false;
		}

		protected override byte GetCCPPaketSize()
		{
			return CAN_FRAME_SIZE;
		}

		protected override CRO CreateCRO()
		{
			return new CRO(GetCCPPaketSize());
		}

		protected override DTO CreateDTO()
		{
			return new DTO(GetCCPPaketSize());
		}
	}
}
