/*
 * Describes the IBM-437 United States charset as a TPlASCII subclass and registers it with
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

namespace csCP437
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP437 : TPlASCII
{
     static TPlCP437()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     protected internal override string GetAliases()
     {
        return "ibm437,ibm-437,cp437,cspc8,codepage437,csPC8CodePage437,437";
     }
     public override string GetCategory()
     {
        return "United States";
     }
     public override string GetDescription()
     {
        return "United States (IBM-437)";
     }
     /// <summary>
     /// Declared virtual, with the nested MetaClass as its return type. It returns the single
     /// fInstance created when that nested class is initialized, the same object the static
     /// constructor registered.
     /// </summary>
     public virtual MetaClass GetMetaClass()
     {
        return TPlCP437.MetaClass.fInstance;
     }
	public TPlCP437()
	{ }
	public TPlCP437(Int32 Shift) : base (Shift)
	{ }
	public TPlCP437(Boolean NoInit) : base (NoInit)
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
                return typeof(TPlCP437);
            }
        }
        public override Object @new()
        { return new TPlCP437();}
        public override Object @new(Int32 Shift)
        { return new TPlCP437(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP437(NoInit);}
    }

}//TPlCP437

}//namespace csCP437
