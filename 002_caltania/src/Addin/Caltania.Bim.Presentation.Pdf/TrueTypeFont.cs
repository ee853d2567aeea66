namespace Caltania.Bim.Presentation.Pdf;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// A TrueType font file as the PDF writer needs it: metrics, the Unicode to glyph map,
/// glyph advances and a subset holding only the glyphs a document draws.
/// </summary>
public sealed class TrueTypeFont
{
    readonly byte[] data;
    readonly Dictionary<string, (int Offset, int Length)> tables = [];
    readonly Dictionary<int, int> glyphs = [];
    readonly int[] advances;
    readonly int[] loca;

    TrueTypeFont(byte[] data, string name)
    {
        this.data = data;
        Name = name;
        for (var i = 0; i < U16(4); i++)
        {
            var record = 12 + 16 * i;
            tables[System.Text.Encoding.ASCII.GetString(data, record, 4)] = ((int)U32(record + 8), (int)U32(record + 12));
        }
        var head = Table("head");
        UnitsPerEm = U16(head + 18);
        BoundingBox = [S16(head + 36), S16(head + 38), S16(head + 40), S16(head + 42)];
        var hhea = Table("hhea");
        Ascent = S16(hhea + 4);
        Descent = S16(hhea + 6);
        var count = U16(Table("maxp") + 4);
        var metrics = U16(hhea + 34);
        var hmtx = Table("hmtx");
        advances = Enumerable.Range(0, count).Select(g => U16(hmtx + 4 * Math.Min(g, metrics - 1))).ToArray();
        var longOffsets = S16(head + 50) == 1;
        loca = Enumerable.Range(0, count + 1).Select(g => longOffsets ? (int)U32(Table("loca") + 4 * g) : 2 * U16(Table("loca") + 2 * g)).ToArray();
        if (tables.ContainsKey("OS/2"))
        {
            var os2 = Table("OS/2");
            Weight = U16(os2 + 4);
            var fsType = U16(os2 + 8);
            MayEmbedSubset = (fsType & 0x0002) == 0 && (fsType & 0x0100) == 0;
            CapHeight = U16(os2) >= 2 ? S16(os2 + 88) : Ascent;
        }
        else
        {
            Weight = 400;
            MayEmbedSubset = true;
            CapHeight = Ascent;
        }
        ReadCmap();
    }

    public string Name { get; }
    public int UnitsPerEm { get; }
    public int Ascent { get; }
    public int Descent { get; }
    public int CapHeight { get; }
    public int Weight { get; }
    public int[] BoundingBox { get; }

    /// <summary>Whether the font's licence bits allow embedding it as a subset.</summary>
    public bool MayEmbedSubset { get; }

    public static TrueTypeFont Read(byte[] data, string name) => new(data, name);

    /// <summary>The glyph of a code point, 0 (the missing glyph) when the font has none.</summary>
    public int GlyphOf(int codePoint) => glyphs.TryGetValue(codePoint, out var glyph) ? glyph : 0;

    /// <summary>Horizontal advance of a glyph in font units.</summary>
    public int Advance(int glyph) => glyph >= 0 && glyph < advances.Length ? advances[glyph] : advances[0];

    /// <summary>
    /// A font file with the same glyph numbering that keeps the outlines of the given glyphs only
    /// (with the missing glyph and the parts of composite glyphs), as a PDF's FontFile2.
    /// </summary>
    public byte[] Subset(List<int> keep)
    {
        var used = new SortedSet<int>(keep.Where(g => g >= 0 && g < advances.Length)) { 0 };
        var pending = new Stack<int>(used);
        var glyf = Table("glyf");
        while (pending.Count > 0)
        {
            var g = pending.Pop();
            if (loca[g + 1] <= loca[g] || S16(glyf + loca[g]) >= 0)
                continue;
            // A composite glyph: its parts are kept too.
            for (int at = glyf + loca[g] + 10, flags = 0x20; (flags & 0x20) != 0;)
            {
                flags = U16(at);
                var part = U16(at + 2);
                if (used.Add(part))
                    pending.Push(part);
                at += 4 + ((flags & 1) != 0 ? 4 : 2) + ((flags & 8) != 0 ? 2 : (flags & 0x40) != 0 ? 4 : (flags & 0x80) != 0 ? 8 : 0);
            }
        }

        using var outlines = new MemoryStream();
        var offsets = new List<int> { 0 };
        for (var g = 0; g < advances.Length; g++)
        {
            if (used.Contains(g))
                outlines.Write(data, glyf + loca[g], loca[g + 1] - loca[g]);
            while (outlines.Length % 4 != 0)
                outlines.WriteByte(0);
            offsets.Add((int)outlines.Length);
        }
        var head = Slice("head");
        head[8] = head[9] = head[10] = head[11] = 0;
        head[50] = 0;
        head[51] = 1;
        var parts = new SortedDictionary<string, byte[]>(StringComparer.Ordinal)
        {
            ["glyf"] = outlines.ToArray(),
            ["loca"] = offsets.SelectMany(o => new[] { (byte)(o >> 24), (byte)(o >> 16), (byte)(o >> 8), (byte)o }).ToArray(),
            ["head"] = head,
        };
        foreach (var tag in new[] { "hhea", "hmtx", "maxp", "cvt ", "fpgm", "prep" }.Where(tables.ContainsKey))
            parts[tag] = Slice(tag);

        using var file = new MemoryStream();
        void Put(long value, int size)
        {
            for (var shift = 8 * (size - 1); shift >= 0; shift -= 8)
                file.WriteByte((byte)(value >> shift));
        }
        var power = 1;
        while (power * 2 <= parts.Count)
            power *= 2;
        Put(0x00010000, 4);
        Put(parts.Count, 2);
        Put(power * 16, 2);
        Put((int)Math.Log(power, 2), 2);
        Put(parts.Count * 16 - power * 16, 2);
        var offset = 12 + 16 * parts.Count;
        foreach (var part in parts)
        {
            file.Write(System.Text.Encoding.ASCII.GetBytes(part.Key), 0, 4);
            Put(Checksum(part.Value), 4);
            Put(offset, 4);
            Put(part.Value.Length, 4);
            offset += (part.Value.Length + 3) & ~3;
        }
        foreach (var part in parts.Values)
        {
            file.Write(part, 0, part.Length);
            while (file.Length % 4 != 0)
                file.WriteByte(0);
        }
        return file.ToArray();
    }

    // Reads the Unicode subtable: format 12 (full range) when the font has one, else format 4.
    void ReadCmap()
    {
        var cmap = Table("cmap");
        var subtables = Enumerable.Range(0, U16(cmap + 2)).Select(i => cmap + 4 + 8 * i)
            .Select(r => (Platform: U16(r), Encoding: U16(r + 2), At: cmap + (int)U32(r + 4)))
            .Where(s => s.Platform == 0 || (s.Platform == 3 && (s.Encoding == 1 || s.Encoding == 10)))
            .OrderByDescending(s => U16(s.At)).ToList();
        var table = subtables.FirstOrDefault(s => U16(s.At) == 12 || U16(s.At) == 4).At;
        if (table == 0)
            throw new InvalidDataException(Name + ": no Unicode character map");
        if (U16(table) == 12)
        {
            for (var i = 0; i < U32(table + 12); i++)
            {
                var group = table + 16 + 12 * i;
                var (start, end, first) = ((int)U32(group), (int)U32(group + 4), (int)U32(group + 8));
                for (var c = start; c <= end; c++)
                    glyphs[c] = first + c - start;
            }
            return;
        }
        var segments = U16(table + 6) / 2;
        var ends = table + 14;
        var starts = ends + 2 * segments + 2;
        var deltas = starts + 2 * segments;
        var ranges = deltas + 2 * segments;
        for (var s = 0; s < segments; s++)
        {
            var (start, end, delta, range) = (U16(starts + 2 * s), U16(ends + 2 * s), S16(deltas + 2 * s), U16(ranges + 2 * s));
            for (var c = start; c <= end && c != 0xFFFF; c++)
            {
                var glyph = range == 0 ? c + delta : U16(ranges + 2 * s + range + 2 * (c - start));
                if (range != 0 && glyph != 0)
                    glyph += delta;
                if ((glyph & 0xFFFF) != 0)
                    glyphs[c] = glyph & 0xFFFF;
            }
        }
    }

    int Table(string tag) => tables.TryGetValue(tag, out var t) ? t.Offset : throw new InvalidDataException(Name + ": no " + tag + " table");
    byte[] Slice(string tag) => data.Skip(tables[tag].Offset).Take(tables[tag].Length).ToArray();
    int U16(int at) => (data[at] << 8) | data[at + 1];
    int S16(int at) => (short)U16(at);
    uint U32(int at) => (uint)((data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3]);

    static uint Checksum(byte[] table)
    {
        uint sum = 0;
        for (var i = 0; i < table.Length; i += 4)
            sum += (uint)((table[i] << 24) | (i + 1 < table.Length ? table[i + 1] << 16 : 0) | (i + 2 < table.Length ? table[i + 2] << 8 : 0) | (i + 3 < table.Length ? table[i + 3] : 0));
        return sum;
    }
}
