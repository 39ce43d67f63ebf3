/*
 * Mirrors PCAN-Basic types for interop: a CAN message with a one-byte type and a fixed eight-byte
 * payload, a receive timestamp, and enums for bit rate, hardware, device, mode and message type.
 * The timestamp splits time into millis, a count of millis wrap-arounds, and micros, so the full
 * time is millis + millis_overflow * 2^32 ms plus micros µs. For example, millis 5, overflow 1 and
 * micros 250 give 4294967301 ms and 250 µs. The EXTENDED bit in MSGTYPE decides whether ID holds
 * an 11-bit or a 29-bit identifier.
 */
using System;
using System.Runtime.InteropServices;

namespace Peak.Can.Basic
{
    /// <summary>
    /// Represents a PCAN-Basic Message
    /// </summary>
    public struct TPCANMsg
    {
        /// <summary>
        /// 11/29-bit message identifier
        /// </summary>
        public uint ID;
        /// <summary>
        /// Type of the message
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public TPCANMessageType MSGTYPE;
        /// <summary>
        /// Data Length Code of the message (0..8)
        /// </summary>
        public byte LEN;
        /// <summary>
        /// Data of the message (DATA[0]..DATA[7])
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
        public byte[] DATA;
    }

    /// <summary>
    /// Represents a timestamp of a received PCAN-Basic CAN Message
    /// </summary>
    public struct TPCANTimestamp
    {
        /// <summary>
        /// Base-value: milliseconds: 0.. 2^32-1
        /// </summary>
        public uint millis;
        /// <summary>
        /// Roll-around counter of the timestamp field in a CAN message.
        /// </summary>
        public ushort millis_overflow;
        /// <summary>
        /// Microseconds: 0..999
        /// </summary>
        public ushort micros;
    }

    /// <summary>
    /// Represents the PCAN-Basic Bitrates
    /// </summary>
    public enum TPCANBaudrate : ushort
    {
        /// <summary>
        /// These codes are not the bit rate itself and do not grow with it: 1M is 0x14 but 250K is
        /// 0x11C. Choose a rate by member name, never by comparing numbers.
        /// </summary>
        PCAN_BAUD_1M = 0x14,   // 1 MBit/s
        PCAN_BAUD_500K = 0x1C,  // 500 kBit/s
        PCAN_BAUD_250K = 0x11C, // 250 kBit/s
        PCAN_BAUD_125K = 0x31C, // 125 kBit/s
        PCAN_BAUD_100K = 0x432F,// 100 kBit/s
        PCAN_BAUD_50K = 0x472F, // 50 kBit/s
        PCAN_BAUD_20K = 0x532F, // 20 kBit/s
        PCAN_BAUD_10K = 0x672F, // 10 kBit/s
        PCAN_BAUD_5K = 0x7F7F  // 5 kBit/s
    }

    /// <summary>
    /// Represents the PCAN-Basic Hardware Type
    /// </summary>
    public enum TPCANType : byte
    {
        /// <summary>
        /// The values are not in numeric order (ISA_PHYTEC 0x04 follows ISA_SJA 0x09), so do not
        /// loop over them by numeric range.
        /// </summary>
        PCAN_TYPE_PLUGNPLAY = 0x00, // PCAN-PCI/PCI-e or PCAN-USB device: Plug and play device
        PCAN_TYPE_ISA = 0x01, // PCAN-ISA II device: Single channel
        PCAN_TYPE_ISA_SJA = 0x09, // PCAN-ISA-SJA device: SJA 1000 controller in 11 Bit filtermode
        PCAN_TYPE_ISA_PHYTEC = 0x04,  // PCAN-ISA Phytec device: NXP 82C200, fixed in 11 Bit filtermode
        PCAN_TYPE_DNG = 0x02, // PCAN-Dongle device: Single channel
        PCAN_TYPE_DNG_EPP = 0x03, // PCAN-Dongle-EPP device: NXP 82C200, fixed in 11 Bit filtermode
        PCAN_TYPE_DNG_SJA = 0x05, // PCAN-Dongle-SJA-EPP device: SJA 1000 controller
        PCAN_TYPE_DNG_SJA_EPP = 0x06  // PCAN-Dongle-SJA-EPP device: SJA 1000 controller in 11 Bit filtermode
    }

    /// <summary>
    /// Byte-sized device codes run from 0x00 to 0x06 with no gaps, and PCAN_NONE at zero is the
    /// default value.
    /// </summary>
    public enum TPCANDevice : byte
    {
        /// <summary>
        /// Undefined, unknown or not selected PCAN device value
        /// </summary>
        PCAN_NONE = 0x00,
        /// <summary>
        /// PCAN Non-Plug&Play devices. NOT USED WITHIN PCAN-Basic API
        /// </summary>
        PCAN_PEAKCAN = 0x01,
        /// <summary>
        /// PCAN-ISA interface, channel 1
        /// </summary>
        PCAN_ISA = 0x02,
        /// <summary>
        /// PCAN-Dongle/LPT interface, channel 1
        /// </summary>
        PCAN_DNG = 0x03,
        /// <summary>
        /// PCAN-PCI interface, channel 1
        /// </summary>
        PCAN_PCI = 0x04,
        /// <summary>
        /// PCAN-USB interface, channel 1
        /// </summary>
        PCAN_USB = 0x05,
        /// <summary>
        /// PCAN-PC Card interface, channel 1
        /// </summary>
        PCAN_PCC = 0x06
    }

    /// <summary>
    /// Represents the PCAN-Basic Mode
    /// </summary>
    public enum TPCANMode : byte
    {
        /// <summary>
        /// The mode codes equal the matching message type values: STANDARD is 0x00 and EXTENDED is
        /// 0x02.
        /// </summary>
        PCAN_MODE_STANDARD = 0x00,
        PCAN_MODE_EXTENDED = 0x02
    }

    /// <summary>
    /// Represents the message type
    /// </summary>
    [Flags]
    public enum TPCANMessageType : byte
    {
        /// <summary>
        /// STANDARD is zero, so a standard frame is one with no other bits set, and
        /// HasFlag(PCAN_MESSAGE_STANDARD) is always true. Bits combine with OR; for example, an
        /// extended remote frame is 0x02 | 0x01 = 0x03.
        /// </summary>
        PCAN_MESSAGE_STANDARD = 0x00,
        PCAN_MESSAGE_RTR = 0x01,
        PCAN_MESSAGE_EXTENDED = 0x02,
        PCAN_MESSAGE_STATUS = 0x80
    }
}
