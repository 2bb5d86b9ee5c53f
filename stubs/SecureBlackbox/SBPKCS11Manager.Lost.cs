// Lost members of the crypto library's SBPKCS11Manager unit, written from their callers: the CK_ULONG
// and CK_DATE attribute readers of the manager's objects (beside ReadStringAttribute, ReadBinaryAttribute
// and ReadBoolAttribute, with the same "error 18 means absent" rule), and the manager's RefreshObjects,
// which lists the session's token objects as manager objects. Token calls go through the proxy's
// P/Invoke declarations in SBPKCS11Base.
using System;
using System.Runtime.InteropServices;
using Defs = SBPKCS11Defs.__Global;

namespace SBPKCS11Manager
{
	public partial class TElPKCS11ManagerObject
	{
		/// <summary>
		/// Reads a CK_ULONG attribute (little-endian, the module's long size: 4 or 8 bytes; the low
		/// 32 bits are kept). Error 18 (attribute type invalid) or a value of another length keeps
		/// DefValue and returns false; other token errors propagate.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal bool ReadIntAttribute(uint AttributeType, uint DefValue, out uint Value)
		{
			byte[] V = null;
			bool Result = false;
			Value = DefValue;
			try
			{
				try
				{
					V = FOwner.GetObjectAttribute(FOwner.FSession.Handle, FHandle, AttributeType);
					int L = SBUtils.__Global.Length(V);
					if ((L == 4) || (L == 8))
					{
						Value = SBUtils.__Global.GetDWordLEFromByteArray(V, 0);
						Result = true;
					}
				}
				catch (SBPKCS11Base.EElPKCS11Error E)
				{
					if (E.ErrorCode != 18)
						throw;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref V);
			}
			return Result;
		}

		/// <summary>
		/// Reads a CK_DATE attribute: 8 ASCII digits YYYYMMDD. An absent (error 18), empty or
		/// malformed date gives DateTime.MinValue and false; other token errors propagate.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal bool ReadDateAttribute(uint AttributeType, out DateTime Value)
		{
			byte[] V = null;
			bool Result = false;
			Value = DateTime.MinValue;
			try
			{
				try
				{
					V = FOwner.GetObjectAttribute(FOwner.FSession.Handle, FHandle, AttributeType);
					if (SBUtils.__Global.Length(V) == 8)
					{
						int Year, Month, Day;
						string S = System.Text.Encoding.ASCII.GetString(V, 0, 8);
						if (int.TryParse(S.Substring(0, 4), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out Year)
							&& int.TryParse(S.Substring(4, 2), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out Month)
							&& int.TryParse(S.Substring(6, 2), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out Day)
							&& (Year >= 1) && (Month >= 1) && (Month <= 12) && (Day >= 1) && (Day <= DateTime.DaysInMonth(Year, Month)))
						{
							Value = new DateTime(Year, Month, Day);
							Result = true;
						}
					}
				}
				catch (SBPKCS11Base.EElPKCS11Error E)
				{
					if (E.ErrorCode != 18)
						throw;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref V);
			}
			return Result;
		}
	}

	public partial class TElPKCS11Manager
	{
		/// <summary>
		/// Lists the objects the open session sees (C_FindObjects with an empty template, 16 handles
		/// at a time) and adds a manager object for each one not yet in the list: data objects,
		/// certificates, and public, private and secret keys, by their CKA_CLASS; other classes are
		/// skipped. Each new object reads its attributes (LoadProperties).
		/// </summary>
		[System.Security.SecurityCritical]
		protected internal void RefreshObjects()
		{
			if (FSession == null)
				return;
			const int BATCH_SIZE = 16;
			uint[] Batch = new uint[BATCH_SIZE];
			System.Collections.Generic.List<uint> Handles = new System.Collections.Generic.List<uint>();
			uint Count = 0;
			uint rv = SBPKCS11Base.__Global.C_FindObjectsInit(FModule.HLib, FSession.Handle, IntPtr.Zero, 0);
			if (rv == Defs.CKR_OK)
			{
				try
				{
					while (true)
					{
						GCHandle H = GCHandle.Alloc(Batch, GCHandleType.Pinned);
						try
						{
							rv = SBPKCS11Base.__Global.C_FindObjects(FModule.HLib, FSession.Handle, Marshal.UnsafeAddrOfPinnedArrayElement(Batch, 0), BATCH_SIZE, ref Count);
						}
						finally
						{
							H.Free();
						}
						if ((rv != Defs.CKR_OK) || (Count == 0))
							break;
						for (int i = 0; i < (int)Count; i++)
							Handles.Add(Batch[i]);
						if (Count < BATCH_SIZE)
							break;
					}
				}
				finally
				{
					SBPKCS11Base.__Global.C_FindObjectsFinal(FModule.HLib, FSession.Handle);
				}
				SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 27, rv);
			}
			else if ((rv == Defs.CKR_ATTRIBUTE_TYPE_INVALID) || (rv == Defs.CKR_ATTRIBUTE_VALUE_INVALID))
				return;
			else
				SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 26, rv);

			foreach (uint Handle in Handles)
			{
				bool Known = false;
				for (int i = 0; i < FObjects.Count; i++)
				{
					if ((FObjects[i] as TElPKCS11ManagerObject).Handle == Handle)
					{
						Known = true;
						break;
					}
				}
				if (Known)
					continue;
				byte[] ClassBuf = GetObjectAttribute(FSession.Handle, Handle, Defs.CKA_CLASS);
				if (SBUtils.__Global.Length(ClassBuf) < 4)
					continue;
				uint ObjClass = SBUtils.__Global.GetDWordLEFromByteArray(ClassBuf, 0);
				TElPKCS11ManagerObject Obj;
				if (ObjClass == Defs.CKO_DATA)
					Obj = new TElPKCS11ManagerDataObject(this);
				else if (ObjClass == Defs.CKO_CERTIFICATE)
					Obj = new TElPKCS11ManagerCertificateObject(this);
				else if (ObjClass == Defs.CKO_PUBLIC_KEY)
					Obj = new TElPKCS11ManagerPublicKeyObject(this);
				else if (ObjClass == Defs.CKO_PRIVATE_KEY)
					Obj = new TElPKCS11ManagerPrivateKeyObject(this);
				else if (ObjClass == Defs.CKO_SECRET_KEY)
					Obj = new TElPKCS11ManagerSecretKeyObject(this);
				else
					continue;
				Obj.FHandle = Handle;
				bool Loaded = false;
				try
				{
					Obj.LoadProperties();
					Loaded = true;
				}
				finally
				{
					if (!Loaded)
					{
						object o = Obj;
						SBUtils.__Global.FreeAndNil(ref o);
					}
				}
				FObjects.Add(Obj);
			}
		}
	}
}
