/*
 * Checks the transcoder Cache through GetStream. A song read through the returned stream comes
 * back byte for byte, and it is left as a file named by the item id with a .wma extension under
 * the cache folder. A later call for the same id is then served from that file as a FileStream,
 * even after the song is deleted. The second test overlaps two streams of one song and closes one
 * early, then checks that the kept file still holds the whole song. Each test works in its own
 * temporary folder, which is deleted at the end.
 */
using System;
using System.IO;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing.Transcoder;
using Xunit;

namespace Grouper.Tests.Media
{
	public class TranscoderTests
	{
		[Fact]
		public void ASongStreamedThroughTheCacheComesBackAndIsKeptForTheNextCall()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			try
			{
				string song = Path.Combine(folder, "song.mp3");
				byte[] bytes = new byte[300000];
				// A fixed seed gives the same 300000 random bytes in both tests; that is more than
				// the 32768-byte read buffer, so the song is read in about ten pieces.
				new Random(26).NextBytes(bytes);
				File.WriteAllBytes(song, bytes);
				ItemID id = new ItemID(new HostID(7), (ItemIDValue)42);
				Cache cache = new Cache(Path.Combine(folder, "Transcoder Cache"), Path.Combine(folder, "cache.xml"), null);

				byte[] streamed;
				using (Stream stream = cache.GetStream(id, song))
				{
					streamed = ReadToEnd(stream);
				}
				Assert.Equal(bytes, streamed);
				Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder, "Transcoder Cache", id + ".wma")));

				// the next call reads the kept file, even with the song gone
				File.Delete(song);
				using (Stream stream = cache.GetStream(id, song))
				{
					Assert.IsType<FileStream>(stream);
					Assert.Equal(bytes, ReadToEnd(stream));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// Two members listen to one song at once; one stops part way: the kept file is still the song.
		[Fact]
		public void TwoStreamsOfOneSongAtOnceKeepTheWholeSong()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			try
			{
				string song = Path.Combine(folder, "song.mp3");
				byte[] bytes = new byte[300000];
				new Random(26).NextBytes(bytes);
				File.WriteAllBytes(song, bytes);
				ItemID id = new ItemID(new HostID(7), (ItemIDValue)42);
				Cache cache = new Cache(Path.Combine(folder, "Transcoder Cache"), Path.Combine(folder, "cache.xml"), null);

				byte[] buffer = new byte[0x8000];
				using (Stream first = cache.GetStream(id, song))
				{
					// Reads until at least 100000 bytes are in; with full 32768-byte reads that
					// takes four reads, 131072 bytes, so the second stream opens while the first
					// is part way through.
					for (int cb = 0; cb < 100000; )
						cb += first.Read(buffer, 0, buffer.Length);
					using (Stream second = cache.GetStream(id, song))
					{
						// The second stream reads only one buffer and is closed early.
						second.Read(buffer, 0, buffer.Length);
					}
					ReadToEnd(first);
				}

				File.Delete(song);
				using (Stream stream = cache.GetStream(id, song))
				{
					Assert.Equal(bytes, ReadToEnd(stream));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		static byte[] ReadToEnd(Stream stream)
		{
			MemoryStream all = new MemoryStream();
			byte[] buffer = new byte[0x8000];
			int read;
			while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
			{
				all.Write(buffer, 0, read);
			}
			return all.ToArray();
		}
	}
}
