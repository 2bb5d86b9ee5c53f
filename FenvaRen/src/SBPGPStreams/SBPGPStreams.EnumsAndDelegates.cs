/*
 * Declares the PGP streaming layer's COM-visible input and output function types, key and
 * passphrase callbacks, and a signatures event together with the validity codes it reports. The
 * ref parameters of the passphrase callbacks return both the passphrase and a cancel flag.
 */
using System;
using System.Runtime.InteropServices;
using SBPGPKeys;

namespace SBPGPStreams
{
	[ComVisible(true)]
	public delegate int TSBInputFunc(ref byte[] Buffer, int Size, ref bool Last);
	[ComVisible(true)]
	public delegate void TSBOutputFunc(byte[] Buffer, int Index, int Size);
	[ComVisible(true)]
	public delegate void TSBPGPKeyIDsEvent(object Sender, byte[][] KeyIDs);
	[ComVisible(true)]
	public delegate void TSBPGPKeyPassphraseEvent(object Sender, TElPGPCustomSecretKey Key, ref string Passphrase, ref bool Cancel);
	[ComVisible(true)]
	public delegate void TSBPGPPassphraseEvent(object Sender, ref string Passphrase, ref bool Cancel);

	[ComVisible(true)]
	public enum TSBPGPSignatureValidity : int
	{
		/// <summary>
		/// svValid is 0, so a default-initialized validity reads as valid.
		/// </summary>
		svValid = 0,
		svCorrupted = 1,
		svUnknownAlgorithm = 2,
		svNoKey = 3,
		svUnknown = 4
	}

	[ComVisible(true)]
	public delegate void TSBPGPSignaturesEvent(object Sender, TElPGPSignature[] Signatures, TSBPGPSignatureValidity[] Validities);
}
