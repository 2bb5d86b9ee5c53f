/*
 * Declares a Belarusian charset class on TPlTableCharset plus a singleton metaclass that builds
 * its instances; ActualType and GetMetaClass override the base members. The static constructor
 * registers the singleton with __Global before the class is first used.
 */
using SBChSConvBase;using System;using System.Collections.Generic;using System.Linq;using System.Text;namespace csCP1131{[System.Runtime.InteropServices.ComVisible(true)]public class TPlCP1131:TPlTableCharset{public class MetaClass:TPlTableCharset.MetaClass{internal static readonly MetaClass fInstance;public override System.Type ActualType{get{return typeof(TPlCP1131);}}static MetaClass(){fInstance=new MetaClass();}
public MetaClass(){}
public static MetaClass Instance{get{return fInstance;}}
public override System.Object @new(){return new TPlCP1131();}
public override System.Object @new(int Shift){return new TPlCP1131(Shift);}
public override System.Object @new(bool NoInit){return new TPlCP1131(NoInit);}
}
static TPlCP1131(){__Global.RegisterCharset(csCP1131.TPlCP1131.MetaClass.Instance);}
/// <summary>
/// Four comma-separated names, returned as one string.
/// </summary>
protected internal override string GetAliases(){return "ibm-1131,cp1131,ibm1131,1131";}
public override string GetCategory(){return "Cyrillic";}
public override string GetDescription(){return "Belarusian (IBM)";}
/// <summary>
/// A caller typed as TPlCharset receives this singleton through the override.
/// </summary>
public override TPlCharset.MetaClass GetMetaClass(){return csCP1131.TPlCP1131.MetaClass.fInstance;}
public TPlCP1131(){}
public TPlCP1131(int Shift):base(Shift){}
public TPlCP1131(bool NoInit):base(NoInit){}
}}
