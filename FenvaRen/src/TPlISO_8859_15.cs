/*
 * Declares a Western European charset class over TPlASCII with a nested singleton metaclass whose
 * @new overloads mirror the three constructors. A static constructor registers that singleton with
 * __Global, and overrides return fixed alias, category and description strings.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csISO_8859_15{[System.Runtime.InteropServices.ComVisible(true)]public class TPlISO_8859_15:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlISO_8859_15);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlISO_8859_15();}
public override System.Object @new(int Shift){return new TPlISO_8859_15(Shift);}
public override System.Object @new(bool NoInit){return new TPlISO_8859_15(NoInit);}
}
/// <summary>
/// Runs once before first instantiation or static access; reading Instance triggers the metaclass
/// static constructor, so the singleton exists by then.
/// </summary>
static TPlISO_8859_15(){__Global.RegisterCharset(csISO_8859_15.TPlISO_8859_15.MetaClass.Instance);}
/// <summary>
/// Six comma-separated aliases.
/// </summary>
protected internal override string GetAliases(){return "iso-8859-15,iso_8859-15:1998,iso_8859-15,latin9,l9,Latin-9";}
public override string GetCategory(){return "Western European";}
public override string GetDescription(){return "Western European (ISO-8859-15)";}
public virtual csISO_8859_15.TPlISO_8859_15.MetaClass GetMetaClass(){return csISO_8859_15.TPlISO_8859_15.MetaClass.fInstance;}
public TPlISO_8859_15(){}
public TPlISO_8859_15(int Shift):base(Shift){}
public TPlISO_8859_15(bool NoInit):base(NoInit){}
}}
