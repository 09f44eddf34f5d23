using System.IO;
using System.Text;
using Grouper.Network;
using Xunit;

namespace Grouper.Tests.Network
{
	public class ChunkedStreamTests
	{
		[Fact]
		public void ChunkedBodyReadsBackWhatWasWrittenAndLeavesTheNextBytes()
		{
			byte[] first = Encoding.ASCII.GetBytes("hello, chunked ");
			byte[] second = Encoding.ASCII.GetBytes("world of many small chunks");
			MemoryStream wire = new MemoryStream();
			using (ChunkedHttpOutputStream outStream = new ChunkedHttpOutputStream(wire, false, 8))
			{
				outStream.Write(first, 0, first.Length);
				outStream.Write(second, 0, second.Length);
			}
			byte[] next = Encoding.ASCII.GetBytes("GET /next HTTP/1.1\r\n");
			wire.Write(next, 0, next.Length);
			Assert.Contains("\r\n8\r\nhello, c\r\n", "\r\n" + Encoding.ASCII.GetString(wire.ToArray()));

			wire.Position = 0;
			UndoInputStream input = new UndoInputStream(wire);
			MemoryStream body = new MemoryStream();
			using (ChunkedHttpInputStream inStream = new ChunkedHttpInputStream(input, false))
			{
				byte[] rgb = new byte[5];
				int cb;
				while ((cb = inStream.Read(rgb, 0, rgb.Length)) != 0)
					body.Write(rgb, 0, cb);
			}

			Assert.Equal("hello, chunked world of many small chunks", Encoding.ASCII.GetString(body.ToArray()));
			Assert.Equal("GET /next HTTP/1.1", new StreamReader(input).ReadLine());
		}

		[Fact]
		public void AFileRangeSeeksAndReadsFromTheRangesStart()
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path, "0123456789abcdefghij");
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				using (FileRangeStream range = new FileRangeStream(fs, new Grouper.WebClientUtils.Range(10, 19)))
				{
					Assert.Equal(5, range.Seek(5, SeekOrigin.Begin));
					byte[] rgb = new byte[5];
					Assert.Equal(5, range.Read(rgb, 0, rgb.Length));
					Assert.Equal("fghij", Encoding.ASCII.GetString(rgb));
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
