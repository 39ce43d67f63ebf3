/*
 * Reads an Intel HEX style text stream record by record and copies its data into MemoryPage
 * objects built from A2L memory layouts. Each line is split into count, address, type, data and
 * checksum, checked, and then dispatched by record type. Extended address records set a base that
 * is added to every later data address. A data record goes into the page that covers its address,
 * searched in this order: the cached active page, then pages already made, then a new page from a
 * matching layout. Records that fit no page are grouped into runs and logged, while the first
 * malformed line aborts the load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.A2L;

namespace Common.A2L
{
  public static class H86File
  {
    public class H86FileException : Exception
    {
      /// <summary>
      /// ErrorCode tells which check failed; InvalidFormat also wraps unexpected exceptions such as
      /// a failed hex parse.
      /// </summary>
      public readonly eErrorCode ErrorCode;
      public H86FileException(eErrorCode errorCode, Exception innerException) : base("", innerException)
      {
        ErrorCode = errorCode;
      }
      public enum eErrorCode
      {
        None = 0,
        InvalidLine = 1,
        InvalidCommand = 2,
        InvalidChecksum = 3,
        InvalidFormat = 4,
        InvalidAddress = 5,
      }
    }

    static int ParseHex(string text)
    {
      return int.Parse(text, System.Globalization.NumberStyles.HexNumber);
    }

    /// <summary>
    /// Creates memory buffer from an H86-File (wrapper for Load() without memoryTypes)
    /// A2L MemorySegments will be replaced by A2L MemoryLayouts
    /// </summary>
    /// <param name="fileStream">FileStream to H86File</param>
    /// <param name="a2LModule">A2LModule for 'Compatibility Checking'</param>
    public static MemoryPage[] Load(Stream fileStream, A2LModule a2LModule)
    {
      // Passing false limits loading to layouts of type PRG_CODE.
      return Load(fileStream, a2LModule, false);
    }

    /// <summary>
    /// Creates MemoryPages from an H86-File (self-allocating)
    /// Requries A2L-Memory layouts.
    /// </summary>
    /// <param name="fileStream">FileStream to H86File</param>
    /// <param name="a2LModule">A2LInterface to look into MemoryLayouts</param>
    /// <param name="allMemoryTypes">Read other sections (Data, EEPROM, etc) then Code</param>
    public static MemoryPage[] Load(Stream fileStream, A2LModule a2LModule, bool allMemoryTypes)
    {
      byte[] data = new byte[16];
      int address, extendedAddress = 0;
      bool fileEnds = false;
      System.Globalization.NumberStyles hex = System.Globalization.NumberStyles.HexNumber;
      StreamReader streamReader = new StreamReader(fileStream);

      // With no memory layouts, the module's memory segments are turned into layouts and added to
      // the module itself. The change therefore outlasts this call, and a second load finds the
      // layouts already present.
      if (a2LModule.ModPar.MemoryLayouts.Count == 0)
      {
        // Convert Memory Segemnts
        foreach(A2LMemorySegment segment in a2LModule.ModPar.MemorySegments)
        {
          A2LMemoryLayout mapping = new A2LMemoryLayout();
          // A segment's CODE and DATA are a layout's PRG_CODE and PRG_DATA.
          mapping.PrgType = segment.PrgType == eA2LPrgType.CODE ? eA2LPrgType.PRG_CODE :
            segment.PrgType == eA2LPrgType.DATA ? eA2LPrgType.PRG_DATA : segment.PrgType;
          mapping.Address = segment.Address;
          mapping.Size = segment.Size;
          for (int j = 0; j < segment.Offsets.Length; j++)
            mapping.Offset[j] = segment.Offsets[j];
          a2LModule.ModPar.MemoryLayouts.Add(mapping);

        }
      }
      MemoryPage activeBuffer = null;
      List<MemoryPage> memoryBuffers = new List<MemoryPage>(a2LModule.ModPar.MemoryLayouts.Count);
      // These four values track one run of data records that fit no page. A start line of 0 means
      // no run is open, which works because lines are numbered from 1.
      int addressNotMapStart = 0;
      int addressNotMapEnd = 0;
      int addressNotMapStartLine = 0, addressNotMapEndLine = 0;
      bool errorCounted = false;
      bool errorOccured = false;

      using (streamReader)
      {
        try
        {
          int lineNum = 0;
          while (!fileEnds && !streamReader.EndOfStream)
          {
            try
            {
              string line = streamReader.ReadLine();
              lineNum++;
              if (string.IsNullOrEmpty(line))
                continue;
              if (line[0] != ':')
              {
                DiagnosticLog.LogLine(string.Format("H86-File Line #{0}: Lines have to start with ':'", lineNum));
                throw new H86FileException(H86FileException.eErrorCode.InvalidLine, null);
              }
              byte checkSum = 0;
              // Fields are fixed-width hex after the colon: the count at 1, the address at 3, the
              // type at 7, the data from 9 and the checksum last. The running sum adds every byte
              // except the checksum.
              int numBytes = int.Parse(line.Substring(1, 2), hex); //1*2 Byte ·hex+: = Data[nn] ­Anzahl
              checkSum += (byte)numBytes;

              int addressOffset = int.Parse(line.Substring(3, 4), hex);
              address = extendedAddress + addressOffset; // 3+4*2 Byte  hex = Data[0+nn]...[1+nn]
              checkSum += (byte)(addressOffset >> 8);
              checkSum += (byte)addressOffset;

              int recordType = int.Parse(line.Substring(7, 2), hex); // 7+2*2  hex = Data[2+nn]
              checkSum += (byte)recordType;

              // Data[3+nn]...[2+nn+nn] ist oben enthalten
              byte expectedChecksum = 0;
              // The checksum position depends on the count, so on a short line this Substring can
              // run past the end before the length check. That error is caught below and reported
              // as InvalidFormat.
              expectedChecksum = byte.Parse(line.Substring(9 + numBytes * 2, 2), hex); // Data[3+nn+nn]...[4+nn+nn] enthalten

              // A line holds 11 fixed characters plus two per data byte, so 16 data bytes give 43.
              if (line.Length != 11 + numBytes * 2)
              {
                DiagnosticLog.LogLine(string.Format("H86-File Line #{0}: Length of line corrupt (Line.Length != 11 + numBytes * 2)", lineNum));
                throw new H86FileException(H86FileException.eErrorCode.InvalidFormat, null);
              }

              // in Data ablegen
              if (numBytes > data.Length)
                Array.Resize(ref data, numBytes);
              for (int j = 0; j < numBytes; j++)
              {
                data[j] = byte.Parse(line.Substring(9 + j * 2, 2), hex);
                checkSum += data[j];
              }

              // The expected byte is the two's complement of the low byte of the sum. For a sum of
              // 0x3C, 0x3C ^ 0xFF is 0xC3, and adding one gives 0xC4.
              if ((byte)((checkSum ^ 0xFF) + 1) != expectedChecksum)
              {
                DiagnosticLog.LogLine(string.Format("H86-File Line #{0}: Checksum incorrect", lineNum));
                throw new H86FileException(H86FileException.eErrorCode.InvalidChecksum, null);
              }

              switch (recordType)
              {
                case 0:
                  // The page used by the previous record is tried first, so a series of records
                  // into the same page skips the search.
                  if ((activeBuffer == null) || !activeBuffer.IsValidAddress(address, numBytes))
                  {
                    // Activate or create MemoryPage
                    activeBuffer = null;
                    foreach (MemoryPage mem in memoryBuffers)
                    {
                      if (mem.IsValidAddress(address, numBytes))
                      {
                        activeBuffer = mem;
                        break;
                      }
                    }
                    if (activeBuffer == null)
                    {
                      foreach (A2LMemoryLayout mapping in a2LModule.ModPar.MemoryLayouts)
                      {
                        if (mapping.IsValidAddress(address, numBytes))
                        {
                          // Without allMemoryTypes, a layout that covers the address but is not
                          // PRG_CODE is passed over.
                          if (allMemoryTypes || (mapping.PrgType == eA2LPrgType.PRG_CODE))
                          {
                            activeBuffer = new MemoryPage(mapping);
                            memoryBuffers.Add(activeBuffer);
                            break;
                          }
                        }
                      }
                    }

                    // An unmapped record is not an error: the run's range is widened and the
                    // record is dropped.
                    if (activeBuffer == null)
                    {
                      // Check contiguous region
                      if (addressNotMapStartLine == 0)
                      {
                        addressNotMapStartLine = lineNum;
                        addressNotMapStart = address;
                      }
                      addressNotMapEndLine = lineNum;
                      addressNotMapEnd = address + numBytes;
                      continue;
                    }
                    else
                    {
                      // The first mapped record after an unmapped run logs that run once and then
                      // resets it.
                      if (addressNotMapStartLine != 0)
                      {
                        errorCounted = true;
                        DiagnosticLog.LogLine(string.Format("H86-File Lines #{0}-#{1}: No MEMORY_SEGMENT for 0x{2:X} .. 0x{3:X}", addressNotMapStartLine, addressNotMapEndLine, addressNotMapStart, addressNotMapEnd));
                        addressNotMapStartLine = 0;
                        addressNotMapEndLine = 0;
                        addressNotMapEnd = 0;
                        addressNotMapStart = 0;
                      }
                    }
                  }
                  // The index into the page is the address minus the page's DeviceAddress, so
                  // address 0x8010 in a page at 0x8000 lands at index 0x10.
                  Array.Copy(data, 0, activeBuffer.Data, address - activeBuffer.DeviceAddress, numBytes);
                  break;

                case 1:
                  fileEnds = true;
                  break;

                case 2:
                  if (numBytes != 2)
                  {
                    DiagnosticLog.LogLine(string.Format("H86-File Line #{0}: 'Extended Segment Address Record' requires 2 data bytes.", lineNum));
                    throw new H86FileException(H86FileException.eErrorCode.InvalidFormat, null);
                  }
                  // Extended segment address: the 16-bit value times 16, so the bytes 0x12 0x34
                  // give a base of 0x12340.
                  extendedAddress = (data[0] << 12) | (data[1] << 4);
                  break;

                case 3:
                case 5:
                  break;

                case 4:
                  if (numBytes != 2)
                  {
                    DiagnosticLog.LogLine(string.Format("H86-File Line #{0}: 'Extended Linear Address Record' requires 2 data bytes.", lineNum));
                    throw new H86FileException(H86FileException.eErrorCode.InvalidFormat, null);
                  }
                  // Extended linear address: the two bytes form the upper 16 address bits, so 0x00
                  // 0x08 give a base of 0x80000.
                  extendedAddress = (data[0] << 24) | (data[1] << 16);
                  break;

                default:
                  DiagnosticLog.LogLine(string.Format("H86-File Line #{0}: Unknown Record Type #{1:00}", lineNum, recordType));
                  throw new H86FileException(H86FileException.eErrorCode.InvalidCommand, null);

              }
            }
            catch (Exception ex)
            {
              // Any failure stops the whole load: an H86FileException passes on unchanged, and
              // other exceptions are wrapped as InvalidFormat.
              errorOccured = true;
              LogEntry.Create(LogEntry.eLogKind.Error, LogEntry.ePriority.Normal, "H86-File", "H86-File couldn't be loaded. For detailed information see LogFiles folder");
              if (ex is H86FileException)
                throw;
              throw new H86FileException(H86FileException.eErrorCode.InvalidFormat, ex);
            }
          }
        }
        finally
        {
          streamReader.Dispose();
          // A run still open at the end is logged here, even when loading failed.
          if (addressNotMapStartLine != 0)
          {
            errorCounted = true;
            DiagnosticLog.LogLine(string.Format("H86-File Lines #{0}-#{1}: No MEMORY_SEGMENT for 0x{2:X} .. 0x{3:X}", addressNotMapStartLine, addressNotMapEndLine, addressNotMapStart, addressNotMapEnd));
          }
          // The warning entry is created only when unmapped data was logged and no line failed.
          if(errorCounted && !errorOccured)
            LogEntry.Create(LogEntry.eLogKind.Warning, LogEntry.ePriority.Normal, "H86-File", "Loading the H86-File succeeded with warnings. For detailed information see LogFiles folder");          
        }
        // Pages are returned in the order they were first created.
        return memoryBuffers.ToArray();
      }
    }
  }
}
