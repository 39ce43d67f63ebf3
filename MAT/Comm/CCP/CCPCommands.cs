/*
 * Holds the protocol constants of the CCP layer: the command codes, the CAN initialisation and
 * message-type flag bytes, and the command return codes in eCRC. CCP_Commands and eCRC have byte
 * as their underlying type, so each member casts to a single byte without loss.
 */
namespace MAT.Comm.CCP
{
    #region enum CCP_Commands
    public enum CCP_Commands: byte
    {
        cmNone = 0x00,
        cmCONNECT = 0x01,
        cmSET_MTA = 0x02,
        cmDNLOAD = 0x03,
        cmUPLOAD = 0x04,
        cmTEST = 0x05,
        cmSTART_STOP = 0x06,
        cmDISCONNECT = 0x07,

        cmSET_S_STATUS = 0x0C,
        cmBUILD_CHKSUM = 0x0E,
        cmSHORT_UP = 0x0F,
        cmCLEAR_MEMORY = 0x10,
        cmSELECT_CAL_PAGE = 0x11,


        /// <summary>
        /// From here on the values are written in decimal rather than hex: 20 is 0x14, 24 is 0x18
        /// and 33 is 0x21.
        /// </summary>
        cmGET_DAQ_SIZE = 20,
        cmSET_DAQ_PTR = 21,
        cmWRITE_DAQ = 22,

        cmPROGRAM = 24,
        cmMOVE = 25,
        cmACTION_SERVICE = 33,
        cmPROGRAM_6 = 34,
        cmDNLOAD_6 = 35,
        cmEM = 0xFE,
        cmCRM = 0xFF
    }
    #endregion enum CCP_Commands
    #region internal const byte
    internal static class Const
    {
        public const byte CAN_INIT_TYPE_EX = 0x01;
        public const byte CAN_INIT_TYPE_ST = 0x00;
        /// <summary>
        /// MSGTYPE_STATUS, MSGTYPE_EXTENDED and MSGTYPE_RTR are distinct single bits (0x80, 0x02,
        /// 0x01), so they can be combined with a bitwise or and tested one by one.
        /// </summary>
        public const byte MSGTYPE_STATUS = 0x80;
        public const byte MSGTYPE_EXTENDED = 2;
        public const byte MSGTYPE_RTR = 1;
    }
    #endregion
    #region eCRC
    public enum eCRC : byte
    {
        crcAcknowledge_NoError = 0x00,
        crcParaOutOfRange = 0x32,
        crcFlashBusy = 0x33,
        crcCannotWrite = 0x34,
        crcDeviceBusy = 0xA5
    }
    #endregion eCRC
}
