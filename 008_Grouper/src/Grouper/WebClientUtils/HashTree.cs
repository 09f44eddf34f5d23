/*
 * Builds, stores and checks a binary tree of hashes over a file cut into 10240-byte blocks,
 * alongside a long-indexed bit array, an integer range that can wrap around a modulus, and a
 * Hashtable-backed set. Start lays out the whole hash file first: the level count, then each
 * level's node count and presence bits, then placeholder hash slots, with the top level first.
 * Update feeds source bytes into a block buffer whose first byte is a 0 leaf prefix, and Finish
 * hashes the last partial block and folds the stack of pending nodes into the root; these must run
 * in that order, and Calculate runs them for a whole file. WriteNode fills each node's slot and
 * presence bit as nodes are combined. LoadVerified reads the same layout back and checks every
 * stored parent against its children, after which VerifyBlockRange rehashes chosen source blocks
 * against the stored leaves. Verify chains both and also compares the tree's shape with the shape
 * the source length implies.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;

namespace Grouper.WebClientUtils
{
#region HashTree

    /// <summary>
    /// Holds one tree at a time, either built through Start, Update and Finish, which share the
    /// block buffer, node stack and open writer, or loaded by LoadVerified, which fills the same
    /// per-level layout arrays that VerifyBlockRange reads. Level 0 holds the leaves, one per
    /// source block, and the highest level holds the root.
    /// </summary>
    public class HashTree
    {
        // number of bytes in a block
        public const int BLOCK_SIZE = 10240;

        // structures:
        // 0 .. leaves
        private HashNode    _nodeRoot;
        /// <summary>
        /// Filled by LoadVerified from the file header.
        /// </summary>
        private int         _nLevels;
        private long        _nNodes;
        /// <summary>
        /// File offsets, indexed by level, of each level's first presence byte and first hash slot;
        /// WriteNode seeks to them while building and the verify code seeks to the hash starts
        /// while checking.
        /// </summary>
        private long[]      _rgLevelPresencePositions;
        private long[]      _rgLevelHashStartPositions;
        /// <summary>
        /// Node count per level, and one presence bit per node that is set once that node's hash
        /// has been written.
        /// </summary>
        private long[]      _rgLevelNodeCounts;
        private LongBitArray[] _rgLevelPresenceBits;

        // calculation variables
        private bool        _fStarted = false, _fFinished = false;
        /// <summary>
        /// One byte longer than a block: index 0 holds the leaf prefix 0 and source bytes go from
        /// index 1, so a full leaf buffer holds 10241 bytes.
        /// </summary>
        private byte[]      _rgbBlock = new byte[BLOCK_SIZE + 1];
        /// <summary>
        /// Pending subtree nodes while building; AddNode keeps their levels strictly higher the
        /// deeper they sit in the stack.
        /// </summary>
        private Stack       _sNodes;
        /// <summary>
        /// Next free index in _rgbBlock; 1 means the current block holds no source bytes yet.
        /// </summary>
        private int         _nBlockPos;
        /// <summary>
        /// Per level, how many nodes WriteNode has written so far, which is also the slot index for
        /// the next one.
        /// </summary>
        private long[]      _rgLevelNodeNum;

        // file I/O variables
        private FileStream      _streamHashFile;
        /// <summary>
        /// Open from Start until Finish closes it.
        /// </summary>
        private BinaryWriter    _bwHashFile;

        public int Levels
        {
            get { return _nLevels; }
        }

        public long Nodes
        {
            get { return _nNodes; }
        }

        public long[] LevelNodeCounts
        {
            // Returns a copy, so callers cannot change the counts the tree reads.
            get { return (long[])_rgLevelNodeCounts.Clone(); }
        }

        public Hash RootHash
        {
            // Throws a NullReferenceException until Finish or a successful LoadVerified has set
            // _nodeRoot.
            get { return _nodeRoot.Hash; }
        }

        /// <summary>
        /// Works out, from a source length alone, how many nodes each level of the tree will have,
        /// so the file can be laid out before any hashing and checked against afterwards.
        /// </summary>
        class HashTreeDimensions
        {
            public int      Levels;
            public long     Nodes;
            public long[]   LevelNodeCounts;

            /// <summary>
            /// Each level has half the nodes of the level below; an odd node left over is counted
            /// in nNibs and carried up until it can pair. For 5 blocks: level 0 has 5, the next
            /// level 2 with one carried; from 2 the next is 1, odd while one is carried, so it
            /// becomes 2 and the carry clears; then 1, and then 0 ends the loop. Counts are 5, 2,
            /// 2, 1: 4 levels and 10 nodes.
            /// </summary>
            public HashTreeDimensions(long nSourceLength)
            {
                // blocks: at level 0
                long nBlocks = nSourceLength / BLOCK_SIZE;
                // Rounds up so a partial last block gets its own leaf: 20481 bytes give 3 blocks.
                if ( nSourceLength % BLOCK_SIZE != 0 )
                    nBlocks++;

                // there must be at least 1 level!
                if ( nBlocks < 1 )
                    nBlocks = 1;

                ArrayList al = new ArrayList();
                int     nLevels = 0;
                long    nLevel = nBlocks, nNibs = 0, nNodes = 0;
                do
                {
                    nNodes += nLevel;
                    al.Add(nLevel);

                    long nNext = nLevel / 2;
                    nNibs += nLevel % 2;
                    // A carried node pairs with the odd one out of the next level, so that level
                    // gets one extra slot for it and the carry is cleared.
                    if ( nNibs == 1 && nNext % 2 == 1 )
                    {
                        nNext++;
                        nNibs = 0;
                    }

                    nLevel = nNext;

                    nLevels++;
                }
                while ( nLevel > 0 );

                Levels              = nLevels;
                Nodes               = nNodes;
                LevelNodeCounts     = new long[al.Count];

                al.CopyTo(LevelNodeCounts);
            }

            /// <summary>
            /// Size of the hash file that would be created for this file.
            /// </summary>
            public long HashFileSize
            {
                // Adds the 4-byte level count, then per level a 4-byte level number, an 8-byte
                // node count and one presence bit per node rounded up to whole bytes, then
                // Hash.SIZE bytes per node, which is what Start writes. For counts 5, 2, 2, 1 that
                // is 4 + 4 × 12 + 4 presence bytes, plus 10 hashes.
                get
                {
                    long nSize = 0;

                    // Levels
                    nSize += 4;

                    for ( int nLevel = Levels - 1; nLevel >= 0; nLevel-- )
                    {
                        // Level
                        nSize += 4;
                        // Nodes
                        nSize += 8;

                        // Presence (bits)
                        long nPresenceBytes = LevelNodeCounts[nLevel] / 8;
                        if ( ( LevelNodeCounts[nLevel] % 8 ) != 0 )
                            nPresenceBytes++;

                        nSize += nPresenceBytes;
                    }

                    // Hash Values
                    nSize += Hash.SIZE * Nodes;

                    return nSize;
                }
            }
        }

        /// <summary>
        /// Size of the hash file Calculate would write for a source of this length, found without
        /// reading anything.
        /// </summary>
        public static long HashFileSize(long nFileSize)
        {
            return new HashTreeDimensions(nFileSize).HashFileSize;
        }

        /// <summary>
        /// Prints the header and every stored hash in hex, top level first, in the order the file
        /// holds them, with a node whose presence bit is clear wrapped in NULL (...). All presence
        /// arrays are read first because the file stores every level header before any hash.
        /// </summary>
        public static void Dump(string strHashFileName)
        {
            using ( FileStream streamHashFile = new FileStream(strHashFileName, FileMode.Open, FileAccess.Read) )
            using ( BinaryReader readerHashFile = new BinaryReader(streamHashFile) )
            {
                // read stats
                int   nLevels = readerHashFile.ReadInt32();
                Console.WriteLine("Levels: " + nLevels.ToString());

                long[] rgLevelNodeCounts    = new long[nLevels];
                byte[][] rgLevelPresenceBits = new byte[nLevels][];

                long nTotalNodes = 0;
                for ( int nLevel = nLevels - 1; nLevel >= 0; nLevel-- )
                {
                    int nLevelRead = readerHashFile.ReadInt32();

                    rgLevelNodeCounts[nLevel] = readerHashFile.ReadInt64();
                    nTotalNodes += rgLevelNodeCounts[nLevel];

                    // Same rounding as in HashFileSize: 9 nodes need 2 presence bytes.
                    int nPresenceBytes = (int)rgLevelNodeCounts[nLevel] / 8;
                    if ( ( rgLevelNodeCounts[nLevel] % 8 ) != 0 )
                        nPresenceBytes++;

                    rgLevelPresenceBits[nLevel] = readerHashFile.ReadBytes(nPresenceBytes);
                }
                Console.WriteLine("Total Nodes: " + nTotalNodes);

                for ( int nLevel = nLevels - 1; nLevel >= 0; nLevel-- )
                {
                    Console.WriteLine();

                    Console.WriteLine("Level " + nLevel + ":");
                    Console.WriteLine("Nodes: " + rgLevelNodeCounts[nLevel]);

                    // Hashes follow in the same top-down level order as the headers, so reading
                    // straight through lines up with this loop.
                    for ( long n = 0; n < rgLevelNodeCounts[nLevel]; n++ )
                    {
                        byte[] rgbNode = readerHashFile.ReadBytes(Hash.SIZE);

                        // Bit n of a level sits in byte n/8 at bit n%8, least significant first,
                        // the same layout LongBitArray uses.
                        int nBit = (int)(n / 8);
                        int nIndex = (int)(n % 8);

                        byte bPresenceBit = rgLevelPresenceBits[nLevel][nBit];
                        if ( ( bPresenceBit & ( 1 << nIndex ) ) == 0 )
                        {
                            Console.Write("NULL (");
                            foreach ( byte x in rgbNode )
                                Console.Write("{0:x2}", x);
                            Console.WriteLine(")");
                        }
                        else
                        {
                            foreach ( byte x in rgbNode )
                                Console.Write("{0:x2}", x);
                            Console.WriteLine();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the hash file header into this tree, then checks that the rest of the file holds
        /// one hash per node, that every presence bit is set and that each parent matches its
        /// children, returning false on the first mismatch. Leaves cannot be checked without the
        /// source; VerifyBlockRange does that, using the positions set here.
        /// </summary>
        public bool LoadVerified(string strHashFileName)
        {
            #region read and check structures
            using ( FileStream streamHashFile = new FileStream(strHashFileName, FileMode.Open, FileAccess.Read) )
            using ( BinaryReader readerHashFile = new BinaryReader(streamHashFile) )
            {
                _nLevels                = readerHashFile.ReadInt32();
                _rgLevelNodeCounts      = new long[_nLevels];
                _rgLevelPresencePositions = new long[_nLevels];
                _rgLevelPresenceBits   = new LongBitArray[_nLevels];

                _nNodes = 0;
                // important - first read structure
                for ( int nLevel = _nLevels - 1; nLevel >= 0; nLevel-- )
                {
                    // The level number is read only to move past it.
                    readerHashFile.ReadInt32();

                    _rgLevelNodeCounts[nLevel] = readerHashFile.ReadInt64();
                    _nNodes += _rgLevelNodeCounts[nLevel];

                    int nPresenceBytes = (int)_rgLevelNodeCounts[nLevel] / 8;
                    if ( ( _rgLevelNodeCounts[nLevel] % 8 ) != 0 )
                        nPresenceBytes++;

                    // Offset of this level's presence bytes, the same offset Start records.
                    _rgLevelPresencePositions[nLevel] = streamHashFile.Position;
                    _rgLevelPresenceBits[nLevel] = new LongBitArray(_rgLevelNodeCounts[nLevel]);
                    _rgLevelPresenceBits[nLevel].SetByteArray(readerHashFile.ReadBytes(nPresenceBytes));
                }

                // make sure there's nothing else
                if ( _nNodes != ( streamHashFile.Length - streamHashFile.Position ) / Hash.SIZE )
                    return false;

                // setup positions
                _rgLevelHashStartPositions = new long[_nLevels];

                // Hash blocks follow the header in the same top-down level order, so each level
                // starts where the one above ends.
                long pos = streamHashFile.Position;
                for ( int nLevel = _nLevels - 1; nLevel >= 0; nLevel-- )
                {
                    _rgLevelHashStartPositions[nLevel] = pos;
                    pos += _rgLevelNodeCounts[nLevel] * Hash.SIZE;
                }
                #endregion

                // First byte is leaf prefix
                byte[] rgLeafSample = new byte[BLOCK_SIZE + 1];
                rgLeafSample[0] = (byte)0;

                // Scratch buffers reused for every node and its children.
                byte[] rgbHash = new byte[Hash.SIZE];
                byte[] rgbLeft = new byte[Hash.SIZE];
                byte[] rgbRight = new byte[Hash.SIZE];

                // for every node at every level...
                for ( int nLevel = _nLevels - 1; nLevel >= 0; nLevel-- )
                {
                    for ( long nNode = 0; nNode < _rgLevelNodeCounts[nLevel]; nNode++ )
                    {
                        // read node
                        streamHashFile.Seek(_rgLevelHashStartPositions[nLevel] + nNode * Hash.SIZE, SeekOrigin.Begin);
                        readerHashFile.Read(rgbHash, 0, rgbHash.Length);

                        // check node presence flag
                        if ( !_rgLevelPresenceBits[nLevel][nNode] )
                            return false;

                        // if level > 0 ...
                        if ( nLevel > 0 )
                        {
                            // read children into hashes
                            long nChildLevel = nLevel - 1;
                            // Node n's children are nodes 2n and 2n+1 one level down.
                            long nChildLeft = nNode * 2;

                            if ( nChildLeft < _rgLevelNodeCounts[nChildLevel] )
                            {
                                // read left child
                                streamHashFile.Seek(_rgLevelHashStartPositions[nChildLevel] + nChildLeft * Hash.SIZE, SeekOrigin.Begin);
                                readerHashFile.Read(rgbLeft, 0, rgbLeft.Length);

                                // When 2n+1 is past the end of the level below, the left child is
                                // an odd node raised one level, and Finish writes its hash
                                // unchanged as the parent.
                                long nChildRight = nChildLeft + 1;
                                if ( nChildRight < _rgLevelNodeCounts[nChildLevel] )
                                {
                                    // read right child
                                    streamHashFile.Seek(_rgLevelHashStartPositions[nChildLevel] + nChildRight * Hash.SIZE, SeekOrigin.Begin);
                                    readerHashFile.Read(rgbRight, 0, rgbRight.Length);

                                    // compare node to hash of both children
                                    HashNode nodeParent = new HashNode(rgbLeft, rgbRight, nLevel);
                                    for ( int nByte = 0; nByte < Hash.SIZE; nByte++ )
                                        if ( rgbHash[nByte] != nodeParent.Hash.Data[nByte] )
                                            return false;
                                }
                                else
                                {
                                    // a single child carries the node's hash
                                    for ( int nByte = 0; nByte < Hash.SIZE; nByte++ )
                                        if ( rgbHash[nByte] != rgbLeft[nByte] )
                                            return false;
                                }

                                // Done with this node; the search below is only for a node whose
                                // left child index is past the end of the level below, i.e. a node
                                // raised more than one level.
                                continue;
                            }

                            // if there are no children, look for the fall through node
                            while ( _rgLevelNodeCounts[nChildLevel] % 2 == 0 )
                            {
                                // back down
                                nChildLevel--;

                                // if there's nothing... well, that's a bad tree
                                if ( nChildLevel < 0 )
                                    return false;
                            }

                            // this should be the fall-through's last child
                            long nChildIndex = _rgLevelNodeCounts[nChildLevel] - 1;

                            // read child
                            streamHashFile.Seek(_rgLevelHashStartPositions[nChildLevel] + nChildIndex * Hash.SIZE, SeekOrigin.Begin);
                            // Reads the raised node's original copy. For 5 blocks (counts 5, 2, 2,
                            // 1), level 2 node 1 has child index 2, but level 1 holds only 2 nodes
                            // and is even, and level 0 holds 5, so leaf 4 is read and must equal
                            // it.
                            readerHashFile.Read(rgbRight, 0, rgbRight.Length);

                            // compare node to single hash of children
                            for ( int nByte = 0; nByte < Hash.SIZE; nByte++ )
                                if ( rgbHash[nByte] != rgbRight[nByte] )
                                    return false;
                        }
                    }
                }

                // create the root node
                streamHashFile.Seek(_rgLevelHashStartPositions[_nLevels - 1], SeekOrigin.Begin);
                // In files laid out by HashTreeDimensions the top level holds one node, the root;
                // only its hash is kept in memory and the rest stays on disk.
                byte[] rgTopHash = readerHashFile.ReadBytes(Hash.SIZE);
                _nodeRoot = new HashNode(new Hash(rgTopHash), _nLevels - 1);
            }

            // success
            return true;
        }

        /// <summary>
        /// Checks a source file against its hash file in three stages: the tree's own consistency
        /// via LoadVerified, its shape against the shape the source length implies, then every leaf
        /// against the rehashed source blocks. Any failed check returns false; exceptions from
        /// opening the files are not caught.
        /// </summary>
        public static bool Verify(string strSourceFileName, string strHashFileName)
        {
            HashTree tree = new HashTree();

            if ( !tree.LoadVerified(strHashFileName) )
                return false;

            using ( FileStream streamHashFile = new FileStream(strHashFileName, FileMode.Open, FileAccess.Read) )
            using ( FileStream streamSourceFile = new FileStream(strSourceFileName, FileMode.Open, FileAccess.Read) )
            {
                // compare stats
                HashTreeDimensions dimensions = new HashTreeDimensions(streamSourceFile.Length);

                if ( tree.Levels != dimensions.Levels )
                    return false;

                if ( tree.Nodes != dimensions.Nodes )
                    return false;

                // Per-level counts are compared too, since equal level and node totals can still
                // hide a different split between levels.
                for ( int nLevel = 0; nLevel < tree.Levels; nLevel++ )
                    if ( tree.LevelNodeCounts[nLevel] != dimensions.LevelNodeCounts[nLevel] )
                        return false;

                // The range end is inclusive, so 0 to count−1 covers every leaf.
                if ( !tree.VerifyBlockRange(
                                            streamSourceFile,
                                            streamHashFile,
                                            new Range(0, tree.LevelNodeCounts[0] - 1)
                                            ) )
                {
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Rehashes each source block in the inclusive range, with the same 0 prefix byte Update
        /// uses, and compares it with the stored leaf hash at level 0, returning false on the first
        /// mismatch. Needs _rgLevelHashStartPositions from LoadVerified or Start, and moves both
        /// streams' positions.
        /// </summary>
        public bool VerifyBlockRange(
                                        Stream streamSourceFile,
                                        Stream streamHashFile,
                                        Range range
                                        )
        {
            byte[] rgbBlock = new byte[BLOCK_SIZE + 1];
            byte[] rgbHash = new byte[Hash.SIZE];

            rgbBlock[0] = 0;	// leaf prefix

            for ( long n = range.Start; n <= range.End; n++ )
            {
                //
                // Read source
                //

                // read corresponding hash
                streamHashFile.Seek(_rgLevelHashStartPositions[0] + n * Hash.SIZE, SeekOrigin.Begin);
                int z = streamHashFile.Read(rgbHash, 0, Hash.SIZE);

                // read file piece
                streamSourceFile.Seek(n * BLOCK_SIZE, SeekOrigin.Begin);
                // The last block can be short and an empty source gives 0 bytes, so only cb+1
                // bytes are hashed, matching the partial leaf Finish builds; a 15000-byte source
                // makes block 1 hash 1 + 4760 bytes.
                int cb = streamSourceFile.Read(rgbBlock, 1, BLOCK_SIZE);

                //
                // verify
                //

                HashNode nodeLeaf = new HashNode(rgbBlock, 0, cb + 1);

                for ( int j = 0; j < Hash.SIZE; j++ )
                    if ( rgbHash[j] != nodeLeaf.Hash.Data[j] )
                        return false;
            }

            return true;
        }

        /// <summary>
        /// Checks a single leaf as a one-block inclusive range.
        /// </summary>
        public bool VerifyBlock(
                                        Stream streamSourceFile,
                                        Stream streamHashFile,
                                        long nBlock
                                        )
        {
            return VerifyBlockRange(
                                        streamSourceFile,
                                        streamHashFile,
                                        new Range(nBlock, nBlock)
                                        );
        }

        /// <summary>
        /// Runs Start, Update and Finish over the whole source, reading it in block-sized chunks;
        /// Update accepts any chunk size, so a short read only changes how bytes are split across
        /// calls.
        /// </summary>
        public void Calculate(string strSourceFileName, string strHashFileName)
        {
            using ( FileStream streamSourceFile = new FileStream(strSourceFileName, FileMode.Open, FileAccess.Read) )
            {
                Start(strHashFileName, streamSourceFile.Length);

                byte[] rgSource = new byte[BLOCK_SIZE];
                int cRead;
                while ( ( cRead = streamSourceFile.Read(rgSource, 0, rgSource.Length ) ) != 0 )
                {
                    Update(rgSource, cRead);
                }

                Finish();
            }
        }

        /// <summary>
        /// Pushes a node after merging it, as the right child, with every stacked node whose level
        /// is not above its own, repeating with each combined node, much like carries in binary
        /// counting. With a writer open, both children are written just before they are combined,
        /// so each node reaches the file when it gets a parent.
        /// </summary>
        private void AddNode(HashNode node)
        {
            while ( _sNodes.Count > 0 && ( ( (HashNode)_sNodes.Peek() ).Level <= node.Level ) )
            {
                HashNode nodeStack = (HashNode)_sNodes.Pop();

                if ( _bwHashFile != null )
                {
                    long nLeftPos =  WriteNode(nodeStack);
                    long nRightPos = WriteNode(node);
                    node = new HashNode(nodeStack, node, nLeftPos, nRightPos);
                }
                else
                {
                    node = new HashNode(nodeStack, node);
                }
            }

            _sNodes.Push(node);
        }

        /// <summary>
        /// Writes a node's hash into the next free slot of its level, marks its presence bit and
        /// rewrites the whole presence byte holding that bit, returning the slot's file offset.
        /// Nodes at each level must arrive left to right, because the slot comes from a per-level
        /// counter; the node at index 10 lands in presence byte 1, bit 2.
        /// </summary>
        private long WriteNode(HashNode node)
        {
            long nStartPos = _rgLevelHashStartPositions[node.Level];
            int nIndex = (int)_rgLevelNodeNum[node.Level];

            long nNodePos = nStartPos + nIndex * Hash.SIZE;
            _rgLevelNodeNum[node.Level] = nIndex + 1;

            _bwHashFile.BaseStream.Seek(nNodePos, SeekOrigin.Begin);
            _bwHashFile.Write(node.Hash.Data);

            // overwrite array element with new byte value
            int nByte = nIndex / 8;

            long nBitsPos = _rgLevelPresencePositions[node.Level] + nByte;
            // Setting the bit in memory first means the byte written below also keeps the bits of
            // earlier nodes that share it.
            _rgLevelPresenceBits[node.Level][nIndex] = true;

            _bwHashFile.BaseStream.Seek(nBitsPos, SeekOrigin.Begin);
            _bwHashFile.Write(_rgLevelPresenceBits[node.Level].ByteArray[nByte]);

            return nNodePos;
        }

        /// <summary>
        /// Creates or overwrites the hash file and writes its full layout up front: the level
        /// count, then for each level from the top its number, node count and zeroed presence
        /// bytes, then a Hash.Empty placeholder for every node, again top level first. Records each
        /// level's offsets for WriteNode and resets the building state, so it must come before
        /// Update and Finish.
        /// </summary>
        public void Start(string strHashFileName, long nSourceLength)
        {
            HashTreeDimensions dimensions = new HashTreeDimensions(nSourceLength);

            _streamHashFile = new FileStream(strHashFileName, FileMode.Create, FileAccess.Write);
            _bwHashFile = new BinaryWriter(_streamHashFile);

            _rgLevelPresencePositions = new long[dimensions.Levels];
            _rgLevelHashStartPositions = new long[dimensions.Levels];

            // write levels
            _bwHashFile.Write(dimensions.Levels);

            // write each level and presence array
            for ( int nLevel = dimensions.Levels - 1; nLevel >= 0; nLevel-- )
            {
                long nLevelNumNodes = dimensions.LevelNodeCounts[nLevel];
                _bwHashFile.Write((int)nLevel);
                _bwHashFile.Write(nLevelNumNodes);

                _rgLevelPresencePositions[nLevel] = _bwHashFile.BaseStream.Position;

                long nPresenceBytes = nLevelNumNodes / 8;
                if ( ( nLevelNumNodes % 8 ) != 0 )
                    nPresenceBytes++;

                // Presence bits start clear, so a slot never filled by WriteNode stays marked
                // absent, which Dump shows as NULL and LoadVerified rejects.
                byte bPresence = (byte)0;
                for ( int n = 0; n < nPresenceBytes; n++ )
                    _bwHashFile.Write(bPresence);
            }

            // write hash values
            for ( int nLevel = dimensions.Levels - 1; nLevel >= 0; nLevel-- )
            {
                long nLevelNumNodes = dimensions.LevelNodeCounts[nLevel];

                _rgLevelHashStartPositions[nLevel] = _bwHashFile.BaseStream.Position;

                for ( int n = 0; n < nLevelNumNodes; n++ )
                {
                    _bwHashFile.Write(Hash.Empty.Data);
                }
            }

            // local maintenance
            _rgLevelNodeCounts = new long[dimensions.Levels];
            // Counters start at 0 so WriteNode fills each level from its first slot.
            _rgLevelNodeNum = new long[dimensions.Levels];
            _rgLevelPresenceBits = new LongBitArray[dimensions.Levels];
            for ( int lvl = 0; lvl < dimensions.Levels; lvl++ )
            {
                _rgLevelNodeCounts[lvl] = dimensions.LevelNodeCounts[lvl];
                _rgLevelNodeNum[lvl] = 0;

                long nLevelNodeCount = _rgLevelNodeCounts[lvl];
                _rgLevelPresenceBits[lvl] = new LongBitArray(nLevelNodeCount);
                for ( int n = 0; n < nLevelNodeCount; n++ )
                {
                    _rgLevelPresenceBits[lvl][n] = false;
                }
            }

            // local data
            _nodeRoot = null;
            _sNodes = new Stack();
            _fStarted = true;
            _fFinished = false;

            // First byte is leaf prefix
            _rgbBlock[0] = (byte)0;
            // Source bytes go after the prefix.
            _nBlockPos = 1;

        }

        /// <summary>
        /// Appends the first cbRemainingSource bytes of rgbData to the block buffer, hashing and
        /// stacking a leaf whenever the buffer reaches 10241 bytes. Chunks can be any size: 10240
        /// bytes fed as 6000 then 4240 fill exactly one leaf, and a further byte starts the next.
        /// </summary>
        public void Update(byte[] rgbData, int cbRemainingSource)
        {
            int nSourcePos = 0;
            while ( cbRemainingSource > 0 )
            {
                int cbNeeded = _rgbBlock.Length - _nBlockPos;
                int cbToCopy = Math.Min(cbNeeded, cbRemainingSource);

                Buffer.BlockCopy(rgbData, nSourcePos, _rgbBlock, _nBlockPos, cbToCopy);
                _nBlockPos += cbToCopy;
                nSourcePos += cbToCopy;
                cbRemainingSource -= cbToCopy;

                // if we've filled up our data, take the hash and start another leaf
                if ( _nBlockPos == _rgbBlock.Length )
                {
                    HashNode nodeLeaf = new HashNode(_rgbBlock);
                    AddNode(nodeLeaf);
                    // Index 0 keeps the prefix for the next block.
                    _nBlockPos = 1;
                }
            }
        }

        /// <summary>
        /// Hashes the bytes left in the buffer as a final shorter leaf, or just the prefix if no
        /// source bytes came at all, so an empty source still gets the one leaf HashTreeDimensions
        /// counts. Then folds the stack into one node, writes it as the root and closes the file;
        /// its hash is then available from RootHash.
        /// </summary>
        public void Finish()
        {
            // A source that is an exact multiple of the block size ends with _nBlockPos at 1 and a
            // non-empty stack, so no extra leaf is made.
            if ( _nBlockPos > 1 || _sNodes.Count == 0 )
            {
                HashNode nodeLeaf = new HashNode(_rgbBlock, 0, _nBlockPos);
                AddNode(nodeLeaf);
            }

            // Starts from the top of the stack, the lowest-level pending node, and works down to
            // the highest.
            HashNode node = (HashNode)_sNodes.Pop();
            while ( _sNodes.Count > 0 )
            {
                HashNode nodeUp = (HashNode)_sNodes.Pop();

                // An odd node is written at its own level, then raised unchanged to the level of
                // the node below it, as HashTreeDimensions predicts. For 5 full blocks, leaf 4 is
                // written in level 0 slot 4, raised to the level of the node built from leaves
                // 0–3, written there again, and the two combine into the root.
                if ( nodeUp.Level > node.Level )
                {
                    long nRightPos = WriteNode(node);
                    node.Level = nodeUp.Level;
                    // Both child positions point at the one slot just written, since the raised
                    // node has a single child.
                    node.LeftChildPos = nRightPos;
                    node.RightChildPos = nRightPos;
                }

                // Same merge as AddNode, with the stacked node on the left.
                if ( _bwHashFile != null )
                {
                    long nLeftPos =  WriteNode(nodeUp);
                    long nRightPos = WriteNode(node);
                    node = new HashNode(nodeUp, node, nLeftPos, nRightPos);
                }
                else
                {
                    node = new HashNode(nodeUp, node);
                }
            }

            if ( _bwHashFile != null )
            {
                WriteNode(node);
            }

            _bwHashFile.Close();
            _streamHashFile.Close();

            // Kept for RootHash.
            _nodeRoot = node;
            _fFinished = true;
        }
    }

#endregion

#region BIT ARRAY

    /// <summary>
    /// Bit array indexed by long, packed eight bits per byte with bit n in byte n/8 at bit n%8,
    /// least significant first, which is the presence-bit layout of the hash file. Element access
    /// and whole-array operations lock on the instance; Count and Length truncate the long size to
    /// int.
    /// </summary>
    public class LongBitArray : ICollection, ICloneable
    {
        long    _nCount;
        byte[]  _rgByteArray;

        public LongBitArray(long nSize)
        {
            _nCount = nSize;

            long nBytes = _nCount / 8;
            if ( ( _nCount % 8 ) != 0 )
                nBytes++;

            // Rounds up: 9 bits take 2 bytes.
            _rgByteArray = new byte[nBytes];
        }

        public LongBitArray(long nSize, bool fDefault) : this(nSize)
        {
            SetAll(fDefault);
        }

        /// <summary>
        /// The index is not checked against the bit count: an index inside the spare bits of the
        /// last byte reads or writes them, and one past the byte array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public bool this[long nIndex]
        {
            get
            {
                lock ( this )
                {
                    int nByteOffset = (int)( nIndex / 8 );
                    byte nIndexMask = (byte)( nIndex % 8 );

                    return ( _rgByteArray[nByteOffset] & ( 1 << nIndexMask ) ) != 0;
                }
            }
            set
            {
                lock ( this )
                {
                    int nByteOffset = (int)( nIndex / 8 );
                    byte nIndexMask = (byte)( nIndex % 8 );

                    if ( value )
                        _rgByteArray[nByteOffset] |= (byte)( 1 << nIndexMask );
                    else
                        _rgByteArray[nByteOffset] &= (byte)~( 1 << nIndexMask );
                }
            }
        }

        /// <summary>
        /// Fills whole bytes, so with true the spare bits past the count in the last byte are set
        /// too.
        /// </summary>
        public void SetAll(bool fDefault)
        {
            byte x;
            if ( fDefault )
                x = (byte)255;
            else
                x = (byte)0;

            lock (this)
            {
                for ( long l = 0; l < _rgByteArray.LongLength; l++ )
                {
                    _rgByteArray[l] = x;
                }
            }
        }

        /// <summary>
        /// Returns the internal array itself, not a copy; WriteNode relies on this to write the
        /// byte holding a bit it has just set.
        /// </summary>
        public byte[] ByteArray
        {
            get { return _rgByteArray; }
        }

        /// <summary>
        /// Copies the bytes in, so the caller's array stays separate; the length must equal the
        /// packed size exactly.
        /// </summary>
        public void SetByteArray(byte[] rgLongBitArray)
        {
            if ( rgLongBitArray.LongLength != _rgByteArray.LongLength )
                throw new IndexOutOfRangeException("byte array length does not match");

            rgLongBitArray.CopyTo(_rgByteArray, 0);
        }

        //
        // ICollection
        //

        public int Count
        {
            get { return (int)_nCount; }
        }

        public int Length
        {
            get { return (int)_nCount; }
        }

        public long LongLength
        {
            get { return _nCount; }
        }

        public object SyncRoot
        {
            // Matches the lock on this used by the members above.
            get { return this; }
        }

        public bool IsSynchronized
        {
            get { return true; }
        }

        /// <summary>
        /// Copies bits as bool values into array starting at index 0; the second argument limits
        /// how many bits are copied rather than giving a start index.
        /// </summary>
        public void CopyTo(Array array, int count)
        {
            lock ( this )
            {
                for ( long l = 0; l < _nCount && l < count; l++ )
                {
                    array.SetValue(this[l], l);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new LongBitArrayEnumerator(this);
        }

        /// <summary>
        /// A new array of the same bit count holding a copy of the bytes, so later changes to
        /// either one leave the other alone.
        /// </summary>
        public object Clone()
        {
            LongBitArray bits = new LongBitArray(LongLength);
            bits.SetByteArray(_rgByteArray);

            return bits;
        }
    }

    public class LongBitArrayEnumerator : IEnumerator
    {
        long             _nIndex;
        LongBitArray     _rgLongBitArray;

        public LongBitArrayEnumerator(LongBitArray rgLongBitArray)
        {
            _rgLongBitArray = rgLongBitArray;
            _nIndex = -1;		// to include first element
        }

        public void Reset()
        {
            _nIndex = -1;		// to include first element
        }

        public bool MoveNext()
        {
            _nIndex++;
            // True while the index is below the bit count, so a 0-bit array yields nothing.
            return _nIndex < _rgLongBitArray.LongLength;
        }

        public object Current
        {
            get { return _rgLongBitArray[_nIndex]; }
        }
    }

#endregion

#region RANGE

    /// <summary>
    /// Inclusive range of longs that can wrap past a modulus back to 0. A range with end below
    /// start is empty unless it has a modulus, in which case it is inverted and runs from start up
    /// to the modulus and then from 0 to end: Range(8, 2, 10) holds 8, 9, 0, 1, 2.
    /// </summary>
    public class Range : IEnumerable
    {
        long    _start;     // start of range
        long    _end;       // NOT length!
        long    _modulus;   // -1 for non-modular

        public Range(long start, long end)				// non-modular
        {
            _start = start;
            _end = end;
            _modulus = -1;
        }

        /// <summary>
        /// Checks the bounds, then keeps the modulus only for an inverted range; a forward range
        /// such as (2, 8, 10) becomes the plain range 2 to 8 with modulus −1 and so equals new
        /// Range(2, 8).
        /// </summary>
        public Range(long start, long end, long modulus)
        {
            if ( start < 0 || end < 0 || modulus < 0 )
                throw new ArgumentException("modular ranges must be positive");

            if ( modulus <= start )
                throw new ArgumentException("ranges cannot start at or beyond the modulus");

            if ( modulus <= end )
                throw new ArgumentException("ranges cannot end at or beyond the modulus");

            _start = start;
            _end = end;
            _modulus = modulus;

            if ( _end < _start )
            {
                // inverted range (always points 'forward' to higher numbers)
                return;
            }

            _modulus = -1;
        }

        public long Start
        {
            get { return _start; }
        }

        public long End
        {
            get { return _end; }
        }

        public long Modulus
        {
            get { return _modulus; }
        }

        public override bool Equals(object obj)
        {
            if ( obj == null )
                return false;

            if ( obj.GetType() != this.GetType() )
                return false;

            Range range = (Range)obj;

            return Start    == range.Start
                && End      == range.End
                && Modulus  == range.Modulus;
        }

        public override int GetHashCode()
        {
            // XOR of the three values truncated to int; equal ranges give equal codes, as Equals
            // requires.
            return (int)( Start ^ End ^ Modulus );
        }

        public bool IsEmpty
        {
            get
            {
                if ( _end < _start && _modulus == -1 )
                    return true;

                return false;
            }
        }

        public bool IsInverted
        {
            get
            {
                if ( IsEmpty )
                    return false;

                if ( _end < _start )
                    return true;

                return false;
            }
        }

        public long Length
        {
            get
            {
                if ( IsEmpty )
                    return 0;

                if ( !IsInverted )
                {
                    // Inclusive count: (3, 7) gives 5.
                    return _end + 1 - _start;
                }

                // Counts start through modulus−1, then 0 through end: (8, 2, 10) gives 10 − 8 + 3
                // = 5.
                return _modulus - _start + ( _end + 1 );
            }
        }

        public bool Contains(long n)
        {
            if ( IsEmpty )
                return false;

            // An inverted range is tested as two pieces, a low one from 0 to end and a high one
            // from start upward.
            if ( !IsInverted )
            {
                if ( _start <= n && n <= _end )
                    return true;
            }
            else
            {
                // accept n in lower end
                if ( 0 <= n && n <= _end )
                    return true;

                // accept n in high end
                if ( _start <= n && n <= _modulus )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts both ranges plain, both inverted with the same modulus, or a plain outer range
        /// with an inverted inner one; the last fits only when the outer range is exactly 0 to
        /// modulus−1, the whole cycle. A plain subrange inside an inverted range is rejected, and
        /// either range being empty gives false.
        /// </summary>
        public bool Contains(Range subrange)
        {
            if ( IsEmpty || subrange.IsEmpty )
                return false;

            // empty subrange already dealt with...
            if ( !IsInverted && subrange.IsInverted )
            {
                // special case - if outer is not inverted and starts at 0,
                // and inner is inverted and ENDS at the modulus, then it fits!
                if ( Start != 0 )
                    return false;
                if ( End != ( subrange.Modulus - 1 ) )
                    return false;
            }
            else
            {
                if ( IsInverted )
                {
                    if ( !subrange.IsInverted )
                        return false;

                    if ( subrange.Modulus != Modulus )
                        return false;
                }

                // Both ranges face the same way here, so containment comes down to bounds: (2, 9)
                // contains (3, 5), and (8, 2, 10) contains (9, 1, 10).
                if ( subrange.Start < Start )
                    return false;

                if ( subrange.End > End )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Zero-based place of n in the range's order, or −1 if n is not in it. In (8, 2, 10) the
        /// wrapped value 1 comes after 8, 9 and 0, so it gets 1 + (10 − 8) = 3, while 9 gets 9 − 8
        /// = 1.
        /// </summary>
        public long Position(long n)
        {
            if ( !Contains(n) )
                return -1;

            if ( !IsInverted )
                return n - _start;

            if ( n <= _end )
            {
                // is high half
                return n + ( _modulus - _start );
            }

            // is low half
            return n - _start;
        }

        /// <summary>
        /// Inverse of Position: the n-th value, counting from start and reduced by the modulus when
        /// there is one, so Member(2) of (8, 2, 10) is 10 % 10 = 0. Throws for n outside 0 to
        /// Length−1, which covers every index of an empty range.
        /// </summary>
        public long Member(long n)
        {
            if ( n < 0 || n >= Length )
                throw new ArgumentOutOfRangeException("index out of Range");

            long value = _start + n;

            if ( _modulus != -1 )
                value %= _modulus;

            return value;
        }

        /// <summary>
        /// Prints start and end, plus the modulus for a modular range, e.g. [8, 2 % 10].
        /// </summary>
        public override string ToString()
        {
            if ( IsEmpty )
                return "[empty]";

            string s = "[" + _start + ", " + _end;

            if ( _modulus != -1 )
                s += " % " + _modulus;

            s += "]";
            return s;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new RangeEnumerator(this);
        }
    }

    /// <summary>
    /// Yields Member(0) through Member(Length−1), reading Length on each MoveNext.
    /// </summary>
    public class RangeEnumerator : IEnumerator
    {
        long    _nIndex;
        Range   _range;


        public RangeEnumerator(Range range)
        {
            _range = range;
            Reset();
        }

        public void Reset()
        {
            _nIndex = -1;       // to include first element
        }

        public bool MoveNext()
        {
            _nIndex++;
            return _nIndex < _range.Length;
        }

        public object Current
        {
            get { return _range.Member(_nIndex); }
        }
    }

#endregion

#region SET

	/// <summary>
	/// Unordered set of objects stored as Hashtable keys with null values, so equality follows each
	/// object's Equals and GetHashCode, a duplicate adds nothing, and enumeration order is whatever
	/// the Hashtable gives.
	/// </summary>
	public class Set : ICollection
	{
		Hashtable	_mapValues = new Hashtable();

		public Set()
		{
		}

		public Set(ICollection rgValues)
		{
			AddRange(rgValues);
		}

		public void Add(object val)
		{
			// Setting by key rather than calling Hashtable.Add means a repeated value is not an
			// error; a null value throws, since Hashtable keys cannot be null.
			_mapValues[val] = null;
		}

		public void AddRange(ICollection rgValues)
		{
			foreach ( object val in rgValues )
			{
				Add(val);
			}
		}

		public void Remove(object val)
		{
			// Removing a value that is absent does nothing.
			_mapValues.Remove(val);
		}

		public void RemoveRange(ICollection rgValues)
		{
			foreach ( object val in rgValues )
			{
				Remove(val);
			}
		}

		public void Clear()
		{
			_mapValues.Clear();
		}

		public bool Contains(object val)
		{
			return _mapValues.ContainsKey(val);
		}

		/// <summary>
		/// Read-only membership test; there is no setter.
		/// </summary>
		public bool this[object val]
		{
			get { return Contains(val); }
		}

		#region ICollection

		public bool IsSynchronized
		{
			get { return false; }
		}

		public int	Count
		{
			get { return _mapValues.Count; }
		}

		public void CopyTo(Array array, int index)
		{
			// Copies the stored values in Hashtable key order.
			_mapValues.Keys.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get { return null; }
		}

		#endregion

		#region IEnumerable

		public IEnumerator GetEnumerator()
		{
			return _mapValues.Keys.GetEnumerator();
		}

		#endregion

	}
#endregion

}
