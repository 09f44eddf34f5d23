namespace Grouper.Sharing
{
	using System;
	using System.IO;
	using System.Diagnostics;
	using Grouper.WebClientUtils;

	/// <summary>
	/// Keeps one bit per block of a transferred file. A new instance starts with no block complete
	/// unless told otherwise.
	/// </summary>
	public class BlockInventory
	{
		// the target block count is the number of blocks we like to see for a 
		// typical file
		private const int TARGET_BLOCK_COUNT = 1024;

		private const long BLOCK_SIZE_GRANULARITY = 10240;

		private long _nBlockCount = 0;
		private LongBitArray _rgInventory;

		private long _cbBlockSizeMultiple;
		public long BlockSize
		{
			get { return BLOCK_SIZE_GRANULARITY * _cbBlockSizeMultiple; }
		}

		public long BlockCount
		{
			get { return _nBlockCount; }
		}

		/// <summary>
		/// Block size is a multiple of 10240, aiming at about 1024 blocks. Rounding down can give
		/// more blocks than that. Example: 25,000,000 bytes gives 24414, then a multiple of 2, so
		/// 20480-byte blocks and 1221 blocks. A 50,000-byte file gets 10240-byte blocks and 5
		/// blocks. Size 0 gives 0 blocks.
		/// </summary>
		private void CalculateBlocks(long nFileSize)
		{
			// find a good blocksize value -- dividing the file size by TARGET_BLOCK_COUNT
			// to get it
			long cbBlockSize = nFileSize / TARGET_BLOCK_COUNT;
			
			// also, if the block sizes are a very granular multiple of the standard block 
			// size, an upload could go faster or there could be fewer oscillations to input
			// from worker threads
			if (cbBlockSize < BLOCK_SIZE_GRANULARITY)
			{
				cbBlockSize = BLOCK_SIZE_GRANULARITY;
			}
			
			_cbBlockSizeMultiple = cbBlockSize / BLOCK_SIZE_GRANULARITY;

			// Rounded up so a final partial block is counted.
			_nBlockCount = nFileSize / this.BlockSize;
			if (nFileSize % this.BlockSize != 0)
			{
				_nBlockCount++;
			}

		}

		/// <summary>
		/// Create a new BlockInventory of the given size with none of the blocks
		/// as complete
		/// </summary>
		/// <param name="nFileSize"></param>
		public BlockInventory(long nFileSize)
		{
			this.CalculateBlocks(nFileSize);

			_rgInventory = new LongBitArray(_nBlockCount);
		}

		/// <summary>
		/// Create a block inventory that reflects the status indicated in the 
		/// fDefault argument
		/// </summary>
		/// <param name="nFileSize"></param>
		/// <param name="fDefault"></param>
		public BlockInventory(long nFileSize, bool fDefault)
		{
			this.CalculateBlocks(nFileSize);

			_rgInventory = new LongBitArray(_nBlockCount, fDefault);
		}

		/// <summary>
		/// Create a BlockInventory with the given block count, setting the statuses
		/// according to the block inventory string.
		/// </summary>
		/// <param name="nFileSize">Size of the file to create the BlockInventory for</param>
		/// <param name="strBlockInventory">Base64 string representing block statuses</param>
		public BlockInventory(long nFileSize, string strBlockInventory) : this(nFileSize)
		{
			// convert into a byte array
			byte[] rgBlockStats = Convert.FromBase64String(strBlockInventory);

			// set the inventory
			_rgInventory.SetByteArray(rgBlockStats);
		}

		public bool this[long nIndex]
		{
			get { return _rgInventory[nIndex]; }
			set { _rgInventory[nIndex] = value; }
		}

		/// <summary>
		/// Walks every block, so the cost grows with BlockCount.
		/// </summary>
		public long Count(bool fStatus)
		{
			long nCount = 0;
			for (long i = 0; i < this.BlockCount; i++)
			{
				if (this[i] == fStatus)
				{
					nCount++;
				}
			}
			return nCount;
		}

		public override string ToString()
		{
			// Base64 of the bit bytes, the form the string constructor reads back.
			return Convert.ToBase64String(_rgInventory.ByteArray);
		}

		/// <summary>
		/// Replaces any existing file. FileShare.ReadWrite lets other handles open it while
		/// writing.
		/// </summary>
		public void WriteToFile(string strFilePath)
		{
			using (
				FileStream fs = new FileStream(
					strFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				byte[] rgb = _rgInventory.ByteArray;
				foreach (byte bt in rgb)
				{
					fs.WriteByte(bt);
				}
			}
		}

		/// <summary>
		/// Returns false and traces on any error. If opening or reading fails, the inventory is
		/// left as it was.
		/// </summary>
		public bool ReadFromFile(string strFilePath)
		{
			try
			{
				using (
					FileStream fs = new FileStream(
						strFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					byte[] rgb = new byte[fs.Length];
					for (long lb = 0; lb < fs.Length; lb++)
					{
						rgb[lb] = (byte) fs.ReadByte();
					}
					_rgInventory.SetByteArray(rgb);
				}
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteLine("BlockInventory.ReadFromFile: error reading block inventory file: " + e.ToString());
			}
			return false;

		}
	}

}
