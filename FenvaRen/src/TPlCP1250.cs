/*
 * Declares the Windows-1250 charset class on top of TPlASCII, with a nested singleton metaclass
 * that works as its factory. A static constructor registers the singleton through
 * __Global.RegisterCharset, and three overrides return fixed metadata strings.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csCP1250{[System.Runtime.InteropServices.ComVisible(true)]public class TPlCP1250:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlCP1250);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlCP1250();}
public override System.Object @new(int Shift){return new TPlCP1250(Shift);}
public override System.Object @new(bool NoInit){return new TPlCP1250(NoInit);}
}
/// <summary>
/// Runs once before the first instance or static member access; reading Instance first runs the
/// metaclass static constructor, so fInstance is already set.
/// </summary>
static TPlCP1250(){__Global.RegisterCharset(csCP1250.TPlCP1250.MetaClass.Instance);}
protected internal override string GetAliases(){return "windows-1250,x-cp1250,cp1250,1250";}
public override string GetCategory(){return "Central European";}
public override string GetDescription(){return "Central European (Windows-1250)";}
public virtual csCP1250.TPlCP1250.MetaClass GetMetaClass(){return csCP1250.TPlCP1250.MetaClass.fInstance;}
public TPlCP1250(){}
public TPlCP1250(int Shift):base(Shift){}
public TPlCP1250(bool NoInit):base(NoInit){}
}}
