/*
 * Declares a Thai charset class derived from TPlASCII with a nested metaclass singleton serving as
 * its factory through @new. The static constructor passes that singleton to
 * __Global.RegisterCharset, and fixed strings report aliases, category and description.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csISO_8859_11{[System.Runtime.InteropServices.ComVisible(true)]public class TPlISO_8859_11:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlISO_8859_11);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlISO_8859_11();}
public override System.Object @new(int Shift){return new TPlISO_8859_11(Shift);}
public override System.Object @new(bool NoInit){return new TPlISO_8859_11(NoInit);}
}
static TPlISO_8859_11(){__Global.RegisterCharset(csISO_8859_11.TPlISO_8859_11.MetaClass.Instance);}
/// <summary>
/// A single alias, with no comma.
/// </summary>
protected internal override string GetAliases(){return "iso-8859-11";}
public override string GetCategory(){return "South-West Asian";}
public override string GetDescription(){return "Thai (ISO-8859-11/TIS-620)";}
/// <summary>
/// Gives back fInstance, the same object as MetaClass.Instance.
/// </summary>
public virtual csISO_8859_11.TPlISO_8859_11.MetaClass GetMetaClass(){return csISO_8859_11.TPlISO_8859_11.MetaClass.fInstance;}
public TPlISO_8859_11(){}
/// <summary>
/// Shift goes unchanged to the TPlASCII constructor.
/// </summary>
public TPlISO_8859_11(int Shift):base(Shift){}
public TPlISO_8859_11(bool NoInit):base(NoInit){}
}}
