/*
 * Base for the Unicode charsets that need a byte-order flag. Reset returns fByteOrderBE to false,
 * meaning little endian, and the category is reported as Unicode. A nested MetaClass singleton,
 * created in its static constructor, builds instances through @new overloads that match the three
 * constructors, and GetMetaClass returns it.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public class TPlCustomUTF : TPlCharset {
    /// <summary>
    /// Set by the UTF-32 decoder from a byte order mark and by the big-endian subclasses. When
    /// true, the UTF-32 decoder swaps each word it reads.
    /// </summary>
    internal bool fByteOrderBE;
    protected internal override void Reset() 
    {
      base.Reset();
      fByteOrderBE = false;
    }
    public override String GetCategory() 
    {
      return "Unicode";
    }
    new public class MetaClass : TPlCharset.MetaClass {
      new internal static readonly MetaClass fInstance;
      public MetaClass() : base() { }
      public static new MetaClass Instance 
      {
        get
        {
          return fInstance;
        }
      }
      public override Type ActualType 
      {
        get
        {
          return typeof(TPlCustomUTF);
        }
      }
      static MetaClass()
      {
        fInstance = new TPlCustomUTF.MetaClass();
      }
      public override Object @new() 
      {
        return new TPlCustomUTF();
      }
      public override Object @new(int Shift) 
      {
        return new TPlCustomUTF(Shift);
      }
      public override Object @new(bool NoInit) 
      {
        return new TPlCustomUTF(NoInit);
      }
    }
    public TPlCustomUTF()  : base()
    {
    }
    public TPlCustomUTF(int Shift) : base(Shift)
    {
    }
    public TPlCustomUTF(bool NoInit) : base(NoInit)
    {
    }
    public override TPlCharset.MetaClass GetMetaClass() 
    {
      return TPlCustomUTF.MetaClass.fInstance;
    }
  }
}
