/*
 * Declares a Celtic charset class on TPlASCII plus a nested singleton metaclass that acts as its
 * factory through three @new overloads. When the class is first used, its static constructor hands
 * that singleton to __Global.RegisterCharset; overrides supply fixed aliases, category and
 * description.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csISO_8859_14{[System.Runtime.InteropServices.ComVisible(true)]public class TPlISO_8859_14:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlISO_8859_14);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlISO_8859_14();}
public override System.Object @new(int Shift){return new TPlISO_8859_14(Shift);}
public override System.Object @new(bool NoInit){return new TPlISO_8859_14(NoInit);}
}
static TPlISO_8859_14(){__Global.RegisterCharset(csISO_8859_14.TPlISO_8859_14.MetaClass.Instance);}
/// <summary>
/// Seven aliases in one comma-separated string.
/// </summary>
protected internal override string GetAliases(){return "iso-8859-14,iso_8859-14:1998,iso_8859-14,latin8,l8,iso-celtic,iso-ir-199";}
public override string GetCategory(){return "Western European";}
public override string GetDescription(){return "Celtic (ISO-8859-14)";}
/// <summary>
/// Returns the singleton held in fInstance.
/// </summary>
public virtual csISO_8859_14.TPlISO_8859_14.MetaClass GetMetaClass(){return csISO_8859_14.TPlISO_8859_14.MetaClass.fInstance;}
public TPlISO_8859_14(){}
public TPlISO_8859_14(int Shift):base(Shift){}
/// <summary>
/// NoInit is passed to TPlASCII unchanged.
/// </summary>
public TPlISO_8859_14(bool NoInit):base(NoInit){}
}}
