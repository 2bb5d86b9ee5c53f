/*
 * Describes an EBCDIC Hebrew charset, labelled IBM EBCDIC Israel, as a table-driven charset and
 * registers it with SBChSConvBase. When the type is first initialized, the static constructor
 * passes the shared metaclass object to RegisterCharset. The alias, category and description
 * methods supply its names and labels. The nested metaclass builds instances through @new
 * overloads mirroring the three constructors.
 */
using System;
using System.Windows;
using SBUtils;
using SBConstants;
using SBChSConv;
using SBChSConvBase;

namespace csCP424
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP424 : TPlTableCharset
{
     /// <summary>
     /// Reading MetaClass.Instance here initializes the nested class first. The object that gets
     /// registered is therefore the same fInstance that GetMetaClass returns later.
     /// </summary>
     static TPlCP424()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     /// <summary>
     /// Aliases are kept in one comma-separated string with no spaces.
     /// </summary>
     protected internal override string GetAliases()
     {
        return "x-ebcdic-hebrew,ibm-424,cp424,ibm424,424,ebcdic-cp-he,csIBM424";
     }
     public override string GetCategory()
     {
        return "Hebrew";
     }
     public override string GetDescription()
     {
        return "IBM EBCDIC Israel (Hebrew)";
     }
     public override TPlCharset.MetaClass GetMetaClass()
     {
        return TPlCP424.MetaClass.fInstance;
     }
	public TPlCP424()
	{ }
	public TPlCP424(Int32 Shift) : base (Shift)
	{ }
	public TPlCP424(Boolean NoInit) : base (NoInit)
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
                return typeof(TPlCP424);
            }
        }
        public override Object @new()
        { return new TPlCP424();}
        public override Object @new(Int32 Shift)
        { return new TPlCP424(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP424(NoInit);}
    }

}//TPlCP424

}//namespace csCP424
