/*
 * Describes the IBM-850 Western European charset as a TPlASCII subclass and registers it with
 * SBChSConvBase. When the type is first initialized, the static constructor passes the shared
 * metaclass object to RegisterCharset. The alias, category and description methods give its names
 * and labels. The nested metaclass builds instances through @new overloads matching the three
 * constructors.
 */
using System;
using System.Windows;
using SBUtils;
using SBConstants;
using SBChSConv;
using SBChSConvBase;

namespace csCP850
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP850 : TPlASCII
{
     static TPlCP850()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     protected internal override string GetAliases()
     {
        return "ibm850,ibm-850,cp850,850,csPC850Multilingual";
     }
     public override string GetCategory()
     {
        return "Western European";
     }
     public override string GetDescription()
     {
        return "Western European (IBM-850)";
     }
     /// <summary>
     /// Declared virtual, with the nested MetaClass as its return type. It returns the single
     /// fInstance created when that nested class is initialized, the same object the static
     /// constructor registered.
     /// </summary>
     public virtual MetaClass GetMetaClass()
     {
        return TPlCP850.MetaClass.fInstance;
     }
	public TPlCP850()
	{ }
	public TPlCP850(Int32 Shift) : base (Shift)
	{ }
	public TPlCP850(Boolean NoInit) : base (NoInit)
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
                return typeof(TPlCP850);
            }
        }
        public override Object @new()
        { return new TPlCP850();}
        public override Object @new(Int32 Shift)
        { return new TPlCP850(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP850(NoInit);}
    }

}//TPlCP850

}//namespace csCP850
