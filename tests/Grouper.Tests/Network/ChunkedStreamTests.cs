/*
 * Exercises the network layer's body streams against in-memory wires: chunked bodies are written,
 * then read back or cut off midway, a file is read through a byte range, and an XML reply is sent
 * plainly or encrypted for a group. Each test builds its wire in a MemoryStream or MyMemoryStream
 * and checks the exact bytes or text that come out. The asynchronous sends and copies are waited
 * on through their IAsyncResult handles, with a five-second limit, before their End call.
 * DroppedConnectionStream stands in for a connection that drops where its data runs out.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Grouper.Network;
using Grouper.Network.UsersService;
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
			// The 8 matches the first chunk the assert below finds: "hello, c" goes out as a chunk
			// of 8 bytes.
			using (ChunkedHttpOutputStream outStream = new ChunkedHttpOutputStream(wire, false, 8))
			{
				outStream.Write(first, 0, first.Length);
				outStream.Write(second, 0, second.Length);
			}
			// Bytes written after the chunked stream is disposed stand for the next request on the
			// same connection; the reader must stop at the body's end and leave them unread.
			byte[] next = Encoding.ASCII.GetBytes("GET /next HTTP/1.1\r\n");
			wire.Write(next, 0, next.Length);
			// The CRLF is prepended because the first chunk's size line starts the wire with
			// nothing before it.
			Assert.Contains("\r\n8\r\nhello, c\r\n", "\r\n" + Encoding.ASCII.GetString(wire.ToArray()));

			wire.Position = 0;
			UndoInputStream input = new UndoInputStream(wire);
			MemoryStream body = new MemoryStream();
			using (ChunkedHttpInputStream inStream = new ChunkedHttpInputStream(input, false))
			{
				// A 5-byte buffer does not line up with the 8-byte chunks, so reads must join data
				// across chunk boundaries.
				byte[] rgb = new byte[5];
				int cb;
				while ((cb = inStream.Read(rgb, 0, rgb.Length)) != 0)
					body.Write(rgb, 0, cb);
			}

			Assert.Equal("hello, chunked world of many small chunks", Encoding.ASCII.GetString(body.ToArray()));
			// Reading on from the UndoInputStream shows the chunked reader consumed nothing past
			// the body's last chunk.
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
					// Seek works relative to the range: position 5 in the range is file byte 15,
					// so the read below yields "fghij".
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

		[Fact]
		public void XmlBodyForSeveralHostsIsSentWithItsLengthOnly()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<chat text=\"hello\"/>");
			HttpResponse resp = new HttpResponse();
			resp.SetBody(doc, false, true);
			MyMemoryStream wire = new MyMemoryStream();
			IAsyncResult ar = resp.BeginSend(wire, false, null, null, null);
			Assert.True(ar.AsyncWaitHandle.WaitOne(5000));
			resp.EndSend(ar);

			string strWire = Encoding.ASCII.GetString(wire.ToArray());
			// Adding 4 skips the blank CRLF CRLF line that ends the headers.
			int ichBody = strWire.IndexOf("\r\n\r\n") + 4;
			// Content-Length must equal every byte after the headers, so the body carries no chunk
			// framing.
			Assert.Contains("\r\nContent-Length: " + (strWire.Length - ichBody) + "\r\n", strWire);
			Assert.EndsWith("<chat text=\"hello\" />", strWire);
		}

		[Fact]
		public void GroupMessageSentTwiceGoesWithAFreshIVEachTime()
		{
			Group group = new Group(new GroupID(7), "friends", "", DateTime.UtcNow, DateTime.UtcNow, Convert.ToBase64String(new byte[32]),
				null, null, 0, false, null, 0, 0, false, 10, false);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<chat text=\"hello\"/>");
			HttpResponse resp = new HttpResponse();
			resp.SetBody(doc, true, true);
			string[] rgIV = new string[2];
			for (int i = 0; i < 2; i++)
			{
				MyMemoryStream wire = new MyMemoryStream();
				IAsyncResult ar = resp.BeginSend(wire, false, new RoutingInfo(null, null, group), null, null);
				Assert.True(ar.AsyncWaitHandle.WaitOne(5000));
				resp.EndSend(ar);
				// Code page 28591 (ISO-8859-1) maps each byte to one char and back unchanged, so
				// the encrypted body survives the round trip through a string.
				string strWire = Encoding.GetEncoding(28591).GetString(wire.ToArray());
				// 12 is the length of "grouper-IV: ".
				int ichIV = strWire.IndexOf("grouper-IV: ") + 12;
				rgIV[i] = strWire.Substring(ichIV, strWire.IndexOf("\r\n", ichIV) - ichIV);
				byte[] rgbBody = Encoding.GetEncoding(28591).GetBytes(strWire.Substring(strWire.IndexOf("\r\n\r\n") + 4));
				// Each send is decrypted with the IV from its own header, so a body sent with a
				// reused IV would fail to decode here.
				using (CryptoStream cs = new CryptoStream(new MemoryStream(rgbBody), group.CreateDecryptor(rgIV[i]), CryptoStreamMode.Read))
					Assert.Equal("<chat text=\"hello\" />", new StreamReader(cs).ReadToEnd());
			}
			Assert.NotEqual(rgIV[0], rgIV[1]);
		}

		[Fact]
		public void ChunkedBodyCutOffByTheConnectionFailsTheBlockingRead()
		{
			// The wire holds exactly one complete 5-byte chunk, then no terminating chunk.
			UndoInputStream input = new UndoInputStream(new DroppedConnectionStream(Encoding.ASCII.GetBytes("5\r\nhello\r\n")));
			using (ChunkedHttpInputStream inStream = new ChunkedHttpInputStream(input, false))
			{
				byte[] rgb = new byte[5];
				Assert.Equal(5, inStream.Read(rgb, 0, rgb.Length));
				// The next read needs another chunk size line but meets the dropped connection;
				// the test expects IOException, not 0, which would look like a clean end.
				Assert.Throws<IOException>(() => inStream.Read(rgb, 0, rgb.Length));
			}
		}

		[Fact]
		public void BodyCopyCutOffByTheConnectionReportsTheError()
		{
			MyMemoryStream output = new MyMemoryStream();
			AsyncStreamCopier copier = new AsyncStreamCopier(new DroppedConnectionStream(Encoding.ASCII.GetBytes("the first part")), output, "body in");
			Exception error = null;
			IAsyncResult ar = copier.BeginCopy(delegate(IAsyncResult arCopy)
			{
				// The copy's error surfaces from EndCopy inside the callback; Record.Exception
				// catches it so the test thread can assert on it.
				error = Record.Exception(() => copier.EndCopy(arCopy));
			}, null);
			Assert.True(ar.AsyncWaitHandle.WaitOne(5000));
			Assert.IsType<IOException>(error);
		}

		/// <summary>
		/// Gives its bytes, then fails as a connection reset where the end would come.
		/// </summary>
		private class DroppedConnectionStream : MyMemoryStream
		{
			public DroppedConnectionStream(byte[] rgb)
			{
				Write(rgb, 0, rgb.Length);
				// Rewinding puts the reads back at the first byte written.
				Position = 0;
			}

			public override int EndRead(IAsyncResult ar)
			{
				int cb = base.EndRead(ar);
				// A zero-byte read is where a real socket would report the end; here it becomes
				// the reset.
				if (cb == 0)
					throw new IOException("Connection reset by peer");
				return cb;
			}
		}
	}
}
