/*
 * Defines a Lao charset class over TPlASCII and a nested metaclass singleton whose @new overloads
 * create it. When the class is first used, its static constructor passes the singleton to
 * __Global.RegisterCharset; fixed strings give aliases, category and description.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csCP1133{[System.Runtime.InteropServices.ComVisible(true)]public class TPlCP1133:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlCP1133);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlCP1133();}
public override System.Object @new(int Shift){return new TPlCP1133(Shift);}
public override System.Object @new(bool NoInit){return new TPlCP1133(NoInit);}
}
static TPlCP1133(){__Global.RegisterCharset(csCP1133.TPlCP1133.MetaClass.Instance);}
/// <summary>
/// Five comma-separated aliases in one string.
/// </summary>
protected internal override string GetAliases(){return "ibm-1133,cp1133,cp-1133,ibm1133,1133";}
public override string GetCategory(){return "Southeast Asian";}
public override string GetDescription(){return "ISO-8 Lao (IBM)";}
public virtual csCP1133.TPlCP1133.MetaClass GetMetaClass(){return csCP1133.TPlCP1133.MetaClass.fInstance;}
public TPlCP1133(){}
/// <summary>
/// Shift and NoInit are passed to TPlASCII unchanged.
/// </summary>
public TPlCP1133(int Shift):base(Shift){}
public TPlCP1133(bool NoInit):base(NoInit){}
}}
