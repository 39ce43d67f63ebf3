using System;

namespace MAT.Comm.LevelX
{
	#region internal const
    internal static class Const
    {
        public const byte LX_GID_Driver = 0;
        public const byte LX_GID_DirectAccess = 1;
        public const byte LX_GID_Glob = 2;
        public const byte LX_GID_CanL2 = 3;

	    //OIDs of LX_GID_Driver.
        public const byte LX_OID_DriverOpenReq = (byte)2;
        public const byte LX_OID_DriverOpenConf = (byte)3;
        public const byte LX_OID_DriverCloseReq = (byte)4;
        public const byte LX_OID_DriverGetInterfaceInfoReq = (byte)6;
        public const byte LX_OID_DriverGetInterfaceInfoConf = (byte)7;

        //OIDs of LX_GID_DirectAccess.
        public const byte LX_OID_DirectAccessReadReq = (byte)2;
        public const byte LX_OID_DirectAccessReadConf = (byte)3;
        public const byte LX_OID_DirectAccessWriteReq = (byte)4;
        public const byte LX_OID_DirectAccessWriteConf = (byte)5;

        //OIDs of LX_GID_Glob.
        public const byte LX_OID_GlobGetDeviceInfoReq = (byte)2;
        public const byte LX_OID_GlobGetDeviceInfoConf = (byte)3;
        public const byte LX_OID_GlobTestGroupIdReq = (byte)4;
        public const byte LX_OID_GlobTestGroupIdConf = (byte)5;
        public const byte LX_OID_GlobTestObjectIdReq = (byte)6;
        public const byte LX_OID_GlobTestObjectIdConf = (byte)7;
        public const byte LX_OID_GlobMcReadReq = (byte)8;
        public const byte LX_OID_GlobMcReadConf = (byte)9;
        public const byte LX_OID_GlobMcWriteReq = (byte)10;
        public const byte LX_OID_GlobObjectBufferOverFlowInd = (byte)13;
        public const byte LX_OID_GlobGeneralErrorInd = (byte)255;//0xFF


        //OIDs of LX_GID_CanL2.
        public const byte LX_OID_CanL2GetChannelInfoReq = (byte)2;
        public const byte LX_OID_CanL2GetChannelInfoConf = (byte)3;

        public const byte LX_OID_CanL2SetupReq = (byte)4;
        public const byte LX_OID_CanL2SetupConf = (byte)5;

        public const byte LX_OID_CanL2SetMaskAndCodeReq = (byte)6;
        public const byte LX_OID_CanL2SetMaskAndCodeConf = (byte)7;

        public const byte LX_OID_CanL2BusOnReq = (byte)8;
        public const byte LX_OID_CanL2BusOffReq = (byte)10;

        public const byte LX_OID_CanL2ChipStatusChangedInd = (byte)13;
        public const byte LX_OID_CanL2ChipStatusChangedTimeStampInd = (byte)15;

        public const byte LX_OID_CanL2ReadErrorCounterReq = (byte)16;
        public const byte LX_OID_CanL2ReadErrorCounterConf = (byte)17;
        public const byte LX_OID_CanL2ChipReceiverOverFlowInd = (byte)19;

        public const byte LX_OID_CanL2TxObjectReq = (byte)20;
        public const byte LX_OID_CanL2TxObjectConf = (byte)21;
        public const byte LX_OID_CanL2TxObjectTimeStampConf = (byte)23;

        public const byte LX_OID_CanL2RxObjectInd = (byte)25;
        public const byte LX_OID_CanL2RxObjectTimeStampInd = (byte)27;
    }
	#endregion internal const
    #region eLX_ERR
    enum eLX_ERR : int
    {
        CAN_ERR_OK = 0x00000000,      // no error, all OK 
        CAN_ERR_XMTFULL = 0x00000001,      // transmit buffer full 
        CAN_ERR_OVERRUN = 0x00000002,      // CAN data overrun 
        CAN_ERR_BUSLIGHT = 0x00000004,      // Light error (97% bus bandwidth) 
        CAN_ERR_BUSHEAVY = 0x00000008,      // Heavy Error (96% bus bandwidth) 
        CAN_ERR_BUSOFF = 0x00000010,      // no CAN controller driving on the bus 
        CAN_ERR_QRCVEMPTY = 0x00000020,      // in ReceiveMsg: no message available 
        CAN_ERR_QOVERRUN = 0x00000040,      // Software receive buffer overrun 
        CAN_ERR_QXMTFULL = 0x00000080,      // in TransmitMsg: Transmit buffer full 
        CAN_ERR_REGTEST = 0x00000100,      // Register test failed 
        CAN_ERR_NOVXD = 0x00000200,      // can't find windows VxD
        CCP_ERR_Protokoll = 0x00000400,
        CAN_ERR_RESOURCE = 0x00002000,      // Can't get resource    
        CAN_ERR_ILLPARAMTYPE = 0x00004000,      // Invalid parameter    
        CAN_ERR_ILLPARAMVAL = 0x00008000,      // Invalid parameter value    
        CAN_ERRMASK_ILLHANDLE = 0x00001C00,      // wrong Handle (Net, HW or Client)

        CAN_ERR_ANYBUSERR = (CAN_ERR_BUSLIGHT | CAN_ERR_BUSHEAVY | CAN_ERR_BUSOFF),
        LXERR_OK = 0x00000000,    // no error, all OK 

        // Generic DriverLevelX errors.
        LXERR_RD_NO_OBJ_AVAILABLE = 0x00010001,// ReadObject没有可用的对象
        LXERR_WR_BUFFER_FULL = 0x00010002,    // Write buffer is full.
        LXERR_SET_EVENT = 0x00010003,    // Couldn't set notification event.
        LXERR_CHANNEL_OPEN = 0x00010004,    // Channel is open. Can't do e.g. driver setup at runtime.
        LXERR_BOARDNUMBER = 0x00010005,    // Up to 255 boards can be registered. Board number out of range.
        LXERR_ILLEGALOBJECT = 0x00010006,    // DLX_RegisterObject -> Object is using an unknown service id (see DLX_GetObjectResult).

        // DriverLevelX OPEN errors.
        LXERR_OPEN_ERROR = 0x00020000,

        // DriverLevelX PC_HARDWARE specific errors.
        LXERR_REQUEST_TIMEOUT = 0x00020001,    // ReqeustObject -> hardware is not answering a requested service.
    }
	#endregion eLX_ERR 
}
