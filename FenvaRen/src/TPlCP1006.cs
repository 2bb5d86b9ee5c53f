/*
 * Declares an Urdu 8-bit charset class on TPlASCII together with a nested singleton metaclass
 * acting as its factory. Its static constructor registers that singleton with __Global, and
 * overrides return fixed strings for aliases, category and description.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csCP1006{[System.Runtime.InteropServices.ComVisible(true)]public class TPlCP1006:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlCP1006);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlCP1006();}
public override System.Object @new(int Shift){return new TPlCP1006(Shift);}
public override System.Object @new(bool NoInit){return new TPlCP1006(NoInit);}
}
static TPlCP1006(){__Global.RegisterCharset(csCP1006.TPlCP1006.MetaClass.Instance);}
/// <summary>
/// Five aliases come back as one comma-separated string.
/// </summary>
protected internal override string GetAliases(){return "x-ibm-1006,cp1006,ibm-1006,ibm1006,1006";}
public override string GetCategory(){return "South-West Asian";}
public override string GetDescription(){return "IBM AIX Pakistan (Urdu)";}
/// <summary>
/// Returns fInstance directly, the same object that the Instance property exposes.
/// </summary>
public virtual csCP1006.TPlCP1006.MetaClass GetMetaClass(){return csCP1006.TPlCP1006.MetaClass.fInstance;}
public TPlCP1006(){}
public TPlCP1006(int Shift):base(Shift){}
public TPlCP1006(bool NoInit):base(NoInit){}
}}
