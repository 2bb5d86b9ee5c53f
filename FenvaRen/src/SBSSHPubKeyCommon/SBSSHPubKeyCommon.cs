/*
 * Declares the COM-visible callbacks of an SSH public key subsystem: adding, removing and listing
 * keys and attributes, sending and receiving raw bytes, and reporting status, errors and invalid
 * replies. Several handlers return an error code and a comment through ref parameters, which the
 * caller reads after the call.
 */
using System;
using System.Runtime.InteropServices;

namespace SBSSHPubKeyCommon
{
	/// <summary>
	/// Overwrite is an input, while ErrorCode and Comment are ref outputs.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyAddEvent(object Sender, SBSSHKeyStorage.TElSSHKey Key, TElSSHPublicKeyAttributes Attributes, bool Overwrite, ref int ErrorCode, ref string Comment);
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyAttributeEvent(object Sender, string Attr, bool Compulsory);
	/// <summary>
	/// Supported is ref and carries the handler's answer.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyAttrubuteSupportedEvent(object Sender, string Attr, ref bool Supported);
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyErrorEvent(object Sender, int ErrorCode, string Comment);
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyInvalidReplyEvent(object Sender);
	/// <summary>
	/// Names and Compulsories arrive as two separate containers, a string list and a TElBits.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyListAttributesEvent(object Sender, SBStringList.TElStringList Names, SBUtils.TElBits Compulsories, ref int ErrorCode, ref string Comment);
	/// <summary>
	/// Keys and Attributes are untyped ArrayLists, so their elements need casting when used.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyListEvent(object Sender, System.Collections.ArrayList Keys, System.Collections.ArrayList Attributes, ref int ErrorCode, ref string Comment);
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyPublicKeyEvent(object Sender, SBSSHKeyStorage.TElSSHKey Key, TElSSHPublicKeyAttributes Attributes);
	/// <summary>
	/// Written is ref here, not out as in TSSHReceiveEvent, so a handler that never sets it leaves
	/// the caller's value unchanged.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyReceiveEvent(object Sender, ref byte[] Buffer, int MaxSize, ref int Written);
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyRemoveEvent(object Sender, SBSSHKeyStorage.TElSSHKey Key, ref int ErrorCode, ref string Comment);
	/// <summary>
	/// Offset and Size select the slice of Buffer to send.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeySendEvent(object Sender, byte[] Buffer, int Offset, int Size);
	[ComVisible(true)]
	public delegate void TSBSSHPublicKeyStatusEvent(object Sender, int Status, string Descr, string Tag);
}
