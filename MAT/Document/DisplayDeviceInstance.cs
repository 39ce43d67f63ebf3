/*
 * Keeps a device's display model and turns its messages, pages and their elements into ten byte
 * tables, then writes each table into the controller memory that a named A2L label points to.
 * WriteConfiguration drives the whole path. It writes messages first and then pages, each followed
 * by its elements and a jump-table record. Every page's data-label tables start from a copy of the
 * tables built up across all messages. Any label lookup failure sets a static error flag, and that
 * flag stops the memory download and the text dump. Firmware must be a DisplayFirmware, and
 * Display must be set, before calling it.
 */
namespace MAT.Document
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;
    using Common;
    using Common.A2L;
    using Common.Controls;
    using Common.Framework;
    using Common.Framework.CommandStack;
    using Common.Framework.Document;
    using Common.Framework.ImportExport;
    using System.IO.Ports;
    using System.Runtime.InteropServices;
    using global::App;
    using System.Windows.Forms;

    /// <summary>
    /// Document node that owns one Display. Paste and search requests for that display go through
    /// this node. It also serializes the display into the firmware's table layout.
    /// </summary>
    public class DisplayDeviceInstance : DeviceInstance
    {
        /// <summary>
        /// Backing field for Display. OnCreate fills it when nothing was deserialized, and
        /// DisplayName reads through it, so it is expected to be non-null after creation.
        /// </summary>
        private Display mDisplay;
        /// <summary>
        /// Static, so it is shared by every instance. WriteConfiguration clears it first, and any
        /// nested writer sets it on a failed label lookup. It is checked once, after all tables are
        /// built, to decide whether anything is downloaded.
        /// </summary>
        private static bool m_bWriteConfigurationError; 



        /// <summary>
        /// A default display is created only when none was deserialized. It is assigned through the
        /// Display property, so it gets its parent link and an undo frame like any other
        /// assignment.
        /// </summary>
        protected override void OnCreate()
        {
            if (mDisplay == null)
            {
                Display = new Display { Name = "<Display>" };
            }

            base.OnCreate();
        }

        /// <summary>
        /// The base search runs first, then the display tree is added to the results, so display
        /// elements can be found from this device.
        /// </summary>
        protected override void SearchFor(Common.Framework.Document.ISearch results)
        {
            base.SearchFor(results);
            results.SearchFor(Display);
        }

        /// <summary>
        /// Null when the base firmware is not a DisplayFirmware. WriteConfiguration and PutBytes
        /// dereference it without a check.
        /// </summary>
        [XmlIgnore]
        public DisplayFirmware Firmware
        {
            get
            {
                return base.Firmware as DisplayFirmware;
            }
        }

        /// <summary>
        /// Proxy for the display's own name. Both accessors need mDisplay to be non-null.
        /// </summary>
        [XmlIgnore, Category("Common"), RuntimeProperty]
        public string DisplayName
        {
            get
            {
                return mDisplay.Name;
            }

            set
            {
                // Assigning the current name creates no undo frame and raises no notification.
                if (mDisplay.Name == value)
                    return;

                // The frame takes the old name before the change, so undoing restores it.
                using (CreateCommandStackFrame("DisplayName", mDisplay.Name, "TODO:Text"))
                {
                    mDisplay.Name = value;
                    OnPropertyChanged("DisplayName", mDisplay.Name);
                }
            }
        }

        [XmlElement]
        [ImportFromFile(typeof(DisplayPage))]
        public Display Display
        {
            get { return mDisplay; }

            set
            {
                // Assigning the same display returns before an undo frame is opened.
                if (mDisplay == value)
                    return;

                using (CreateCommandStackFrame("Display", mDisplay, "TODO:Text"))
                {
                    // The replaced display is kept by the undo frame, so it is not disposed
                    Display oldDisplay = mDisplay;
                    mDisplay = value;
                    // The new display is parented before the notifications fire, so listeners
                    // already see it attached. The old one is detached only after the
                    // notifications.
                    if (null != mDisplay) mDisplay.Parent = this;
                    OnPropertyChanged("Display", mDisplay);
                    // DisplayName is derived from the display, so it is re-announced whenever the
                    // display is replaced.
                    OnPropertyChanged("DisplayName", DisplayName);
                    if (null != oldDisplay) oldDisplay.Parent = null;
                }
            }
        }

        /// <summary>
        /// Any Display or Display subclass can be pasted here. Other types are left to the base
        /// rules.
        /// </summary>
        public override bool CanPaste(Type pasteType)
        {
            if (typeof(Display).IsAssignableFrom(pasteType))
                return true;

            return base.CanPaste(pasteType);
        }

        /// <summary>
        /// A pasted display replaces the whole current one through the property, so the replacement
        /// is undoable.
        /// </summary>
        public override bool Paste(object pasteObject)
        {
            if (pasteObject is Display)
            {
                Display = pasteObject as Display;
                return true;
            }

            return base.Paste(pasteObject);
        }

        /// <summary>
        /// Memory buffer with helpers that write little-endian integers and convert pixel
        /// rectangles into grid cells.
        /// </summary>
        class DisplayStream : MemoryStream
        {
            private Size mGridSize;

            public DisplayStream(Size gridSize)
            {
                mGridSize = gridSize;
            }

            /// <summary>
            /// Each coordinate is divided by the grid cell size and cut to a byte. Example: with an
            /// 8x8 grid, a rectangle at 16,24 that is 32 wide and 16 high writes 2, 3, 6, 5. A cell
            /// count above 255 wraps in the byte cast, and a zero grid dimension throws
            /// DivideByZeroException.
            /// </summary>
            public void WriteBounds(Rectangle rect)
            {
                WriteByte((byte)(rect.Left / mGridSize.Width));
                WriteByte((byte)(rect.Top / mGridSize.Height));
                WriteByte((byte)(rect.Right / mGridSize.Width));
                WriteByte((byte)(rect.Bottom / mGridSize.Height));
            }

            /// <summary>
            /// Low byte first: 0x1234 is written as 0x34, 0x12.
            /// </summary>
            public void WriteUInt16(ushort value)
            {
                WriteByte((byte)(value & 0xFF));
                WriteByte((byte)(value >> 8));
            }

            /// <summary>
            /// Little-endian: 0x12345678 is written as 0x78, 0x56, 0x34, 0x12.
            /// </summary>
            public void WriteUInt32(uint value)
            {
                WriteByte((byte)(value >> 0));
                WriteByte((byte)(value >> 8));
                WriteByte((byte)(value >> 16));
                WriteByte((byte)(value >> 24));
            }

            /// <summary>
            /// BitConverter uses the host byte order, so floats are four bytes in the same order as
            /// the integer helpers on a little-endian machine.
            /// </summary>
            public void WriteFloat(float value)
            {
                byte[] data = BitConverter.GetBytes(value);
                Write(data, 0, data.Length);
            }

            /// <summary>
            /// At most maxLength bytes including the zero terminator. Example: with maxLength 48, a
            /// 60-byte text keeps 47 bytes plus the 0. An empty text writes just the terminator.
            /// </summary>
            public void WriteText(string text, int maxLength)
            {
                byte[] data = Encoding.Default.GetBytes(text);
                Write(data, 0, Math.Min(maxLength - 1, data.Length));
                WriteByte(0);
            }

            /// <summary>
            /// GetBuffer returns the whole internal array, which can be longer than the data, so
            /// the loop stops at Length. Every byte gets a leading space, e.g. 0x01, 0xAB gives "
            /// 0x01 0xab".
            /// </summary>
            public string GetHexString()
            {
                StringBuilder builder = new StringBuilder(1024);
                byte[] buffer = GetBuffer();
                for (int index = 0; index < Length; ++index)
                    builder.AppendFormat(" 0x{0:x2}", buffer[index]);

                return builder.ToString();
            }
        }

        /// <summary>
        /// One stream per target table, all using the same grid. The offsets stored in jump-table
        /// records are positions inside these streams.
        /// </summary>
        class DisplayStreams
        {
            public readonly DisplayStream DisplayInfo;
            public readonly DisplayStream PageJumpTable;
            public readonly DisplayStream MessageJumpTable;
            public readonly DisplayStream DaqTable;
            public readonly DisplayStream GduTable;
            public readonly DisplayStream DaqQuantisation;
            public readonly DisplayStream GduQuantisation;
            public readonly DisplayStream Pages;
            public readonly DisplayStream Messages;
            public readonly DisplayStream Elements;

            public DisplayStreams(Size gridSize)
            {
                DisplayInfo = new DisplayStream(gridSize);
                PageJumpTable = new DisplayStream(gridSize);
                MessageJumpTable = new DisplayStream(gridSize);
                DaqTable = new DisplayStream(gridSize);
                GduTable = new DisplayStream(gridSize);
                DaqQuantisation = new DisplayStream(gridSize);
                GduQuantisation = new DisplayStream(gridSize);
                Pages = new DisplayStream(gridSize);
                Messages = new DisplayStream(gridSize);
                Elements = new DisplayStream(gridSize);
            }

            /// <summary>
            /// Only the writer streams are closed here; nothing else is released.
            /// </summary>
            public void Close()
            {
                DisplayInfo.Close();
                PageJumpTable.Close();
                MessageJumpTable.Close();
                DaqTable.Close();
                GduTable.Close();
                DaqQuantisation.Close();
                GduQuantisation.Close();
                Pages.Close();
                Messages.Close();
                Elements.Close();
            }
        }

        /// <summary>
        /// Four-byte header: version as UInt16, then the page count, then the message count. The
        /// counts are bytes, so a 256th page or message wraps the count to 0.
        /// </summary>
        class DisplayInfo
        {
            public ushort Version;
            public byte PageCount;
            public byte MessageCount;

            public void Write(DisplayStreams streams)
            {
                DisplayStream stream = streams.DisplayInfo;
                stream.WriteUInt16(Version);
                stream.WriteByte(PageCount);
                stream.WriteByte(MessageCount);
            }
        }

        /// <summary>
        /// Convert matches these members to A2L data types by name, so each name here must equal
        /// the A2L member's name.
        /// </summary>
        enum DisplayDataType : byte
        {
            UBYTE = 0x10,
            SBYTE = 0x11,
            UWORD = 0x22,
            SWORD = 0x23,
            ULONG = 0x44,
            SLONG = 0x45,
            FLOAT32_IEEE = 0x46,
            FLOAT64_IEEE = 0x86
        }

        class DisplayDAQEntry
        {
            public DisplayDataType Type;
            public uint Address;

            /// <summary>
            /// The bit expression reverses the address bytes, and WriteUInt32 then writes low byte
            /// first, so the address ends up big-endian. Example: 0x12345678 becomes 0x78563412 and
            /// is emitted as 12 34 56 78, after the type byte, for five bytes per entry.
            /// </summary>
            public void Write(DisplayStream stream)
            {
                stream.WriteByte((byte)Type);
                stream.WriteUInt32(((Address >> 24) & 0x000000ff) | ((Address >> 8) & 0x0000ff00) | ((Address & 0x0000ff00) << 8) | ((Address & 0x000000ff) << 24));
            }
        }

        /// <summary>
        /// Eight bytes, Gain then Offset. These are the linear coefficients that DataElementMap
        /// derives from the label's quantisation.
        /// </summary>
        class DisplayQuantisationEntry
        {
            public float Gain;
            public float Offset;

            public void Write(DisplayStream stream)
            {
                stream.WriteFloat(Gain);
                stream.WriteFloat(Offset);
            }
        }

        /// <summary>
        /// Base for page and message jump records. The four lists are the same instances handed to
        /// DataElementMap, so every new mapping appends to them. The offsets are stream positions
        /// cut to UInt16.
        /// </summary>
        abstract class DisplayJumpTableEntry
        {
            public ushort PageArrayOffset;
            public ushort DisplayElementCount;
            public ushort DisplayElementOffset;
            public ushort DAQEntryOffset;
            public ushort GDUEntryOffset;

            internal DataElementMap DataElementMap;
            internal List<DisplayDAQEntry> GduTable;
            internal List<DisplayDAQEntry> DaqTable;
            internal List<DisplayQuantisationEntry> GduQuantision;
            internal List<DisplayQuantisationEntry> DaqQuantision;

            public abstract void Write(DisplayStreams streams);

            /// <summary>
            /// Count truncated to UInt16 for the jump record.
            /// </summary>
            public ushort DAQEntryCount
            {
                get { return (ushort)DaqTable.Count; }
            }

            public ushort GDUEntryCount
            {
                get { return (ushort)GduTable.Count; }
            }

            /// <summary>
            /// The map holds references to these exact lists. That is why Reset clears and refills
            /// them instead of assigning new lists.
            /// </summary>
            public DisplayJumpTableEntry()
            {
                GduTable = new List<DisplayDAQEntry>(64);
                DaqTable = new List<DisplayDAQEntry>(64);
                GduQuantision = new List<DisplayQuantisationEntry>(64);
                DaqQuantision = new List<DisplayQuantisationEntry>(64);

                DataElementMap = new DataElementMap();
                DataElementMap.mGduTable = GduTable;
                DataElementMap.mDaqTable = DaqTable;
                DataElementMap.mGduQuantision = GduQuantision;
                DataElementMap.mDaqQuantision = DaqQuantision;
            }

            /// <summary>
            /// Returns the one-byte index for a data element, creating DAQ or GDU table rows on
            /// first use. Callers catch any exception from it, write 0 and log the problem.
            /// </summary>
            public byte Map(DisplayDataElement dataElement)
            {
                return DataElementMap.Map(dataElement);
            }
        }

        class DisplayPageJumpTableEntry : DisplayJumpTableEntry
        {
            /// <summary>
            /// The previous page's tables are thrown away, and the message entry's tables and map
            /// are copied in. Indices assigned to message labels therefore stay the same on every
            /// page, and a page's own labels are appended after them.
            /// </summary>
            public void Reset(DisplayStreams streams, DisplayJumpTableEntry messageJumpTable)
            {
                GduTable.Clear(); DaqTable.Clear();
                GduQuantision.Clear(); DaqQuantision.Clear();
                DataElementMap.Clear();
                GduTable.AddRange(messageJumpTable.GduTable);
                DaqTable.AddRange(messageJumpTable.DaqTable);
                GduQuantision.AddRange(messageJumpTable.GduQuantision);
                DaqQuantision.AddRange(messageJumpTable.DaqQuantision);
                foreach (KeyValuePair<DisplayDataElement, byte> pair in messageJumpTable.DataElementMap)
                    DataElementMap.Add(pair.Key, pair.Value);

                // Offsets are taken before this page's page record and elements are written, so
                // they point at their start.
                PageArrayOffset = (ushort)streams.Pages.Position;
                DisplayElementOffset = (ushort)streams.Elements.Position;
                DisplayElementCount = 0;
            }

            /// <summary>
            /// The DAQ and GDU offsets are captured right before this page's full tables are
            /// appended. Each page gets its own copy, including the rows taken from messages.
            /// Example: two message labels plus one new page label give DAQEntryCount 3 and 15
            /// bytes in the DAQ stream. The record itself is seven UInt16 values, 14 bytes.
            /// </summary>
            public override void Write(DisplayStreams streams)
            {
                DAQEntryOffset = (ushort)streams.DaqTable.Position;
                GDUEntryOffset = (ushort)streams.GduTable.Position;
                foreach (DisplayDAQEntry entry in DaqTable)
                    entry.Write(streams.DaqTable);

                foreach (DisplayDAQEntry entry in GduTable)
                    entry.Write(streams.GduTable);

                foreach (DisplayQuantisationEntry entry in DaqQuantision)
                    entry.Write(streams.DaqQuantisation);

                foreach (DisplayQuantisationEntry entry in GduQuantision)
                    entry.Write(streams.GduQuantisation);

                DisplayStream pageJumpTable = streams.PageJumpTable;
                pageJumpTable.WriteUInt16(PageArrayOffset);
                pageJumpTable.WriteUInt16(DisplayElementCount);
                pageJumpTable.WriteUInt16(DisplayElementOffset);
                pageJumpTable.WriteUInt16(DAQEntryCount);
                pageJumpTable.WriteUInt16(DAQEntryOffset);
                pageJumpTable.WriteUInt16(GDUEntryCount);
                pageJumpTable.WriteUInt16(GDUEntryOffset);
            }
        }

        /// <summary>
        /// Reset on this entry never clears the lists or the map, so one reused entry builds a
        /// single table for all messages. Its Write emits no DAQ or GDU data; those rows reach the
        /// streams only through the page entries that copy them.
        /// </summary>
        class DisplayMessageJumpTableEntry : DisplayJumpTableEntry
        {
            public void Reset(DisplayStreams streams)
            {
                // For messages this offset points into the Messages stream, not the Pages stream.
                PageArrayOffset = (ushort)streams.Messages.Position;
                DisplayElementOffset = (ushort)streams.Elements.Position;
                DisplayElementCount = 0;
            }

            public override void Write(DisplayStreams streams)
            {
                DisplayStream messageJumpTable = streams.MessageJumpTable;
                messageJumpTable.WriteUInt16(PageArrayOffset);
                messageJumpTable.WriteUInt16(DisplayElementCount);
                messageJumpTable.WriteUInt16(DisplayElementOffset);
            }
        }

        /// <summary>
        /// Seven-byte page record: its own size, back colour index, visibility, then the four grid
        /// bounds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        class DisplayPageTableEntry
        {
            public byte BackColor;
            public DisplayPage.VisibiltyKind Visibility;
            public Rectangle Bounds;

            public void Write(DisplayStreams streams)
            {
                // The size counts the size byte itself: 1 + 1 + 1 + 4 = 7.
                const byte PageElementSize = 7;
                DisplayStream pages = streams.Pages;
                pages.WriteByte(PageElementSize);
                pages.WriteByte(BackColor);
                pages.WriteByte((byte)Visibility);
                pages.WriteBounds(Bounds);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        class DisplayMessageTableEntry
        {
            /// <summary>
            /// Shared message jump entry, used to map compare labels to table indices.
            /// </summary>
            private DisplayMessageJumpTableEntry MessageJumpTable;
            public DisplayMessage DisplayMessage;

            public DisplayMessageTableEntry(DisplayMessageJumpTableEntry messageJumpTable)
            {
                MessageJumpTable = messageJumpTable;
            }

            /// <summary>
            /// Writes a 0 placeholder, then the body, then goes back and patches in the total
            /// length including that byte. Example: a 10-byte body is stored as length 11. The
            /// position is restored to the end so the next record follows.
            /// </summary>
            public void Write(DisplayStreams streams)
            {
                DisplayStream messages = streams.Messages;
                long lengthPosition = messages.Position;
                messages.WriteByte(0);
                WriteInternal(messages);
                long dataEnd = messages.Position;
                messages.Position = lengthPosition;
                messages.WriteByte((byte)(dataEnd - lengthPosition));
                messages.Position = dataEnd;
            }

            /// <summary>
            /// Body layout: back colour, visible time, four bounds bytes, comparer kind, first
            /// label index. Value comparers add a four-byte float and label comparers add a second
            /// label index. Any other comparer adds nothing.
            /// </summary>
            public void WriteInternal(DisplayStream stream)
            {
                stream.WriteByte((byte)DisplayMessage.BackColor.Index);
                stream.WriteByte(DisplayMessage.VisibleTime);
                stream.WriteBounds(DisplayMessage.Bounds);

                stream.WriteByte((byte)DisplayMessage.Comparer);
                // A failed lookup still writes a 0, so the record layout stays intact. The message
                // is selected for the user, and the flag is set so nothing gets downloaded.
                try
                {
                    stream.WriteByte(MessageJumpTable.Map(DisplayMessage.CompareLabel1));
                }
                catch
                {
                    stream.WriteByte(0);
                    LogEntry.Create(LogEntry.eLogKind.Error, 0, global::App.Properties.Resources.strDisplayConfiguration, string.Format(global::App.Properties.Resources.strDisplayMessageLabelUnknown, DisplayMessage.Name, DisplayMessage.CompareLabel1Name));
                    DisplayMessage.Select();
                    m_bWriteConfigurationError = true;
                }


                // The comparer alone decides whether the second operand is a constant or a label.
                switch (DisplayMessage.Comparer)
                {
                    case DisplayMessage.CompareKind.EqualsValue:
                    case DisplayMessage.CompareKind.GreaterAsValue:
                    case DisplayMessage.CompareKind.LessThanValue:
                    case DisplayMessage.CompareKind.UneqalsValue:
                        stream.WriteFloat(DisplayMessage.CompareValue);
                        break;
                    case DisplayMessage.CompareKind.EqualsLabel:
                    case DisplayMessage.CompareKind.GreaterAsLabel:
                    case DisplayMessage.CompareKind.LessThanLabel:
                    case DisplayMessage.CompareKind.UneqalsLabel:
                        try
                        {
                            stream.WriteByte(MessageJumpTable.Map(DisplayMessage.CompareLabel2));
                        }
                        catch
                        {
                            stream.WriteByte(0);
                            LogEntry.Create(LogEntry.eLogKind.Error, 0, global::App.Properties.Resources.strDisplayConfiguration, string.Format(global::App.Properties.Resources.strDisplayMessageLabelUnknown, DisplayMessage.Name, DisplayMessage.CompareLabel2Name));
                            DisplayMessage.Select();
                            m_bWriteConfigurationError = true;
                        }
                        break;
        
                }
            }
        }

        enum DisplayCompareKind : byte
        {
            EqualsToValue = 0,
            GreaterAsValue = 1,
            SmallerAsValue = 2,
            UnequalFromValue = 3,

            EqualsToConst = 16,
            GreaterAsConst = 17,
            SmallerAsConst = 18,
            UnequalFromConst = 19,

            Changed = 32,
        }
        
        /// <summary>
        /// Type code written as the first body byte of each element. Bars pick horizontal or
        /// vertical from their direction.
        /// </summary>
        enum DisplayElementType : byte
        {
            Value = 0,
            Text = 16,
            HorizontalBar = 32,
            VerticalBar = 33,
        }

        /// <summary>
        /// Element records in the Elements stream use the same length-prefix scheme as messages.
        /// The subclasses append their own data after the common header.
        /// </summary>
        abstract class DisplayElementEntry
        {
            public DisplayJumpTableEntry JumpTableEntry;
            public DisplayElement DisplayElement;

            /// <summary>
            /// The public overload owns the length byte. The protected overload writes only the
            /// body.
            /// </summary>
            public void Write(DisplayStreams streams)
            {
                DisplayStream stream = streams.Elements;
                long lengthPosition = stream.Position;
                stream.WriteByte(0);
                Write(stream);
                long dataEnd = stream.Position;
                stream.Position = lengthPosition;
                stream.WriteByte((byte)(dataEnd - lengthPosition));
                stream.Position = dataEnd;
            }

            protected abstract DisplayElementType elementType
            {
                get;
            }

            /// <summary>
            /// Eleven-byte common header: type, four bounds bytes, fore and back colour, font
            /// height, flags, frame. The alignment values are OR-ed in as raw numbers into the same
            /// byte as the 0x10 caption bit.
            /// </summary>
            protected virtual void Write(DisplayStream stream)
            {
                stream.WriteByte((byte)elementType);
                stream.WriteBounds(DisplayElement.Bounds);
                stream.WriteByte((byte)DisplayElement.ForeColor.Index);
                stream.WriteByte((byte)DisplayElement.BackColor.Index);
                stream.WriteByte((byte)DisplayElement.FontHeight);
                byte elementFlags = 0;
                if (HasCaption)
                    elementFlags |= 0x10;
                elementFlags |= (byte)DisplayElement.HorizontalAlignment;
                elementFlags |= (byte)DisplayElement.VerticalAlignment;
                stream.WriteByte(elementFlags);
                stream.WriteByte((byte)DisplayElement.Frame);
            }

            protected virtual bool HasCaption
            {
                get { return false; }
            }
        }

        /// <summary>
        /// The value element adds a format byte, a label index and, when a caption exists, the
        /// caption height and up to 48 text bytes.
        /// </summary>
        class DisplayElementEntryValue : DisplayElementEntry
        {
            protected override void Write(DisplayStream stream)
            {
                base.Write(stream);
                DisplayElementValue element = DisplayElement as DisplayElementValue;
                // Decimal format packs the length into the high nibble and the decimals into the
                // low nibble. Example: length 6 and 2 decimals give 0x62. Other formats store
                // their enum value.
                if (element.NumberFormat == DisplayElementValue.NumberFormatKind.Decimal)
                    stream.WriteByte((byte)(element.NumberLength << 4 | element.NumberDecimals));
                else
                    stream.WriteByte((byte)element.NumberFormat);

                try
                {
                    stream.WriteByte(JumpTableEntry.Map(element.Label));
                }
                catch
                {
                    stream.WriteByte(0);
                    LogEntry.Create(LogEntry.eLogKind.Error, 0, global::App.Properties.Resources.strDisplayConfiguration, string.Format(global::App.Properties.Resources.strDisplayElementLabelUnknown, element.DisplayPage.Name, element.LabelName));
                    DisplayElement.Select();
                    m_bWriteConfigurationError = true;
                }

                if (HasCaption)
                {
                    stream.WriteByte(element.CaptionHeight);
                    stream.WriteText(element.Caption, 48);
                }
            }

            protected override DisplayElementType elementType
            {
                get { return DisplayElementType.Value; }
            }

            /// <summary>
            /// The caption flag in the header and the caption bytes both read this property, so
            /// they always agree.
            /// </summary>
            protected override bool HasCaption
            {
                get { return !string.IsNullOrEmpty((DisplayElement as DisplayElementValue).Caption); }
            }
        }

        /// <summary>
        /// A text element adds only its zero-terminated text, limited to 200 bytes including the
        /// terminator.
        /// </summary>
        class DisplayElementEntryText : DisplayElementEntry
        {
            protected override void Write(DisplayStream stream)
            {
                base.Write(stream);
                DisplayElementText element = DisplayElement as DisplayElementText;
                stream.WriteText(element.Text, 200);
            }

            protected override DisplayElementType elementType
            {
                get { return DisplayElementType.Text; }
            }
        }

        /// <summary>
        /// A bar element adds a label index, the range ends, lower and upper limits with their
        /// colours, and the bar colour.
        /// </summary>
        class DisplayElementEntryBar : DisplayElementEntry
        {
            protected override void Write(DisplayStream stream)
            {
                base.Write(stream);
                DisplayElementBar element = DisplayElement as DisplayElementBar;

                try
                {
                    stream.WriteByte(JumpTableEntry.Map(element.Label));
                }
                catch
                {
                    stream.WriteByte(0);
                    LogEntry.Create(LogEntry.eLogKind.Error, 0, global::App.Properties.Resources.strDisplayConfiguration, string.Format(global::App.Properties.Resources.strDisplayElementLabelUnknown, element.DisplayPage.Name, element.LabelName));
                    DisplayElement.Select();
                    m_bWriteConfigurationError = true;
                }
                // Reversed bars swap the range ends. Example: Min 0 and Max 100 on a reversed bar
                // write 100 and then 0.
                bool isRevers = element.Direction == DisplayElementBar.DirectionKind.Horizontal_Reversed || element.Direction == DisplayElementBar.DirectionKind.Vertical_Reversed;
                stream.WriteFloat(isRevers ? element.Max : element.Min);
                stream.WriteFloat(isRevers ? element.Min : element.Max);
                stream.WriteFloat(element.LowerLimit);
                stream.WriteByte((byte)element.LowerLimitColor.Index);
                stream.WriteFloat(element.UpperLimit);
                stream.WriteByte((byte)element.UpperLimitColor.Index);
                stream.WriteByte((byte)element.BarColor.Index);
            }

            /// <summary>
            /// The default branch treats any unlisted direction as horizontal.
            /// </summary>
            protected override DisplayElementType elementType
            {
                get
                {
                    switch ((DisplayElement as DisplayElementBar).Direction)
                    {
                        default:
                        case DisplayElementBar.DirectionKind.Horizontal:
                        case DisplayElementBar.DirectionKind.Horizontal_Reversed:
                            return DisplayElementType.HorizontalBar;
                        case DisplayElementBar.DirectionKind.Vertical:
                        case DisplayElementBar.DirectionKind.Vertical_Reversed:
                            return DisplayElementType.VerticalBar;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each key a byte index on first lookup and returns the same index for repeats. The
        /// base rule numbers keys 0, 1, 2 in first-seen order.
        /// </summary>
        class DisplayMap<T> : Dictionary<T, byte>
        {
            public byte Map(T key)
            {
                byte value;
                if (!this.TryGetValue(key, out value))
                {
                    value = GetIndexFor(key);
                    Add(key, value);
                }

                return value;
            }

            protected virtual byte GetIndexFor(T key)
            {
                return (byte)Count;
            }
        }

        /// <summary>
        /// Its mapping also builds the DAQ and GDU rows and their quantisation in the lists shared
        /// with the jump entry.
        /// </summary>
        class DataElementMap : DisplayMap<DisplayDataElement>
        {
            public List<DisplayDAQEntry> mGduTable;
            public List<DisplayDAQEntry> mDaqTable;
            public List<DisplayQuantisationEntry> mGduQuantision;
            public List<DisplayQuantisationEntry> mDaqQuantision;

            /// <summary>
            /// The row index, not the dictionary count, becomes the key's value. ECU elements get
            /// DAQ indices from 0, and all others get 128 plus the GDU position. A 128th GDU entry
            /// would give 256, which wraps to 0 in the byte cast.
            /// </summary>
            protected override byte GetIndexFor(DisplayDataElement key)
            {
                DisplayDAQEntry entry = new DisplayDAQEntry();
                entry.Address = (uint)key.Address;
                entry.Type = Convert(key.DataType);

                DisplayQuantisationEntry quan = new DisplayQuantisationEntry();
                // Offset is the physical value at raw 0, and Gain is the step to raw 1, which is
                // exact for linear conversions. Example: physical = 0.5 * raw + 10 gives Offset 10
                // and Gain 0.5.
                quan.Offset = (float)key.Quantisation.ToPhysical(0);
                quan.Gain = (float)key.Quantisation.ToPhysical(1) - quan.Offset;

                byte index;
                if (key is DisplayECUDataElement)
                {
                    index = (byte) mDaqTable.Count;
                    mDaqTable.Add(entry);
                    mDaqQuantision.Add(quan);
                }
                else
                {
                    index = (byte)(128+mGduTable.Count);
                    mGduTable.Add(entry);
                    mGduQuantision.Add(quan);
                }

                return index;
            }
        }

        /// <summary>
        /// Matches by enum name. Any A2L type without a same-named member falls back to UBYTE
        /// without a log entry.
        /// </summary>
        static DisplayDataType Convert(eA2LDataType a2lDataType)
        {
            try
            {
                return (DisplayDataType)Enum.Parse(typeof(DisplayDataType), a2lDataType.ToString());
            }
            catch
            {
            }
            return DisplayDataType.UBYTE;
        }

        /// <summary>
        /// Elements are written back to back after the offset recorded by Reset, and each written
        /// element adds one to the jump entry's count. Value elements without a label and unknown
        /// element kinds are skipped and not counted. A bar with no label is still written, and its
        /// failed lookup is logged.
        /// </summary>
        private void WriteDisplayElements(DisplayPageBase page, DisplayJumpTableEntry jumpEntry, DisplayStreams streams)
        {
            foreach (DisplayElement element in page.DisplayElements)
            {
                DisplayElementEntry elementEntry;
                if (element is DisplayElementValue)
                {
                    DisplayElementValue valueElement = element as DisplayElementValue;

                    if (valueElement.Label == null)
                        continue;

                    elementEntry = new DisplayElementEntryValue();
                }
                else if (element is DisplayElementText)
                {
                    elementEntry = new DisplayElementEntryText();
                }
                else if (element is DisplayElementBar)
                {
                    elementEntry = new DisplayElementEntryBar();
                }
                else
                {
                    continue;
                }

                elementEntry.JumpTableEntry = jumpEntry;
                elementEntry.DisplayElement = element;
                elementEntry.Write(streams);
                jumpEntry.DisplayElementCount++;
            }
        }

        /// <summary>
        /// Builds all tables in memory first. Only when no error was flagged are they placed into
        /// memory pages, downloaded, and offered for a text dump.
        /// </summary>
        public void WriteConfiguration()
        {
            m_bWriteConfigurationError = false;

            DisplayFirmware firmware = Firmware;
            Display display = Display;

         
            A2LMegaModuleIfDataDisplay displayLabels = firmware.IfDataDisplay;
            // All bounds are converted with the grid size the firmware declares.
            DisplayStreams streams = new DisplayStreams(displayLabels.GridSize);

            try
            {
                DisplayInfo displayInfo = new DisplayInfo();
                displayInfo.Version = 0;

                // One message entry is reused for every message, so label indices accumulate
                // across messages.
                DisplayMessageJumpTableEntry messageJumpTableEntry = new DisplayMessageJumpTableEntry();
                foreach (DisplayMessage message in display.Messages)
                {
                    // Per message: move the offsets, write the record, count it, write its
                    // elements, then write the jump record. The jump record comes last so its
                    // element count is final.
                    messageJumpTableEntry.Reset(streams);

                    DisplayMessageTableEntry messageTableEntry = new DisplayMessageTableEntry(messageJumpTableEntry);
                    messageTableEntry.DisplayMessage = message;
                    messageTableEntry.Write(streams);

                    displayInfo.MessageCount++;

                    WriteDisplayElements(message, messageJumpTableEntry, streams);
                    messageJumpTableEntry.Write(streams);
                }

                // Pages run after messages because each page starts from the message tables that
                // are finished by now.
                DisplayPageJumpTableEntry pageJumpTableEntry = new DisplayPageJumpTableEntry();
                foreach (DisplayPage page in display.Pages)
                {
                    pageJumpTableEntry.Reset(streams, messageJumpTableEntry);

                    DisplayPageTableEntry pageTableEntry = new DisplayPageTableEntry();
                    pageTableEntry.BackColor = (byte) page.BackColor.Index;
                    pageTableEntry.Visibility = page.Visibility;
                    pageTableEntry.Bounds = page.Bounds;
                    pageTableEntry.Write(streams);

                    displayInfo.PageCount++;

                    WriteDisplayElements(page, pageJumpTableEntry, streams);
                    pageJumpTableEntry.Write(streams);
                }

                // The header is written last, once both counts are final. It has its own stream,
                // so its place in the output does not depend on when it is written.
                displayInfo.Write(streams);
            }       
            catch
            {
                // Any unexpected exception while building the tables gives only a generic log
                // entry. The flag then blocks the download and the dump.
                LogEntry.Create(LogEntry.eLogKind.Error, 0, global::App.Properties.Resources.strDisplayConfiguration, App.Properties.Resources.strDisplayWriteConfigurationError);
                m_bWriteConfigurationError = true;
            }
            
            if (!m_bWriteConfigurationError)
            {
                // Each table goes to the address of its own A2L label. Pages filled by one label
                // are reused when the next label falls into the same memory region.
                List<MemoryPage> memPages = new List<MemoryPage>();
                PutBytes(memPages, streams.DisplayInfo, displayLabels.LabelVersionInfo);
                PutBytes(memPages, streams.DaqTable, displayLabels.LabelDaqTab);
                PutBytes(memPages, streams.GduTable, displayLabels.LabelGduTab);
                PutBytes(memPages, streams.DaqQuantisation, displayLabels.LabelDaqQuantisation);
                PutBytes(memPages, streams.GduQuantisation, displayLabels.LabelGduQuantisation);
                PutBytes(memPages, streams.PageJumpTable, displayLabels.LabelPageJumpTable);
                PutBytes(memPages, streams.MessageJumpTable, displayLabels.LabelMessageJumpTable);
                PutBytes(memPages, streams.Pages, displayLabels.LabelPages);
                PutBytes(memPages, streams.Messages, displayLabels.LabelMessages);
                PutBytes(memPages, streams.Elements, displayLabels.LabelElements);
                // Without a data provider the pages are built but not sent; the text dump is still
                // offered.
                if (DataProvider != null)
                {
                    DataProvider.DownloadMemoryPages(memPages.ToArray());
                }

                // The dump is optional. Cancelling the dialog skips only the file, not the
                // download that already happened.
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Textdatei|*.txt";
                dlg.DefaultExt = ".txt";
                dlg.Title = "Display-Konfiguation in Textdatei schreiben";

                if (MATPlugin.MainView.ShowFileDialog(dlg) == DialogResult.OK)
                {

                    using (StreamWriter writer = File.CreateText(dlg.FileName))
                    {
                        // Each line reads LABEL = 0x.. 0x... A placeholder name is used when the
                        // firmware gives no label.
                        writer.WriteLine("{1} = {0}", streams.DisplayInfo.GetHexString(), displayLabels.LabelVersionInfo ?? "<LABEL_VERSIONINFO>");
                        writer.WriteLine("{1} = {0}", streams.DaqTable.GetHexString(), displayLabels.LabelDaqTab ?? "<LABEL_DAQ_TAB>");
                        writer.WriteLine("{1} = {0}", streams.GduTable.GetHexString(), displayLabels.LabelGduTab ?? "<LABEL_GDU_TAB>");
                        writer.WriteLine("{1} = {0}", streams.DaqQuantisation.GetHexString(), displayLabels.LabelDaqQuantisation ?? "<LABEL_DAQ_QUANTISATION>");
                        writer.WriteLine("{1} = {0}", streams.GduQuantisation.GetHexString(), displayLabels.LabelGduQuantisation ?? "<LABEL_GDU_QUANTISATION>");
                        writer.WriteLine("{1} = {0}", streams.PageJumpTable.GetHexString(), displayLabels.LabelPageJumpTable ?? "<LABEL_PAGELIST>");
                        writer.WriteLine("{1} = {0}", streams.MessageJumpTable.GetHexString(), displayLabels.LabelMessageJumpTable ?? "<LABEL_MESSAGELIST>");
                        writer.WriteLine("{1} = {0}", streams.Pages.GetHexString(), displayLabels.LabelPages ?? "<LABEL_PAGES>");
                        writer.WriteLine("{1} = {0}", streams.Messages.GetHexString(), displayLabels.LabelMessages ?? "<LABEL_MESSAGES>");
                        writer.WriteLine("{1} = {0}", streams.Elements.GetHexString(), displayLabels.LabelElements ?? "<LABEL_ELEMENTS>");

                        DisplayColors colors = DisplayColors.Instance;
                        // One line per palette row, named by its first and last index. Example:
                        // with 16 columns, row 1 is written as Colors_16_31. The colours are six
                        // hex digits with alpha masked off.
                        for (int i = 0; i < colors.RowCount; i++)
                        {
                            writer.Write("Colors_{0:00}_{1:00} = ", i * colors.ColumnCount, ((i + 1) * colors.ColumnCount) - 1);
                            for (int j = 0; j < colors.ColumnCount; j++)
                                writer.Write("0x{0:x6} ", colors[j + (i * colors.ColumnCount)].Color.ToArgb() & 0xffffff);
                            writer.WriteLine();
                        }
                    }
                }
            }
            // The streams are closed after the download and dump, and also when building the
            // tables failed.
            streams.Close();
        }

        /// <summary>
        /// Copies a stream into the memory pages covering a label's address range and splits it
        /// where the pages end. Each failure only logs and returns, without setting the error flag,
        /// so the other labels are still written and the download goes ahead.
        /// </summary>
        void PutBytes(List<MemoryPage> memPages, DisplayStream stream, string labelName)
        {
            A2LCharacteristic a2lLabel = Firmware.GetDisplayA2LLabel(labelName);
            // Only array labels are accepted as targets.
            if (a2lLabel.Type != eA2LCharacteristicKind.VALUE_BLOCK)
            {
                LogEntry.Create(LogEntry.eLogKind.Error, 0, global::App.Properties.Resources.strDisplayConfiguration, string.Format("Display label has to be an A2L value array: {0}", labelName));
                return;
            }

            byte[] writeData = stream.GetBuffer();
            int writeSize = (int)stream.Length;
            
            // Capacity is the element count times the element byte size taken from the masked
            // record-layout data type. Example: 64 two-byte elements hold 128 bytes, so a 130-byte
            // table is rejected.
            if (a2lLabel.Number * ((int)(a2lLabel.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask))  < writeSize)
            {
                LogEntry.Create(LogEntry.eLogKind.Error, 0, global::App.Properties.Resources.strDisplayConfiguration, string.Format("Display label is too small to hold configuration data: {0}", labelName));
                return;
            }

            for (int offset = 0; offset < writeSize; )
            {
                // An already collected page covering the current address is reused before a new
                // one is created from the module's memory layouts.
                MemoryPage memPage = memPages.Find((o) => o.IsValidAddress(a2lLabel.Address + offset));
                if (memPage == null)
                {
                    A2LMemoryLayout layout = A2LModule.ModPar.MemoryLayouts.Find(delegate(A2LMemoryLayout o) { return o.IsValidAddress(a2lLabel.Address + offset); });
                    if (layout != null)
                    {
                        memPage = new MemoryPage(layout);
                        memPages.Add(memPage);
                    }
                }

                if (memPage == null)
                {
                    LogEntry.Create(LogEntry.eLogKind.Error, 0, global::App.Properties.Resources.strDisplayConfiguration, string.Format("No memory segmant found for display label (address): {0} (0x{1:X})", labelName, a2lLabel.Address + offset));
                    return;
                }
                // Bytes left in this page from the current address. Example: a page at 0x1000 of
                // size 0x100 and an address of 0x10F0 leave 16 bytes, and the next chunk starts in
                // the following page.
                int writeCount = memPage.DeviceSize - (a2lLabel.Address + offset) + memPage.DeviceAddress;
                // The last chunk is clipped to the bytes still left to write.
                if (writeCount > stream.Length - offset)
                    writeCount = writeSize - offset;

                memPage.PutData(a2lLabel.Address, writeData, offset, writeCount);
                offset += writeCount;
            }
        }
    }
}
