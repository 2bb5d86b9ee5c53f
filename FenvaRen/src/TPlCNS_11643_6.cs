/*
 * Pairs a TPlTableCharset subclass with a nested metaclass singleton; ActualType reports this
 * class and the @new overloads construct it.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csCNS_11643_6{[System.Runtime.InteropServices.ComVisible(true)]public class TPlCNS_11643_6:TPlTableCharset{public class MetaClass:TPlTableCharset.MetaClass{internal static readonly MetaClass fInstance;public override System.Type ActualType{get{return typeof(TPlCNS_11643_6);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
/// <summary>
/// Returns the object in fInstance, which the metaclass static constructor builds once before first
/// access.
/// </summary>
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlCNS_11643_6();}
public override System.Object @new(int Shift){return new TPlCNS_11643_6(Shift);}
public override System.Object @new(bool NoInit){return new TPlCNS_11643_6(NoInit);}
}
/// <summary>
/// Returns that singleton through the base-typed override, so virtual calls on a TPlCharset land
/// here.
/// </summary>
public override TPlCharset.MetaClass GetMetaClass(){return csCNS_11643_6.TPlCNS_11643_6.MetaClass.fInstance;}
public TPlCNS_11643_6(){}
public TPlCNS_11643_6(int Shift):base(Shift){}
public TPlCNS_11643_6(bool NoInit):base(NoInit){}
}}
