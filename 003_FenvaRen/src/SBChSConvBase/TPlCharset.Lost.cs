// Lost members of SBChSConvBase, written anew: reading a serialized conversion table from the
// charset resources, building the reverse (UCS to bytes) table that ConvertFromUCS reads, and a
// little-endian integer reader.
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
