using System;

namespace Grouper.WebClientUtils
{
	/// <summary>
	/// A node of the hash tree. A leaf hashes its block buffer, whose first byte is the leaf prefix
	/// 0; an inner node hashes the prefix 1 followed by its children's hashes, and sits one level
	/// above the higher of them.
	/// </summary>
	public class HashNode
	{
		// prefix byte of an inner node (leaves carry 0 as the first byte of their buffer)
		private const byte INNER_PREFIX = 1;

		private Hash	_hash;
		private int		_nLevel;
		private long	_nLeftChildPos = -1;
		private long	_nRightChildPos = -1;

		/// <summary>
		/// Leaf of a whole block buffer (prefix byte and data).
		/// </summary>
		public HashNode(byte[] rgbBlock) : this(rgbBlock, 0, rgbBlock.Length)
		{
		}

		/// <summary>
		/// Leaf of count bytes of the block buffer from offset (prefix byte and data).
		/// </summary>
		public HashNode(byte[] rgbBlock, int offset, int count)
		{
			_hash = Hash.Compute(rgbBlock, offset, count);
			_nLevel = 0;
		}

		/// <summary>
		/// Inner node at nLevel from its children's hash bytes.
		/// </summary>
		public HashNode(byte[] rgbLeft, byte[] rgbRight, int nLevel)
		{
			byte[] rgb = new byte[1 + 2 * Hash.SIZE];
			rgb[0] = INNER_PREFIX;
			Buffer.BlockCopy(rgbLeft, 0, rgb, 1, Hash.SIZE);
			Buffer.BlockCopy(rgbRight, 0, rgb, 1 + Hash.SIZE, Hash.SIZE);

			_hash = Hash.Compute(rgb, 0, rgb.Length);
			_nLevel = nLevel;
		}

		public HashNode(HashNode nodeLeft, HashNode nodeRight)
			: this(nodeLeft.Hash.Data, nodeRight.Hash.Data, Math.Max(nodeLeft.Level, nodeRight.Level) + 1)
		{
		}

		public HashNode(HashNode nodeLeft, HashNode nodeRight, long nLeftChildPos, long nRightChildPos)
			: this(nodeLeft, nodeRight)
		{
			_nLeftChildPos = nLeftChildPos;
			_nRightChildPos = nRightChildPos;
		}

		public HashNode(Hash hash, int nLevel)
		{
			_hash = hash;
			_nLevel = nLevel;
		}

		public Hash Hash
		{
			get { return _hash; }
		}

		public int Level
		{
			get { return _nLevel; }
			set { _nLevel = value; }
		}

		public long LeftChildPos
		{
			get { return _nLeftChildPos; }
			set { _nLeftChildPos = value; }
		}

		public long RightChildPos
		{
			get { return _nRightChildPos; }
			set { _nRightChildPos = value; }
		}
	}
}
