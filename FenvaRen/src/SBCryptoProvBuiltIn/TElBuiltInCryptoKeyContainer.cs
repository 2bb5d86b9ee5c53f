/*
 * Implements a key container that keeps keys, certificates, data objects and container attributes
 * in an in-memory container file, backed by a file reached through a file system adapter, and
 * hands them out by numeric string handles. CreateNew, Open and Update create or load that file
 * and rebuild FObjectList, a list of contexts that each pair a handle with one file entry. The
 * Add, Generate and Create methods append entries to the in-memory file and a context to the list,
 * and Commit and Persistentiate write the whole file back. A container must be created or opened
 * first, because most operations call CheckOpened, and writing operations also call
 * CheckNotReadOnly. Keys and objects handed out are recorded on their context, and removals and
 * Update are refused while such references remain.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

using SBCryptoProv;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBSharedResource;
using SBCustomFSAdapter;
using SBStringList;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Built-in container whose state is FContainerFile (the contents), FObjectList (the handle
	/// table) and the open, read-only and ID fields. Every public operation works through these
	/// fields, and Reset returns all of them to the closed, empty state.
	/// </summary>
	[ComVisible(true)]
	public  class TElBuiltInCryptoKeyContainer : TElCustomCryptoKeyContainer
	{
		
		/// <summary>
		/// True only between a successful CreateNew, Open or Update and the next Reset. CheckOpened
		/// throws while it is false.
		/// </summary>
		protected internal Boolean FOpened;
		/// <summary>
		/// Taken from the Open argument, kept across Update and cleared by CreateNew. While it is
		/// true, CheckNotReadOnly, Commit and Persistentiate refuse to write.
		/// </summary>
		protected internal Boolean FReadOnly;
		/// <summary>
		/// Shared resource used only by Lock and Unlock. Destroy frees it after Reset.
		/// </summary>
		protected internal TElSharedResource FLock;
		/// <summary>
		/// In-memory form of the container: key entries, object entries and attribute sets. It also
		/// holds the file system adapter and raises the password events that the constructor routes
		/// to the Handle* methods.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFile FContainerFile;
		/// <summary>
		/// Adapter path of the backing file. An empty value means the container lives only in
		/// memory, and GetIsPersistent reports exactly that.
		/// </summary>
		protected internal String FContainerID;
		/// <summary>
		/// One context for each exposed key or object entry. Each context carries the handle
		/// callers see and the keys or objects acquired through it (FAcquiredObjects).
		/// </summary>
		protected internal ArrayList FObjectList;
		/// <summary>
		/// Next handle to issue. It starts at 1 and Reset sets it back to 1, so a handle is
		/// meaningful only until the next Close, Open or Update.
		/// </summary>
		protected internal long FNextAvailableHandle;
		
		/// <summary>
		/// Persistent exactly when an ID is set: after CreateNew with a non-empty ID, after Open,
		/// or after Persistentiate.
		/// </summary>
		protected internal override Boolean GetIsPersistent()
		{
			return !(FContainerID == null || FContainerID.Length == 0);
		}
		
		protected internal override Boolean GetIsReadOnly()
		{
			return FReadOnly;
		}
		
		/// <summary>
		/// Reported as transactional because additions and removals change only the in-memory file
		/// until Commit or Persistentiate writes it out.
		/// </summary>
		protected internal override TSBKeyContainerAccessMode GetAccessMode()
		{
			return TSBKeyContainerAccessMode.kcamTransactional;
		}
		
		protected internal override String GetID()
		{
			return FContainerID;
		}
		
		/// <summary>
		/// Reset runs first, so any earlier contents and handles are dropped. With a non-empty ID,
		/// the file must not exist yet, and the empty container is written at once so the file
		/// exists from creation. With an empty ID, nothing touches the file system and the
		/// container stays memory-only. AccessMode and Params are not read.
		/// </summary>
		protected internal override void CreateNew(Boolean Persistent, String ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = default(TElCPParameters))
		{
			Stream VarStream = default(Stream);
			Reset();
			if (ID != null && ID.Length > 0)
			{
				// The adapter is checked before the existence test, so a missing adapter gets its
				// own error and is not reported as an existing or unopenable file.
				TElCustomFileSystemAdapter AdapterInst = FContainerFile.CurrentFSAdapter();
				if (AdapterInst == null)
					throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
				
				if (AdapterInst.FileExists(ID))
					throw new EElBuiltInCryptoProviderError(88141, "Container file already exists");
				
				// A non-zero return from GetFileStream means no stream was obtained. The mode
				// value passed here is the same one that Commit and Persistentiate use when
				// writing.
				if ((AdapterInst.GetFileStream(ID, 4u, TSBFileShareMode.ssmExclusive, ref VarStream) != 0))
					throw new EElBuiltInCryptoProviderError(88142, "Cannot create container file");
				
				try
				{
					// Writes the container just cleared by Reset, so the new file holds an empty
					// container.
					SaveContainerToStream(VarStream);
				}
				finally
				{
					// The stream is freed whether or not the save succeeded. If the save throws,
					// FOpened is still false from Reset and FContainerID is still empty, so the
					// container stays closed.
					object StreamObj = VarStream;
					SBUtils.__Global.FreeAndNil(ref StreamObj);
					VarStream = (Stream)StreamObj;
				}

				
				// The ID is recorded only after the file has been written.
				FContainerID = ID;
			}
			else
			{
				FContainerID = ID;
			}
			
			// Both branches end opened and writable, whatever the previous read-only state was.
			FOpened = true;
			FReadOnly = false;
		}
		
		/// <summary>
		/// The checks run in a set order: access mode, non-empty ID, then adapter. All of them
		/// throw before Reset, so a failed check leaves an already open container untouched. After
		/// Reset, a failure to open or load the file leaves the container closed.
		/// </summary>
		protected internal override void Open(String ID, TSBKeyContainerAccessMode AccessMode, Boolean ReadOnly, TElCPParameters Params = default(TElCPParameters))
		{
			Stream VarStream = default(Stream);
			TSBKeyContainerAccessMode caseValue1 = AccessMode;
			if (caseValue1 != TSBKeyContainerAccessMode.kcamDefault && caseValue1 != TSBKeyContainerAccessMode.kcamTransactional)
				throw new EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			
			if ((ID == null) || (ID.Length == 0))
				throw new EElBuiltInCryptoProviderError(88114, "Key container not found");

			TElCustomFileSystemAdapter AdapterInst = FContainerFile.CurrentFSAdapter();
			if (AdapterInst == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			
			Reset();
			// The file is opened with deny-write sharing only for the duration of the load. The
			// stream is freed afterwards, so the file is not held open while the container is in
			// use.
			if ((AdapterInst.GetFileStream(ID, 1u, TSBFileShareMode.ssmDenyWrite, ref VarStream) != 0))
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			
			try
			{
				// The load is followed by a full rebuild of the contexts (RefreshAll true). Every
				// key and object therefore gets a fresh handle, counting from 1.
				LoadContainerFromStream(VarStream);
				UpdateObjectList(true);
			}
			finally
			{
				object StreamObj = VarStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				VarStream = (Stream)StreamObj;
			}

			
			// The open state, read-only flag and ID are set only once loading has succeeded.
			// ReadOnly comes straight from the argument.
			FOpened = true;
			FReadOnly = ReadOnly;
			FContainerID = ID;
		}
		
		/// <summary>
		/// Reset frees every context and clears the in-memory file without saving, so changes that
		/// were never committed are lost.
		/// </summary>
		protected internal override void Close(TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			Reset();
		}
		
		/// <summary>
		/// Requires an open, writable container. It closes the container in memory first, then
		/// deletes the backing file through the adapter.
		/// </summary>
		protected internal override void Delete(TElCPParameters Params = default(TElCPParameters))
		{
			String ContID = default(String);
			this.CheckOpened();
			this.CheckNotReadOnly();
			// The ID is copied before Close, because Reset sets FContainerID to an empty string.
			ContID = FContainerID;
			Close();
			TElCustomFileSystemAdapter AdapterInst = FContainerFile.CurrentFSAdapter();
			if (AdapterInst == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			
			AdapterInst.FileDelete(ContID);
		}
		
		/// <summary>
		/// Walks FObjectList in order and asks ConditionFunc about each context. j counts every
		/// match, and a match is taken only once j has reached StartIndex, up to MaxCount taken (a
		/// negative MaxCount means no limit). The method returns how many were taken, and a null
		/// HandleList just counts them. For example, with five matching contexts, StartIndex 1 and
		/// MaxCount 2, the 2nd and 3rd matches are added and the result is 2.
		/// </summary>
		protected internal int ConditionallyListObjects(TElStringList HandleList, byte[] ObjectType, String AssociatedWithHandle, int StartIndex, int MaxCount, TSBBuiltInConditionalListFunc ConditionFunc, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			int Result = 0;
			int j = 0;
			TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx;
			// The association handle is parsed and resolved to a context. An unknown handle yields
			// null, which both condition functions treat as no association filter at all.
			if (AssociatedWithHandle != null && AssociatedWithHandle.Length > 0)
			{
				Int64 AssociatedWith;
				AssociatedWith = SBCryptoProvUtils.__Global.GetInt64PropFromString(AssociatedWithHandle, 0L);
				AssociatedWithObjCtx = this.GetObjectByHandle(AssociatedWith);
			}
			else
			{
				AssociatedWithObjCtx = null;
			}
			
			// Same loop form used throughout this class: i runs from 0 to Count - 1, and the body
			// is skipped entirely when the list is empty.
			int Temp1 = FObjectList.Count - 1;
			int i = 0;
			if (i <= Temp1)
			{
				Temp1++;
				do {
					// A null ConditionFunc matches nothing, so the result is then 0.
					if (ConditionFunc != null && ConditionFunc(this, FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext, ObjectType, AssociatedWithObjCtx, null, Params))
					{
						// Matches before StartIndex still advance j, so paging counts from the
						// first match and not from the first list entry.
						if (j >= StartIndex && (Result < MaxCount || MaxCount < 0))
						{
							if (HandleList != null)
							{
								HandleList.Add(SBCryptoProvUtils.__Global.GetStringFromInt64((FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext).FHandle));
							}
							
							Result++;
						}
						
						j++;
					}
					
					i++;
				} while (i != Temp1);
			}

			return Result;
		}
		
		/// <summary>
		/// Condition used by ListKeys, which always passes an empty ObjType. A non-empty ObjType
		/// skips the whole body, and Result keeps its default of false. Sender and Data are not
		/// read.
		/// </summary>
		protected internal Boolean KeyObjectConditionFunc(object Sender, TElBuiltInCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, object Data, TElCPParameters Pars)
		{
			Boolean Result = default(Boolean);
			if (!((ObjType != null && ((Array)ObjType).Length > 0)))
			{
				// Only key entries pass this first test. Optional filters from Pars follow:
				// SB_KEYPROP_ID is compared with the entry's KeyID, then SB_KEYPROP_SUBJECT with
				// its Subject. Each filter applies only when the parameter is present and
				// non-empty, because an empty default means the filter is off.
				Result = ObjCtx.IsKeyObject();
				if (Result && Pars != null)
				{
					byte[] Temp0 = default(byte[]);
					Temp0 = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
					if (((Temp0 != null && ((Array)Temp0).Length > 0)))
					{
						Result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), Temp0);
					}
					
					if (Result)
					{
						Temp0 = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, (byte[])SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
						if (((Temp0 != null && ((Array)Temp0).Length > 0)))
						{
							Result = SBUtils.__Global.CompareContent(ObjCtx.Subject(), Temp0);
						}
					}
				}
				
				
				// For association filtering, a context is always associated with itself. A key
				// entry is associated with an asymmetric key or a certificate that has the same
				// KeyID, so the two halves stored by AddPublicKeyPair, which share one ID, list
				// each other. Any other associated context fails.
				if (Result && AssociatedWithObjCtx != null)
				{
					if (ObjCtx.FHandle == AssociatedWithObjCtx.FHandle)
					{
						Result = true;
					}
					else if (ObjCtx.FObject is TElBuiltInCryptoKeyContainerFileKeyInfo)
					{
						if (AssociatedWithObjCtx.IsKeyObject() && AssociatedWithObjCtx.IsAsymmetricKeyObject())
						{
							Result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
						}
						else if (AssociatedWithObjCtx.IsCertificateObject())
						{
							Result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
						}
						else
						{
							Result = false;
						}
					}
					else
					{
						Result = false;
					}
				}
			}
			
			return Result;
		}
		
		/// <summary>
		/// Condition used by ListObjects. Anything that is not a key entry passes first. A
		/// non-empty ObjType then narrows the result to certificates or data objects, and any other
		/// type fails.
		/// </summary>
		protected internal Boolean NonKeyObjectConditionFunc(object Sender, TElBuiltInCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, object Data, TElCPParameters Pars)
		{
			Boolean Result = !(ObjCtx.FObject is TElBuiltInCryptoKeyContainerFileKeyInfo);
			if (Result && (ObjType != null && ((Array)ObjType).Length > 0))
			{
				if (SBUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
				{
					Result = ObjCtx.IsCertificateObject();
				}
				else if (SBUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
				{
					Result = ObjCtx.IsDataObject();
				}
				else
				{
					Result = false;
				}
			}
			
			
			// Certificates are then filtered by ID, subject and issuer from Pars, in that order.
			// Each filter applies only when its value is present and non-empty, and checking stops
			// at the first mismatch. Data objects skip this block.
			if (Result && ObjCtx.IsCertificateObject() && Pars != null)
			{
				byte[] Temp0 = default(byte[]);
				Temp0 = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, (byte[])SBCryptoProv.__Global.SB_OBJPROP_ID, SBUtils.__Global.EmptyArray());
				if (((Temp0 != null && ((Array)Temp0).Length > 0)))
				{
					Result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), Temp0);
				}
				
				if (Result)
				{
					Temp0 = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, (byte[])SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
					if (((Temp0 != null && ((Array)Temp0).Length > 0)))
					{
						Result = SBUtils.__Global.CompareContent(ObjCtx.Subject(), Temp0);
					}
					
					if (Result)
					{
						Temp0 = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ISSUER, SBUtils.__Global.EmptyArray());
						if (((Temp0 != null && ((Array)Temp0).Length > 0)))
						{
							Result = SBUtils.__Global.CompareContent(ObjCtx.Issuer(), Temp0);
						}
					}
				}
			}
			
			// For association filtering, the same handle always matches. A certificate matches an
			// asymmetric key or another certificate only when their KeyIDs are equal, and it
			// matches any other kind of associated context. A non-certificate object associated
			// with a different handle fails.
			if (Result && AssociatedWithObjCtx != null)
			{
				if (ObjCtx.FHandle == AssociatedWithObjCtx.FHandle)
				{
					Result = true;
				}
				else if (ObjCtx.IsCertificateObject())
				{
					if (AssociatedWithObjCtx.IsAsymmetricKeyObject())
					{
						Result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
					}
					else if (AssociatedWithObjCtx.IsCertificateObject())
					{
						Result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
					}
					else
					{
						Result = true;
					}
				}
				else
				{
					Result = false;
				}
			}
			
			return Result;
		}
		
		/// <summary>
		/// Guard used at the start of nearly every operation. The flag is set only by CreateNew,
		/// Open and Update.
		/// </summary>
		protected internal void CheckOpened()
		{
			if (!(FOpened))
				throw new EElBuiltInCryptoProviderError(88116, "Container not opened");
		}
		
		/// <summary>
		/// Guard for every operation that changes the in-memory file.
		/// </summary>
		protected internal void CheckNotReadOnly()
		{
			if (FReadOnly)
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
		}
		
		/// <summary>
		/// Exports Key in standard format into a new key entry of KeyType 4. That is the type
		/// AcquireKey imports back with ImportSecret. Key itself is not stored, so the caller keeps
		/// ownership of it.
		/// </summary>
		protected internal String AddSymmetricKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			byte[] KeyData = null;
			TElCPParameters ExpParams;
			ExpParams = new TElCPParameters();
			int DataLen;
			try {
				// The standard-format flag is the same one AcquireKey passes when importing, so
				// the stored bytes are read back in the same format they were written in.
				ExpParams.Add((byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				// Two-call export: the first call runs with no buffer and DataLen 0, and the
				// DataLen it leaves sizes KeyData. The second call fills the buffer, and the last
				// SetLength trims it to the DataLen that call leaves.
				DataLen = 0;
				Key.ExportSecret(ref  KeyData, 0, ref  DataLen, ExpParams);
				SBUtils.__Global.SetLength(ref KeyData, DataLen);
				Key.ExportSecret(ref  KeyData, 0, ref  DataLen, ExpParams);
				SBUtils.__Global.SetLength(ref KeyData, DataLen);
			}finally {
				// ExpParams is freed even if an export throws.
				object ParamsObj = ExpParams;
				SBUtils.__Global.FreeAndNil(ref ParamsObj);
				ExpParams = (TElCPParameters)ParamsObj;
			}

			byte[] KeyLabel = default(byte[]);
			byte[] Subject = default(byte[]);
			byte[] KeyID = default(byte[]);
			// Without Params, all three values are empty and no attribute is stored. With Params,
			// each value comes from the first entry under its OID, and null or empty results are
			// skipped below.
			if (Params != null)
			{
				KeyLabel = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				Subject = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				KeyID = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				KeyLabel = SBUtils.__Global.EmptyArray();
				Subject = SBUtils.__Global.EmptyArray();
				KeyID = SBUtils.__Global.EmptyArray();
			}
			
			// A key ID is generated only when none was given and the provider's AutoGenerateKeyIDs
			// option is on.
			if (!((KeyID != null && ((Array)KeyID).Length > 0)) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				KeyID = ((FCryptoProvider as TElBuiltInCryptoProvider)).GenerateKeyID();
			}
			
			int KeyInfoInd;
			// AddKey returns the index of the new entry. The entry is then filled in place through
			// the indexer.
			KeyInfoInd = FContainerFile.AddKey();
			FContainerFile[KeyInfoInd].EncapsulatedKey.KeyType = 4;
			FContainerFile[KeyInfoInd].EncapsulatedKey.Algorithm = Key.Algorithm;
			FContainerFile[KeyInfoInd].EncapsulatedKey.Value = (byte[])KeyData;
			if (KeyLabel != null && KeyLabel.Length > 0)
			{
				FContainerFile[KeyInfoInd].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_LABEL, (byte[])KeyLabel, 4);
			}
			
			if (KeyID != null && KeyID.Length > 0)
			{
				FContainerFile[KeyInfoInd].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_ID, (byte[])KeyID, 4);
			}
			
			if (Subject != null && Subject.Length > 0)
			{
				FContainerFile[KeyInfoInd].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_SUBJECT, (byte[])Subject, 4);
			}
			
			// Protection is added last, after the key value and all attributes are in place.
			FContainerFile[KeyInfoInd].EncapsulatedKey.AddDefaultProtection();
			Int64 KeyHandle;
			// The new context makes the entry visible to ListKeys and AcquireKey at once. The
			// entry reaches the backing file only on Commit or Persistentiate.
			KeyHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(KeyHandle, FContainerFile[KeyInfoInd], true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(KeyHandle);
		}
		
		/// <summary>
		/// Stores the private half (KeyType 2) and then the public half (KeyType 1) as two entries
		/// that share one label, ID and subject. Both handle outputs are cleared first, so they
		/// stay empty if anything throws before the end.
		/// </summary>
		protected internal void AddPublicKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref String PubKeyHandle, ref String PrivKeyHandle, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			byte[] PubKeyData = null;
			byte[] PrivKeyData = null;
			PubKeyHandle = "";
			PrivKeyHandle = "";
			if (PrivKey == null)
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			
			// With no separate public key, the private key object also supplies the public export.
			// GeneratePublicKeyPair relies on this by passing null.
			if (PubKey == null)
				PubKey = PrivKey;
			
			TElCPParameters ExpParams;
			ExpParams = new TElCPParameters();
			int DataLen;
			try {
				// The same two-call sizing as AddSymmetricKey, done once for the secret part and
				// once for the public part.
				ExpParams.Add((byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				DataLen = 0;
				PrivKey.ExportSecret(ref  PrivKeyData, 0, ref  DataLen, ExpParams);
				SBUtils.__Global.SetLength(ref PrivKeyData, DataLen);
				PrivKey.ExportSecret(ref  PrivKeyData, 0, ref  DataLen, ExpParams);
				SBUtils.__Global.SetLength(ref PrivKeyData, DataLen);
				// DataLen is reset to 0 so the public export is sized on its own, not from the
				// private export's length.
				DataLen = 0;
				PubKey.ExportPublic(ref  PubKeyData, 0, ref  DataLen, ExpParams);
				SBUtils.__Global.SetLength(ref PubKeyData, DataLen);
				PubKey.ExportPublic(ref  PubKeyData, 0, ref  DataLen, ExpParams);
				SBUtils.__Global.SetLength(ref PubKeyData, DataLen);
			}finally {
				object ParamsObj = ExpParams;
				SBUtils.__Global.FreeAndNil(ref ParamsObj);
				ExpParams = (TElCPParameters)ParamsObj;
			}

			byte[] KeyLabel = default(byte[]);
			byte[] Subject = default(byte[]);
			byte[] KeyID = default(byte[]);
			if (Params != null)
			{
				KeyLabel = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				Subject = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				KeyID = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				KeyLabel = SBUtils.__Global.EmptyArray();
				Subject = SBUtils.__Global.EmptyArray();
				KeyID = SBUtils.__Global.EmptyArray();
			}
			
			// One key ID is shared by both entries. The shared ID is what KeyObjectConditionFunc
			// compares to associate the pair.
			if (!((KeyID != null && ((Array)KeyID).Length > 0)) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				KeyID = ((FCryptoProvider as TElBuiltInCryptoProvider)).GenerateKeyID();
			}
			
			int KeyInfoPriv;
			KeyInfoPriv = FContainerFile.AddKey();
			FContainerFile[KeyInfoPriv].EncapsulatedKey.KeyType = 2;
			FContainerFile[KeyInfoPriv].EncapsulatedKey.Algorithm = PrivKey.Algorithm;
			FContainerFile[KeyInfoPriv].EncapsulatedKey.Value = (byte[])PrivKeyData;
			if (KeyLabel != null && KeyLabel.Length > 0)
			{
				FContainerFile[KeyInfoPriv].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_LABEL, (byte[])KeyLabel, 4);
			}
			
			if (KeyID != null && KeyID.Length > 0)
			{
				FContainerFile[KeyInfoPriv].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_ID, (byte[])KeyID, 4);
			}
			
			if (Subject != null && Subject.Length > 0)
			{
				FContainerFile[KeyInfoPriv].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_SUBJECT, (byte[])Subject, 4);
			}
			
			FContainerFile[KeyInfoPriv].EncapsulatedKey.AddDefaultProtection();
			int KeyInfoPub;
			KeyInfoPub = FContainerFile.AddKey();
			FContainerFile[KeyInfoPub].EncapsulatedKey.KeyType = 1;
			FContainerFile[KeyInfoPub].EncapsulatedKey.Algorithm = PubKey.Algorithm;
			FContainerFile[KeyInfoPub].EncapsulatedKey.Value = (byte[])PubKeyData;
			if (KeyLabel != null && KeyLabel.Length > 0)
			{
				FContainerFile[KeyInfoPub].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_LABEL, (byte[])KeyLabel, 4);
			}
			
			if (KeyID != null && KeyID.Length > 0)
			{
				FContainerFile[KeyInfoPub].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_ID, (byte[])KeyID, 4);
			}
			
			if (Subject != null && Subject.Length > 0)
			{
				FContainerFile[KeyInfoPub].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_SUBJECT, (byte[])Subject, 4);
			}
			
			FContainerFile[KeyInfoPub].EncapsulatedKey.AddDefaultProtection();
			Int64 KeyHandlePriv;
			Int64 KeyHandlePub;
			// The private half gets the lower handle. For example, with FNextAvailableHandle at 5,
			// the private key gets 5, the public key gets 6, and the counter ends at 7.
			KeyHandlePriv = GetNextAvailableHandle();
			KeyHandlePub = GetNextAvailableHandle();
			{
				var withTemp1 = FObjectList;
				withTemp1.Add(new TElBuiltInCryptoKeyContainerObjectContext(KeyHandlePriv, FContainerFile[KeyInfoPriv], true));
				withTemp1.Add(new TElBuiltInCryptoKeyContainerObjectContext(KeyHandlePub, FContainerFile[KeyInfoPub], true));
			}

			PrivKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(KeyHandlePriv);
			PubKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(KeyHandlePub);
		}
		
		/// <summary>
		/// Follows the same steps as AddSymmetricKey, but with ExportPublic and KeyType 1, which
		/// AcquireKey imports back with ImportPublic.
		/// </summary>
		protected internal String AddPublicKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			byte[] KeyData = null;
			TElCPParameters ExpParams;
			ExpParams = new TElCPParameters();
			int DataLen;
			try {
				ExpParams.Add((byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				DataLen = 0;
				Key.ExportPublic(ref  KeyData, 0, ref  DataLen, ExpParams);
				SBUtils.__Global.SetLength(ref KeyData, DataLen);
				Key.ExportPublic(ref  KeyData, 0, ref  DataLen, ExpParams);
				SBUtils.__Global.SetLength(ref KeyData, DataLen);
			}finally {
				object ParamsObj = ExpParams;
				SBUtils.__Global.FreeAndNil(ref ParamsObj);
				ExpParams = (TElCPParameters)ParamsObj;
			}

			byte[] KeyLabel = default(byte[]);
			byte[] Subject = default(byte[]);
			byte[] KeyID = default(byte[]);
			if (Params != null)
			{
				KeyLabel = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				Subject = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				KeyID = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				KeyLabel = SBUtils.__Global.EmptyArray();
				Subject = SBUtils.__Global.EmptyArray();
				KeyID = SBUtils.__Global.EmptyArray();
			}
			
			if (!((KeyID != null && ((Array)KeyID).Length > 0)) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				KeyID = ((FCryptoProvider as TElBuiltInCryptoProvider)).GenerateKeyID();
			}
			
			int KeyInfoInd;
			KeyInfoInd = FContainerFile.AddKey();
			FContainerFile[KeyInfoInd].EncapsulatedKey.KeyType = 1;
			FContainerFile[KeyInfoInd].EncapsulatedKey.Algorithm = Key.Algorithm;
			FContainerFile[KeyInfoInd].EncapsulatedKey.Value = (byte[])KeyData;
			if (KeyLabel != null && KeyLabel.Length > 0)
			{
				FContainerFile[KeyInfoInd].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_LABEL, (byte[])KeyLabel, 4);
			}
			
			if (KeyID != null && KeyID.Length > 0)
			{
				FContainerFile[KeyInfoInd].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_ID, (byte[])KeyID, 4);
			}
			
			if (Subject != null && Subject.Length > 0)
			{
				FContainerFile[KeyInfoInd].EncapsulatedKey.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_SUBJECT, (byte[])Subject, 4);
			}
			
			FContainerFile[KeyInfoInd].EncapsulatedKey.AddDefaultProtection();
			Int64 KeyHandle;
			KeyHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(KeyHandle, FContainerFile[KeyInfoInd], true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(KeyHandle);
		}
		
		/// <summary>
		/// A temporary key is created, generated, stored by AddSymmetricKey and released in the
		/// finally block. The container keeps only the exported copy, so callers use the returned
		/// handle with AcquireKey to get a usable key.
		/// </summary>
		protected internal String GenerateSymmetricKey(int Algorithm, int Bits, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElBuiltInCryptoProvider Provider = (FCryptoProvider as TElBuiltInCryptoProvider);
			TElCustomCryptoKey Key = Provider.CreateKey(Algorithm, 0, null);
			try {
				Key.Generate(Bits, Params, null, null);
				return AddSymmetricKey(Key, Params);
			}finally {
				Provider.ReleaseKey(ref Key);
			}

		}
		
		/// <summary>
		/// The single generated key stands for both halves. AddPublicKeyPair takes the secret and
		/// the public export from it, and the temporary key is released afterwards either way.
		/// </summary>
		protected internal void GeneratePublicKeyPair(int Algorithm, int Bits, ref String PubKeyHandle, ref String PrivKeyHandle, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElBuiltInCryptoProvider Provider = (FCryptoProvider as TElBuiltInCryptoProvider);
			TElCustomCryptoKey Key = Provider.CreateKey(Algorithm, 0, null);
			try {
				Key.Generate(Bits, Params, null, null);
				AddPublicKeyPair(null, Key, ref PubKeyHandle, ref PrivKeyHandle, Params);
			}finally {
				Provider.ReleaseKey(ref Key);
			}

		}
		
		/// <summary>
		/// Creates an object entry typed as an X.509 certificate that holds Size bytes of Data
		/// starting at StartIndex. ID, label, subject, issuer and serial number attributes are
		/// added when the Params values are non-empty, and protection is applied last.
		/// </summary>
		protected internal String CreateCertificateObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElBuiltInCryptoProvider Provider = FCryptoProvider as TElBuiltInCryptoProvider;
			int Index = FContainerFile.AddObject();
			FContainerFile.get_Objects(Index).EncapsulatedObject.ObjectType = (byte[])SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
			FContainerFile.get_Objects(Index).EncapsulatedObject.ObjectData = (byte[])SBUtils.__Global.CloneArray(Data, StartIndex, Size);
			// The ID is read under the key-property OID and stored under the same attribute OID as
			// key IDs. This lets a certificate carry the same ID as a stored key pair.
			byte[] KeyID = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
			if (!((KeyID != null && ((Array)KeyID).Length > 0)) && Provider.Options.AutoGenerateKeyIDs)
			{
				KeyID = Provider.GenerateKeyID();
			}
			
			if (KeyID != null && KeyID.Length > 0)
			{
				FContainerFile.get_Objects(Index).EncapsulatedObject.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_ID, (byte[])KeyID, 4);
			}
			
			byte[] Label = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, (byte[])SBCryptoProv.__Global.SB_OBJPROP_LABEL, SBUtils.__Global.EmptyArray());
			if (Label != null && Label.Length > 0)
			{
				FContainerFile.get_Objects(Index).EncapsulatedObject.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_LABEL, (byte[])Label, 4);
			}
			
			byte[] Subject = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, (byte[])SBCryptoProv.__Global.SB_OBJPROP_SUBJECT, SBUtils.__Global.EmptyArray());
			if (Subject != null && Subject.Length > 0)
			{
				FContainerFile.get_Objects(Index).EncapsulatedObject.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_SUBJECT, (byte[])Subject, 4);
			}
			
			byte[] Issuer = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, (byte[])SBCryptoProv.__Global.SB_OBJPROP_ISSUER, SBUtils.__Global.EmptyArray());
			if (Issuer != null && Issuer.Length > 0)
			{
				FContainerFile.get_Objects(Index).EncapsulatedObject.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_ISSUER, (byte[])Issuer, 4);
			}
			
			byte[] SerialNumber = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, (byte[])SBCryptoProv.__Global.SB_OBJPROP_SERIAL_NUMBER, SBUtils.__Global.EmptyArray());
			if (SerialNumber != null && SerialNumber.Length > 0)
			{
				FContainerFile.get_Objects(Index).EncapsulatedObject.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_SERIAL_NUMBER, (byte[])SerialNumber, 4);
			}
			
			FContainerFile.get_Objects(Index).EncapsulatedObject.AddDefaultProtection();
			Int64 ObjHandle;
			ObjHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(ObjHandle, FContainerFile.get_Objects(Index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(ObjHandle);
		}
		
		/// <summary>
		/// Same steps as CreateCertificateObject, but the entry is typed as plain data and only the
		/// ID and label attributes are stored.
		/// </summary>
		protected internal String CreateDataObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElBuiltInCryptoProvider Provider = FCryptoProvider as TElBuiltInCryptoProvider;
			int Index = FContainerFile.AddObject();
			FContainerFile.get_Objects(Index).EncapsulatedObject.ObjectType = (byte[])SBCryptoProv.__Global.SB_OBJTYPE_DATA;
			FContainerFile.get_Objects(Index).EncapsulatedObject.ObjectData = (byte[])SBUtils.__Global.CloneArray(Data, StartIndex, Size);
			byte[] KeyID = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, (byte[])SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
			if (!((KeyID != null && ((Array)KeyID).Length > 0)) && Provider.Options.AutoGenerateKeyIDs)
			{
				KeyID = Provider.GenerateKeyID();
			}
			
			if (KeyID != null && KeyID.Length > 0)
			{
				FContainerFile.get_Objects(Index).EncapsulatedObject.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_ID, (byte[])KeyID, 4);
			}
			
			byte[] Label = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, (byte[])SBCryptoProv.__Global.SB_OBJPROP_LABEL, SBUtils.__Global.EmptyArray());
			if (Label != null && Label.Length > 0)
			{
				FContainerFile.get_Objects(Index).EncapsulatedObject.Attributes.Add((byte[])__Global.SB_OID_ELDOS_KS_OBJPROP_LABEL, (byte[])Label, 4);
			}
			
			FContainerFile.get_Objects(Index).EncapsulatedObject.AddDefaultProtection();
			Int64 ObjHandle;
			ObjHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(ObjHandle, FContainerFile.get_Objects(Index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(ObjHandle);
		}
		
		/// <summary>
		/// Passes the adapter straight through to the container file. CreateNew, Open, Delete,
		/// Update, Commit and Persistentiate read it back through CurrentFSAdapter.
		/// </summary>
		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FContainerFile.FileSystemAdapter = Value;
		}
		
		protected internal TElCustomFileSystemAdapter GetFileSystemAdapter()
		{
			return FContainerFile.FileSystemAdapter;
		}
		
		/// <summary>
		/// Brings the container back to the closed, empty state. Contexts are freed before the list
		/// is cleared, and the handle counter restarts at 1, so a handle issued earlier may later
		/// name a different entry.
		/// </summary>
		protected internal void Reset()
		{
			FContainerFile.Reset();
			FOpened = false;
			FReadOnly = false;
			FContainerID = "";
			FNextAvailableHandle = 1;
			int Temp0 = FObjectList.Count - 1;
			int i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					(FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext).Free();
					i++;
				} while (i != Temp0);
			}
			
			FObjectList.Clear();
		}
		
		/// <summary>
		/// Thin wrapper: the container file does the actual serialisation.
		/// </summary>
		protected internal void SaveContainerToStream(Stream Stm)
		{
			FContainerFile.SaveToStream(Stm);
		}
		
		protected internal void LoadContainerFromStream(Stream Stm)
		{
			FContainerFile.LoadFromStream(Stm);
		}
		
		/// <summary>
		/// Brings FObjectList in line with the entries in FContainerFile. With RefreshAll, every
		/// context is freed first, so each key and then each object gets a new context and handle
		/// in file order. For example, after Reset, a file with 2 keys and 1 object yields handles
		/// 1 and 2 for the keys and 3 for the object.
		/// </summary>
		protected internal void UpdateObjectList(Boolean RefreshAll)
		{
			int Temp0;
			int i;
			if (RefreshAll)
			{
				Temp0 = FObjectList.Count - 1;
				i = 0;
				if (i <= Temp0)
				{
					Temp0++;
					do {
						((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).Free();
						i++;
					} while (i != Temp0);
				}
				
				FObjectList.Clear();
			}
			
			// The touched flags are cleared so the final sweep can find contexts that no entry
			// claims.
			Temp0 = FObjectList.Count - 1;
			i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FTouched = false;
					i++;
				} while (i != Temp0);
			}
			
			Boolean Found;
			int Temp1;
			int j;
			Temp0 = FContainerFile.KeyCount - 1;
			i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					Found = false;
					Temp1 = FObjectList.Count - 1;
					j = 0;
					if (j <= Temp1)
					{
						Temp1++;
						do {
							// Each file entry is compared by reference with the list elements.
							// When none matches, a context with the next handle is appended.
							if ((object)FContainerFile[i] == FObjectList[j])
							{
								((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[j]).FTouched = true;
								Found = true;
								break;
							}
							
							j++;
						} while (j != Temp1);
					}
					
					if (!(Found))
					{
						FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(GetNextAvailableHandle(), FContainerFile[i], true));
					}
					
					i++;
				} while (i != Temp0);
			}
			
			// Same pass for object entries, which come after all keys, so objects always get
			// higher handles than the keys from the same rebuild.
			Temp0 = FContainerFile.ObjectCount - 1;
			i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					Found = false;
					Temp1 = FObjectList.Count - 1;
					j = 0;
					if (j <= Temp1)
					{
						Temp1++;
						do {
							if ((object)FContainerFile.get_Objects(i) == FObjectList[j])
							{
								((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[j]).FTouched = true;
								Found = true;
								break;
							}
							
							j++;
						} while (j != Temp1);
					}
					
					if (!(Found))
					{
						FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(GetNextAvailableHandle(), FContainerFile.get_Objects(i), true));
					}
					
					i++;
				} while (i != Temp0);
			}
			
			// Sweep: contexts still untouched are freed and removed. i advances only when nothing
			// was removed, because RemoveAt shifts the next element into slot i.
			i = 0;
			while (i < FObjectList.Count)
			{
				if (!(((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FTouched))
				{
					((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).Free();
					FObjectList.RemoveAt(i);
				}
				else
				{
					i++;
				}
				
			}
			
		}
		
		/// <summary>
		/// Post-increment: the first call after Reset returns 1, so 0 is never issued as a handle.
		/// </summary>
		protected internal Int64 GetNextAvailableHandle()
		{
			Int64 Result;
			Result = FNextAvailableHandle;
			FNextAvailableHandle++;
			return Result;
		}
		
		/// <summary>
		/// Linear search that returns null when no context has the handle. Listing uses it to
		/// resolve the association handle, and AcquireObject uses it to find its context.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerObjectContext GetObjectByHandle(Int64 Handle)
		{
			TElBuiltInCryptoKeyContainerObjectContext Result = null;
			int Temp0 = FObjectList.Count - 1;
			int i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					if (((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FHandle == Handle)
					{
						Result = FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext;
						break;
					}
					
					i++;
				} while (i != Temp0);
			}
			
			return Result;
		}
		
		/// <summary>
		/// Forwards the request to the provider's OnProtectionPasswordNeeded event, wrapped in a
		/// TElBuiltInProtectedObjectInfo that is freed afterwards. If the provider is not the
		/// built-in one or has no handler, an empty password and hint are returned with DoContinue
		/// false.
		/// </summary>
		protected internal void HandleContainerFileProtPasswordNeeded(Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref  String Password, ref  String PasswordHint, ref  bool DoContinue)
		{
			if (FCryptoProvider is TElBuiltInCryptoProvider && (FCryptoProvider as TElBuiltInCryptoProvider).FOnProtectionPasswordNeeded != null)
			{
				TElBuiltInProtectedObjectInfo Info = default(TElBuiltInProtectedObjectInfo);
				Info = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try {
					(FCryptoProvider as TElBuiltInCryptoProvider).FOnProtectionPasswordNeeded(this, Info, ref  Password, ref  PasswordHint, ref  DoContinue);
				}finally {
					object InfoObj = Info;
					SBUtils.__Global.FreeAndNil(ref InfoObj);
					Info = (TElBuiltInProtectedObjectInfo)InfoObj;
				}

			}
			else
			{
				Password = "";
				PasswordHint = "";
				DoContinue = false;
			}
			
		}
		
		/// <summary>
		/// Same forwarding for unprotection, passing the stored hint in. Without a handler, the
		/// password is empty and DoContinue is false.
		/// </summary>
		protected internal void HandleContainerFileUnprotPasswordNeeded(Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, String PasswordHint, ref  String Password, ref  bool DoContinue)
		{
			if (FCryptoProvider is TElBuiltInCryptoProvider && (FCryptoProvider as TElBuiltInCryptoProvider).FOnUnprotectionPasswordNeeded != null)
			{
				TElBuiltInProtectedObjectInfo Info = default(TElBuiltInProtectedObjectInfo);
				Info = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try {
					(FCryptoProvider as TElBuiltInCryptoProvider).FOnUnprotectionPasswordNeeded(this, Info, PasswordHint, ref  Password, ref  DoContinue);
				}finally {
					object InfoObj = Info;
					SBUtils.__Global.FreeAndNil(ref InfoObj);
					Info = (TElBuiltInProtectedObjectInfo)InfoObj;
				}

			}
			else
			{
				Password = "";
				DoContinue = false;
			}
			
		}
		
		/// <summary>
		/// Asks the provider's handler whether to retry after a wrong password. Without a handler,
		/// TryAgain is false, so no retry is requested.
		/// </summary>
		protected internal void HandleContainerFileUnprotPasswordInvalid(Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref  bool TryAgain)
		{
			if (FCryptoProvider is TElBuiltInCryptoProvider && (FCryptoProvider as TElBuiltInCryptoProvider).FOnUnprotectionPasswordInvalid != null)
			{
				TElBuiltInProtectedObjectInfo Info = default(TElBuiltInProtectedObjectInfo);
				Info = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try {
					(FCryptoProvider as TElBuiltInCryptoProvider).FOnUnprotectionPasswordInvalid(this, Info, ref  TryAgain);
				}finally {
					object InfoObj = Info;
					SBUtils.__Global.FreeAndNil(ref InfoObj);
					Info = (TElBuiltInProtectedObjectInfo)InfoObj;
				}

			}
			else
			{
				TryAgain = false;
			}
			
		}
		
		/// <summary>
		/// Accepts exactly the two modes that Open lets through.
		/// </summary>
		public override Boolean SupportsAccessMode(TSBKeyContainerAccessMode Mode)
		{
			TSBKeyContainerAccessMode caseValue24 = Mode;
			Boolean Result;
			if (caseValue24 == TSBKeyContainerAccessMode.kcamDefault || caseValue24 == TSBKeyContainerAccessMode.kcamTransactional)
				Result = true;
			else
				Result = false;
			
			return Result;
		}
		
		/// <summary>
		/// Creates the container file for the same provider and routes its three password events to
		/// the handlers above. The container starts closed, with the handle counter at 1.
		/// </summary>
		public TElBuiltInCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FOpened = false;
			FReadOnly = false;
			FLock = new TElSharedResource();
			FContainerFile = new TElBuiltInCryptoKeyContainerFile(CryptoProvider);
			FContainerFile.OnProtectionPasswordNeeded += new TSBCKSFProtectionPasswordNeededEvent(HandleContainerFileProtPasswordNeeded);
			FContainerFile.OnUnprotectionPasswordNeeded += new TSBCKSFUnprotectionPasswordNeededEvent(HandleContainerFileUnprotPasswordNeeded);
			FContainerFile.OnUnprotectionPasswordInvalid += new TSBCKSFUnprotectionPasswordInvalidEvent(HandleContainerFileUnprotPasswordInvalid);
			FObjectList = new ArrayList();
			FNextAvailableHandle = 1;
		}
		
		/// <summary>
		/// Reset runs first, so the contexts are freed while FObjectList and FContainerFile still
		/// exist. The lock, the file and the list are freed next, and the base class last.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			object Temp = FLock;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FLock = (TElSharedResource)Temp;
			Temp = FContainerFile;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FContainerFile = (TElBuiltInCryptoKeyContainerFile)Temp;
			Temp = FObjectList;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FObjectList = (ArrayList)Temp;
			base.Destroy();
		}
		
		/// <summary>
		/// The handle is parsed with 0 as the fallback, and 0 matches no context because handles
		/// start at 1. The matching context must hold a key entry, otherwise Unsupported key format
		/// is raised.
		/// </summary>
		public override TElCustomCryptoKey AcquireKey(String Handle, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			Int64 KeyHandle;
			KeyHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0L);
			TElCustomCryptoKey Result = null;
			int Temp0 = FObjectList.Count - 1;
			int i = 0;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey EncKey;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					if (((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FHandle == KeyHandle)
					{
						if (!((((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FObject is TElBuiltInCryptoKeyContainerFileKeyInfo)))
							throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");
						
						TElBuiltInCryptoKeyContainerFileKeyInfo KeyInfo = ((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FObject as TElBuiltInCryptoKeyContainerFileKeyInfo;
						// Starts from the innermost element. If it is still protected,
						// UnprotectElementChain is asked to remove the protection, which can raise
						// the password events, and the walk then follows InnerElement to the
						// deepest element.
						EncKey = KeyInfo.GetInnermostElement() as TElBuiltInCryptoKeyContainerFileEncapsulatedKey;
						if (!(EncKey.IsUnprotected))
						{
							FContainerFile.UnprotectElementChain((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)EncKey);
							while (true)
							{
								if (EncKey.InnerElement == null)
								{
									break;
								}
								
								EncKey = EncKey.InnerElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey;
							}
							
						}
						
						// Types 1 to 4 are accepted. Type 4 and type 2 are imported as secret and
						// type 1 as public, matching what the Add methods store.
						int caseValue1 = EncKey.KeyType;
						if (caseValue1 != 1 && caseValue1 != 2 && caseValue1 != 3 && caseValue1 != 4)
							throw new EElBuiltInCryptoProviderError(88146, "Unsupported key type");
						
						Result = FCryptoProvider.CreateKey(EncKey.Algorithm, 0, null);
						try {
							(Result as TElBuiltInCryptoKey).FKeyContainer = this;
							(Result as TElBuiltInCryptoKey).FContext = FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext;
							byte[] KeyData;
							KeyData = EncKey.FValue;
							TElCPParameters ImpParams;
							ImpParams = new TElCPParameters();
							try {
								ImpParams.Add((byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
								if (EncKey.KeyType == 4)
									Result.ImportSecret(KeyData, 0, (KeyData != null) ? ((Array)KeyData).Length : 0, ImpParams);
								else if (EncKey.KeyType == 1)
									Result.ImportPublic(KeyData, 0, (KeyData != null) ? ((Array)KeyData).Length : 0, ImpParams);
								else if (EncKey.KeyType == 2)
									Result.ImportSecret(KeyData, 0, (KeyData != null) ? ((Array)KeyData).Length : 0, ImpParams);
							}finally {
								object ParamsObj = ImpParams;
								SBUtils.__Global.FreeAndNil(ref ParamsObj);
								ImpParams = (TElCPParameters)ParamsObj;
							}

							(FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext).FAcquiredObjects.Add((TElCustomCryptoKey)Result);
						}
						catch (System.Exception )
						{
							FCryptoProvider.ReleaseKey(ref Result);
							throw;
						}

						break;
					}
					
					i++;
				} while (i != Temp0);
			}
			
			// Result is null only when no context matched the handle.
			if (Result == null)
				throw new EElBuiltInCryptoProviderError(88117, "No key with the provided handle found");
			
			return Result;
		}
		
		/// <summary>
		/// Only keys acquired from this container are accepted. The key is unbound, dropped from
		/// its context's reference list and then released by the provider.
		/// </summary>
		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			this.CheckOpened();
			if (Key is TElBuiltInCryptoKey && (Key as TElBuiltInCryptoKey).FKeyContainer == this)
			{
				if ((Key as TElBuiltInCryptoKey).FContext != null)
				{
					TElBuiltInCryptoKeyContainerObjectContext Context = (Key as TElBuiltInCryptoKey).FContext as TElBuiltInCryptoKeyContainerObjectContext;
					Context.FAcquiredObjects.Remove(Key);
					(Key as TElBuiltInCryptoKey).FKeyContainer = null;
					(Key as TElBuiltInCryptoKey).FContext = null;
					FCryptoProvider.ReleaseKey(ref Key);
				}
				
			}
			else
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			
		}
		
		/// <summary>
		/// Dispatches on the algorithm family. For a public-key algorithm, only the public part is
		/// stored; pairs go through AddKeyPair.
		/// </summary>
		public override String AddKey(TElCustomCryptoKey Key, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
			{
				return AddSymmetricKey(Key, Params);
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
			{
				return AddPublicKey(Key, Params);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
			}

		}
		
		public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref String PubKeyHandle, ref String PrivKeyHandle, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, Params);
		}
		
		/// <summary>
		/// Accepts only symmetric algorithms. Key pairs are generated through GenerateKeyPair.
		/// </summary>
		public override String GenerateKey(int Algorithm, int Bits, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				return GenerateSymmetricKey(Algorithm, Bits, Params);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
			}

		}
		
		/// <summary>
		/// Accepts only public-key algorithms and returns both handles through the ref parameters.
		/// </summary>
		public override void GenerateKeyPair(int Algorithm, int Bits, ref String PubKeyHandle, ref String PrivKeyHandle, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, Params);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
			}

		}
		
		/// <summary>
		/// The key being removed may itself be the only outstanding reference. For example, a key
		/// acquired twice has two references, so the removal throws. The file entry is found by
		/// reference and removed, then the context is dropped and freed and the key released.
		/// </summary>
		public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			if (Key is TElBuiltInCryptoKey && (Key as TElBuiltInCryptoKey).FKeyContainer == this)
			{
				if ((Key as TElBuiltInCryptoKey).FContext != null)
				{
					TElBuiltInCryptoKeyContainerObjectContext Context = (Key as TElBuiltInCryptoKey).FContext as TElBuiltInCryptoKeyContainerObjectContext;
					if (!(Context.FAcquiredObjects.Count == 0 || Context.FAcquiredObjects.Count == 1 && Context.FAcquiredObjects[0] == Key))
						throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					
					int ContInd = -1;
					int Temp0 = FContainerFile.KeyCount - 1;
					int i = 0;
					if (i <= Temp0)
					{
						Temp0++;
						do {
							if (FContainerFile[i] == Context.FObject)
							{
								ContInd = i;
								break;
							}
							
							i++;
						} while (i != Temp0);
					}
					
					// If the entry is not among the key entries, the file is left as it is, but
					// the context is still dropped.
					if (ContInd >= 0)
					{
						FContainerFile.RemoveKey(ContInd);
					}
					
					FObjectList.Remove(Context);
					Context.FAcquiredObjects.Remove(Key);
					object ContextObj = Context;
					SBUtils.__Global.FreeAndNil(ref ContextObj);
					Context = (TElBuiltInCryptoKeyContainerObjectContext)ContextObj;
					FCryptoProvider.ReleaseKey(ref Key);
				}
				
			}
			else
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			
		}
		
		/// <summary>
		/// Stricter than the Key overload: any acquired reference blocks the removal, and an
		/// unknown handle throws.
		/// </summary>
		public override void RemoveKey(String Handle, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			Int64 KeyHandle;
			KeyHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0L);
			TElBuiltInCryptoKeyContainerObjectContext Context = null;
			int Temp0 = FObjectList.Count - 1;
			int i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					if (((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FHandle == KeyHandle)
					{
						Context = FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext;
						break;
					}
					
					i++;
				} while (i != Temp0);
			}
			
			if (Context == null)
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			
			if (Context.FAcquiredObjects.Count > 0)
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			
			int ContInd = -1;
			Temp0 = FContainerFile.KeyCount - 1;
			i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					if (FContainerFile[i] == Context.FObject)
					{
						ContInd = i;
						break;
					}
					
					i++;
				} while (i != Temp0);
			}
			
			if (ContInd >= 0)
			{
				FContainerFile.RemoveKey(ContInd);
			}
			
			FObjectList.Remove(Context);
			object ContextObj = Context;
			SBUtils.__Global.FreeAndNil(ref ContextObj);
			Context = (TElBuiltInCryptoKeyContainerObjectContext)ContextObj;
		}
		
		/// <summary>
		/// Shorthand for listing everything: StartIndex 0 and MaxCount -1.
		/// </summary>
		public override int ListKeys(TElStringList HandleList, String AssociatedWithHandle, TElCPParameters Params = default(TElCPParameters))
		{
			return ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
		}
		
		public override int ListKeys(TElStringList HandleList, String AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = default(TElCPParameters))
		{
			// The empty type array makes KeyObjectConditionFunc apply its key-only test.
			return ConditionallyListObjects(HandleList, SBUtils.__Global.EmptyArray(), AssociatedWithHandle, StartIndex, MaxCount, KeyObjectConditionFunc, Params);
		}
		
		/// <summary>
		/// Handles are collected first because each RemoveKey changes FObjectList. Failures are
		/// swallowed, so keys that still have outstanding references simply remain.
		/// </summary>
		public override void ClearKeys()
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElStringList StoredKeyHandles = new TElStringList();
			try {
				ListKeys(StoredKeyHandles, "", null);
				for (int i = 0, _end_ = StoredKeyHandles.Count - 1; i <= _end_; ++i)
				{
					try {
						RemoveKey(StoredKeyHandles[i], null);
					}
					catch (Exception )
					{
					}

				}

			}finally {
				object ListObj = StoredKeyHandles;
				SBUtils.__Global.FreeAndNil(ref ListObj);
				StoredKeyHandles = (TElStringList)ListObj;
			}

		}
		
		/// <summary>
		/// Key contexts are rejected with the same not-found error as unknown handles. A protected
		/// chain is unprotected first, then a new object is bound to the context and recorded as a
		/// reference.
		/// </summary>
		public override TElCustomCryptoObject AcquireObject(String Handle, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			Int64 ObjHandle;
			ObjHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0L);
			TElBuiltInCryptoKeyContainerObjectContext Container = this.GetObjectByHandle(ObjHandle);
			TElCustomCryptoObject Result = null;
			if (Container != null)
			{
				if (!(Container.IsKeyObject()))
				{
					TElBuiltInCryptoKeyContainerFileEncapsulatedObject EncObj = Container.FObject.GetInnermostElement() as TElBuiltInCryptoKeyContainerFileEncapsulatedObject;
					if (!(EncObj.IsUnprotected))
					{
						FContainerFile.UnprotectElementChain((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)EncObj);
						while (true)
						{
							if (EncObj.InnerElement == null)
							{
								break;
							}
							
							EncObj = EncObj.InnerElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject;
						}
						
					}
					
					Result = FCryptoProvider.CreateObject(null);
					try {
						(Result as TElBuiltInCryptoObject).FKeyContainer = this;
						(Result as TElBuiltInCryptoObject).FContext = Container;
						Container.FAcquiredObjects.Add(Result);
					}
					catch (System.Exception )
					{
						FCryptoProvider.ReleaseObject(ref Result);
						throw;
					}

				}
				else
					throw new EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
				
			}
			else
				throw new EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
			
			return Result;
		}
		
		/// <summary>
		/// Recognises objects through the KeyContainer property. It unbinds the object, removes it
		/// from its context and sets its handle to 0 before the provider releases it.
		/// </summary>
		public override void ReleaseObject(ref TElCustomCryptoObject Obj)
		{
			this.CheckOpened();
			if (Obj is TElBuiltInCryptoObject && (Obj as TElBuiltInCryptoObject).KeyContainer == this)
			{
				(Obj as TElBuiltInCryptoObject).SetKeyContainer(null);
				((TElBuiltInCryptoKeyContainerObjectContext)((TElBuiltInCryptoObject)Obj).FContext).FAcquiredObjects.Remove(Obj);
				(Obj as TElBuiltInCryptoObject).FContext = null;
				(Obj as TElBuiltInCryptoObject).FHandle = 0;
				FCryptoProvider.ReleaseObject(ref Obj);
			}
			else
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
			
		}
		
		/// <summary>
		/// The object's data is written into a memory stream and rewound, then passed on at its
		/// full length, so the stream overload reads all of it.
		/// </summary>
		public override String AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			MemoryStream TempMem = new MemoryStream();
			try {
				Obj.GetData(TempMem);
				TempMem.Position = 0;
				return AddObject(Obj.ObjectType, TempMem, TempMem.Length, Params);
			}finally {
				object StreamObj = TempMem;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				TempMem = (MemoryStream)StreamObj;
			}

		}
		
		/// <summary>
		/// Adds an object of the given type with no content.
		/// </summary>
		public override String AddObject(byte[] ObjectType, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			return AddObject(ObjectType, SBUtils.__Global.EmptyArray(), 0, 0, Params);
		}
		
		/// <summary>
		/// Only certificate and data types are stored. Any other type throws Unsupported object
		/// type.
		/// </summary>
		public override String AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			String Result;
			if (SBUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
			{
				Result = CreateCertificateObject(Data, StartIndex, Size, Params);
			}
			else if (SBUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
			{
				Result = CreateDataObject(Data, StartIndex, Size, Params);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88123, "Unsupported object type");
			}

			return Result;
		}
		
		/// <summary>
		/// Count is clamped to what remains in the stream. For example, with Length 100 and
		/// Position 30, a Count of -1 or 200 becomes 70, while a Count of 10 stays 10.
		/// </summary>
		public override String AddObject(byte[] ObjectType, Stream Stream, long Count, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			byte[] TempData = null;
			if (Count < 0)
			{
				Count = Stream.Length - Stream.Position;
			}
			else
			{
				Count = SBUtils.__Global.Min(Stream.Length - Stream.Position, Count);
			}
			
			SBUtils.__Global.SetLength(ref TempData, (int)Count);
			try {
				Stream.Read(TempData, 0, (TempData != null) ? ((Array)TempData).Length : 0);
				return AddObject(ObjectType, TempData, 0, (TempData != null) ? ((Array)TempData).Length : 0, Params);
			}finally {
				SBUtils.__Global.ReleaseArray(ref TempData);
			}

		}
		
		/// <summary>
		/// Same steps as RemoveKey by handle, but the entry is searched among the object entries of
		/// the file.
		/// </summary>
		public override void RemoveObject(String Handle, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			Int64 ObjHandle;
			ObjHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0L);
			TElBuiltInCryptoKeyContainerObjectContext Context = null;
			int Temp0 = FObjectList.Count - 1;
			int i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					if (((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FHandle == ObjHandle)
					{
						Context = FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext;
						break;
					}
					
					i++;
				} while (i != Temp0);
			}
			
			if (Context == null)
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
			
			if (Context.FAcquiredObjects.Count > 0)
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			
			int ContInd = -1;
			Temp0 = FContainerFile.ObjectCount - 1;
			i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					if (FContainerFile.get_Objects(i) == Context.FObject)
					{
						ContInd = i;
						break;
					}
					
					i++;
				} while (i != Temp0);
			}
			
			if (ContInd >= 0)
			{
				FContainerFile.RemoveObject(ContInd);
			}
			
			FObjectList.Remove(Context);
			object ContextObj = Context;
			SBUtils.__Global.FreeAndNil(ref ContextObj);
			Context = (TElBuiltInCryptoKeyContainerObjectContext)ContextObj;
		}
		
		/// <summary>
		/// Mirrors RemoveKey(Key): the object itself may be the only outstanding reference, and it
		/// is released through the provider once removed.
		/// </summary>
		public override void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = default(TElCPParameters))
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			if (Obj is TElBuiltInCryptoObject && (Obj as TElBuiltInCryptoObject).FKeyContainer == this)
			{
				if ((Obj as TElBuiltInCryptoObject).FContext != null)
				{
					TElBuiltInCryptoKeyContainerObjectContext Context = (Obj as TElBuiltInCryptoObject).FContext as TElBuiltInCryptoKeyContainerObjectContext;
					if (!(Context.FAcquiredObjects.Count == 0 || Context.FAcquiredObjects.Count == 1 && Context.FAcquiredObjects[0] == Obj))
						throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					
					int ContInd = -1;
					int Temp0 = FContainerFile.ObjectCount - 1;
					int i = 0;
					if (i <= Temp0)
					{
						Temp0++;
						do {
							if (FContainerFile.get_Objects(i) == Context.FObject)
							{
								ContInd = i;
								break;
							}
							
							i++;
						} while (i != Temp0);
					}
					
					if (ContInd >= 0)
					{
						FContainerFile.RemoveObject(ContInd);
					}
					
					FObjectList.Remove(Context);
					Context.FAcquiredObjects.Remove(Obj);
					object ContextObj = Context;
					SBUtils.__Global.FreeAndNil(ref ContextObj);
					Context = (TElBuiltInCryptoKeyContainerObjectContext)ContextObj;
					FCryptoProvider.ReleaseObject(ref Obj);
				}
				
			}
			else
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
			
		}
		
		/// <summary>
		/// Shorthand for listing everything: StartIndex 0 and MaxCount -1.
		/// </summary>
		public override int ListObjects(TElStringList HandleList, byte[] ObjectType, String AssociatedWithHandle, TElCPParameters Params = default(TElCPParameters))
		{
			return ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
		}
		
		public override int ListObjects(TElStringList HandleList, byte[] ObjectType, String AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = default(TElCPParameters))
		{
			// NonKeyObjectConditionFunc excludes key entries and applies ObjectType as a filter.
			return ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount, NonKeyObjectConditionFunc, Params);
		}
		
		/// <summary>
		/// Handles are collected before any removal, and failed removals are skipped, as in
		/// ClearKeys.
		/// </summary>
		public override void ClearObjects()
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElStringList StoredObjectHandles = new TElStringList();
			try {
				ListObjects(StoredObjectHandles, SBUtils.__Global.EmptyArray(), "", null);
				for (int i = 0, _end_ = StoredObjectHandles.Count - 1; i <= _end_; ++i)
				{
					try {
						RemoveObject(StoredObjectHandles[i], null);
					}
					catch (Exception )
					{
					}

				}

			}finally {
				object ListObj = StoredObjectHandles;
				SBUtils.__Global.FreeAndNil(ref ListObj);
				StoredObjectHandles = (TElStringList)ListObj;
			}

		}
		
		/// <summary>
		/// Always throws; this container cannot be cloned.
		/// </summary>
		public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = default(TElCPParameters))
		{
			throw new EElBuiltInCryptoProviderError(88122, "Cannot clone this container");
		}
		
		/// <summary>
		/// Waits for write access on FLock. Each Lock call should be paired with an Unlock, and
		/// both require an open container.
		/// </summary>
		public override void Lock()
		{
			this.CheckOpened();
			FLock.WaitToWrite();
		}
		
		public override void Unlock()
		{
			this.CheckOpened();
			FLock.Done();
		}
		
		/// <summary>
		/// Reloads from the backing file, so uncommitted changes are lost and every handle is
		/// renumbered. It is refused while any context has outstanding references. The ID and
		/// read-only flag are saved before Reset clears them and restored after the load.
		/// </summary>
		public override void Update(TElCPParameters Params = default(TElCPParameters))
		{
			Stream AnalyzeStream = default(Stream);
			this.CheckOpened();
			int Temp0 = FObjectList.Count - 1;
			int i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					if (((TElBuiltInCryptoKeyContainerObjectContext)FObjectList[i]).FAcquiredObjects.Count > 0)
						throw new EElBuiltInCryptoKeyContainerFileError(88147, "There exist unreleased references to the object");
					
					i++;
				} while (i != Temp0);
			}
			
			String CurrContID;
			CurrContID = FContainerID;
			Boolean CurrReadOnly;
			CurrReadOnly = FReadOnly;
			if (CurrContID == null || CurrContID.Length == 0)
				throw new EElBuiltInCryptoProviderError(88114, "Key container not found");
			
			TElCustomFileSystemAdapter AdapterInst = FContainerFile.CurrentFSAdapter();
			if (AdapterInst == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			
			Reset();
			if ((AdapterInst.GetFileStream(CurrContID, 1u, TSBFileShareMode.ssmDenyWrite, ref AnalyzeStream) != 0))
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			
			try
			{
				LoadContainerFromStream(AnalyzeStream);
				UpdateObjectList(true);
			}
			finally
			{
				object StreamObj = AnalyzeStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				AnalyzeStream = (Stream)StreamObj;
			}

			
			FContainerID = CurrContID;
			FReadOnly = CurrReadOnly;
			FOpened = true;
		}
		
		/// <summary>
		/// Writes the whole in-memory file over the backing file with exclusive sharing. The
		/// read-only flag and the adapter are the only checks made here.
		/// </summary>
		public override void Commit(TElCPParameters Params = default(TElCPParameters))
		{
			Stream ContainerFileStream = default(Stream);
			if (FReadOnly)
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
			
			TElCustomFileSystemAdapter AdapterInst = FContainerFile.CurrentFSAdapter();
			if (AdapterInst == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			
			if ((AdapterInst.GetFileStream(FContainerID, 4u, TSBFileShareMode.ssmExclusive, ref ContainerFileStream) != 0))
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			
			try
			{
				SaveContainerToStream(ContainerFileStream);
			}
			finally
			{
				object StreamObj = ContainerFileStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				ContainerFileStream = (Stream)StreamObj;
			}

		}
		
		/// <summary>
		/// Turns a memory-only container into a file-backed one. The ID comes from the
		/// SB_CONTAINERPROP_ID parameter, decoded from UTF-8, and is recorded before the adapter
		/// check and the write.
		/// </summary>
		public override void Persistentiate(TElCPParameters Params = default(TElCPParameters))
		{
			Stream ContainerFileStream = default(Stream);
			if (IsPersistent)
				throw new EElBuiltInCryptoKeyContainerFileError(88149, "Container is persistent");
			
			if (FReadOnly)
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
			
			if (Params == null)
				throw new EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");
			
			int Index;
			Index = Params.IndexOf((byte[])SBCryptoProv.__Global.SB_CONTAINERPROP_ID);
			if (Index < 0)
				throw new EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");
			
			String ID;
			ID = SBStrUtils.__Global.UTF8ToStr(Params[Index]);
			FContainerID = ID;
			TElCustomFileSystemAdapter AdapterInst = FContainerFile.CurrentFSAdapter();
			if (AdapterInst == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			
			if ((AdapterInst.GetFileStream(FContainerID, 4u, TSBFileShareMode.ssmExclusive, ref ContainerFileStream) != 0))
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			
			try
			{
				SaveContainerToStream(ContainerFileStream);
			}
			finally
			{
				object StreamObj = ContainerFileStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				ContainerFileStream = (Stream)StreamObj;
			}

		}
		
		/// <summary>
		/// Only the container ID property is known, returned as its UTF-8 bytes. Any other PropID
		/// returns Default.
		/// </summary>
		public override byte[] GetContainerProp(byte[] PropID, byte[] Default = default(byte[]))
		{
			byte[] Result;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
			{
				Result = SBStrUtils.__Global.StrToUTF8(FContainerID);
			}
			else
			{
				Result = Default;
			}

			return Result;
		}
		
		/// <summary>
		/// The ID property is read-only. Other property IDs are accepted and ignored.
		/// </summary>
		public override void SetContainerProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
				throw new EElBuiltInCryptoKeyContainerFileError(88091, "Cannot change read-only property");
			
		}
		
		/// <summary>
		/// Searches attribute sets in order, looking only inside those whose innermost element is
		/// unprotected. The first OID match is returned and ends both loops. Default is returned
		/// when nothing matches.
		/// </summary>
		public override byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = default(byte[]))
		{
			byte[] Result = Default;
			Protected = false;
			Boolean AttrFound;
			AttrFound = false;
			int Temp0 = FContainerFile.AttributeCount - 1;
			int i = 0;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					TElBuiltInCryptoKeyContainerFileEncapsulatedElement TempAttrInner;
					TempAttrInner = FContainerFile.get_Attributes(i).GetInnermostElement();
					if (TempAttrInner != null && TempAttrInner.IsUnprotected)
					{
						int Temp1 = TempAttrInner.Attributes.Count - 1;
						int j = 0;
						if (j <= Temp1)
						{
							Temp1++;
							do {
								if (SBUtils.__Global.CompareContent(TempAttrInner.Attributes.get_OIDs(j), AttrID))
								{
									Result = TempAttrInner.Attributes[j];
									Protected = true;
									AttrFound = true;
									break;
								}
								
								j++;
							} while (j != Temp1);
						}
						
					}
					
					if (AttrFound)
					{
						break;
					}
					
					i++;
				} while (i != Temp0);
			}
			
			return Result;
		}
		
		/// <summary>
		/// Overwrites the value of the first match, found by the same search order as
		/// GetContainerAttribute.
		/// </summary>
		public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			Boolean AttrFound;
			AttrFound = false;
			int Temp0 = FContainerFile.AttributeCount - 1;
			int i = 0;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement TempAttrInner;
			if (i <= Temp0)
			{
				Temp0++;
				do {
					TempAttrInner = FContainerFile.get_Attributes(i).GetInnermostElement();
					if (TempAttrInner != null && TempAttrInner.IsUnprotected)
					{
						int Temp1 = TempAttrInner.Attributes.Count - 1;
						int j = 0;
						if (j <= Temp1)
						{
							Temp1++;
							do {
								if (SBUtils.__Global.CompareContent(TempAttrInner.Attributes.get_OIDs(j), AttrID))
								{
									TempAttrInner.Attributes[j] = AttrValue;
									AttrFound = true;
									break;
								}
								
								j++;
							} while (j != Temp1);
						}
						
					}
					
					if (AttrFound)
					{
						break;
					}
					
					i++;
				} while (i != Temp0);
			}
			
			// A new attribute goes into the first attribute set. Only when there is none, or it is
			// not unprotected, is a set created and protected. The Protected argument is not used.
			if (!(AttrFound))
			{
				// Set 0 is used only when its innermost element exists and is unprotected.
				TempAttrInner = FContainerFile.AttributeCount == 0 ? null : FContainerFile.get_Attributes(0).GetInnermostElement();
				if (TempAttrInner != null && TempAttrInner.IsUnprotected)
				{
					TempAttrInner.Attributes.Add(AttrID, AttrValue, 0);
				}
				else
				{
					int AttrInd;
					// The new set gets default protection after the attribute is added.
					AttrInd = FContainerFile.AddAttribute();
					FContainerFile.get_Attributes(AttrInd).EncapsulatedAttribute.Attributes.Add(AttrID, AttrValue, 0);
					FContainerFile.get_Attributes(AttrInd).EncapsulatedAttribute.AddDefaultProtection();
				}
				
			}
			
		}
		/// <summary>
		/// Exposes the adapter held by the container file.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
 			get{
				return GetFileSystemAdapter();
			}

			set{
				SetFileSystemAdapter( value);
			}
		}
		
		
		
		/// <summary>
		/// Returns the single shared MetaClass instance.
		/// </summary>
		public override TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		
		
		
		
		public class MetaClass : TElCustomCryptoKeyContainer.MetaClass
		{
			public MetaClass() : base()
			{
			}
			
			internal static readonly TElBuiltInCryptoKeyContainer.MetaClass fInstance;
			public static TElBuiltInCryptoKeyContainer.MetaClass Instance
			{
				get	{
					return fInstance; 
				}

			}
			
			public override Type ActualType
			{
				get	{
					return typeof(TElBuiltInCryptoKeyContainer); 
				}

			}
			
			static MetaClass()
			{
				fInstance = new TElBuiltInCryptoKeyContainer.MetaClass();
			}
			
			
			public override Object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInCryptoKeyContainer(CryptoProvider);
			}
		}
	}

}
