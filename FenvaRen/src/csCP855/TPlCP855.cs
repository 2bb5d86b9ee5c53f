/*
 * Describes the IBM-855 DOS Cyrillic charset as a TPlASCII subclass and registers it with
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

namespace csCP855
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP855 : TPlASCII
{
     static TPlCP855()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     protected internal override string GetAliases()
     {
        return "ibm855,ibm-855,dos-855,cp855,855,csIBM855";
     }
     public override string GetCategory()
     {
        return "Cyrillic";
     }
     public override string GetDescription()
     {
        return "DOS Cyrillic (IBM-855)";
     }
     /// <summary>
     /// Declared virtual, with the nested MetaClass as its return type. It returns the single
     /// fInstance created when that nested class is initialized, the same object the static
     /// constructor registered.
     /// </summary>
     public virtual MetaClass GetMetaClass()
     {
        return TPlCP855.MetaClass.fInstance;
     }
	public TPlCP855()
	{ }
	public TPlCP855(Int32 Shift) : base (Shift)
	{ }
	public TPlCP855(Boolean NoInit) : base (NoInit)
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
                return typeof(TPlCP855);
            }
        }
        public override Object @new()
        { return new TPlCP855();}
        public override Object @new(Int32 Shift)
        { return new TPlCP855(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP855(NoInit);}
    }

}//TPlCP855

}//namespace csCP855
