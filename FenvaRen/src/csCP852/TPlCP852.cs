/*
 * Describes the IBM-852 DOS Latin-2 charset as a TPlASCII subclass and registers it with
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

namespace csCP852
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP852 : TPlASCII
{
     static TPlCP852()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     protected internal override string GetAliases()
     {
        return "ibm852,ibm-852,dos-852,cp852,852,csPCp852";
     }
     public override string GetCategory()
     {
        return "Central European";
     }
     public override string GetDescription()
     {
        return "DOS Latin-2 (IBM-852)";
     }
     /// <summary>
     /// Declared virtual, with the nested MetaClass as its return type. It returns the single
     /// fInstance created when that nested class is initialized, the same object the static
     /// constructor registered.
     /// </summary>
     public virtual MetaClass GetMetaClass()
     {
        return TPlCP852.MetaClass.fInstance;
     }
	public TPlCP852()
	{ }
	public TPlCP852(Int32 Shift) : base (Shift)
	{ }
	public TPlCP852(Boolean NoInit) : base (NoInit)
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
                return typeof(TPlCP852);
            }
        }
        public override Object @new()
        { return new TPlCP852();}
        public override Object @new(Int32 Shift)
        { return new TPlCP852(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP852(NoInit);}
    }

}//TPlCP852

}//namespace csCP852
