/*
 * Declares the Windows-1251 Cyrillic charset class derived from TPlASCII and its singleton
 * metaclass, whose @new overloads create instances. The class registers that metaclass with
 * __Global when first used and returns fixed alias, category and description strings.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csCP1251{[System.Runtime.InteropServices.ComVisible(true)]public class TPlCP1251:TPlASCII{public class MetaClass:TPlASCII.MetaClass{internal static readonly MetaClass fInstance;public virtual System.Type ActualType{get{return typeof(TPlCP1251);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlCP1251();}
public override System.Object @new(int Shift){return new TPlCP1251(Shift);}
public override System.Object @new(bool NoInit){return new TPlCP1251(NoInit);}
}
static TPlCP1251(){__Global.RegisterCharset(csCP1251.TPlCP1251.MetaClass.Instance);}
/// <summary>
/// Four aliases as one comma-separated string.
/// </summary>
protected internal override string GetAliases(){return "windows-1251,x-cp1251,cp1251,1251";}
public override string GetCategory(){return "Cyrillic";}
public override string GetDescription(){return "Cyrillic (Windows-1251)";}
/// <summary>
/// Returns the shared singleton, the object that fInstance holds.
/// </summary>
public virtual csCP1251.TPlCP1251.MetaClass GetMetaClass(){return csCP1251.TPlCP1251.MetaClass.fInstance;}
public TPlCP1251(){}
public TPlCP1251(int Shift):base(Shift){}
public TPlCP1251(bool NoInit):base(NoInit){}
}}
