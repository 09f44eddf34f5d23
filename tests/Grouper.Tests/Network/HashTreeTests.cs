/*
 * Hashes a random file of five whole blocks and a part block into a separate hash file, then
 * checks the hash file's size and that the whole file verifies. It then loads the tree, changes
 * one byte and checks that only the block holding that byte fails VerifyBlock and that the whole
 * file no longer verifies.
 */
using System;
using System.IO;
using Grouper.WebClientUtils;
using Xunit;

namespace Grouper.Tests.Network
{
	public class HashTreeTests
	{
		[Fact]
		public void HashTreeOfAFileVerifiesItsBlocksAndRefusesAChangedBlock()
		{
			string dir = Path.Combine(Path.GetTempPath(), "hashtree-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				// five whole blocks and a part block: levels of 6, 3, 2, 1 nodes with a carried node
				byte[] data = new byte[HashTree.BLOCK_SIZE * 5 + 123];
				new Random(7).NextBytes(data);
				string source = Path.Combine(dir, "file.bin");
				string hashes = Path.Combine(dir, "file.hash");
				File.WriteAllBytes(source, data);

				new HashTree().Calculate(source, hashes);
				Assert.Equal(HashTree.HashFileSize(data.Length), new FileInfo(hashes).Length);
				Assert.True(HashTree.Verify(source, hashes));

				HashTree tree = new HashTree();
				Assert.True(tree.LoadVerified(hashes));
				Assert.Equal(28, tree.RootHash.ToString().Length);

				// Flips the byte 10 bytes into block 2, counting from 0, so block 2 fails while
				// block 1 and block 5, the 123-byte part block, still pass.
				data[HashTree.BLOCK_SIZE * 2 + 10] ^= 0xFF;
				File.WriteAllBytes(source, data);
				using (FileStream src = File.OpenRead(source))
				using (FileStream hash = File.OpenRead(hashes))
				{
					Assert.True(tree.VerifyBlock(src, hash, 1));
					Assert.False(tree.VerifyBlock(src, hash, 2));
					Assert.True(tree.VerifyBlock(src, hash, 5));
				}
				Assert.False(HashTree.Verify(source, hashes));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
