/*
 * Describes the IBM-500 EBCDIC charset as a table-driven charset and registers it with
 * SBChSConvBase. When the type is first initialized, the static constructor passes the shared
 * metaclass object to RegisterCharset. The alias, category and description methods supply its
 * names and labels. The nested metaclass builds instances through @new overloads mirroring the
 * three constructors.
 */
using System;
using System.Windows;
using SBUtils;
using SBConstants;
using SBChSConv;
using SBChSConvBase;

namespace csCP500
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP500 : TPlTableCharset
{
     /// <summary>
     /// Reading MetaClass.Instance here initializes the nested class first. The object that gets
     /// registered is therefore the same fInstance that GetMetaClass returns later.
     /// </summary>
     static TPlCP500()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     /// <summary>
     /// Aliases are kept in one comma-separated string with no spaces.
     /// </summary>
     protected internal override string GetAliases()
     {
        return "ibm500,ebcdic-cp-be,ebcdic-cp-ch,ibm-500,cp500,csIBM500,500";
     }
     public override string GetCategory()
     {
        return "Central European";
     }
     public override string GetDescription()
     {
        return "Baltic (IBM-500)";
     }
     public override TPlCharset.MetaClass GetMetaClass()
     {
        return TPlCP500.MetaClass.fInstance;
     }
	public TPlCP500()
	{ }
	public TPlCP500(Int32 Shift) : base (Shift)
	{ }
	public TPlCP500(Boolean NoInit) : base (NoInit)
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
                return typeof(TPlCP500);
            }
        }
        public override Object @new()
        { return new TPlCP500();}
        public override Object @new(Int32 Shift)
        { return new TPlCP500(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP500(NoInit);}
    }

}//TPlCP500

}//namespace csCP500
