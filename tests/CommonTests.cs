/*
 * Unit tests for the Common library's formatters and SmartList. Each formatter case turns a value
 * into text and the text back, under the invariant culture so decimal marks don't depend on the
 * machine. SmartList is checked through the exact order of the events it raises when items are
 * added, refused, changed and removed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Common;
using Common.Formatter;
using Xunit;

namespace MAT.Tests
{
    public class FormatterTests
    {
        [Theory]
        [InlineData(ePredefinedFormatter.F2, 3.14159, "3.14", 3.14)]
        [InlineData(ePredefinedFormatter.Hex, 255.7, "FFh", 255)]
        [InlineData(ePredefinedFormatter.Hex, -1, "FFFFFFFFFFFFFFFFh", -1)]
        [InlineData(ePredefinedFormatter.FalseTrue, 7, "True", 1)]
        [InlineData(ePredefinedFormatter.OffOn, 0, "Off", 0)]
        [InlineData(ePredefinedFormatter.Timehhmmss, 90061, "25:01:01", 90061)]
        public void PredefinedFormattersReadTheirOwnText(ePredefinedFormatter kind, double value, string text, double back)
        {
            // The Culture wrapper restores the thread's earlier culture when disposed, even when
            // an assertion inside throws.
            using (new Culture(System.Globalization.CultureInfo.InvariantCulture))
            {
                IFormatter formatter = FormatterBase.Get(kind);
                // GetKind must map a predefined instance back to the kind it was created from.
                Assert.Equal(kind, FormatterBase.GetKind(formatter));
                Assert.Equal(text, formatter.ToString(value));
                // The text does not always read back as the input: 255.7 shows as FFh and reads
                // back as 255, 7 shows as True and reads back as 1, and 90061 seconds shows hours
                // past 24 as 25:01:01. -1 in hex shows all sixteen digits of its 64-bit form and
                // still reads back as -1.
                Assert.Equal(back, formatter.FromString(text));
            }
        }

        [Fact]
        public void NumberFormatterOtherRadixKeepsTheSign()
        {
            NumberFormatter binary = new NumberFormatter { Radix = 2, Digits = 4 };
            // The sign stays in front of the padded magnitude: 5 is 0101 in four binary digits,
            // giving -0101 rather than a two's complement form.
            Assert.Equal("-0101", binary.ToString(-5));
            Assert.Equal(-5, binary.FromString("-0101"));
            // 10 already fills the four digits, so no padding is added.
            Assert.Equal("1010", binary.ToString(10));

            NumberFormatter base36 = new NumberFormatter { Radix = 36, Digits = 1 };
            // In radix 36 the digits after 9 are letters, so 35 is Z.
            Assert.Equal("Z", base36.ToString(35));
            // Only the round trip is checked; the exact text of -71 is left open.
            Assert.Equal(-71, base36.FromString(base36.ToString(-71)));
        }

        [Fact]
        public void StringTableFallsBackToItsDefault()
        {
            StringTableFormatter table = new StringTableFormatter();
            table.Add(1, "one");
            table.SetDefaultEntry(-1, "other");
            Assert.Equal("one", table.ToString(1));
            Assert.Equal("other", table.ToString(2));
            // Lookup from text ignores case, and unknown text gives the default entry's key, -1.
            Assert.Equal(1, table.FromString("ONE"));
            Assert.Equal(-1, table.FromString("two"));
        }

        /// <summary>Sets the thread's culture for one test.</summary>
        sealed class Culture : System.IDisposable
        {
            /// <summary>
            /// Captured by the field initializer, which runs before the constructor body changes
            /// the culture.
            /// </summary>
            readonly System.Globalization.CultureInfo mOld = System.Threading.Thread.CurrentThread.CurrentCulture;

            public Culture(System.Globalization.CultureInfo culture)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            public void Dispose()
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = mOld;
            }
        }
    }

    public class SmartListTests
    {
        class Item : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public int Value { get; set; }

            public void Change(int value)
            {
                Value = value;
                // The Value setter raises nothing; only Change notifies, so the test controls when
                // ItemPropertyChanged fires.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        [Fact]
        public void AddCancelRemoveAndItemChangesRaiseTheirEvents()
        {
            SmartList<Item> list = new SmartList<Item>();
            List<string> seen = new List<string>();
            // Setting Canceled refuses the item; here any item with a negative value is refused.
            list.ItemAdded += (s, e) => { seen.Add("added " + e.Index); e.Canceled = ((Item)e.Item).Value < 0; };
            list.ItemRemoved += (s, e) => seen.Add("removed " + e.Index + " " + e.Action);
            list.ListChanged += (s, e) => seen.Add(e.ListChangedType.ToString());
            list.ItemPropertyChanged += (s, e) => seen.Add(e.PropertyName + "=" + e.Value + " of " + ((Item)e.Instance).Value);

            Item a = new Item { Value = 1 };
            list.Add(a);
            list.Add(new Item { Value = -1 });
            // The refused item is not kept: it is reported as added at index 1, then removed at
            // index 1, and no ListChanged ItemAdded follows it.
            Assert.Single(list);
            a.Change(5);
            list.Remove(a);
            // After removal the list no longer listens to the item, so this change adds nothing to
            // seen.
            a.Change(6);

            // The ItemPropertyChanged entry reads "Value=5 of 5": the event's value and the item's
            // own value agree.
            Assert.Equal(new[] { "added 0", "ItemAdded", "added 1", "removed 1 ItemRemoved", "Value=5 of 5", "removed 0 ItemRemoved", "ItemDeleted" }, seen);
            // Remove and ItemRemoved are the same action value.
            Assert.Equal(SmartListAction.Remove, SmartListAction.ItemRemoved);
        }
    }
}
