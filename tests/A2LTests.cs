/*
 * xUnit tests that load an A2L description, either from a path or stream or in the background, and
 * query the project's module for characteristics, measurements, conversion methods and CCP
 * interface data. The loaded module then drives H86File, which turns a hex image into MemoryPage
 * objects using the module's memory layouts or segments. The last tests check typed reads and
 * writes on MemoryPage and on plain byte arrays through MemoryBuffer. Their Boolean result is true
 * for a first write, and false when the same value is written again or the write would pass the
 * end.
 */
using System.IO;
using System.Linq;
using System.Text;
using Common.A2L;
using Xunit;

namespace MAT.Tests
{
    public class A2LTests
    {
        /// <summary>
        /// Each test reaches the model through the file's project and then its module.
        /// </summary>
        static A2LModule Module(A2LFile file)
        {
            return file.Find<A2LProject>().Find<A2LModule>();
        }

        [Fact]
        public void LoadFindsCharacteristicMeasurementAndCcpIfData()
        {
            A2LFile file = A2LLoader.Load(TestData.Path("ecu.a2l"));
            A2LModule module = Module(file);

            A2LCharacteristic speed = module.Find<A2LCharacteristic>(c => c.Name == "MaxSpeed");
            // MaxSpeed must load as the A2LMegaCharacteristic subtype, not as a plain
            // characteristic.
            Assert.IsType<A2LMegaCharacteristic>(speed);
            Assert.Equal(0x20010, speed.Address);
            Assert.Equal("CM_Speed", speed.CompuMethod.Name);
            Assert.Equal(eA2LConversionType.RAT_FUNC, speed.CompuMethod.ConversionType);

            A2LMeasurement temp = module.Find<A2LMeasurement>(m => m.Name == "Temperature");
            // The measurement's address is looked up by interface name, here CCP.
            Assert.Equal(0x20082, temp.AddressFor("CCP"));
            // The expected text shows that escaped quotes inside a quoted description come back as
            // plain quote characters.
            Assert.Equal("Coolant, said \"hot\" when high, in degrees", temp.Description);

            A2LModuleIfDataAsap1BCCP ccp = module.Find<A2LModuleIfDataAsap1BCCP>();
            Assert.Equal(0x1234, ccp.TPBLOB.StationAddress);
            Assert.Equal(2, ccp.TPBLOB.ForEach<A2LModuleIfDataAsap1BCCP.DefinedPages>().Cast<object>().Count());
            Assert.Equal(eA2LConversionType.IDENTICAL, module.Find<A2LCompuMethod>(c => c.Name == "CM_Raw").ConversionType);
        }

        [Fact]
        public void LoadInTheBackgroundGivesTheSameModel()
        {
            A2LLoader loader = new A2LLoader();
            // The event records that the completion callback ran. It is checked only after the
            // stream is disposed, so the callback may fire after WaitLoad returns.
            var called = new System.Threading.ManualResetEvent(false);
            using (Stream stream = TestData.Open("ecu.a2l"))
            {
                // LoadAsync must report that the background load started; WaitLoad then blocks for
                // up to 10000 ms and must hand back a model.
                Assert.True(loader.LoadAsync(stream, delegate { called.Set(); }));
                A2LFile file = loader.WaitLoad(10000);
                Assert.NotNull(file);
                Assert.NotNull(Module(file).Find<A2LCharacteristic>(c => c.Name == "Curve"));
            }
            Assert.True(called.WaitOne(10000));
        }

        [Fact]
        public void QuotedStringOpeningAtLineStartAndContinuedIsRead()
        {
            // The replacement puts the opening quote at the start of a new line and splits the
            // string over two lines; the expected description "Engine speed" shows that the
            // continued string is read back as one line.
            string text = File.ReadAllText(TestData.Path("ecu.a2l")).Replace(
                "/begin MEASUREMENT EngineSpeed \"Engine speed\"", "/begin MEASUREMENT EngineSpeed\n\"Engine\n speed\"");
            A2LFile file = A2LLoader.Load(new MemoryStream(Encoding.ASCII.GetBytes(text)));
            Assert.Equal("Engine speed", Module(file).Find<A2LMeasurement>(m => m.Name == "EngineSpeed").Description);
        }
    
        [Fact]
        public void H86ReadsTheCodePageOfTheMemoryLayouts()
        {
            A2LModule module = Module(A2LLoader.Load(TestData.Path("ecu.a2l")));
            MemoryPage[] pages = H86File.Load(TestData.Open("ecu.h86"), module);

            // Without the third argument only the code page comes back, a single page at 0x10000
            // whose byte 0x10003 is 9; passing true gives two pages.
            MemoryPage code = Assert.Single(pages);
            Assert.Equal(0x10000, code.DeviceAddress);
            Assert.Equal(9, code.ReadUInt8(0x10003));
            Assert.Equal(2, H86File.Load(TestData.Open("ecu.h86"), module, true).Length);
        }

        [Fact]
        public void H86ReadsMemorySegmentsAsLayouts()
        {
            string text = File.ReadAllText(TestData.Path("ecu.a2l"));
            // Each MEMORY_LAYOUT becomes a MEMORY_SEGMENT named seg plus its address, with
            // PRG_CODE mapped to CODE and anything else to DATA, keeping address and size. The
            // module is left with no layouts, so H86File must build its pages from segments.
            text = System.Text.RegularExpressions.Regex.Replace(text, @"/begin MEMORY_LAYOUT (\w+) (\w+) (\w+)[^/]*/end MEMORY_LAYOUT",
                m => string.Format("/begin MEMORY_SEGMENT seg{1} \"\" {0} FLASH INTERN {1} {2} -1 -1 -1 -1 -1 /end MEMORY_SEGMENT",
                    m.Groups[1].Value == "PRG_CODE" ? "CODE" : "DATA", m.Groups[2].Value, m.Groups[3].Value));
            A2LModule module = Module(A2LLoader.Load(new MemoryStream(Encoding.ASCII.GetBytes(text))));
            Assert.Empty(module.ModPar.MemoryLayouts);

            MemoryPage code = Assert.Single(H86File.Load(TestData.Open("ecu.h86"), module));
            Assert.Equal(0x10000, code.DeviceAddress);
            // A CODE segment gives a read-only page, while the DATA page below stays writable.
            Assert.True(code.ReadOnly);
            MemoryPage data = H86File.Load(TestData.Open("ecu.h86"), module, true).Single(p => p.DeviceAddress == 0x20000);
            Assert.False(data.ReadOnly);
            // 0x20010 is the MaxSpeed address, and the image holds 55 there.
            Assert.Equal(55, data.ReadUInt16(0x20010));
        }

        [Fact]
        public void MemoryPageTypedWritesAndReads()
        {
            // The 16-byte page covers addresses 0x100 through 0x10F.
            MemoryPage page = new MemoryPage(new A2LMemoryLayout { PrgType = eA2LPrgType.PRG_DATA, Address = 0x100, Size = 16 });

            Assert.True(page.WriteRaw(eA2LDataType.SWORD, 0x100, -2));
            Assert.False(page.WriteRaw(eA2LDataType.SWORD, 0x100, -2));
            Assert.Equal(-2, page.ReadRaw(eA2LDataType.SWORD, 0x100));
            Assert.True(page.WriteRaw(eA2LDataType.ULONG, 0x104, 0xDEADBEEF));
            Assert.Equal(0xDEADBEEF, page.ReadUInt32(0x104));
            Assert.True(page.WriteFloat(0x102, 1.5f));
            Assert.Equal(1.5f, page.ReadFloat(0x102));
            Assert.True(page.WriteDouble(0x108, -0.25));
            Assert.Equal(-0.25, page.ReadRaw(eA2LDataType.FLOAT64_IEEE, 0x108));
            // A double at 0x10C would need bytes 0x10C to 0x113, which runs past 0x10F.
            Assert.False(page.WriteDouble(0x10C, 1), "a write past the end is refused");
            // A 16-bit read at 0x10F would also cross the end, and it yields 0.
            Assert.Equal(0, page.ReadUInt16(0x10F));
        }

        [Fact]
        public void MemoryBufferTypedWritesAndReads()
        {
            byte[] data = new byte[8];
            Assert.True(MemoryBuffer.WriteRaw(data, eA2LDataType.UWORD, 0, 0x1234));
            Assert.False(MemoryBuffer.WriteUInt16(data, 0, 0x1234));
            // The low byte 0x34 sits at index 0 on a little-endian host, so the buffer follows
            // host byte order.
            Assert.Equal(0x34, data[System.BitConverter.IsLittleEndian ? 0 : 1]);
            Assert.True(MemoryBuffer.WriteRaw(data, eA2LDataType.SLONG, 4, -7));
            Assert.Equal(-7, MemoryBuffer.ReadRaw(data, eA2LDataType.SLONG, 4));
            // The float overwrites the four bytes that held -7.
            Assert.True(MemoryBuffer.WriteFloat(data, 4, 2.5f));
            Assert.Equal(2.5f, MemoryBuffer.ReadFloat(data, 4));
            Assert.True(MemoryBuffer.WriteDouble(data, 0, 3.25));
            // The double fills all 8 bytes, so writing the same value again changes nothing and
            // returns false.
            Assert.False(MemoryBuffer.WriteDouble(data, 0, 3.25));
            Assert.Equal(3.25, MemoryBuffer.ReadRaw(data, eA2LDataType.FLOAT64_IEEE, 0));
        }
    }
}
