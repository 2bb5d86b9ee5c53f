/*
 * Base for signers that keep a secret key and a public key as big numbers and leave signing,
 * verifying and key generation to subclasses. Keys are set either by copying a number through the
 * property setters or by parsing hexadecimal text with the Assign methods; Destroy releases both
 * numbers before the base cleanup runs.
 */
using System.Runtime.InteropServices;
using SBMath;
using SBUtils;

namespace SBGOST341094
{
  [ComVisible(true)]
  public abstract class TElGOSTSignerBase : TSBDisposableBase
  {
    protected internal TLInt fSecretKey;
    protected internal TLInt fPublicKey;

    protected internal void SetSecretKey(TLInt V)
    {
      SBMath.__Global.LCopy(ref this.fSecretKey, V);
    }

    protected internal void SetPublicKey(TLInt V)
    {
      SBMath.__Global.LCopy(ref this.fPublicKey, V);
    }

    public override void Destroy()
    {
      SBMath.__Global.LDestroy(ref this.fSecretKey);
      SBMath.__Global.LDestroy(ref this.fPublicKey);
      base.Destroy();
    }

    public void AssignSecretKey(string HexStr)
    {
      SBMath.__Global.LInit(ref this.fSecretKey, HexStr);
    }

    public void AssignPublicKey(string HexStr)
    {
      SBMath.__Global.LInit(ref this.fPublicKey, HexStr);
    }

    public TLInt SecretKey
    {
      get
      {
        return this.fSecretKey;
      }
      set
      {
        this.SetSecretKey(value);
      }
    }

    public TLInt PublicKey
    {
      get
      {
        return this.fPublicKey;
      }
      set
      {
        this.SetPublicKey(value);
      }
    }

    /// <summary>
    /// Digest is the data to sign; the returned bytes are what Verify later receives as Sign.
    /// </summary>
    public abstract byte[] Sign(byte[] Digest);

    public abstract bool Verify(byte[] Digest, byte[] Sign);

    public abstract void Generate_Keys();
  }
}
