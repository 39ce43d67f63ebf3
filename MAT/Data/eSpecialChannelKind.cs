/*
 * Lists the special channel kinds as 16-bit codes, split into two numbered blocks.
 */
using MAT.Document;
using Common;
using MAT.COM;
using Common.A2L;
using MAT.Comm;
using MAT.GuiLayer;
using Common.Framework;

namespace MAT.Data
{
    public enum eSpecialChannelKind : ushort
    {
        DATA = 0x0000,
        CON = 0x0001,
        DIST = 0x0002,
        LAP = 0x0003,
        R_INC = 0x0004,
        TIME2 = 0x0005,
        CLOCK3 = 0x0006,
        CLOCK4 = 0x0007,
        SPEED = 0x0008,
        /// <summary>
        /// From here on the values start a separate block at 0xFF00 instead of continuing 0x0009.
        /// The high byte alone tells the two groups apart.
        /// </summary>
        XTIME = 0xFF00,
        XDIST = 0xFF01,
        MUX = 0xFF02,
        LAPTRIG = 0xFF03,
        XSAMPLES = 0xFF04,
        MUXBITS = 0xFF05,
        SEGTRIG = 0xFF06,
        GPSX = 0xFF07,
        GPSY = 0xFF08,
        GPSH = 0xFF09,
        GPSLongitude = 0xFF0A,
        GPSLatitude = 0xFF0B,
        GPSHeight = 0xFF0C,
        XDIST2 = 0xFF0D
    }
}
