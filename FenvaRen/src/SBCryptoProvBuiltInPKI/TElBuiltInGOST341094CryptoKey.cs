/*
 * Holds one discrete-log key for the built-in provider as byte arrays: domain values P, Q and A,
 * public value Y, secret value X, extra values C, D and x0, and three parameter-set OIDs. Reset
 * picks a default parameter set and LoadParamset fills P, Q and A from built-in hex tables.
 * Generate then turns those into big integers, has the signer produce X and Y, and stores them
 * back. Properties are read and written by comparing OIDs, and each write of key material
 * recomputes the public and secret flags. Import and export pass values through ChangeByteOrder
 * between the caller's buffer and the stored arrays.
 */
using System;
using SBUtils;
using SBConstants;

namespace SBCryptoProvBuiltInPKI
{
  /// <summary>
  /// Key object whose whole state lives in the fields below; the two flags decide what GetIsPublic
  /// and GetIsSecret report to the base class.
  /// </summary>
  internal class TElBuiltInGOST341094CryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
  {
    internal byte[] FP;
    internal byte[] FQ;
    internal byte[] FA;
    internal byte[] FY;
    internal byte[] FX;
    /// <summary>
    /// C, D and x0 are only stored, returned by GetKeyProp and cleared by Reset; this class does no
    /// arithmetic with them.
    /// </summary>
    internal byte[] FC;
    internal byte[] FD;
    internal uint Fx0;
    /// <summary>
    /// OID of the domain parameter set; setting it through SetKeyProp reloads P, Q and A from the
    /// matching table.
    /// </summary>
    internal byte[] FParamSet;
    internal byte[] FDigestParamSet;
    internal byte[] FEncryptionParamSet;
    /// <summary>
    /// Kept consistent by UpdateKeyFlags after property writes, and set directly by Generate, the
    /// import methods, ClearSecret and Reset.
    /// </summary>
    internal bool FPublicKey;
    internal bool FSecretKey;

    /// <summary>
    /// Called after generation. X is passed to TrimParam only while a secret part is held.
    /// </summary>
    internal void TrimParams()
    {
      __Global.TrimParam(FP);
      __Global.TrimParam(FQ);
      __Global.TrimParam(FA);
      __Global.TrimParam(FY);
      if (FSecretKey)
        __Global.TrimParam(FX);
    }

    protected override bool GetIsPublic() 
    {
      return FPublicKey;
    }

    protected override bool GetIsSecret() 
    {
      return FSecretKey;
    }
    /// <summary>
    /// Exportability is unconditional, and ExportSecret below does not consult any flag either.
    /// </summary>
    protected override bool GetIsExportable() 
    {
      return true;
    }
    protected override bool GetIsPersistent() 
    {
      return false;
    }
    protected override bool GetIsValid() 
    {
      return true;
    }

    /// <summary>
    /// Fixed algorithm identifier; Equals and Matches compare it first and reject keys whose
    /// identifier differs.
    /// </summary>
    protected override int GetAlgorithm() 
    {
      return 29700;
    }
    /// <summary>
    /// The key size is the bit length of the prime P.
    /// </summary>
    protected override int GetBits()
    {
      return SBCryptoProvBuiltInPKI.__Global.GetBitLength(FP);
    }

    /// <summary>
    /// No container backs this key, so callers always get null.
    /// </summary>
    protected override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
	{
      return null;
	}

    /// <summary>
    /// Picks one of eight built-in tables by comparing the OID byte for byte. FP and FA are sized
    /// to the table's byte length (64 for the test set, 128 for the others) and FQ to 32, then the
    /// hex strings are parsed into them. ParamLen is passed by reference to StringToBinary, so it
    /// is set to 32 again before the Q string.
    /// </summary>
    protected void LoadParamset(byte[] Paramset)
    {
      int ParamLen;
      if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_TEST))
      {
       ParamLen = 64;
       SBUtils.__Global.SetLength(ref FP, ParamLen);
       SBUtils.__Global.SetLength(ref FQ, 32);
       SBUtils.__Global.SetLength(ref FA, ParamLen);

        SBUtils.__Global.StringToBinary("EE8172AE8996608FB69359B89EB82A69854510E2977A4D63BC97322CE5DC3386EA0A12B343E9190F23177539845839786BB0C345D165976EF2195EC9B1C379E3", ref FP, ref ParamLen);
        SBUtils.__Global.StringToBinary("9E96031500C8774A869582D4AFDE2127AFAD2538B4B6270A6F7C8837B50D50F206755984A49E509304D648BE2AB5AAB18EBE2CD46AC3D8495B142AA6CE23E21C", ref FA, ref ParamLen);
        ParamLen = 32;
        SBUtils.__Global.StringToBinary("98915E7EC8265EDFCDA31E88F24809DDB064BDC7285DD50D7289F0AC6F49DD2D", ref FQ, ref ParamLen);
      }
      else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A))
      {
       ParamLen = 128;
       SBUtils.__Global.SetLength(ref FP, ParamLen);
       SBUtils.__Global.SetLength(ref FQ, 32);
       SBUtils.__Global.SetLength(ref FA, ParamLen);

       SBUtils.__Global.StringToBinary("B4E25EFB018E3C8B87505E2A67553C5EDC56C2914B7E4F89D23F03F03377E70A2903489DD60E78418D3D851EDB5317C4871E40B04228C3B7902963C4B7D85D52B9AA88F2AFDBEB28DA8869D6DF846A1D98924E925561BD69300B9DDD05D247B5922D967CBB02671881C57D10E5EF72D3E6DAD4223DC82AA1F7D0294651A480DF", ref FP, ref ParamLen);
       SBUtils.__Global.StringToBinary("8FD36731237654BBE41F5F1F8453E71CA414FFC22C25D915309E5D2E62A2A26C7111F3FC79568DAFA028042FE1A52A0489805C0DE9A1A469C844C7CABBEE625C3078888C1D85EEA883F1AD5BC4E6776E8E1A0750912DF64F79956499F1E182475B0B60E2632ADCD8CF94E9C54FD1F3B109D81F00BF2AB8CB862ADF7D40B9369A", ref FA, ref ParamLen);
       ParamLen = 32;
       SBUtils.__Global.StringToBinary("972432A437178B30BD96195B773789AB2FFF15594B176DD175B63256EE5AF2CF", ref FQ, ref ParamLen);
      }
      else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_B))
      {
       ParamLen = 128;
       SBUtils.__Global.SetLength(ref FP, ParamLen);
       SBUtils.__Global.SetLength(ref FQ, 32);
       SBUtils.__Global.SetLength(ref FA, ParamLen);

       SBUtils.__Global.StringToBinary("C6971FC57524B30C9018C5E621DE15499736854F56A6F8AEE65A7A404632B1BCF0349FFCAFCB0A103177971FC1612ADCDB8C8CC938C70225C8FD12AFF01B1D064E0AD6FDE6AB9159166CB9F2FC171D92F0CC7B6A6B2CD7FA342ACBE2C9315A42D576B1ECCE77A963157F3D0BD96A8EB0B0F3502AD238101B05116334F1E5B7AB", ref FP, ref ParamLen);
       SBUtils.__Global.StringToBinary("3D26B467D94A3FFC9D71BF8DB8934084137264F3C2E9EB16DCA214B8BC7C872485336744934FD2EF5943F9ED0B745B90AA3EC8D70CDC91682478B664A2E1F8FB56CEF2972FEE7EDB084AF746419B854FAD02CC3E3646FF2E1A18DD4BEB3C44F7F2745588029649674546CC9187C207FB8F2CECE8E2293F68395C4704AF04BAB5", ref FA, ref ParamLen);
       ParamLen = 32;
       SBUtils.__Global.StringToBinary("B09D634C10899CD7D4C3A7657403E05810B07C61A688BAB2C37F475E308B0607", ref FQ, ref ParamLen);
      }
      else if( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_C))
      {
       ParamLen = 128;
       SBUtils.__Global.SetLength(ref FP, ParamLen);
       SBUtils.__Global.SetLength(ref FQ, 32);
       SBUtils.__Global.SetLength(ref FA, ParamLen);

       SBUtils.__Global.StringToBinary("9D88E6D7FE3313BD2E745C7CDD2AB9EE4AF3C8899E847DE74A33783EA68BC30588BA1F738C6AAF8AB350531F1854C3837CC3C860FFD7E2E106C3F63B3D8A4C034CE73942A6C3D585B599CF695ED7A3C4A93B2B947B7157BB1A1C043AB41EC8566C6145E938A611906DE0D32E562494569D7E999A0DDA5C879BDD91FE124DF1E9", ref FP, ref ParamLen);
       SBUtils.__Global.StringToBinary("7447ED7156310599070B12609947A5C8C8A8625CF1CF252B407B331F93D639DDD1BA392656DECA992DD035354329A1E95A6E32D6F47882D960B8F10ACAFF796D13CD9611F853DAB6D2623483E46788708493937A1A29442598AEC2E0742022563440FE9C18740ECE6765AC05FAF024A64B026E7E408840819E962E7E5F401AE3", ref FA, ref ParamLen);
       ParamLen = 32;
       SBUtils.__Global.StringToBinary("FADD197ABD19A1B4653EECF7ECA4D6A22B1F7F893B641F901641FBB555354FAF", ref FQ, ref ParamLen);
      }
      else if( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_D))
      {
       ParamLen = 128;
       SBUtils.__Global.SetLength(ref FP, ParamLen);
       SBUtils.__Global.SetLength(ref FQ, 32);
       SBUtils.__Global.SetLength(ref FA, ParamLen);

       SBUtils.__Global.StringToBinary("80F102D32B0FD167D069C27A307ADAD2C466091904DBAA55D5B8CC7026F2F7A1919B890CB652C40E054E1E9306735B43D7B279EDDF9102001CD9E1A831FE8A163EED89AB07CF2ABE8242AC9DEDDDBF98D62CDDD1EA4F5F15D3A42A6677BDD293B24260C0F27C0F1D15948614D567B66FA902BAA11A69AE3BCEADBB83E399C9B5", ref FP, ref ParamLen);
       SBUtils.__Global.StringToBinary("6BCC0B4FADB3889C1E06ADD23CC09B8AB6ECDEDF73F04632595EE4250005D6AF5F5ADE44CB1E26E6263C672347CFA26F9E9393681E6B759733784CDE5DBD9A14A39369DFD99FA85CC0D10241C4010343F34A91393A706CF12677CBFA1F578D6B6CFBE8A1242CFCC94B3B653A476E145E3862C18CC3FED8257CFEF74CDB205BF1", ref FA, ref ParamLen);
       ParamLen = 32;
       SBUtils.__Global.StringToBinary("F0F544C418AAC234F683F033511B65C21651A6078BDA2D69BB9F732867502149", ref FQ, ref ParamLen);
      }
      else if( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHA))
      {
       ParamLen=128;
       SBUtils.__Global.SetLength(ref FP, ParamLen);
       SBUtils.__Global.SetLength(ref FQ, 32);
       SBUtils.__Global.SetLength(ref FA, ParamLen);

       SBUtils.__Global.StringToBinary("CA3B3F2EEE9FD46317D49595A9E7518E6C63D8F4EB4D22D10D28AF0B8839F079F8289E603B03530784B9BB5A1E76859E4850C670C7B71C0DF84CA3E0D6C177FE9F78A9D8433230A883CD82A2B2B5C7A3306980278570CDB79BF01074A69C9623348824B0C53791D53C6A78CAB69E1CFB28368611A397F50F541E16DB348DBE5F", ref FP, ref ParamLen);
       SBUtils.__Global.StringToBinary("BE27D652F2F1E339DA734211B85B06AE4DE236AA8FBEEB3F1ADCC52CD43853777E834A6A518138678A8ADBD3A55C70A7EAB1BA7A0719548677AAF4E609FFB47F6B9D7E45B0D06D83D7ADC53310ABD85783E7317F7EC73268B6A9C08D260B85D8485696CA39C17B17F044D1E050489036ABD381C5E6BF82BA352A1AFF136601AF", ref FA, ref ParamLen);
       ParamLen=32;
       SBUtils.__Global.StringToBinary("CAE4D85F80C147704B0CA48E85FB00A9057AA4ACC44668E17F1996D7152690D9", ref FQ, ref ParamLen);
      }
      else if( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHB))
      {
       ParamLen = 128;
       SBUtils.__Global.SetLength(ref FP, ParamLen);
       SBUtils.__Global.SetLength(ref FQ, 32);
       SBUtils.__Global.SetLength(ref FA, ParamLen);

       SBUtils.__Global.StringToBinary("9286DBDA91ECCFC3060AA5598318E2A639F5BA90A4CA656157B2673FB191CD0589EE05F4CEF1BD13508408271458C30851CE7A4EF534742BFB11F4743C8F787B11193BA304C0E6BCA25701BF88AF1CB9B8FD4711D89F88E32B37D95316541BF1E5DBB4989B3DF13659B88C0F97A3C1087B9F2D5317D557DCD4AFC6D0A754E279", ref FP, ref ParamLen);
       SBUtils.__Global.StringToBinary("7E9C3096676F51E3B2F9884CF0AC2156779496F410E049CED7E53D8B7B5B366B1A6008E5196605A55E89C3190DABF80B9F1163C979FCD18328DAE5E9048811B370107BB7715F82091BB9DE0E33EE2FED6255474F8769FCE5EAFAEEF1CB5A32E0D5C6C2F0FC0B3447072947F5B4C387666993A333FC06568E534AD56D2338D729", ref FA, ref ParamLen);
       ParamLen = 32;
       SBUtils.__Global.StringToBinary("C966E9B3B8B7CDD82FF0F83AF87036C38F42238EC50A876CD390E43D67B6013F", ref FQ, ref ParamLen);
      }
      else if( SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHC) )
      {
       ParamLen=128;
       SBUtils.__Global.SetLength(ref FP, ParamLen);
       SBUtils.__Global.SetLength(ref FQ, 32);
       SBUtils.__Global.SetLength(ref FA, ParamLen);

       SBUtils.__Global.StringToBinary("B194036ACE14139D36D64295AE6C50FC4B7D65D8B340711366CA93F383653908EE637BE428051D86612670AD7B402C09B820FA77D9DA29C8111A8496DA6C261A53ED252E4D8A69A20376E6ADDB3BDCD331749A491A184B8FDA6D84C31CF05F9119B5ED35246EA4562D85928BA1136A8D0E5A7E5C764BA8902029A1336C631A1D" ,ref FP, ref ParamLen);
       SBUtils.__Global.StringToBinary("3F1817052BAA7598FE3E4F4FC5C5F616E122CFF9EBD89EF81DC7CE8BF56CC64B43586C80F1C4F56DD5718FDD76300BE336784259CA25AADE5A483F64C02A20CF4A10F9C189C433DEFE31D263E6C9764660A731ECCAECB74C8279303731E8CF69205BC73E5A70BDF93E5BB681DAB4EEB9C733CAAB2F673C475E0ECA921D29782E" ,ref FA, ref ParamLen);
       ParamLen=32;
       SBUtils.__Global.StringToBinary("96120477DF0F3896628E6F4A88D83C93204C210FF262BCCB7DAE450355125259" ,ref FQ, ref ParamLen);
      }
      else
      {
       // Any OID outside the eight tables ends here, before any SetLength call, so P, Q and A keep
       // their previous contents.
       throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
      }            
    }

    /// <summary>
    /// Reset runs at construction, so a fresh key already holds the default set's P, Q and A but no
    /// X or Y.
    /// </summary>
    public TElBuiltInGOST341094CryptoKey( SBCryptoProv.TElCustomCryptoProvider CryptoProvider ) : base (CryptoProvider)
    {
      Reset();
    }
    /// <summary>
    /// Releases the key's arrays through ReleaseArray before the base class finishes its own
    /// teardown.
    /// </summary>
    public override void Destroy() 
    {
      SBUtils.__Global.ReleaseArray(ref FQ);
      SBUtils.__Global.ReleaseArray(ref FA);
      SBUtils.__Global.ReleaseArray(ref FY);
      SBUtils.__Global.ReleaseArray(ref FX);
      SBUtils.__Global.ReleaseArray(ref FC);
      SBUtils.__Global.ReleaseArray(ref FD);
      SBUtils.__Global.ReleaseArray(ref FParamSet);
      SBUtils.__Global.ReleaseArray(ref FDigestParamSet);
      SBUtils.__Global.ReleaseArray(ref FEncryptionParamSet);
      base.Destroy();            
    }
    /// <summary>
    /// Bits is only checked against the provider limit; the real key size comes from P, so Params
    /// must choose the domain values. Each Params entry is applied through SetKeyProp in index
    /// order. A PARAMSET entry reloads P, Q and A, and a later P, Q or A entry in the same list
    /// overrides that value.
    /// </summary>
    public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = null, 
      SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null) 
    {
      // A MaxPublicKeySize of 0 or less turns the check off; with a limit of 1024, Bits 2048
      // throws before any state changes.
      if( (FCryptoProvider != null) && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long"); 
      }

      if( Params != null)
      {
        for(int Cnt = 0; Cnt <= Params.Count-1; ++ Cnt)
        {
          SetKeyProp( Params.get_OIDs(Cnt), Params[Cnt] );
        }
      }

      // The big integers are created before the try and destroyed in finally, so they are freed
      // even when validation or generation throws.
      SBMath.TLInt p;
      SBMath.__Global.LCreate(out p);
      SBMath.TLInt Q;
      SBMath.__Global.LCreate(out Q);
      SBMath.TLInt A;
      SBMath.__Global.LCreate(out A);
      SBMath.TLInt Y;
      SBMath.__Global.LCreate(out Y);
      SBMath.TLInt X;
      SBMath.__Global.LCreate(out X);

      try
      {
        // All three domain values must be non-empty; for example, clearing P through SetKeyProp
        // with an empty array makes generation fail here.
        if ((FP == null || FP.Length == 0) || 
          (FQ == null || FQ.Length == 0) ||
          (FA == null || FA.Length == 0))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
        }
        SBUtils.__Global.PointerToLInt( ref p, FP, FP.Length);
        SBUtils.__Global.PointerToLInt( ref Q, FQ, FQ.Length);
        SBUtils.__Global.PointerToLInt( ref A, FA, FA.Length);
        // The signer derives X and Y from p, Q and A; both come back by reference and are written
        // into FX and FY.
        SBGOST341094.TElGOSTSigner.Generate_Keys( p, Q, A, ref X, ref Y );
        __Global.LIntToByteArray(X, ref FX);
        __Global.LIntToByteArray(Y, ref FY);
        // Both flags are set directly here instead of through UpdateKeyFlags, because X and Y now
        // both exist.
        FSecretKey = true;
        FPublicKey = true;
        TrimParams();
      }
      finally
      {
        SBMath.__Global.LDestroy( ref p);
        SBMath.__Global.LDestroy( ref Q);
        SBMath.__Global.LDestroy( ref A);
        SBMath.__Global.LDestroy( ref Y);
        SBMath.__Global.LDestroy( ref X);
      }
    }
    /// <summary>
    /// Clears every array and x0, then restores the default OIDs. The flags end false because no X
    /// or Y exists afterwards.
    /// </summary>
    public override void Reset() 
    {
      base.Reset();
      SBUtils.__Global.SetLength(ref FP, 0);
      SBUtils.__Global.SetLength(ref FQ, 0);
      SBUtils.__Global.SetLength(ref FA, 0);
      SBUtils.__Global.SetLength(ref FY, 0);
      SBUtils.__Global.SetLength(ref FX, 0);
      SBUtils.__Global.SetLength(ref FC, 0);
      SBUtils.__Global.SetLength(ref FD, 0);
      Fx0 = 0;
      FParamSet = SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
      // This call is what leaves P, Q and A non-empty after a reset, ready for Generate.
      LoadParamset(FParamSet);
      FDigestParamSet = SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
      FEncryptionParamSet = SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
      FPublicKey = false;
      FSecretKey = false;
    }
    /// <summary>
    /// Copies Size bytes of Buffer from StartIndex and stores the ChangeByteOrder result, not the
    /// caller's bytes. With Size 0, FY becomes empty but the public flag keeps its previous value.
    /// Params is not read.
    /// </summary>
    public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null) 
    {
      SBUtils.__Global.SetLength(ref FY, Size);
      if (Size > 0)
      {
        SBUtils.__Global.SBMove(Buffer, StartIndex, FY, 0, Size);
        FY = SBUtils.__Global.ChangeByteOrder(FY);
        FPublicKey = true;
      }
    }
    /// <summary>
    /// Same pattern as ImportPublic, applied to X and the secret flag; with Size 0 the secret flag
    /// is left as it was.
    /// </summary>
    public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null) 
    {
      SBUtils.__Global.SetLength(ref FX, Size);
      if (Size > 0)
      {
        SBUtils.__Global.SBMove(Buffer, StartIndex, FX, 0, Size);
        FX = SBUtils.__Global.ChangeByteOrder(FX);
        FSecretKey = true;
      }
    }
    /// <summary>
    /// Uses a size query. If Size is smaller than Y's length, only Size is updated and nothing is
    /// written. Otherwise Size becomes the exact length and the converted bytes go to Buffer at
    /// StartIndex. Example: with a 128-byte Y, a call with Size 0 returns Size 128, and a second
    /// call with Size 128 or more writes 128 bytes.
    /// </summary>
    public override void ExportPublic(ref byte [] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null) 
    {
      byte[] FNegativeOrderOfFY = null;
      try
      {
        SBUtils.__Global.SetLength(ref FNegativeOrderOfFY, 0);    
        if (Size < ArrayLength(FY))
        {
          Size = ArrayLength(FY);
          return;
        }
        Size = ArrayLength(FY);
        FNegativeOrderOfFY = SBUtils.__Global.ChangeByteOrder(FY);
        // An empty or null Y sets Size to 0 and copies nothing.
        if(ArrayLength(FY) > 0)
        {
          SBUtils.__Global.SBMove(FNegativeOrderOfFY, 0, Buffer, StartIndex, Size);
        }
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref FNegativeOrderOfFY);
      }
    }

    /// <summary>
    /// Same size-query pattern as ExportPublic, applied to X; it does not require the secret flag
    /// to be set.
    /// </summary>
    public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null) 
    {
      byte[] FNegativeOrderOfFX = null;
      try
      {
        SBUtils.__Global.SetLength(ref FNegativeOrderOfFX, 0);    
        if (Size < ArrayLength(FX))
        {
          Size = ArrayLength(FX);
          return;
        }
        Size = ArrayLength(FX);
        FNegativeOrderOfFX = SBUtils.__Global.ChangeByteOrder(FX);
        if (ArrayLength(FX) > 0)
        {
          SBUtils.__Global.SBMove(FNegativeOrderOfFX, 0, Buffer, StartIndex, Size);
        }
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref FNegativeOrderOfFX);
      }
    }

    /// <summary>
    /// The copy is built through the constructor, so it first runs Reset. P, Q, A, Y, X, both flags
    /// and the three OIDs are then overwritten with copies of this key's arrays. Params is not
    /// read.
    /// </summary>
    public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null) 
    {
      TElBuiltInGOST341094CryptoKey Result = new TElBuiltInGOST341094CryptoKey(FCryptoProvider);
      Result.FP = SBUtils.__Global.CloneArray(FP);
      Result.FQ = SBUtils.__Global.CloneArray(FQ);
      Result.FA = SBUtils.__Global.CloneArray(FA);
      Result.FY = SBUtils.__Global.CloneArray(FY);
      Result.FX = SBUtils.__Global.CloneArray(FX);
      Result.FSecretKey = FSecretKey;
      Result.FPublicKey = FPublicKey;
      Result.FParamSet = SBUtils.__Global.CloneArray(FParamSet);
      Result.FDigestParamSet = SBUtils.__Global.CloneArray(FDigestParamSet);
      Result.FEncryptionParamSet = SBUtils.__Global.CloneArray(FEncryptionParamSet);
      return Result;
    }
    public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null) 
    {
      SBCryptoProv.TElCustomCryptoKey Result;
      // Full copy first, then ClearSecret on the copy only, so this key keeps its X.
      Result = Clone( Params);
      ((TElBuiltInGOST341094CryptoKey) Result).ClearSecret();
      return Result;
    }

    /// <summary>
    /// Clearing the public part resets the whole key, including X, x0 and all parameter sets, back
    /// to the defaults.
    /// </summary>
    public override void ClearPublic() 
    {
      Reset();
    }
    /// <summary>
    /// Only X and the secret flag change; Y, the domain values and the public flag stay as they
    /// are.
    /// </summary>
    public override void ClearSecret() 
    {
      FX = SBUtils.__Global.EmptyArray();
      FSecretKey = false;
    }
    /// <summary>
    /// Returns a copy of the matching array, so callers cannot change the key through the result.
    /// Unknown IDs fall through to the base class along with Default; Default is not used for this
    /// class's own IDs.
    /// </summary>
    public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null) 
    {
      byte[] Result;
      if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
      {
        Result = SBUtils.__Global.CloneArray(FP);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
      {
        Result = SBUtils.__Global.CloneArray(FQ);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
      {
        Result = SBUtils.__Global.CloneArray(FA);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
      {
        Result = SBUtils.__Global.CloneArray(FX);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
      {
        Result = SBUtils.__Global.CloneArray(FY);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
      {
        Result = SBUtils.__Global.CloneArray(FC);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
      {
        Result = SBUtils.__Global.CloneArray(FD);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
      {
        // The uint is cast to int before encoding, so values above int.MaxValue are passed as
        // negatives; for example, 0x80000000 becomes -2147483648.
        Result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)Fx0);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
      {
        Result = SBUtils.__Global.CloneArray(FParamSet);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
      {
        Result = SBUtils.__Global.CloneArray(FDigestParamSet);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
      {
        Result = SBUtils.__Global.CloneArray(FEncryptionParamSet);
      }
      else
      {
        Result = base.GetKeyProp(PropID, Default);
      }
      return Result;
    }

    /// <summary>
    /// Stores a copy of Value, so later edits to the caller's array do not reach the key. After
    /// Reset, setting only Y makes the key public, because the default set already filled P, Q and
    /// A. The digest and encryption OIDs are stored without a table check and leave the flags
    /// alone.
    /// </summary>
    public override void SetKeyProp(byte[] PropID, byte[] Value) 
    {
      if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
      {
        FP = SBUtils.__Global.CloneArray(Value);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
      {
        FQ = SBUtils.__Global.CloneArray(Value);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
      {
        FA = SBUtils.__Global.CloneArray(Value);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
      {
        FX = SBUtils.__Global.CloneArray(Value);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
      {
        FY = SBUtils.__Global.CloneArray(Value);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
      {
        FC = SBUtils.__Global.CloneArray(Value);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
      {
        FD = SBUtils.__Global.CloneArray(Value);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
      {
        // Read from offset 0 and cast to uint, so a negative integer wraps; -1 becomes 4294967295.
        Fx0 = (uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
      {
        FParamSet = SBUtils.__Global.CloneArray(Value);
        // Replaces P, Q and A with the table for this OID and discards any values set earlier
        // through P, Q or A; an unknown OID throws.
        LoadParamset( Value);
        UpdateKeyFlags();
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
      {
        FDigestParamSet = SBUtils.__Global.CloneArray(Value);
      }
      else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
      {
        FEncryptionParamSet = SBUtils.__Global.CloneArray(Value);
      }
      else
      {
        base.SetKeyProp(PropID, Value);
      }
    }
    
    /// <summary>
    /// A full comparison. Keys of another algorithm are never equal. Otherwise the domain
    /// parameters, X (unless PublicOnly is set), Y and all three parameter-set OIDs must match.
    /// </summary>
    public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null) 
    {
      byte[] Tmp = null;
      bool Result;
      
      try
      {
        Result = false;
        if (Algorithm != Source.Algorithm)
        {
          return Result;
        }

        // From here each check is ANDed into Result, so one failed check keeps it false, although
        // every property is still fetched.
        Result = true;

        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null);
        // Lengths are compared before CompareMem, and ArrayLength treats a null array as length 0.
        Result = Result && ArrayLength(FP) == ArrayLength(Tmp) && SBUtils.__Global.CompareMem(FP, 0, Tmp, 0, ArrayLength(FP));
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null);
        Result = Result && ArrayLength(FQ) == ArrayLength(Tmp) && SBUtils.__Global.CompareMem(FQ, 0, Tmp, 0, ArrayLength(FQ));
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null);
        Result = Result && ArrayLength(FA) == ArrayLength(Tmp) && SBUtils.__Global.CompareMem(FA, 0, Tmp, 0, ArrayLength(FA));
        
        // X is compared only when PublicOnly is not set.
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, null);
        Result = Result && (PublicOnly || (ArrayLength(FX) == ArrayLength(Tmp) && SBUtils.__Global.CompareMem(FX, 0, Tmp, 0, ArrayLength(FX))));
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, null);
        Result = Result && ArrayLength(FY) == ArrayLength(Tmp) && SBUtils.__Global.CompareMem(FY, 0, Tmp, 0, ArrayLength(FY));
        
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
        // The OIDs are compared with CompareContent instead of the length-plus-CompareMem pattern
        // used for the numbers.
        Result = Result && SBUtils.__Global.CompareContent( Tmp, FParamSet);      
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
        Result = Result && SBUtils.__Global.CompareContent(Tmp, FDigestParamSet);     
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
        Result = Result && SBUtils.__Global.CompareContent( Tmp, FEncryptionParamSet);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref Tmp);
      }
      return Result;
    }

    /// <summary>
    /// Tests whether two keys share one domain: the algorithm, P, Q, A and all three parameter-set
    /// OIDs, with X and Y ignored. So two different key pairs generated on the same parameter set
    /// match.
    /// </summary>
    public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null) 
    {
      byte[] Tmp = null;
      bool Result;
      
      try
      {
        Result = false;
        if (Algorithm != Source.Algorithm)
        {
          return Result;
        }
        
        Result = true;
        
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null);
        Result = Result && ArrayLength(FP) == ArrayLength(Tmp) && SBUtils.__Global.CompareMem(FP, 0, Tmp, 0, ArrayLength(FP));
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null);
        Result = Result && ArrayLength(FQ) == ArrayLength(Tmp) && SBUtils.__Global.CompareMem(FQ, 0, Tmp, 0, ArrayLength(FQ));
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null);
        Result = Result && ArrayLength(FA) == ArrayLength(Tmp) && SBUtils.__Global.CompareMem(FA, 0, Tmp, 0, ArrayLength(FA));

        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
        Result = Result && SBUtils.__Global.CompareContent(Tmp, FParamSet);      
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
        Result = Result && SBUtils.__Global.CompareContent(Tmp, FDigestParamSet);     
        Tmp = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
        Result = Result && SBUtils.__Global.CompareContent(Tmp, FEncryptionParamSet);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref Tmp);
      }
      return Result;
    }

    public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
    {
      return TElBuiltInGOST341094CryptoKey.MetaClass.Instance;
    }

    /// <summary>
    /// Null-tolerant length used by the comparisons and by the export size checks.
    /// </summary>
    private static int ArrayLength(byte[] Value)
    {
      return Value != null ? Value.Length : 0;
    }

    /// <summary>
    /// Public needs P, Q, A and Y to be non-empty; secret needs P, Q, A and X. Example: after
    /// Reset, setting only X gives FSecretKey true and FPublicKey false. C, D and x0 never affect
    /// either flag.
    /// </summary>
    private void UpdateKeyFlags()
    {
      FPublicKey = (FP != null && FP.Length > 0 &&
        FQ != null && FQ.Length > 0 &&
        FA != null && FA.Length > 0 &&
        FY != null && FY.Length > 0);

      FSecretKey = (FP != null && FP.Length > 0 &&
        FQ != null && FQ.Length > 0 &&
        FA != null && FA.Length > 0 &&
        FX != null && FX.Length > 0);
    }
    new public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
    {
      /// <summary>
      /// Single shared descriptor, created once when the class is initialised and returned by
      /// Instance and by GetMetaClass.
      /// </summary>
      internal readonly static MetaClass fInstance = new MetaClass();

      public new static TElBuiltInGOST341094CryptoKey.MetaClass Instance { get { return fInstance; } }

      public override System.Type ActualType { get { return typeof(TElBuiltInGOST341094CryptoKey); } }

      public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) 
      { 
        return new TElBuiltInGOST341094CryptoKey(CryptoProvider);
      }
    }
  }
}
