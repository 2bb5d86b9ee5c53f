/*
 * Declares the Windows-1252 charset as a TPlASCII subclass with a nested singleton metaclass that
 * builds instances through three @new overloads. Registration with __Global happens in the static
 * constructor, and fixed strings describe the aliases, category and description.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csCP1252{[System.Runtime.InteropServices.ComVisible(true)]public class TPlCP1252:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlCP1252);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
/// <summary>
/// Returns fInstance, created once in the metaclass static constructor.
/// </summary>
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlCP1252();}
public override System.Object @new(int Shift){return new TPlCP1252(Shift);}
public override System.Object @new(bool NoInit){return new TPlCP1252(NoInit);}
}
static TPlCP1252(){__Global.RegisterCharset(csCP1252.TPlCP1252.MetaClass.Instance);}
protected internal override string GetAliases(){return "windows-1252,x-cp1252,cp1252,1252";}
public override string GetCategory(){return "Western European";}
public override string GetDescription(){return "Western European (Windows-1252)";}
public virtual csCP1252.TPlCP1252.MetaClass GetMetaClass(){return csCP1252.TPlCP1252.MetaClass.fInstance;}
public TPlCP1252(){}
/// <summary>
/// Each constructor forwards its argument, if any, to TPlASCII and adds nothing.
/// </summary>
public TPlCP1252(int Shift):base(Shift){}
public TPlCP1252(bool NoInit):base(NoInit){}
}}
