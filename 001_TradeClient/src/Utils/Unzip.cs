/*
 * Decompresses a whole gzip member held in a signed byte array into a new array sized from the
 * gzip trailer. gunzip skips the header, reads the declared size, then decodes DEFLATE blocks:
 * stored blocks are copied, while compressed blocks get code lengths that HuffmanTree turns into a
 * tree GetCode walks per symbol. GetBits and GetCode share the static read position, so calls must
 * not overlap across threads. Checked format errors throw Exception; truncated input fails with an
 * index exception.
 */
namespace TradeClient.Utils
{
    using System;
    using System.Windows;

    public class Unzip
    {
        /// <summary>
        /// Order in which dynamic blocks send the 3-bit lengths of the 19 code-length symbols;
        /// slots beyond the sent count stay 0.
        /// </summary>
        private static readonly int[] DynamicLOrder = new int[] { 
            0x10, 0x11, 0x12, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 
            14, 1, 15
         };
        private static readonly int[] ExtraDBits = new int[] { 
            0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 
            7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13
         };
        /// <summary>
        /// Base distance per distance symbol, to which ExtraDBits[symbol] extra bits are added:
        /// symbol 4 gives 5 plus one bit, so 5 or 6.
        /// </summary>
        private static readonly int[] ExtraDValues = new int[] { 
            1, 2, 3, 4, 5, 7, 9, 13, 0x11, 0x19, 0x21, 0x31, 0x41, 0x61, 0x81, 0xc1, 
            0x101, 0x181, 0x201, 0x301, 0x401, 0x601, 0x801, 0xc01, 0x1001, 0x1801, 0x2001, 0x3001, 0x4001, 0x6001
         };
        private static readonly int[] ExtraLBits = new int[] { 
            0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 
            3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0
         };
        /// <summary>
        /// Base copy length indexed by length symbol minus 257, plus ExtraLBits extra bits: symbol
        /// 265 is index 8, base 11 plus one bit, so 11 or 12.
        /// </summary>
        private static readonly int[] ExtraLValues = new int[] { 
            3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 0x11, 0x13, 0x17, 0x1b, 0x1f, 
            0x23, 0x2b, 0x33, 0x3b, 0x43, 0x53, 0x63, 0x73, 0x83, 0xa3, 0xc3, 0xe3, 0x102
         };
        /// <summary>
        /// Longest code length, and as a shift the split between the two child indexes packed into
        /// each tree node; also reused as the 0x10 header flag.
        /// </summary>
        private const int MaxBits = 0x10;
        // deflate cannot expand data by more than 1032:1
        private const long MaxDeflateRatio = 1032L;
        /// <summary>
        /// Last byte loaded from the input; its bits from _bitIndex upward are not yet consumed.
        /// </summary>
        private static int _bitByte;
        /// <summary>
        /// Bit position within _bitByte, 0 to 7; 0 means the next read loads a fresh byte.
        /// </summary>
        private static int _bitIndex;
        private static int _gIndex;

        public static sbyte[] gunzip(sbyte[] gzipData)
        {
            // Bytes 0 and 1 must be the gzip identification bytes, and byte 2 the deflate method
            // 8.
            if ((gzipData[0] != 0x1f) || (gzipData[1] != -117))
            {
                throw new Exception("压缩格式不正确。");
            }
            if (gzipData[2] != 8)
            {
                throw new Exception("压缩错误。");
            }
            // The fixed header is 10 bytes, so optional fields start at index 10.
            sbyte flags = gzipData[3];
            _gIndex = 10;
            _bitIndex = 0;
            _bitByte = 0;
            if ((flags & 4) != 0)
            {
                // Extra field: a 16-bit little-endian length is read, then that many bytes are
                // skipped.
                _gIndex += GetBits(gzipData, MaxBits);
            }
            // Name (flag 8) and comment (flag 0x10) are zero-terminated and skipped with their
            // terminator; flag 2 marks a two-byte header checksum, skipped unread.
            if ((flags & 8) != 0)
            {
                int current;
                do
                {
                    current = gzipData[_gIndex++];
                }
                while (current != 0);
            }
            if ((flags & MaxBits) != 0)
            {
                int current;
                do
                {
                    current = gzipData[_gIndex++];
                }
                while (current != 0);
            }
            if ((flags & 2) != 0)
            {
                _gIndex += 2;
            }
            int headerEnd = _gIndex;
            // The last four bytes hold the uncompressed size, little-endian, read as two 16-bit
            // halves.
            _gIndex = gzipData.Length - 4;
            int length = GetBits(gzipData, MaxBits) | (GetBits(gzipData, MaxBits) << 0x10);
            // Sizes of 2^31 or more arrive negative and are rejected, as is any size above 1032
            // times the input length: a 100-byte input may declare at most 103,200 bytes.
            if ((length < 0) || ((long)length > (long)gzipData.Length * MaxDeflateRatio))
            {
                throw new Exception("压缩格式不正确。");
            }
            _gIndex = headerEnd;
            sbyte[] destinationArray = new sbyte[length];
            int start = 0;
            _bitIndex = 0;
            _bitByte = 0;
            int final = 0;
            while (final == 0)
            {
                // Each block starts with a last-block bit and a 2-bit type: 0 stored, 1 fixed
                // codes, 2 dynamic codes.
                final = GetBits(gzipData, 1);
                int blockType = GetBits(gzipData, 2);
                if (blockType == 0)
                {
                    // Stored blocks begin on a byte boundary: dropping the unread bits of the
                    // current byte leaves _gIndex at the next whole byte, and the two-byte
                    // complement after the length is skipped unchecked.
                    _bitIndex = 0;
                    int compressDataLength = GetBits(gzipData, MaxBits);
                    _gIndex += 2;
                    if ((compressDataLength > gzipData.Length - _gIndex) || (compressDataLength > length - start))
                    {
                        throw new Exception("压缩格式不正确。");
                    }
                    Array.Copy(gzipData, _gIndex, destinationArray, start, compressDataLength);
                    _gIndex += compressDataLength;
                    start += compressDataLength;
                }
                else
                {
                    sbyte[] literalLTree;
                    sbyte[] literalDTree;
                    switch (blockType)
                    {
                        case 1:
                            {
                                // Fixed literal/length code lengths: symbols 0–143 and 280–287 get
                                // 8 bits, 144–255 get 9, 256–279 get 7; all 32 distance codes get
                                // 5 bits.
                                literalLTree = new sbyte[0x120];
                                for (int i = 0; i < 0x120; i++)
                                {
                                    if ((i < 0x90) || (i > 0x117))
                                    {
                                        literalLTree[i] = 8;
                                    }
                                    else if (i < 0x100)
                                    {
                                        literalLTree[i] = 9;
                                    }
                                    else
                                    {
                                        literalLTree[i] = 7;
                                    }
                                }
                                literalDTree = new sbyte[0x20];
                                for (int i = 0; i < literalDTree.Length; i++)
                                {
                                    literalDTree[i] = 5;
                                }
                                break;
                            }
                        case 2:
                            {
                                // Counts of literal/length codes (257 to 288), distance codes (1
                                // to 32) and code-length codes (4 to 19).
                                int literalCount = GetBits(gzipData, 5) + 0x101;
                                int distanceCount = GetBits(gzipData, 5) + 1;
                                int codeLengthCount = GetBits(gzipData, 4) + 4;
                                sbyte[] bits = new sbyte[0x13];
                                for (int j = 0; j < codeLengthCount; j++)
                                {
                                    bits[DynamicLOrder[j]] = (sbyte)GetBits(gzipData, 3);
                                }
                                int[] blTree = HuffmanTree(bits);
                                // The code-length tree decodes the literal/length lengths first,
                                // then the distance lengths, each as its own run.
                                literalLTree = DecompressCode(gzipData, blTree, literalCount);
                                literalDTree = DecompressCode(gzipData, blTree, distanceCount);
                                break;
                            }
                        default:
                            throw new Exception("压缩格式不正确。");
                    }
                    int[] literalTree = HuffmanTree(literalLTree);
                    int[] distanceTree = HuffmanTree(literalDTree);
                    while (true)
                    {
                        int code = GetCode(gzipData, literalTree);
                        // Symbol 256 ends the block; below it is a literal byte, above it a length
                        // symbol followed by a distance symbol.
                        if (code == 0x100)
                        {
                            break;
                        }
                        if (code < 0x100)
                        {
                            if (start >= length)
                            {
                                throw new Exception("压缩格式不正确。");
                            }
                            destinationArray[start++] = (sbyte)code;
                        }
                        else
                        {
                            code -= 0x101;
                            if (code >= ExtraLValues.Length)
                            {
                                throw new Exception("压缩格式不正确。");
                            }
                            int copyLength = ExtraLValues[code];
                            if (ExtraLBits[code] > 0)
                            {
                                copyLength += GetBits(gzipData, ExtraLBits[code]);
                            }
                            code = GetCode(gzipData, distanceTree);
                            if (code >= ExtraDValues.Length)
                            {
                                throw new Exception("压缩格式不正确。");
                            }
                            int distance = ExtraDValues[code];
                            if (ExtraDBits[code] > 0)
                            {
                                distance += GetBits(gzipData, ExtraDBits[code]);
                            }
                            // Rejects references before the start of the output and copies that
                            // would overrun the declared size.
                            if ((distance > start) || (copyLength > length - start))
                            {
                                throw new Exception("压缩格式不正确。");
                            }
                            // Array.Copy treats overlapping ranges as if copied through a
                            // temporary, so a distance shorter than the length is copied in
                            // distance-sized chunks to repeat the pattern: after one byte 'a',
                            // distance 1 and length 4 copy 'a' four times, giving five.
                            while (distance < copyLength)
                            {
                                Array.Copy(destinationArray, start - distance, destinationArray, start, distance);
                                start += distance;
                                copyLength -= distance;
                            }
                            Array.Copy(destinationArray, start - distance, destinationArray, start, copyLength);
                            start += copyLength;
                        }
                    }
                }
            }
            return destinationArray;
        }

        /// <summary>
        /// Reads bitCount bits least significant first: the unread high bits of _bitByte come
        /// first, then whole bytes shifted in above them, and the result is masked to bitCount
        /// bits; bitCount 3 masks with 0xFFFFFFFF shifted right by 29, which is 7.
        /// </summary>
        private static int GetBits(sbyte[] data, int bitCount)
        {
            int value = 0;
            int count = 0;
            if (_bitIndex != 0)
            {
                count = 8 - _bitIndex;
                value = _bitByte >> _bitIndex;
            }
            while (count < bitCount)
            {
                _bitByte = data[_gIndex++] & 0xff;
                value |= _bitByte << count;
                count += 8;
            }
            // A read ending exactly at a byte end wraps the index to 0, so the next read loads a
            // new byte.
            _bitIndex = (_bitIndex + bitCount) & 7;
            return (value & ((int)URShift(0xFFFFFFFFL, 0x20 - bitCount)));
        }

        /// <summary>
        /// Walks the tree one input bit at a time from the root, taking the left child on 0 and the
        /// right on 1, until it reaches a leaf (negative entry), and returns the symbol in its low
        /// 16 bits.
        /// </summary>
        private static int GetCode(sbyte[] data, int[] tree)
        {
            int node = tree[0];
            while (node >= 0)
            {
                if (_bitIndex == 0)
                {
                    _bitByte = data[_gIndex++] & 0xff;
                }
                node = ((_bitByte & (1 << _bitIndex)) == 0) ? tree[node >> MaxBits] : tree[node & 0xffff];
                _bitIndex = (_bitIndex + 1) & 7;
            }
            return (node & 0xffff);
        }

        /// <summary>
        /// Reads count code lengths with the code-length tree: symbols 0–15 are lengths and become
        /// the value to repeat, 16 repeats it 3–6 times, 17 writes 3–10 zeros and 18 writes 11–138
        /// zeros.
        /// </summary>
        private static sbyte[] DecompressCode(sbyte[] data, int[] blTree, int count)
        {
            sbyte previous = 0;
            sbyte[] lengths = new sbyte[count];
            int i = 0;
            while (i < count)
            {
                int code = GetCode(data, blTree);
                int repeat;
                switch (code)
                {
                    case 0x10:
                        repeat = GetBits(data, 2) + 3;
                        break;

                    case 0x11:
                        repeat = GetBits(data, 3) + 3;
                        previous = 0;
                        break;

                    case 0x12:
                        repeat = GetBits(data, 7) + 11;
                        previous = 0;
                        break;

                    default:
                        repeat = 0;
                        previous = (sbyte)code;
                        lengths[i++] = (sbyte)code;
                        break;
                }
                for (int j = 0; j < repeat; j++)
                {
                    lengths[i++] = previous;
                }
            }
            return lengths;
        }

        /// <summary>
        /// Builds a canonical Huffman decoding tree from per-symbol code lengths. Each node is one
        /// int with the left child index in its high 16 bits and the right in its low 16; 0 means
        /// no child yet, which works because node 0 is the root. Leaves hold the sign bit plus the
        /// symbol.
        /// </summary>
        private static int[] HuffmanTree(sbyte[] bits)
        {
            int[] lengthCounts = new int[0x11];
            for (int i = 0; i < bits.Length; i++)
            {
                lengthCounts[bits[i]]++;
            }
            int code = 0;
            lengthCounts[0] = 0;
            int[] nextCode = new int[0x11];
            // Starting code for each length: for lengths {2,1,3,3} of symbols 0–3, lengths 1, 2
            // and 3 start at 0, 2 and 6, so the codes are 10, 0, 110 and 111.
            for (int j = 1; j <= MaxBits; j++)
            {
                code = (code + lengthCounts[j - 1]) << 1;
                nextCode[j] = code;
            }
            int[] tree = new int[((bits.Length - 1) << 1) + MaxBits];
            int nextNode = 1;
            for (int k = 0; k < bits.Length; k++)
            {
                int length = bits[k];
                if (length != 0)
                {
                    code = nextCode[length]++;
                    int node = 0;
                    for (int m = length - 1; m >= 0; m--)
                    {
                        if ((code & (1 << m)) == 0)
                        {
                            int left = tree[node] >> MaxBits;
                            if (left == 0)
                            {
                                tree[node] |= nextNode << MaxBits;
                                node = nextNode++;
                            }
                            else
                            {
                                node = left;
                            }
                        }
                        else
                        {
                            int right = tree[node] & 0xffff;
                            if (right == 0)
                            {
                                tree[node] |= nextNode;
                                node = nextNode++;
                            }
                            else
                            {
                                node = right;
                            }
                        }
                    }
                    tree[node] = -2147483648 | k;
                }
            }
            return tree;
        }

        /// <summary>
        /// Logical right shift: for a negative number it adds back the high bits that sign
        /// extension filled; GetBits only calls it with a positive value.
        /// </summary>
        private static long URShift(long number, int bits)
        {
            if (number < 0L)
            {
                return ((number >> bits) + (2L << ~bits));
            }
            return (number >> bits);
        }
    }
}
