/*
 * Describes the IBM-037 EBCDIC charset as a table-driven charset and registers it with
 * SBChSConvBase. When the type is first initialized, the static constructor passes the shared
 * metaclass object to RegisterCharset. The alias, category and description methods supply its
 * names and labels. The nested metaclass builds instances through @new overloads that mirror the
 * three constructors.
 */
using System;
using System.Windows;
using SBUtils;
using SBConstants;
using SBChSConv;
using SBChSConvBase;

namespace csCP037
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP037 : TPlTableCharset
{
     /// <summary>
     /// Reading MetaClass.Instance here initializes the nested class first. The object that gets
     /// registered is therefore the same fInstance that GetMetaClass returns later.
     /// </summary>
     static TPlCP037()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     /// <summary>
     /// All aliases sit in one comma-separated string with no spaces, so a new alias has to follow
     /// that form.
     /// </summary>
     protected internal override string GetAliases()
     {
        return "ibm037,ebcdic-cp-us,ebcdic-cp-ca,ebcdic-cp-wt,ebcdic-cp-nl,cp37,cp037,cpibm37,csIBM037,ccsid-37,ebdic-037,codepage037,037";
     }
     public override string GetCategory()
     {
        return "United States";
     }
     public override string GetDescription()
     {
        return "IBM US/Canada (IBM-037)";
     }
     public override TPlCharset.MetaClass GetMetaClass()
     {
        return TPlCP037.MetaClass.fInstance;
     }
	public TPlCP037()
	{ }
	public TPlCP037(Int32 Shift) : base (Shift)
	{ }
	public TPlCP037(Boolean NoInit) : base (NoInit)
	{ }
    new public class MetaClass : TPlTableCharset.MetaClass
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
                return typeof(TPlCP037);
            }
        }
        public override Object @new()
        { return new TPlCP037();}
        public override Object @new(Int32 Shift)
        { return new TPlCP037(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP037(NoInit);}
    }

}//TPlCP037

}//namespace csCP037
