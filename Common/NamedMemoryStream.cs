/*
 * An in-memory stream that carries a settable name alongside its data.
 */
using System.IO;

namespace Common
{
	public class NamedMemoryStream : MemoryStream
	{
		public string Name { get; set; }
	}
}
