/*
 * Describes the Windows-1256 Arabic charset as a TPlASCII subclass and registers it with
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

namespace csCP1256
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCP1256 : TPlASCII
{
     static TPlCP1256()
     {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
     }
     protected internal override string GetAliases()
     {
        return "windows-1256,x-cp1256,cp1256,1256";
     }
     public override string GetCategory()
     {
        return "Arabic";
     }
     public override string GetDescription()
     {
        return "Arabic (Windows-1256)";
     }
     /// <summary>
     /// Declared virtual, with the nested MetaClass as its return type. It returns the single
     /// fInstance created when that nested class is initialized, the same object the static
     /// constructor registered.
     /// </summary>
     public virtual MetaClass GetMetaClass()
     {
        return TPlCP1256.MetaClass.fInstance;
     }
	public TPlCP1256()
	{ }
	public TPlCP1256(Int32 Shift) : base (Shift)
	{ }
	public TPlCP1256(Boolean NoInit) : base (NoInit)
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
                return typeof(TPlCP1256);
            }
        }
        public override Object @new()
        { return new TPlCP1256();}
        public override Object @new(Int32 Shift)
        { return new TPlCP1256(Shift);}
        public override Object @new(Boolean NoInit)
        { return new TPlCP1256(NoInit);}
    }

}//TPlCP1256

}//namespace csCP1256
