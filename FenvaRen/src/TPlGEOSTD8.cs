/*
 * Defines a Georgian 8-bit charset class over TPlASCII with a nested singleton metaclass used as
 * its factory. On first use the class registers that singleton with __Global; three overrides
 * return fixed metadata strings.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csGEOSTD8{[System.Runtime.InteropServices.ComVisible(true)]public class TPlGEOSTD8:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlGEOSTD8);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
/// <summary>
/// Parameterless factory; the other two overloads pass Shift or NoInit through to the matching
/// constructor.
/// </summary>
public override System.Object @new(){return new TPlGEOSTD8();}
public override System.Object @new(int Shift){return new TPlGEOSTD8(Shift);}
public override System.Object @new(bool NoInit){return new TPlGEOSTD8(NoInit);}
}
static TPlGEOSTD8(){__Global.RegisterCharset(csGEOSTD8.TPlGEOSTD8.MetaClass.Instance);}
/// <summary>
/// Two comma-separated aliases in one string.
/// </summary>
protected internal override string GetAliases(){return "geostd8,geo8-gov";}
public override string GetCategory(){return "South European";}
public override string GetDescription(){return "Georgian (GEOSTD8)";}
public virtual csGEOSTD8.TPlGEOSTD8.MetaClass GetMetaClass(){return csGEOSTD8.TPlGEOSTD8.MetaClass.fInstance;}
public TPlGEOSTD8(){}
public TPlGEOSTD8(int Shift):base(Shift){}
public TPlGEOSTD8(bool NoInit):base(NoInit){}
}}
