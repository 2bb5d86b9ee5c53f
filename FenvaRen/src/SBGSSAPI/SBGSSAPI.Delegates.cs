/*
 * Declares COM-visible delegates whose signatures mirror GSS-API C functions. Each one returns a
 * uint major status and writes a minor status through its ref minor_status parameter. Handles
 * travel as IntPtr, and buffers as ref GSSBufferDesc or GSSOIDSetDesc structs. The file ends with
 * an error event that pairs both status codes with their texts.
 */
using System;
using System.Runtime.InteropServices;

namespace SBGSSAPI
{
	/// <summary>
	/// context_handle is passed by ref, so the callee can create or update the context across
	/// repeated accept calls.
	/// </summary>
	[ComVisible(true)]
	public delegate uint GSSAcceptSecContextMethod(ref uint minor_status, ref IntPtr context_handle, 
		IntPtr acceptor_cred_handle, ref GSSBufferDesc input_token_buffer, IntPtr input_chan_bindings, 
		ref IntPtr src_name, ref GSSBufferDesc mech_type, ref GSSBufferDesc output_token, ref uint ret_flags,
    ref uint time_rec, ref IntPtr delegated_cred_handle);
	

	[ComVisible(true)]
	public delegate uint GSSAcquireCredMethod(ref uint minor_status, IntPtr desired_name, 
		uint time_req, ref GSSOIDSetDesc desired_mechs, int cred_usage, 
		ref IntPtr output_cred_handle, ref IntPtr actual_mechs, ref uint time_rec);
	

	/// <summary>
	/// output_token is a plain IntPtr rather than a ref buffer, so IntPtr.Zero can be passed when
	/// no token is wanted.
	/// </summary>
	[ComVisible(true)]
	public delegate uint GSSDeleteSecContextMethod(ref uint minor_status, ref IntPtr context_handle, 
		IntPtr output_token);
	

	[ComVisible(true)]
	public delegate uint GSSDisplayStatusMethod(ref uint minor_status, uint status_value, 
		uint status_type, ref GSSBufferDesc mech_type, ref uint message_context, 
		ref GSSBufferDesc status_string);

	[ComVisible(true)]
	public delegate uint GSSGetMicMethod(ref uint minor_status, IntPtr context_handle, 
		uint qop_req, ref GSSBufferDesc message_buffer, ref GSSBufferDesc message_token);
	

	[ComVisible(true)]
	public delegate uint GSSImportNameMethod(ref uint minor_status, 
		ref GSSBufferDesc input_name_buffer, ref GSSBufferDesc input_name_type, 
		ref IntPtr output_name);

	[ComVisible(true)]
	public delegate uint GSSIndicateMechsMethod(ref uint minor_status, 
		ref IntPtr mech_set);

	/// <summary>
	/// actual_mech_type is a plain IntPtr here, unlike the ref buffers around it.
	/// </summary>
	[ComVisible(true)]
	public delegate uint GSSInitSecContextMethod(ref uint minor_status, 
		System.IntPtr initiator_cred_handle, ref System.IntPtr context_handle, 
		System.IntPtr target_name, ref GSSBufferDesc mech_type, uint req_flags, 
		uint time_req, System.IntPtr input_chan_bindings, ref GSSBufferDesc input_token, 
		System.IntPtr actual_mech_type, ref GSSBufferDesc output_token, ref uint ret_flags, 
		ref uint time_rec);
	

	/// <summary>
	/// Instances are passed by ref to native code, so field order and types determine the memory
	/// layout. C# structs default to sequential layout.
	/// </summary>
	[ComVisible(true)]
	public struct GSSOIDSetDesc
	{
		/// <summary>
		/// count holds the number of entries that elements points to.
		/// </summary>
		public int count;
	  public System.IntPtr elements;
	}

	[ComVisible(true)]
	public delegate uint GSSReleaseArrayMethod(ref uint minor_status,
		ref GSSBufferDesc buffer);

	[ComVisible(true)]
	public delegate uint GSSReleaseCredMethod(ref uint minor_status,
	ref System.IntPtr cred_handle);
	
	[ComVisible(true)]
	public delegate uint GSSReleaseNameMethod(ref uint minor_status, 
		ref IntPtr input_name);

	[ComVisible(true)]
	public delegate uint GSSReleaseOIDSetMethod(ref uint minor_status, 
		ref IntPtr oid_set);

	[ComVisible(true)]
	public delegate uint GSSVerifyMicMethod(ref uint minor_status, System.IntPtr context_handle, 
		ref GSSBufferDesc message_buffer, ref GSSBufferDesc token_buffer, ref uint qop_state);
	
	
	/// <summary>
	/// name and out_name are both plain IntPtr values, not ref parameters.
	/// </summary>
	[ComVisible(true)]
	public delegate uint GSSKRB5CCacheNameMethod(ref uint minor_status, System.IntPtr name, System.IntPtr out_name);

	// Events
	[ComVisible(true)]
	public delegate void TSBGSSErrorEvent(object Sender, string Operation, uint MajorStatus, uint MinorStatus, string MajorErrorMsg, 
		string MinorErrorMsg);
			
}
