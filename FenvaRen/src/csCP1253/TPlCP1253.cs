/*
 * Describes the Windows-1253 Greek charset as a TPlASCII subclass and registers it with
 * SBChSConvBase. When the type is first initialized, the static constructor hands the shared
 * metaclass object to RegisterCharset. The alias, category and description methods give its names
 * and labels. The nested metaclass creates instances through @new overloads matching the three
 * constructors.
 */
using System;
using System.Windows;
using SBUtils;
using SBConstants;
using SBChSConv;
using SBChSConvBase;

namespace csCP1253
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP1253 : TPlASCII
{
     static TPlCP1253()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     protected internal override string GetAliases()
     {
        return "windows-1253,x-cp1253,cp1253,1253";
     }
     public override string GetCategory()
     {
        return "South European";
     }
     public override string GetDescription()
     {
        return "Greek (Windows-1253)";
     }
     /// <summary>
     /// Declared virtual, with the nested MetaClass as its return type. It returns the single
     /// fInstance created when that nested class is initialized, the same object the static
     /// constructor registered.
     /// </summary>
     public virtual MetaClass GetMetaClass()
     {
        return TPlCP1253.MetaClass.fInstance;
     }
	public TPlCP1253()
	{ }
	public TPlCP1253(Int32 Shift) : base (Shift)
	{ }
	public TPlCP1253(Boolean NoInit) : base (NoInit)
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
                return typeof(TPlCP1253);
            }
        }
        public override Object @new()
        { return new TPlCP1253();}
        public override Object @new(Int32 Shift)
        { return new TPlCP1253(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP1253(NoInit);}
    }

}//TPlCP1253

}//namespace csCP1253
