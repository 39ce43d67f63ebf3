using System.IO;

namespace MAT.Tests
{
    /// <summary>Paths of the inputs under tests/data, copied beside the test assembly.</summary>
    static class TestData
    {
        public static string Path(string name)
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(TestData).Assembly.Location), "data", name);
        }

        public static Stream Open(string name)
        {
            return File.OpenRead(Path(name));
        }
    }
}
