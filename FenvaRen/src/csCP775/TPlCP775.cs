/*
 * Describes the IBM-775 Baltic charset as a TPlASCII subclass and registers it with SBChSConvBase.
 * When the type is first initialized, the static constructor passes the shared metaclass object to
 * RegisterCharset. The alias, category and description methods give its names and labels. The
 * nested metaclass builds instances through @new overloads matching the three constructors.
 */
using System;
using System.Windows;
using SBUtils;
using SBConstants;
using SBChSConv;
using SBChSConvBase;

namespace csCP775
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP775 : TPlASCII
{
     static TPlCP775()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     protected internal override string GetAliases()
     {
        return "ibm775,ibm-775,cp775,csPC775Baltic,775";
     }
     public override string GetCategory()
     {
        return "Central European";
     }
     public override string GetDescription()
     {
        return "Baltic (IBM-775)";
     }
     /// <summary>
     /// Declared virtual, with the nested MetaClass as its return type. It returns the single
     /// fInstance created when that nested class is initialized, the same object the static
     /// constructor registered.
     /// </summary>
     public virtual MetaClass GetMetaClass()
     {
        return TPlCP775.MetaClass.fInstance;
     }
	public TPlCP775()
	{ }
	public TPlCP775(Int32 Shift) : base (Shift)
	{ }
	public TPlCP775(Boolean NoInit) : base (NoInit)
	{ }
    new public class MetaClass : TPlASCII.MetaClass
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
        public virtual Type ActualType
        {
            get
            {
                return typeof(TPlCP775);
            }
        }
        public override Object @new()
        { return new TPlCP775();}
        public override Object @new(Int32 Shift)
        { return new TPlCP775(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP775(NoInit);}
    }

}//TPlCP775

}//namespace csCP775
