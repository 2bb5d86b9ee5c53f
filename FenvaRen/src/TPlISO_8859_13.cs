/*
 * Declares a Baltic charset class over TPlASCII along with a nested singleton metaclass; the
 * metaclass's @new overloads construct instances and ActualType reports this class. The class's
 * static constructor registers the singleton with __Global, and overrides return fixed metadata
 * strings.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csISO_8859_13{[System.Runtime.InteropServices.ComVisible(true)]public class TPlISO_8859_13:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlISO_8859_13);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlISO_8859_13();}
public override System.Object @new(int Shift){return new TPlISO_8859_13(Shift);}
public override System.Object @new(bool NoInit){return new TPlISO_8859_13(NoInit);}
}
/// <summary>
/// Reading Instance here runs the metaclass static constructor first, so the registered object is
/// already built.
/// </summary>
static TPlISO_8859_13(){__Global.RegisterCharset(csISO_8859_13.TPlISO_8859_13.MetaClass.Instance);}
/// <summary>
/// Five comma-separated aliases.
/// </summary>
protected internal override string GetAliases(){return "iso-8859-13,iso_8859-13:1998,iso_8859-13,latin7,l7";}
public override string GetCategory(){return "Central European";}
public override string GetDescription(){return "Baltic (ISO-8859-13)";}
public virtual csISO_8859_13.TPlISO_8859_13.MetaClass GetMetaClass(){return csISO_8859_13.TPlISO_8859_13.MetaClass.fInstance;}
public TPlISO_8859_13(){}
public TPlISO_8859_13(int Shift):base(Shift){}
public TPlISO_8859_13(bool NoInit):base(NoInit){}
}}
