/*
 * Defines an Armenian 8-bit charset type derived from TPlASCII, paired with a nested singleton
 * metaclass whose @new overloads build matching instances. On first use the type registers that
 * metaclass with __Global and reports fixed alias, category and description strings.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csARMSCII_8{[System.Runtime.InteropServices.ComVisible(true)]public class TPlARMSCII_8:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlARMSCII_8);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlARMSCII_8();}
public override System.Object @new(int Shift){return new TPlARMSCII_8(Shift);}
public override System.Object @new(bool NoInit){return new TPlARMSCII_8(NoInit);}
}
/// <summary>
/// C# runs this once, before the first instance is built or a static member is touched; reading
/// Instance first runs the metaclass's static constructor, so the singleton is already built when
/// it is registered.
/// </summary>
static TPlARMSCII_8(){__Global.RegisterCharset(csARMSCII_8.TPlARMSCII_8.MetaClass.Instance);}
protected internal override string GetAliases(){return "armscii-8";}
public override string GetCategory(){return "South European";}
public override string GetDescription(){return "Armenian (ARMSCII-8)";}
public virtual csARMSCII_8.TPlARMSCII_8.MetaClass GetMetaClass(){return csARMSCII_8.TPlARMSCII_8.MetaClass.fInstance;}
public TPlARMSCII_8(){}
public TPlARMSCII_8(int Shift):base(Shift){}
public TPlARMSCII_8(bool NoInit):base(NoInit){}
}}
