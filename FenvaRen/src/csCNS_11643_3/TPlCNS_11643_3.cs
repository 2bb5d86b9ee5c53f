/*
 * Defines a table-driven charset class based on TPlTableCharset, together with a nested metaclass
 * that acts as its factory. The metaclass is one shared object created when the nested type is
 * initialized. GetMetaClass returns that object, and its three @new overloads forward to the
 * constructors with the same parameter lists.
 */
using System;
using System.Windows;
using SBUtils;
using SBConstants;
using SBChSConv;
using SBChSConvBase;

namespace csCNS_11643_3
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCNS_11643_3 : TPlTableCharset
{
     public override TPlCharset.MetaClass GetMetaClass()
     {
        return TPlCNS_11643_3.MetaClass.fInstance;
     }
	public TPlCNS_11643_3()
	{ }
	public TPlCNS_11643_3(Int32 Shift) : base (Shift)
	{ }
	public TPlCNS_11643_3(Boolean NoInit) : base (NoInit)
	{ }
    /// <summary>
    /// Hides the base MetaClass with `new`. Shift and NoInit are passed through unchanged, so their
    /// meaning is defined entirely by TPlTableCharset.
    /// </summary>
    public new class MetaClass : TPlTableCharset.MetaClass
    {
        public MetaClass() {}
        static internal readonly MetaClass fInstance = new MetaClass();
        static public MetaClass Instance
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
                return typeof(TPlCNS_11643_3);
            }
        }
        public override Object @new()
        { return new TPlCNS_11643_3();}
        public override Object @new(Int32 Shift)
        { return new TPlCNS_11643_3(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCNS_11643_3(NoInit);}
    }

}//TPlCNS_11643_3

}//namespace csCNS_11643_3
