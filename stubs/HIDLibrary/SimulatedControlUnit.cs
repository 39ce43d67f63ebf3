// Stands in for the control unit behind the USB HID link (no real device exists here): a simulated CCP slave.
// Its memory is sparse, loaded from an Intel-HEX file (records 00, 01, 02, 04; bytes not in the file read 0),
// and it answers the CCP commands the program sends from and into that memory. Its flash is the memory the
// file holds: CLEAR_MEMORY and PROGRAM elsewhere are refused as out of range. Packets as the program builds
// them, multi-byte values little-endian:
//   command  [CMD][CTR][p0 ...]
//   reply    [0xFF][ERR][CTR][d0 ...]      ERR 0x00 ok, 0x30 unknown command, 0x32 parameter out of range
//   DAQ      [ODT#][element bytes ...]     the elements of the ODT packed in element order
// ACTION_SERVICE 3,3 (reset) gets no reply: the unit ignores everything for ResetTime_ms and forgets its DAQ lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace HIDLibrary
{
    internal class SimulatedControlUnit
    {
        private const byte PID_CRM = 0xFF;
        private const byte ERR_OK = 0x00;
        private const byte ERR_UNKNOWN_COMMAND = 0x30;
        private const byte ERR_OUT_OF_RANGE = 0x32;
        private const int NO_REPLY = -1;

        private const int OdtCount = 64;
        private const int ResetTime_ms = 20;
        private const int ChunkBits = 12;
        private const int ChunkSize = 1 << ChunkBits;

        private class DaqElement
        {
            public uint Address;
            public int Size;
        }

        private class DaqList
        {
            // key: ODT# * 256 + element#, so that the elements come in ODT and element order
            public SortedList<int, DaqElement> Elements = new SortedList<int, DaqElement>();
            public bool Running;
            public int LastOdt;
            public int Prescaler = 1;
            public int Ticks;
        }

        private readonly object mLock = new object();
        private readonly Dictionary<uint, byte[]> mMemory = new Dictionary<uint, byte[]>();
        // The address ranges [start, end) of the file's data records, contiguous ones joined
        private readonly List<KeyValuePair<uint, uint>> mFlash = new List<KeyValuePair<uint, uint>>();
        private readonly uint[] mMta = new uint[2];
        private readonly SortedDictionary<byte, DaqList> mDaqLists = new SortedDictionary<byte, DaqList>();
        private DaqList mDaqPtrList = null;
        private int mDaqPtr = -1;
        private int mResetEnd;
        private bool mResetting = false;

        public SimulatedControlUnit(string hexFile)
        {
            LoadIntelHex(hexFile);
        }

        /// <summary>
        /// Executes one command packet; returns the reply packet of replyLength bytes, or null for no reply.
        /// </summary>
        public byte[] Command(byte[] cro, int replyLength)
        {
            lock (mLock)
            {
                if (mResetting && unchecked(Environment.TickCount - mResetEnd) < 0)
                {
                    return null;
                }
                mResetting = false;
                byte[] dto = new byte[replyLength];
                int err = Execute(cro, dto);
                if (err == NO_REPLY)
                {
                    return null;
                }
                dto[0] = PID_CRM;
                dto[1] = (byte)err;
                dto[2] = cro.Length > 1 ? cro[1] : (byte)0;
                return dto;
            }
        }

        /// <summary>
        /// One DAQ period: the reports [ODT#][data] of reportLength bytes of every started list that is due.
        /// </summary>
        public List<byte[]> SampleDaq(int reportLength)
        {
            List<byte[]> reports = new List<byte[]>();
            lock (mLock)
            {
                foreach (DaqList list in mDaqLists.Values)
                {
                    if (!list.Running || (list.Ticks++ % list.Prescaler) != 0)
                    {
                        continue;
                    }
                    byte[][] odts = new byte[list.LastOdt + 1][];
                    int[] positions = new int[odts.Length];
                    for (int odt = 0; odt < odts.Length; odt++)
                    {
                        odts[odt] = new byte[reportLength];
                        odts[odt][0] = (byte)odt;
                        positions[odt] = 1;
                    }
                    foreach (KeyValuePair<int, DaqElement> pair in list.Elements)
                    {
                        int odt = pair.Key >> 8;
                        if (odt >= odts.Length)
                        {
                            continue;
                        }
                        int size = Math.Min(pair.Value.Size, reportLength - positions[odt]);
                        Read(pair.Value.Address, odts[odt], positions[odt], size);
                        positions[odt] += size;
                    }
                    reports.AddRange(odts);
                }
            }
            return reports;
        }

        // Returns the ERR code, or NO_REPLY
        private int Execute(byte[] cro, byte[] dto)
        {
            int room = dto.Length - 3;
            int size;
            DaqList list;
            switch (P(cro, -2))
            {
                // CONNECT succeeds for any station address in the packet. A CCP slave answers
                // CONNECT only when that address is its own.
                case 0x01: // CONNECT
                    return ERR_OK;
                case 0x07: // DISCONNECT: 0 temporary (DAQ goes on), 1 end of session
                    if (P(cro, 0) == 1)
                    {
                        mDaqLists.Clear();
                    }
                    return ERR_OK;
                case 0x02: // SET_MTA
                    if (P(cro, 0) > 1)
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    mMta[P(cro, 0)] = U32(cro, 2);
                    return ERR_OK;
                case 0x03: // DNLOAD
                case 0x18: // PROGRAM
                    size = P(cro, 0);
                    if (size > cro.Length - 3 || (P(cro, -2) == 0x18 && !IsFlash(mMta[0], (uint)size)))
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    Write(mMta[0], cro, 3, size);
                    mMta[0] += (uint)size;
                    return ERR_OK;
                case 0x23: // DNLOAD_6
                case 0x22: // PROGRAM_6
                    if (cro.Length < 8 || (P(cro, -2) == 0x22 && !IsFlash(mMta[0], 6)))
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    Write(mMta[0], cro, 2, 6);
                    mMta[0] += 6;
                    return ERR_OK;
                case 0x04: // UPLOAD
                    size = P(cro, 0);
                    if (size > room)
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    Read(mMta[0], dto, 3, size);
                    mMta[0] += (uint)size;
                    return ERR_OK;
                case 0x0F: // SHORT_UP
                    size = P(cro, 0);
                    if (size > room)
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    Read(U32(cro, 2), dto, 3, size);
                    return ERR_OK;
                case 0x0E: // BUILD_CHKSUM: byte sum as UInt32 in d0-3
                    uint sum = 0;
                    for (uint i = 0, n = U32(cro, 0); i < n; i++)
                    {
                        sum += ReadByte(mMta[0] + i);
                    }
                    BitConverter.GetBytes(sum).CopyTo(dto, 3);
                    return ERR_OK;
                case 0x10: // CLEAR_MEMORY: erase to 0xFF
                    if (!IsFlash(mMta[0], U32(cro, 0)))
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    for (uint i = 0, n = U32(cro, 0); i < n; i++)
                    {
                        WriteByte(mMta[0] + i, 0xFF);
                    }
                    return ERR_OK;
                case 0x19: // MOVE: size bytes from MTA0 to MTA1
                    if (U32(cro, 0) > int.MaxValue)
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    byte[] buffer = new byte[U32(cro, 0)];
                    Read(mMta[0], buffer, 0, buffer.Length);
                    Write(mMta[1], buffer, 0, buffer.Length);
                    return ERR_OK;
                // SELECT_CAL_PAGE and SET_S_STATUS only return ERR_OK here and change nothing. A
                // CCP slave switches to the calibration page at MTA0 on SELECT_CAL_PAGE and keeps
                // the session status sent with SET_S_STATUS.
                case 0x11: // SELECT_CAL_PAGE
                case 0x0C: // SET_S_STATUS
                    return ERR_OK;
                case 0x21: // ACTION_SERVICE: 1,1 bootloader mode, 2,2 normal mode, 3,3 reset
                    if (P(cro, 0) != P(cro, 1) || P(cro, 0) < 1 || P(cro, 0) > 3)
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    if (P(cro, 0) == 3)
                    {
                        mDaqLists.Clear();
                        mDaqPtrList = null;
                        mMta[0] = mMta[1] = 0;
                        mResetting = true;
                        mResetEnd = unchecked(Environment.TickCount + ResetTime_ms);
                        return NO_REPLY;
                    }
                    return ERR_OK;
                // Whatever the list number, the reply is fixed at 64 ODTs starting at PID 0. The
                // CAN identifier that CCP carries in p2-5 of GET_DAQ_SIZE is ignored.
                case 0x14: // GET_DAQ_SIZE: clears the list; d0 number of ODTs, d1 first PID
                    mDaqLists[P(cro, 0)] = new DaqList();
                    mDaqPtrList = null;
                    dto[3] = OdtCount;
                    dto[4] = 0;
                    return ERR_OK;
                case 0x15: // SET_DAQ_PTR
                    if (P(cro, 1) >= OdtCount)
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    mDaqPtrList = GetDaqList(P(cro, 0));
                    mDaqPtr = P(cro, 1) * 256 + P(cro, 2);
                    return ERR_OK;
                case 0x16: // WRITE_DAQ: into the element SET_DAQ_PTR chose
                    size = P(cro, 0);
                    if (mDaqPtrList == null || size < 1 || size > 0x7F)
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    DaqElement element = new DaqElement();
                    element.Address = U32(cro, 2);
                    element.Size = size;
                    mDaqPtrList.Elements[mDaqPtr] = element;
                    return ERR_OK;
                // The event channel in p3 is ignored. Every running list is sampled on each
                // SampleDaq call and thinned only by its prescaler, whereas CCP ties the list to
                // the event channel given here. Any mode other than 1 stops the list, so mode 2,
                // CCP's prepare-for-start, also stops it.
                case 0x06: // START_STOP: p0 mode (1 start), p1 list, p2 last ODT, p3 event channel, p4-5 prescaler
                    if (P(cro, 0) == 1 && P(cro, 2) >= OdtCount)
                    {
                        return ERR_OUT_OF_RANGE;
                    }
                    list = GetDaqList(P(cro, 1));
                    list.Running = (P(cro, 0) == 1);
                    list.LastOdt = P(cro, 2);
                    list.Prescaler = Math.Max(1, P(cro, 4) | (P(cro, 5) << 8));
                    list.Ticks = 0;
                    return ERR_OK;
                default:
                    return ERR_UNKNOWN_COMMAND;
            }
        }

        private DaqList GetDaqList(byte number)
        {
            DaqList list;
            if (!mDaqLists.TryGetValue(number, out list))
            {
                list = new DaqList();
                mDaqLists.Add(number, list);
            }
            return list;
        }

        // Parameter byte p (the command byte is P(cro, -2)); 0 past the end of the packet
        private static byte P(byte[] cro, int p)
        {
            return (p + 2 < cro.Length) ? cro[p + 2] : (byte)0;
        }

        private static uint U32(byte[] cro, int p)
        {
            return (uint)(P(cro, p) | (P(cro, p + 1) << 8) | (P(cro, p + 2) << 16) | (P(cro, p + 3) << 24));
        }

        private bool IsFlash(uint address, uint size)
        {
            foreach (KeyValuePair<uint, uint> range in mFlash)
            {
                if (address >= range.Key && (ulong)address + size <= range.Value)
                {
                    return true;
                }
            }
            return false;
        }

        private byte ReadByte(uint address)
        {
            byte[] chunk;
            return mMemory.TryGetValue(address >> ChunkBits, out chunk) ? chunk[address & (ChunkSize - 1)] : (byte)0;
        }

        private void WriteByte(uint address, byte value)
        {
            byte[] chunk;
            if (!mMemory.TryGetValue(address >> ChunkBits, out chunk))
            {
                chunk = new byte[ChunkSize];
                mMemory.Add(address >> ChunkBits, chunk);
            }
            chunk[address & (ChunkSize - 1)] = value;
        }

        private void Read(uint address, byte[] data, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                data[offset + i] = ReadByte(unchecked(address + (uint)i));
            }
        }

        private void Write(uint address, byte[] data, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                WriteByte(unchecked(address + (uint)i), data[offset + i]);
            }
        }

        private void LoadIntelHex(string path)
        {
            uint baseAddress = 0;
            int lineNumber = 0;
            foreach (string text in File.ReadLines(path))
            {
                lineNumber++;
                string line = text.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line[0] != ':' || line.Length < 11 || (line.Length % 2) != 1)
                {
                    throw new FormatException(String.Format("{0}({1}): not an Intel-HEX record", path, lineNumber));
                }
                byte[] record = new byte[(line.Length - 1) / 2];
                byte check = 0;
                for (int i = 0; i < record.Length; i++)
                {
                    record[i] = Byte.Parse(line.Substring(1 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    check += record[i];
                }
                if (check != 0 || record.Length != record[0] + 5)
                {
                    throw new FormatException(String.Format("{0}({1}): bad length or checksum", path, lineNumber));
                }
                if ((record[3] == 0x02 || record[3] == 0x04) && record[0] != 2)
                {
                    throw new FormatException(String.Format("{0}({1}): bad address record", path, lineNumber));
                }
                uint offset = (uint)((record[1] << 8) | record[2]);
                switch (record[3])
                {
                    case 0x00: // data
                        Write(baseAddress + offset, record, 4, record[0]);
                        uint start = baseAddress + offset;
                        int last = mFlash.Count - 1;
                        if (last >= 0 && mFlash[last].Value == start)
                        {
                            mFlash[last] = new KeyValuePair<uint, uint>(mFlash[last].Key, start + record[0]);
                        }
                        else
                        {
                            mFlash.Add(new KeyValuePair<uint, uint>(start, start + record[0]));
                        }
                        break;
                    case 0x01: // end of file
                        return;
                    case 0x02: // extended segment address
                        baseAddress = (uint)((record[4] << 8) | record[5]) << 4;
                        break;
                    case 0x04: // extended linear address
                        baseAddress = (uint)((record[4] << 8) | record[5]) << 16;
                        break;
                }
            }
        }
    }
}
