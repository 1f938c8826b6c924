/*
 * Ignores Close, and so Dispose, until AllowClose is set, keeping contents readable.
 */
using System.IO;
namespace Ac.Model.System.Excel
{
	public class NpoiMemoryStream : MemoryStream
	{
		public bool AllowClose { get; set; }

		public override void Close()
		{
			if (AllowClose) base.Close();
		}
	}
}
