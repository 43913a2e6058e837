/*
 * Builds canonical Huffman decoding trees from code lengths and holds fixed tables. CreatePoints
 * stores each symbol's length in Row, AssignCodes gives each nonzero length a code in Column, and
 * BuildTree turns the codes into a binary tree. CreateCodes pairs two such trees, and the static
 * constructor builds FixedCodes once through that same path.
 */
using System.IO;

internal static class HuffmanTables
{
    internal static readonly int[] CodeLengthOrder = new int[19]
    {
        16, 17, 18, 0, 8, 7, 9, 6, 10, 5,
        11, 4, 12, 3, 13, 2, 14, 1, 15
    };

    /// <summary>
    /// Each base plus 1 shifted left by the extra bits at its index gives the next base, for
    /// example 5 + (1 &lt;&lt; 1) = 7, so these two tables change together.
    /// </summary>
    internal static readonly int[] DistanceBase = new int[30]
    {
        1, 2, 3, 4, 5, 7, 9, 13, 17, 25,
        33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
        1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
    };

    internal static readonly int[] DistanceExtraBits = new int[30]
    {
        0, 0, 0, 0, 1, 1, 2, 2, 3, 3,
        4, 4, 5, 5, 6, 6, 7, 7, 8, 8,
        9, 9, 10, 10, 11, 11, 12, 12, 13, 13
    };

    internal static readonly HuffmanCodes FixedCodes;

    static HuffmanTables()
    {
        int[] lengths = new int[288];
        for (int i = 0; i < lengths.Length; i++)
        {
            // This gives 144 codes of 8 bits, 112 of 9, 24 of 7 and 8 of 8, and below come 32
            // codes of 5 bits; each set fills its tree exactly, so BuildTree does not throw.
            lengths[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
        }
        int[] distances = new int[32];
        for (int i = 0; i < distances.Length; i++)
        {
            distances[i] = 5;
        }
        FixedCodes = CreateCodes(CreatePoints(lengths), CreatePoints(distances));
    }

    internal static HuffmanCodes CreateCodes(GridPoint[] lengthPoints, GridPoint[] distancePoints)
    {
        HuffmanCodes codes = new HuffmanCodes();
        codes.lengthCodes = BuildTree(lengthPoints);
        codes.distanceCodes = BuildTree(distancePoints);
        return codes;
    }

    internal static GridPoint[] CreatePoints(int[] codeLengths)
    {
        GridPoint[] points = new GridPoint[codeLengths.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i].Row = codeLengths[i];
        }
        AssignCodes(points);
        return points;
    }

    internal static void AssignCodes(GridPoint[] points)
    {
        // The array first counts the symbols of each length, then holds the next free code of each
        // length; a length of 16 or more is out of its range.
        int[] nextCode = new int[16];
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].Row > 0)
            {
                nextCode[points[i].Row]++;
            }
        }
        int code = 0;
        int previousCount = 0;
        for (int length = 1; length < nextCode.Length; length++)
        {
            // For lengths 2, 1, 3, 3 the first codes are 0, 2 and 6 for lengths 1, 2 and 3, so the
            // symbols get the binary codes 10, 0, 110 and 111.
            code = (code + previousCount) << 1;
            previousCount = nextCode[length];
            nextCode[length] = code;
        }
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].Row > 0)
            {
                points[i].Column = nextCode[points[i].Row]++;
            }
        }
    }

    internal static HuffmanNode BuildTree(GridPoint[] points)
    {
        HuffmanNode root = new HuffmanNode();
        for (int symbol = 0; symbol < points.Length; symbol++)
        {
            HuffmanNode node = root;
            // The walk starts at the code's highest bit, goes left on 0 and right on 1, and
            // creates nodes as needed.
            for (int bit = points[symbol].Row - 1; bit >= 0; bit--)
            {
                if (node.isLeaf)
                {
                    throw new InvalidDataException("Invalid Huffman code lengths in compressed data.");
                }
                if (((points[symbol].Column >> bit) & 1) != 0)
                {
                    node = node.right ?? (node.right = new HuffmanNode());
                }
                else
                {
                    node = node.left ?? (node.left = new HuffmanNode());
                }
            }
            // With a length of 0 the walk stays at the root, so the symbol gets no leaf.
            if (node == root)
            {
                continue;
            }
            // Throws when one code is a prefix of another.
            if (node.isLeaf || node.left != null || node.right != null)
            {
                throw new InvalidDataException("Invalid Huffman code lengths in compressed data.");
            }
            node.isLeaf = true;
            node.symbol = (ushort)symbol;
        }
        return root;
    }

    internal static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
    {
        // Symbol 265 gives index 8, 1 extra bit and the base ((4 + 0) << 1) + 3 = 11. Symbol 284
        // gives 5 extra bits and the base 227, and index 28 is fixed at 258.
        int index = symbol - 257;
        if (index == 28)
        {
            baseLength = 258;
            extraBits = 0;
        }
        else if (index < 8)
        {
            baseLength = index + 3;
            extraBits = 0;
        }
        else
        {
            extraBits = (index >> 2) - 1;
            baseLength = ((4 + (index & 3)) << extraBits) + 3;
        }
    }
}
