/*
 * Declares the AtariST charset as a TPlASCII subclass with a nested singleton metaclass that acts
 * as its factory through three @new overloads. A static constructor hands that singleton to
 * __Global.RegisterCharset, and fixed strings give its aliases, category and description.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csAtariST{[System.Runtime.InteropServices.ComVisible(true)]public class TPlAtariST:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlAtariST);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlAtariST();}
public override System.Object @new(int Shift){return new TPlAtariST(Shift);}
public override System.Object @new(bool NoInit){return new TPlAtariST(NoInit);}
}
static TPlAtariST(){__Global.RegisterCharset(csAtariST.TPlAtariST.MetaClass.Instance);}
/// <summary>
/// The aliases come back as one comma-separated string of three names.
/// </summary>
protected internal override string GetAliases(){return "atarist,atari,x-atarist";}
public override string GetCategory(){return "Western European";}
public override string GetDescription(){return "AtariST";}
public virtual csAtariST.TPlAtariST.MetaClass GetMetaClass(){return csAtariST.TPlAtariST.MetaClass.fInstance;}
public TPlAtariST(){}
/// <summary>
/// Shift goes to the base constructor unchanged.
/// </summary>
public TPlAtariST(int Shift):base(Shift){}
public TPlAtariST(bool NoInit):base(NoInit){}
}}
