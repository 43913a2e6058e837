/*
 * Decompresses a DEFLATE-style bit stream into bytes that callers pull through InflateStream.Read.
 * Each Read reads block headers as needed, then either copies stored bytes straight from the input
 * or decodes Huffman symbols into literals and back-references. OutputWindow keeps the recent
 * output so that back-references can be resolved across calls. BitReader serves both bits, least
 * significant first, and raw byte runs from the same input stream. Decoder state, including a
 * partly copied match, survives between Read calls, so any request size works.
 */
using System;
using System.IO;

/// <summary>
/// Growable int array that starts with 16 slots and doubles its backing array whenever it is full.
/// </summary>
internal class IntList
{
    private int[] items;
    private int count;

    public int Count
    {
        get
        {
            return count;
        }
    }

    public int this[int index]
    {
        get
        {
            return items[index];
        }
    }

    public IntList()
    {
        items = new int[16];
    }

    /// <summary>
    /// Returns the index where the value was stored. Example: the 17th Add finds count 16 equal to
    /// the length, copies into a 32-slot array, stores the value at 16 and returns 16.
    /// </summary>
    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] larger = new int[count * 2];
            Array.Copy(items, 0, larger, 0, count);
            items = larger;
        }
        items[count] = value;
        return count++;
    }

    /// <summary>
    /// Copies only the used slots, so the result's length equals Count and later Adds do not affect
    /// it.
    /// </summary>
    public int[] ToArray()
    {
        int[] result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

/// <summary>
/// Decoding tree node: DecodeSymbol goes left on a 0 bit and right on a 1 bit until it reaches a
/// node with isLeaf set, and that node's symbol is the result.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool isLeaf;
    internal ushort symbol;
    internal HuffmanNode left;
    internal HuffmanNode right;
}

/// <summary>
/// Tree pair for one block: lengthCodes yields literals, the end-of-block marker and length
/// symbols, and distanceCodes yields distance codes for back-references.
/// </summary>
internal sealed class HuffmanCodes
{
    internal HuffmanNode lengthCodes;
    internal HuffmanNode distanceCodes;
}

internal sealed class Inflater
{
    /// <summary>
    /// Compared against the 3-bit type field in ReadBlockHeader; any other value selects none of
    /// its three branches.
    /// </summary>
    private const int FixedBlock = 1;
    private const int StoredBlock = 3;
    private const int DynamicBlock = 6;
    private const int EndOfBlock = 256;
    /// <summary>
    /// XORed with the 16-bit field that follows a stored block header to get that block's byte
    /// count.
    /// </summary>
    private const int StoredLengthKey = 0x7CFC;

    /// <summary>
    /// Copies all decompressed content from input to output in 4096-byte pieces until Read returns
    /// 0; neither stream is closed here.
    /// </summary>
    public static void Inflate(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        InflateStream stream = new InflateStream(input);
        int read;
        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }

    public sealed class InflateStream
    {
        private BitReader reader;
        private HuffmanCodes codes;
        private bool finalBlock;
        /// <summary>
        /// Bytes of the current stored block not yet copied out.
        /// </summary>
        private int storedRemaining;
        private bool eof;
        /// <summary>
        /// Bytes of the current match still owed to the caller, resumed at the start of the next
        /// ReadBlock together with the saved distance.
        /// </summary>
        private int copyRemaining;
        private bool blockDone;
        private OutputWindow window = new OutputWindow(32769);
        /// <summary>
        /// -1 means the next Read must parse a new block header first.
        /// </summary>
        private int blockType = -1;
        private int distance = -1;

        public InflateStream(Stream input)
        {
            reader = new BitReader(input);
        }

        /// <summary>
        /// Returns fewer than count bytes only when the stream has ended, because the loop stops
        /// early only on eof; a return of 0 means no more data.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || eof)
            {
                return 0;
            }
            int total = 0;
            while (total < count)
            {
                // ReadBlockHeader returns false once the block flagged as final has been read,
                // which ends the stream.
                while (blockType < 0 && !eof)
                {
                    eof = !ReadBlockHeader();
                }
                if (eof)
                {
                    break;
                }
                int read = ReadBlock(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    // A zero result means the current block has nothing left, so the next pass
                    // reads the following header.
                    blockType = -1;
                }
            }
            return total;
        }

        private bool ReadBlockHeader()
        {
            if (finalBlock)
            {
                return false;
            }
            // The first header bit marks the last block, and the next ReadBlockHeader call checks
            // that flag.
            finalBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(3);
            if (blockType == StoredBlock)
            {
                // AlignToByte drops only the rest of the current byte, because BitReader never
                // holds more than 7 unread bits between calls.
                reader.AlignToByte();
                storedRemaining = reader.ReadBits(16) ^ StoredLengthKey;
                codes = null;
                blockDone = true;
            }
            else if (blockType == FixedBlock)
            {
                storedRemaining = 0;
                codes = HuffmanTables.FixedCodes;
                blockDone = false;
            }
            else if (blockType == DynamicBlock)
            {
                GridPoint[] lengthPoints;
                GridPoint[] distancePoints;
                ReadDynamicCodes(reader, out lengthPoints, out distancePoints);
                storedRemaining = 0;
                codes = HuffmanTables.CreateCodes(lengthPoints, distancePoints);
                blockDone = false;
            }
            return true;
        }

        /// <summary>
        /// Returns the number of bytes written to buffer; 0 tells Read the block is finished.
        /// Stored blocks copy straight from the input. Huffman blocks first finish any match left
        /// from the previous call, then decode until count is used up or the end-of-block symbol
        /// appears, and after that later calls return 0.
        /// </summary>
        private int ReadBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == StoredBlock)
            {
                if (storedRemaining > 0)
                {
                    int length = reader.ReadRaw(buffer, offset, Math.Min(count, storedRemaining));
                    // Stored bytes also go into the window, so a later Huffman block can refer
                    // back into them.
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!blockDone)
            {
                if (copyRemaining > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }
                while (count > 0)
                {
                    int symbol = DecodeSymbol(reader, codes.lengthCodes);
                    blockDone = symbol == EndOfBlock;
                    if (blockDone)
                    {
                        break;
                    }
                    // Symbols below 256 are literal bytes and go both to the caller and to the
                    // window.
                    if (symbol < EndOfBlock)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        // Symbols 257 to 285 give a match length from a base value plus extra
                        // bits, followed by a distance taken from the distance tree.
                        int length = ReadLength(reader, symbol);
                        distance = ReadDistance(reader, codes.distanceCodes);
                        // The distance must fall inside both the window and the output produced so
                        // far. For example, distance 5 after only 3 output bytes is rejected.
                        if (distance <= 0 || distance > window.size || distance > window.totalWritten)
                        {
                            throw new InvalidDataException("Invalid match distance in compressed data.");
                        }
                        copyRemaining = length;
                        CopyMatch(buffer, ref offset, ref count);
                    }
                }
            }
            return offset - start;
        }

        /// <summary>
        /// Copies up to count bytes of the pending match by repeating a chunk of at most distance
        /// bytes. Example: distance 3, length 7 copies 3, then 3, then 1, which reproduces an
        /// overlapping match that repeats every 3 bytes.
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int remaining = Math.Min(copyRemaining, count);
            // Limiting the request to distance bytes keeps GetLastBytes within data already in the
            // window. With distance 1 and length 5, the chunk is a single byte copied five times.
            byte[] chunk = window.GetLastBytes(distance, Math.Min(remaining, distance));
            // The counters are reduced up front. Any copyRemaining left over is resumed by the
            // next call with the same distance, which still lines up because the pattern repeats
            // every distance bytes.
            count -= remaining;
            copyRemaining -= remaining;
            while (remaining > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                remaining -= chunk.Length;
                window.Write(chunk, 0, chunk.Length);
            }
            Array.Copy(chunk, 0, buffer, offset, remaining);
            offset += remaining;
            window.Write(chunk, 0, remaining);
        }

        /// <summary>
        /// Decodes and discards up to count bytes and returns false if the stream ended first.
        /// Skipped bytes still pass through the window, so later matches can refer to them.
        /// </summary>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        /// <summary>
        /// Decodes through the final block. Because BitReader reads bytes only on demand, the input
        /// is left just past the last byte that held compressed bits.
        /// </summary>
        public void Drain()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Reads one bit per tree level, so a 7-bit code costs seven ReadBits(1) calls.
        /// </summary>
        private static int DecodeSymbol(BitReader bitReader, HuffmanNode node)
        {
            while (node != null && !node.isLeaf)
            {
                node = bitReader.ReadBits(1) > 0 ? node.right : node.left;
            }
            return node.symbol;
        }

        /// <summary>
        /// Example: if GetLengthBase yields base 11 with 1 extra bit, a following 1 bit gives
        /// length 12.
        /// </summary>
        private static int ReadLength(BitReader bitReader, int symbol)
        {
            int baseLength;
            int extraBits;
            HuffmanTables.GetLengthBase(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + bitReader.ReadBits(extraBits);
            }
            return baseLength;
        }

        private static int ReadDistance(BitReader bitReader, HuffmanNode tree)
        {
            int code = DecodeSymbol(bitReader, tree);
            // Checks the decoded code against both tables before indexing them.
            if (code < 0 || code >= HuffmanTables.DistanceBase.Length || code >= HuffmanTables.DistanceExtraBits.Length)
            {
                throw new InvalidDataException("Invalid distance code in compressed data.");
            }
            int baseDistance = HuffmanTables.DistanceBase[code];
            int extraBits = HuffmanTables.DistanceExtraBits[code];
            if (extraBits > 0)
            {
                return baseDistance + bitReader.ReadBits(extraBits);
            }
            return baseDistance;
        }

        private void ReadDynamicCodes(BitReader bitReader, out GridPoint[] lengthPoints, out GridPoint[] distancePoints)
        {
            // The header counts are stored with offsets: 5 bits plus 257 literal/length lengths, 5
            // bits plus 1 distance lengths, and 4 bits plus 4 code-length lengths.
            int literalCount = bitReader.ReadBits(5) + 257;
            int distanceCount = bitReader.ReadBits(5) + 1;
            int codeLengthCount = bitReader.ReadBits(4) + 4;
            int[] order = HuffmanTables.CodeLengthOrder;
            int[] codeLengths = new int[19];
            // Lengths arrive in CodeLengthOrder's permuted order, and positions beyond
            // codeLengthCount stay 0.
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengths[order[i]] = bitReader.ReadBits(3);
            }
            HuffmanNode tree = HuffmanTables.BuildTree(HuffmanTables.CreatePoints(codeLengths));
            // Both length lists are read as one run, so repeat codes can cross the boundary. The
            // first literalCount entries go to lengthPoints and the rest go to distancePoints.
            int[] lengths = ReadCodeLengths(bitReader, tree, literalCount + distanceCount);
            lengthPoints = new GridPoint[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                lengthPoints[i].Row = lengths[i];
            }
            HuffmanTables.AssignCodes(lengthPoints);
            distancePoints = new GridPoint[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distancePoints[i].Row = lengths[i + literalCount];
            }
            HuffmanTables.AssignCodes(distancePoints);
        }

        private static int[] ReadCodeLengths(BitReader bitReader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            int index = 0;
            while (index < count)
            {
                int symbol = DecodeSymbol(bitReader, tree);
                // Symbols 0 to 15 are lengths taken as they are; 16, 17 and 18 encode runs whose
                // size comes from the extra bits that follow.
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = bitReader.ReadBits(2) + 3;
                    // Repeat code 16 copies the previous length, so it is invalid at index 0, and
                    // no run may pass the end of the array.
                    if (index == 0 || index + repeat > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }
                    for (int i = 0; i < repeat; i++)
                    {
                        lengths[index + i] = lengths[index - 1];
                    }
                    // The loop's index++ adds the last step. For example, 16 with repeat 3 at
                    // index 4 fills entries 4 to 6 and leaves index at 7.
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = bitReader.ReadBits(3) + 3;
                    if (index + zeros > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }
                    // Zero runs only advance index, because a new array already holds zeros. Code
                    // 17 covers 3 to 10 entries.
                    index += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = bitReader.ReadBits(7) + 11;
                    if (index + zeros > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }
                    // Code 18 covers 11 to 138 zero entries.
                    index += zeros - 1;
                }
                index++;
            }
            return lengths;
        }
    }

    /// <summary>
    /// New bytes are placed above the bits already held. bitOffset counts consumed bits in that
    /// store, and position counts all bits consumed, including those skipped by alignment or read
    /// raw.
    /// </summary>
    private sealed class BitReader
    {
        private uint bits;
        private int bitOffset;
        private int bitCount;
        private Stream stream;
        internal long position;

        internal BitReader(Stream input)
        {
            stream = input;
        }

        internal int ReadBits(int count)
        {
            position += count;
            // needed is the shortfall after the unread bits, and bytes are loaded only until it is
            // covered, so fewer than 8 unread bits remain afterward. Example: with 5 unread bits,
            // ReadBits(16) loads two bytes.
            int needed = count - (bitCount - bitOffset);
            while (needed > 0)
            {
                // At end of input ReadByte returns -1, and the checked conversion turns that into
                // an OverflowException.
                bits |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
                needed -= 8;
            }
            int result = (int)(bits >> bitOffset) & ((1 << count) - 1);
            bitOffset += count;
            if (bitCount == bitOffset)
            {
                bitCount = bitOffset = 0;
                bits = 0u;
                return result;
            }
            // Shifting out consumed bits once a whole byte is used keeps bitOffset below 8 between
            // calls, which leaves room in the 32-bit store.
            if (bitOffset >= 8)
            {
                bits >>= bitOffset;
                bitCount -= bitOffset;
                bitOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Discards the unread remainder of the current byte and counts those bits in position.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitOffset)
            {
                position += bitCount - bitOffset;
            }
            bitCount = bitOffset = 0;
            bits = 0u;
        }

        /// <summary>
        /// Calls Stream.Read repeatedly because it may return fewer bytes than asked. The loop
        /// stops early only when the stream returns 0, so a short result means the input ended.
        /// Buffered bits are not used, so callers align first.
        /// </summary>
        internal int ReadRaw(byte[] buffer, int offset, int count)
        {
            int read = 0;
            for (int last = 1; read < count && last > 0; read += last)
            {
                last = stream.Read(buffer, offset + read, count - read);
            }
            position += read << 3;
            return read;
        }
    }

    /// <summary>
    /// Circular history of produced bytes: index is the next write slot, and it wraps to 0 at size.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] buffer;
        private int index;
        internal int size;
        /// <summary>
        /// Total bytes ever written, which lets ReadBlock reject distances that reach back before
        /// the start of the output.
        /// </summary>
        internal long totalWritten;

        internal OutputWindow(int size)
        {
            this.size = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[index++] = value;
            if (index >= size)
            {
                index = 0;
            }
            totalWritten++;
        }

        internal void Write(byte[] data, int offset, int count)
        {
            totalWritten += count;
            if (count >= size)
            {
                Array.Copy(data, offset, buffer, 0, size);
                index = 0;
                return;
            }
            // Splits a write that crosses the end of the buffer. Example: with size 32769, index
            // 32760 and count 20, the first 9 bytes go to the end, the other 11 go to the start,
            // and index becomes 11.
            if (index + count > size)
            {
                int first = size - index;
                int second = index + count - size;
                Array.Copy(data, offset, buffer, index, first);
                Array.Copy(data, offset + first, buffer, 0, second);
                index = second;
                return;
            }
            Array.Copy(data, offset, buffer, index, count);
            index += count;
            if (index == size)
            {
                index = 0;
            }
        }

        /// <summary>
        /// Returns count bytes starting distance bytes before index; callers keep count at or below
        /// distance. Example: with index 5, distance 10 and count 10, tail is 5, so the last 5
        /// buffer slots come first, followed by slots 0 to 4.
        /// </summary>
        internal byte[] GetLastBytes(int distance, int count)
        {
            byte[] result = new byte[count];
            if (index < distance)
            {
                int tail = distance - index;
                if (tail >= count)
                {
                    Array.Copy(buffer, size - tail, result, 0, count);
                    return result;
                }
                Array.Copy(buffer, size - tail, result, 0, tail);
                Array.Copy(buffer, 0, result, tail, count - tail);
                return result;
            }
            Array.Copy(buffer, index - distance, result, 0, count);
            return result;
        }
    }
}
