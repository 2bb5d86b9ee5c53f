// Lost members of SBChSConvBase, written anew: reading a serialized conversion table from the
// charset resources, building the reverse (UCS to bytes) table that ConvertFromUCS reads, and a
// little-endian integer reader; reading characters through the table (ConvertToUCS and
// ConvertBufferToUCS); the table of a single-byte charset from the .NET encoding of the same
// name, as the charset resources were not recovered.
using System.IO;

namespace SBChSConvBase
{
    public partial class TPlCharset
    {
        public partial class MetaClass
        {
            protected internal virtual int IntegerFromBytes(byte[] B, int iOffset)
            {
                return B[iOffset] | (B[iOffset + 1] << 8) | (B[iOffset + 2] << 16) | (B[iOffset + 3] << 24);
            }
        }
    }

    public partial class TPlTableCharset
    {
        public partial class MetaClass
        {
            /// <summary>The conversion table stored (serialized) in a charset resource.</summary>
            protected internal virtual TPlConversionTable MakeConversionTableFromStream(Stream Stream)
            {
                return (TPlConversionTable)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(Stream);
            }
        }

        /// <summary>
        /// The table of a single-byte charset taken from the .NET encoding that one of its aliases
        /// names (tried in order): the leading bytes that decode to themselves are the direct range,
        /// the rest one page, bytes the encoding does not define illegal. The nil table when no
        /// alias names a single-byte .NET encoding.
        /// </summary>
        protected internal TPlConversionTable GetConversionTableFromEncoding()
        {
            System.Text.Encoding Enc = null;
            foreach (string Alias in (GetAliases() ?? "").Split(','))
            {
                if (Alias.Trim().Length == 0)
                    continue;
                try
                {
                    Enc = System.Text.Encoding.GetEncoding(Alias.Trim(), System.Text.EncoderFallback.ExceptionFallback, new System.Text.DecoderReplacementFallback("\uFFFF"));
                }
                catch (System.ArgumentException)
                {
                    continue;
                }
                catch (System.NotSupportedException)
                {
                    continue;
                }
                if (Enc.IsSingleByte)
                    break;
                Enc = null;
            }
            if (Enc == null)
                return __Global.cNilConvTable;
            ushort[] Map = new ushort[256];
            for (int b = 0; b < 256; b++)
            {
                string S = Enc.GetString(new byte[] { (byte)b });
                Map[b] = (S.Length == 1 && S[0] != '\uFFFF') ? S[0] : (ushort)__Global.UCSCharIllegal;
            }
            int Direct = -1;
            while (Direct < 255 && Map[Direct + 1] == Direct + 1)
                Direct++;
            ushort[] Chars = new ushort[255 - Direct];
            System.Array.Copy(Map, Direct + 1, Chars, 0, Chars.Length);
            TPlConversionPage Page = new TPlConversionPage(Chars, null, new System.Collections.BitArray(256), (byte)System.Math.Min(Direct + 1, 255), 255, 0, 0);
            return new TPlConversionTable(Direct, 1, new TPlConversionPage[] { Page }, 0, null);
        }

        /// <summary>
        /// One step of the table walk: the byte Code (fShift already taken off) read on page Page.
        /// Returns 1 with Char set when the byte ends a character, 2 with Page moved on when it is
        /// a prefix, 0 when it has no mapping. Codes up to MaxDirectMapped on the first page map
        /// to themselves; a prefix leads to the page whose PriorPageIndex and PriorPageChar name
        /// it, the chain ConvertFromUCS follows backwards.
        /// </summary>
        int TableStep(ref int Page, int Code, out uint Char)
        {
            Char = (uint)__Global.UCSCharIllegal;
            if (Page == 0 && Code <= fTable.MaxDirectMapped)
            {
                Char = (uint)Code;
                return 1;
            }
            if (fTable.Pages == null || Page >= fTable.Pages.Length)
                return 0;
            TPlConversionPage P = fTable.Pages[Page];
            if (P.Prefixes != null && Code < P.Prefixes.Length && P.Prefixes[Code])
            {
                for (int i = 0; i < fTable.Pages.Length; i++)
                    if (i != Page && fTable.Pages[i].PriorPageIndex == Page && fTable.Pages[i].PriorPageChar == Code)
                    {
                        Page = i;
                        return 2;
                    }
                return 0;
            }
            if (P.Chars == null || Code < P.CharsLoIndex || Code > P.CharsHiIndex || Code - P.CharsLoIndex >= P.Chars.Length)
                return 0;
            Char = P.Chars[Code - P.CharsLoIndex];
            return (Char == __Global.UCSCharIllegal) ? 0 : 1;
        }

        /// <summary>
        /// Reads one character through the table. Returns the bytes used, or 0 with U+FFFD (the
        /// bytes pushed back) when the input ends or the bytes have no mapping; an ignored
        /// character comes back as U+FFFF with its bytes used.
        /// </summary>
        public override int ConvertToUCS(Stream Stream, out uint Char)
        {
            int Page = 0, Count = 0;
            bool Exists = false;
            while (true)
            {
                byte B = Buffer.GetByte(Stream, ref Exists);
                if (!Exists)
                    break;
                Count++;
                int Step = TableStep(ref Page, (byte)(B - fShift), out Char);
                if (Step == 1)
                    return Count;
                if (Step == 0)
                    break;
            }
            Buffer.ReturnBytes(Count);
            Char = (uint)__Global.UCSCharIllegal;
            return 0;
        }

        public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
        {
            int Page = 0;
            for (int i = 0; i < Count; i++)
            {
                int Step = TableStep(ref Page, (byte)(Buffer[Offset + i] - fShift), out Char);
                if (Step == 1)
                    return i + 1;
                if (Step == 0)
                    break;
            }
            Char = (uint)__Global.UCSCharIllegal;
            return 0;
        }

        /// <summary>
        /// Builds ToSingleByte from the pages: one byte per code point for a single page, else a
        /// (page index, byte) pair per code point, as ConvertFromUCS reads them.
        /// </summary>
        protected internal void GenerateBackTable()
        {
            lock (__Global.BackGeneratorLock)
            {
                if (fTable.BackItemsCount != 0 || fTable.Pages == null)
                    return;
                uint Max = 0;
                foreach (TPlConversionPage Page in fTable.Pages)
                    if (Page.Chars != null)
                        foreach (ushort C in Page.Chars)
                            if (C != __Global.UCSCharIgnore && C != __Global.UCSCharIllegal && C > Max)
                                Max = C;
                int Width = (fTable.PagesCount < 2) ? 1 : 2;
                byte[] Back = new byte[(Max + 1) * Width];
                for (int p = 0; p < fTable.Pages.Length; p++)
                {
                    TPlConversionPage Page = fTable.Pages[p];
                    if (Page.Chars == null)
                        continue;
                    for (int i = 0; i < Page.Chars.Length; i++)
                    {
                        int B = Page.CharsLoIndex + i;
                        ushort C = Page.Chars[i];
                        if (C == 0 || C == __Global.UCSCharIgnore || C == __Global.UCSCharIllegal || (Page.Prefixes != null && B < Page.Prefixes.Length && Page.Prefixes[B]))
                            continue;
                        if (Width == 1)
                        {
                            if (Back[C] == 0)
                                Back[C] = (byte)B;
                        }
                        else if (Back[C * 2] == 0 && Back[C * 2 + 1] == 0)
                        {
                            Back[C * 2] = (byte)p;
                            Back[C * 2 + 1] = (byte)B;
                        }
                    }
                }
                fTable.ToSingleByte = Back;
                fTable.BackItemsCount = Max + 1;
            }
        }
    }
}
