/*
 * Declares the HP Roman-8 charset as a subclass of TPlASCII, paired with a singleton metaclass
 * that creates instances through three @new overloads. A static constructor registers that
 * singleton with __Global, and overrides return fixed aliases, category and description.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csHPRoman8{[System.Runtime.InteropServices.ComVisible(true)]public class TPlHPRoman8:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlHPRoman8);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlHPRoman8();}
public override System.Object @new(int Shift){return new TPlHPRoman8(Shift);}
public override System.Object @new(bool NoInit){return new TPlHPRoman8(NoInit);}
}
/// <summary>
/// Runs once, before the class is first instantiated or a static member is accessed.
/// </summary>
static TPlHPRoman8(){__Global.RegisterCharset(csHPRoman8.TPlHPRoman8.MetaClass.Instance);}
/// <summary>
/// Five comma-separated aliases, returned as one string.
/// </summary>
protected internal override string GetAliases(){return "hp-roman8,roman8,r8,csHPRoman8,X-roman8";}
public override string GetCategory(){return "Western European";}
public override string GetDescription(){return "HP Roman-8";}
public virtual csHPRoman8.TPlHPRoman8.MetaClass GetMetaClass(){return csHPRoman8.TPlHPRoman8.MetaClass.fInstance;}
public TPlHPRoman8(){}
public TPlHPRoman8(int Shift):base(Shift){}
public TPlHPRoman8(bool NoInit):base(NoInit){}
}}
