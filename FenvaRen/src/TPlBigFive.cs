/*
 * Declares the Big5 Chinese charset on top of TPlTableCharset, with a nested singleton metaclass
 * serving as its factory. ActualType and GetMetaClass both override base members, so code holding
 * only a TPlCharset or its metaclass reaches this type and this singleton by virtual dispatch. A
 * static constructor registers the singleton with __Global.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csBigFive{[System.Runtime.InteropServices.ComVisible(true)]public class TPlBigFive:TPlTableCharset{public class MetaClass:TPlTableCharset.MetaClass{internal static readonly MetaClass fInstance;public override System.Type ActualType{get{return typeof(TPlBigFive);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlBigFive();}
public override System.Object @new(int Shift){return new TPlBigFive(Shift);}
public override System.Object @new(bool NoInit){return new TPlBigFive(NoInit);}
}
static TPlBigFive(){__Global.RegisterCharset(csBigFive.TPlBigFive.MetaClass.Instance);}
/// <summary>
/// The four names come back as one comma-separated string.
/// </summary>
protected internal override string GetAliases(){return "big5,csBig5,cn-big5,x-x-big5";}
public override string GetCategory(){return "Chinese";}
public override string GetDescription(){return "Chinese Traditional (Big5)";}
public override TPlCharset.MetaClass GetMetaClass(){return csBigFive.TPlBigFive.MetaClass.fInstance;}
public TPlBigFive(){}
public TPlBigFive(int Shift):base(Shift){}
public TPlBigFive(bool NoInit):base(NoInit){}
}}
