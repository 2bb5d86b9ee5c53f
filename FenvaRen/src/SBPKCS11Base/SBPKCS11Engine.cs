/*
 * Supports a PKCS#11 layer with a mechanism table, a slot watcher, an attribute serializer and a
 * module error type. TElPKCS11AlgorithmConverter fills a list with one TElPKCS11AlgorithmInfo per
 * mechanism and capability combination at construction. It answers lookups by scanning that list
 * in order and returning the first matching index, with reads and writes bracketed by the FCS
 * shared resource. TElSlotEventMonitoringThread watches a TElPKCS11Module, either by calling
 * C_WaitForSlotEvent or by polling each slot's TokenPresent, and raises OnSlotEvent with the slot
 * ID it has just stored in FLastSlotID. TElAttributes writes an array of TPKCS11Attribute records
 * one after another through TElDynStruct.WriteStruct.
 */
using SBCustomCertStorage;
using SBDynStruct;
using SBPKCS11Common;
using SBSharedResource;
using SBThreading;
using SBUtils;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace SBPKCS11Base
{
	/// <summary>
	/// The index returned by the Find methods is a position in FAlgorithmInfos and can be passed to
	/// the AlgorithmInfos indexer; rows are scanned in insertion order, so when two rows match, the
	/// earlier one wins.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS11AlgorithmConverter : TSBDisposableBase
	{
		/// <summary>
		/// AddAlgorithmInfo is the only shown code that adds to this list; lookups cast each
		/// element with as.
		/// </summary>
		protected ArrayList FAlgorithmInfos;

		/// <summary>
		/// Guards FAlgorithmInfos: writers call WaitToWrite, readers call WaitToRead, and each of
		/// these calls is paired with Done in a finally block so the resource is released even when
		/// the guarded code throws.
		/// </summary>
		protected TElSharedResource FCS;

		/// <summary>
		/// Builds one row from the arguments and appends it under the write lock. Rows built
		/// without explicit trailing arguments keep Mode 0, no padding and SignHashAlgorithm 32767,
		/// so FindSignatureAlgorithmInfo matches such rows only when asked for hash 32767.
		/// </summary>
		[SecuritySafeCritical]
		protected void AddAlgorithmInfo(uint Mechanism, uint KeyMechanism, bool CanGenerate, bool CanEncrypt, bool CanSign, bool CanSignRecover, bool CanDigest, bool CanWrap, bool CanDerive, int Algorithm, int Mode = 0, bool PaddingUsed = false, int SignHashAlgorithm = 32767)
		{
			this.FCS.WaitToWrite();
			try
			{
				TElPKCS11AlgorithmInfo tElPKCS11AlgorithmInfo = new TElPKCS11AlgorithmInfo();
				tElPKCS11AlgorithmInfo.FCanGenerate = CanGenerate;
				tElPKCS11AlgorithmInfo.FCanEncrypt = CanEncrypt;
				tElPKCS11AlgorithmInfo.FCanSign = CanSign;
				tElPKCS11AlgorithmInfo.FCanSignRecover = CanSignRecover;
				tElPKCS11AlgorithmInfo.FCanDigest = CanDigest;
				tElPKCS11AlgorithmInfo.FCanWrap = CanWrap;
				tElPKCS11AlgorithmInfo.FCanDerive = CanDerive;
				tElPKCS11AlgorithmInfo.FAlgorithm = Algorithm;
				tElPKCS11AlgorithmInfo.FMechanism = Mechanism;
				tElPKCS11AlgorithmInfo.FKeyMechanism = KeyMechanism;
				tElPKCS11AlgorithmInfo.FMode = Mode;
				tElPKCS11AlgorithmInfo.FPaddingUsed = PaddingUsed;
				tElPKCS11AlgorithmInfo.FSignHashAlgorithm = SignHashAlgorithm;
				this.FAlgorithmInfos.Add(tElPKCS11AlgorithmInfo);
			}
			finally
			{
				this.FCS.Done();
			}
		}

		/// <summary>
		/// Argument order is mechanism, key mechanism, the seven flags (generate, encrypt, sign,
		/// sign-recover, digest, wrap, derive), then algorithm, mode, padding and signature hash.
		/// Order matters because Find returns the first match. For example, if 29697 counts as a
		/// public-key algorithm, a sign lookup on it stops at the mechanism 1 row (index 1) before
		/// it reaches the rows that bind a specific hash.
		/// </summary>
		[SecuritySafeCritical]
		protected void AddKnownAlgorithmInfos()
		{
			this.AddAlgorithmInfo(0u, 0u, true, false, false, false, false, false, false, 29697, 0, false, 32767);
			this.AddAlgorithmInfo(1u, 0u, false, true, true, true, false, true, false, 29697, 0, false, 32767);
			this.AddAlgorithmInfo(3u, 0u, false, true, true, true, false, true, false, 29697, 0, false, 32767);
			this.AddAlgorithmInfo(4u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28931);
			this.AddAlgorithmInfo(5u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28930);
			this.AddAlgorithmInfo(6u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28929);
			this.AddAlgorithmInfo(7u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 32767);
			this.AddAlgorithmInfo(8u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28937);
			this.AddAlgorithmInfo(64u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28932);
			this.AddAlgorithmInfo(65u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28933);
			this.AddAlgorithmInfo(66u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28934);
			this.AddAlgorithmInfo(9u, 0u, false, true, false, false, false, true, false, 29697, 0, false, 32767);
			this.AddAlgorithmInfo(13u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 32767);
			this.AddAlgorithmInfo(14u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28929);
			this.AddAlgorithmInfo(67u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28932);
			this.AddAlgorithmInfo(68u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28933);
			this.AddAlgorithmInfo(69u, 0u, false, false, true, false, false, false, false, 29697, 0, false, 28934);
			this.AddAlgorithmInfo(16u, 1u, true, false, false, false, false, false, false, 29698, 0, false, 32767);
			this.AddAlgorithmInfo(17u, 1u, false, false, true, false, false, false, false, 29698, 0, false, 32767);
			this.AddAlgorithmInfo(18u, 1u, false, false, true, false, false, false, false, 29698, 0, false, 32767);
			this.AddAlgorithmInfo(32u, 2u, true, false, false, false, false, false, false, 29703, 0, false, 32767);
			this.AddAlgorithmInfo(33u, 2u, false, false, false, false, false, false, true, 29703, 0, false, 32767);
			this.AddAlgorithmInfo(256u, 17u, true, false, false, false, false, false, false, 28676, 0, false, 32767);
			this.AddAlgorithmInfo(257u, 17u, false, true, false, false, false, true, false, 28676, 5, false, 32767);
			this.AddAlgorithmInfo(258u, 17u, false, true, false, false, false, true, false, 28676, 2, false, 32767);
			this.AddAlgorithmInfo(261u, 17u, false, true, false, false, false, true, false, 28676, 2, true, 32767);
			this.AddAlgorithmInfo(272u, 18u, true, false, false, false, false, false, false, 28673, 0, false, 32767);
			this.AddAlgorithmInfo(273u, 18u, false, true, false, false, false, false, false, 28673, 0, false, 32767);
			this.AddAlgorithmInfo(288u, 19u, true, false, false, false, false, false, false, 28674, 0, false, 32767);
			this.AddAlgorithmInfo(289u, 19u, false, true, false, false, false, true, false, 28674, 5, false, 32767);
			this.AddAlgorithmInfo(290u, 19u, false, true, false, false, false, true, false, 28674, 2, false, 32767);
			this.AddAlgorithmInfo(293u, 19u, false, true, false, false, false, true, false, 28674, 2, true, 32767);
			this.AddAlgorithmInfo(305u, 21u, true, false, false, false, false, false, false, 28675, 0, false, 32767);
			this.AddAlgorithmInfo(306u, 21u, false, true, false, false, false, true, false, 28675, 5, false, 32767);
			this.AddAlgorithmInfo(307u, 21u, false, true, false, false, false, true, false, 28675, 2, false, 32767);
			this.AddAlgorithmInfo(310u, 21u, false, true, false, false, false, true, false, 28675, 2, true, 32767);
			// The rows from here through mechanism 576 all share key mechanism 2147483648, and
			// each one is either digest-only or sign-only.
			this.AddAlgorithmInfo(512u, 2147483648u, false, false, false, false, true, false, false, 28931, 0, false, 32767);
			this.AddAlgorithmInfo(528u, 2147483648u, false, false, false, false, true, false, false, 28930, 0, false, 32767);
			this.AddAlgorithmInfo(529u, 2147483648u, false, false, true, false, false, false, false, 29446, 0, false, 32767);
			this.AddAlgorithmInfo(530u, 2147483648u, false, false, true, false, false, false, false, 29446, 0, false, 32767);
			this.AddAlgorithmInfo(544u, 2147483648u, false, false, false, false, true, false, false, 28929, 0, false, 32767);
			this.AddAlgorithmInfo(545u, 2147483648u, false, false, true, false, false, false, false, 29441, 0, false, 32767);
			this.AddAlgorithmInfo(546u, 2147483648u, false, false, true, false, false, false, false, 29441, 0, false, 32767);
			this.AddAlgorithmInfo(592u, 2147483648u, false, false, false, false, true, false, false, 28932, 0, false, 32767);
			this.AddAlgorithmInfo(593u, 2147483648u, false, false, true, false, false, false, false, 29443, 0, false, 32767);
			this.AddAlgorithmInfo(594u, 2147483648u, false, false, true, false, false, false, false, 29443, 0, false, 32767);
			this.AddAlgorithmInfo(608u, 2147483648u, false, false, false, false, true, false, false, 28933, 0, false, 32767);
			this.AddAlgorithmInfo(609u, 2147483648u, false, false, true, false, false, false, false, 29444, 0, false, 32767);
			this.AddAlgorithmInfo(610u, 2147483648u, false, false, true, false, false, false, false, 29444, 0, false, 32767);
			this.AddAlgorithmInfo(624u, 2147483648u, false, false, false, false, true, false, false, 28934, 0, false, 32767);
			this.AddAlgorithmInfo(625u, 2147483648u, false, false, true, false, false, false, false, 29445, 0, false, 32767);
			this.AddAlgorithmInfo(626u, 2147483648u, false, false, true, false, false, false, false, 29445, 0, false, 32767);
			this.AddAlgorithmInfo(576u, 2147483648u, false, false, false, false, true, false, false, 28937, 0, false, 32767);
			this.AddAlgorithmInfo(800u, 24u, true, false, false, false, false, false, false, 28691, 0, false, 32767);
			this.AddAlgorithmInfo(800u, 24u, true, false, false, false, false, false, false, 28691, 0, false, 32767);
			this.AddAlgorithmInfo(801u, 24u, false, true, false, false, false, true, false, 28691, 5, false, 32767);
			this.AddAlgorithmInfo(801u, 24u, false, true, false, false, false, true, false, 28691, 5, false, 32767);
			this.AddAlgorithmInfo(802u, 24u, false, true, false, false, false, true, false, 28691, 2, false, 32767);
			this.AddAlgorithmInfo(802u, 24u, false, true, false, false, false, true, false, 28691, 2, false, 32767);
			this.AddAlgorithmInfo(805u, 24u, false, true, false, false, false, true, false, 28691, 2, true, 32767);
			this.AddAlgorithmInfo(805u, 24u, false, true, false, false, false, true, false, 28691, 2, true, 32767);
			this.AddAlgorithmInfo(832u, 26u, true, false, false, false, false, false, false, 28692, 0, false, 32767);
			this.AddAlgorithmInfo(833u, 26u, false, true, false, false, false, true, false, 28692, 5, false, 32767);
			this.AddAlgorithmInfo(834u, 26u, false, true, false, false, false, true, false, 28692, 2, false, 32767);
			this.AddAlgorithmInfo(837u, 26u, false, true, false, false, false, true, false, 28692, 2, true, 32767);
			this.AddAlgorithmInfo(848u, 16u, true, false, false, false, false, false, false, 28706, 0, false, 32767);
			this.AddAlgorithmInfo(4160u, 3u, true, false, false, false, false, false, false, 29702, 0, false, 32767);
			this.AddAlgorithmInfo(4160u, 3u, true, false, false, false, false, false, false, 29702, 0, false, 32767);
			this.AddAlgorithmInfo(4161u, 3u, false, false, true, false, false, false, false, 29702, 0, false, 32767);
			this.AddAlgorithmInfo(4162u, 3u, false, false, true, false, false, false, false, 29702, 0, false, 32767);
			this.AddAlgorithmInfo(4160u, 3u, true, false, false, false, false, false, false, 29701, 0, false, 32767);
			this.AddAlgorithmInfo(4160u, 3u, true, false, false, false, false, false, false, 29701, 0, false, 32767);
			this.AddAlgorithmInfo(4161u, 3u, false, false, true, false, false, false, false, 29701, 0, false, 32767);
			this.AddAlgorithmInfo(4162u, 3u, false, false, true, false, false, false, false, 29701, 0, false, 32767);
			this.AddAlgorithmInfo(4224u, 31u, true, false, false, false, false, false, false, 28677, 0, false, 32767);
			this.AddAlgorithmInfo(4225u, 31u, false, true, false, false, false, true, false, 28677, 5, false, 32767);
			this.AddAlgorithmInfo(4226u, 31u, false, true, false, false, false, true, false, 28677, 2, false, 32767);
			this.AddAlgorithmInfo(4229u, 31u, false, true, false, false, false, true, false, 28677, 2, true, 32767);
			this.AddAlgorithmInfo(8192u, 1u, true, false, false, false, false, false, false, 29698, 0, false, 32767);
			this.AddAlgorithmInfo(8193u, 2u, true, false, false, false, false, false, false, 29703, 0, false, 32767);
			this.AddAlgorithmInfo(4176u, 3u, false, false, false, false, false, false, true, 29705, 0, false, 32767);
			this.AddAlgorithmInfo(4177u, 3u, false, false, false, false, false, false, true, 29705, 0, false, 32767);
		}

		/// <summary>
		/// Empties the table under the write lock; after this, Find returns -1 and the list
		/// overload adds nothing until rows are added again.
		/// </summary>
		[SecuritySafeCritical]
		protected void ClearAlgorithmInfos()
		{
			this.FCS.WaitToWrite();
			try
			{
				this.FAlgorithmInfos.Clear();
			}
			finally
			{
				this.FCS.Done();
			}
		}

		/// <summary>
		/// Reads without taking FCS; ArrayList throws ArgumentOutOfRangeException for an Index
		/// below 0 or at or past the count.
		/// </summary>
		[SecuritySafeCritical]
		protected TElPKCS11AlgorithmInfo GetAlgorithmInfo(int Index)
		{
			return this.FAlgorithmInfos[Index] as TElPKCS11AlgorithmInfo;
		}

		[SecuritySafeCritical]
		protected int GetAlgorithmInfoCount()
		{
			return this.FAlgorithmInfos.Count;
		}

		/// <summary>
		/// The list and FCS must exist before AddKnownAlgorithmInfos runs, because each
		/// AddAlgorithmInfo call locks FCS and appends to the list.
		/// </summary>
		public TElPKCS11AlgorithmConverter()
		{
			this.FAlgorithmInfos = new ArrayList();
			this.FCS = new TElSharedResource();
			this.AddKnownAlgorithmInfos();
		}

		/// <summary>
		/// ClearAlgorithmInfos must run first because it still needs FCS; only then are the lock
		/// and the list released. Each field is copied to obj and read back because FreeAndNil
		/// takes its argument by ref as object.
		/// </summary>
		public override void Destroy()
		{
			this.ClearAlgorithmInfos();
			object obj = this.FCS;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FCS = (TElSharedResource)obj;
			obj = this.FAlgorithmInfos;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FAlgorithmInfos = (ArrayList)obj;
			base.Destroy();
		}

		/// <summary>
		/// Returns the index of the first row for Algorithm that supports Operation, or -1. The
		/// algorithm is classified once before the scan, and if it is symmetric the symmetric
		/// branch is used even when it also counts as public-key. An algorithm that is none of
		/// symmetric, public-key, hash or MAC never matches.
		/// </summary>
		[SecuritySafeCritical]
		public int Find(int Algorithm, int Mode, int Operation, bool PaddingUsed)
		{
			int result = -1;
			bool isSymmetric = SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm);
			bool isPublicKey = SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm);
			bool isHashOrMAC = SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm);
			this.FCS.WaitToRead();
			try
			{
				// bound becomes Count and the do-while runs i from 0 to Count - 1; an empty table
				// skips the loop, so -1 is returned.
				int bound = this.FAlgorithmInfos.Count - 1;
				int i = 0;
				if (i <= bound)
				{
					bound++;
					do
					{
						if ((this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FAlgorithm == Algorithm)
						{
							if (isSymmetric)
							{
								// A row fits when its mode equals Mode, or when Mode is 0 and the
								// row's mode is 2; for Mode 0 or 2 the row's padding flag must
								// also equal PaddingUsed. Example, assuming 28676 counts as
								// symmetric: its rows have modes 0, 5, 2, 2 with padding false,
								// false, false, true. With Mode 0 and PaddingUsed true only the
								// last row passes, so an Operation 1 lookup returns the mechanism
								// 261 row.
								bool modeMatches = ((this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).Mode == Mode || (Mode == 0 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).Mode == 2)) && (!(Mode == 2 || Mode == 0) || PaddingUsed == (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FPaddingUsed);
								if (modeMatches && (Operation == 1 || Operation == 2) && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).CanEncrypt)
								{
									result = i;
									break;
								}
								// Generation is matched without the mode test, so any mode and
								// padding find the first row for the algorithm that can generate.
								if (Operation == 8 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).CanGenerate)
								{
									result = i;
									break;
								}
							}
							else if (isPublicKey)
							{
								// Operations 1 and 2 need FCanEncrypt, 3 to 6 need FCanSign, 8
								// needs FCanGenerate, and 9 accepts any of derive, wrap or
								// encrypt. Mode and PaddingUsed play no part here, and Operation 7
								// never matches.
								if (Operation == 1 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanEncrypt || Operation == 2 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanEncrypt || Operation == 3 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanSign || Operation == 4 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanSign || Operation == 5 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanSign || Operation == 6 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanSign || Operation == 8 && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanGenerate || Operation == 9 && ((this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanDerive || (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanWrap || (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FCanEncrypt))
								{
									result = i;
									break;
								}
							}
							else if (isHashOrMAC && Operation == 7)
							{
								result = i;
								break;
							}
						}
						i++;
					}
					while (i != bound);
				}
			}
			finally
			{
				this.FCS.Done();
			}
			return result;
		}

		/// <summary>
		/// Appends every matching row to Infos instead of stopping at the first, and does not clear
		/// Infos beforehand. A row matches on Algorithm and, for symmetric algorithms, also on
		/// Mode, where Mode 0 also accepts mode-2 rows; padding is not compared. Infos must not be
		/// null if any row matches.
		/// </summary>
		[SecuritySafeCritical]
		public void Find(int Algorithm, int Mode, ArrayList Infos)
		{
			bool isSymmetric = SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm);
			int bound = this.FAlgorithmInfos.Count - 1;
			int i = 0;
			if (i <= bound)
			{
				bound++;
				do
				{
					if ((this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FAlgorithm == Algorithm && ((!isSymmetric || Mode == (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).Mode) || ((this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).Mode == 2 && Mode == 0)))
					{
						Infos.Add(this.FAlgorithmInfos[i]);
					}
					i++;
				}
				while (i != bound);
			}
		}

		/// <summary>
		/// Returns -1 at once for any algorithm that IsPublicKeyAlgorithm rejects. Otherwise it
		/// returns the first row with that algorithm, CanSign set and SignHashAlgorithm equal to
		/// HashAlgorithm. If 29697 counts as public-key, then 29697 with hash 28931 gives the
		/// mechanism 4 row at index 3.
		/// </summary>
		[SecuritySafeCritical]
		public int FindSignatureAlgorithmInfo(int Algorithm, int HashAlgorithm)
		{
			int result = -1;
			if (!SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				return result;
			}
			this.FCS.WaitToRead();
			try
			{
				int bound = this.FAlgorithmInfos.Count - 1;
				int i = 0;
				if (i <= bound)
				{
					bound++;
					do
					{
						if ((this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).FAlgorithm == Algorithm && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).CanSign && (this.FAlgorithmInfos[i] as TElPKCS11AlgorithmInfo).SignHashAlgorithm == HashAlgorithm)
						{
							result = i;
							break;
						}
						i++;
					}
					while (i != bound);
				}
			}
			finally
			{
				this.FCS.Done();
			}
			return result;
		}

		[SecuritySafeCritical]
		public int GetAlgorithmByPKCS11Mechanism(uint Mech, ref int Mode, ref bool Gen)
		{
			return -1;
		}

		[SecuritySafeCritical]
		public bool GetPKCS11MechanismByAlgorithm(int Algorithm, int Mode, ref SB_CK_MECHANISM Mech)
		{
			return false;
		}

		/// <summary>
		/// Exposes rows by the index the Find methods return; it goes straight to GetAlgorithmInfo,
		/// so the same range rule applies.
		/// </summary>
		[IndexerName("AlgorithmInfos")]
		public TElPKCS11AlgorithmInfo this[int Index]
		{
			get
			{
				return this.GetAlgorithmInfo(Index);
			}
		}

		/// <summary>
		/// Indexes valid for the indexer run from 0 to AlgorithmInfoCount - 1.
		/// </summary>
		public int AlgorithmInfoCount
		{
			get
			{
				return this.GetAlgorithmInfoCount();
			}
		}
	}
	/// <summary>
	/// Loop that reports slot changes of FModule through OnSlotEvent until Terminated becomes true.
	/// </summary>
	[ComVisible(true)]
	public class TElSlotEventMonitoringThread : TElThread
	{
		public new class MetaClass : TElThread.MetaClass
		{
			internal static readonly TElSlotEventMonitoringThread.MetaClass fInstance;

			public MetaClass()
			{
			}

			public static TElSlotEventMonitoringThread.MetaClass Instance
			{
				get
				{
					return TElSlotEventMonitoringThread.MetaClass.fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElSlotEventMonitoringThread);
				}
			}

			static MetaClass()
			{
				TElSlotEventMonitoringThread.MetaClass.fInstance = new TElSlotEventMonitoringThread.MetaClass();
			}

			/// <summary>
			/// Factory counterpart of the four-argument constructor.
			/// </summary>
			public object @new(TElPKCS11Module PKCS11Module, bool SynchronizeGUI, bool UseGetSlotInfo, int Delay)
			{
				return new TElSlotEventMonitoringThread(PKCS11Module, SynchronizeGUI, UseGetSlotInfo, Delay);
			}

			/// <summary>
			/// Builds a thread with no module and the default settings of the bool constructor.
			/// </summary>
			public override object @new(bool CreateSuspended)
			{
				return new TElSlotEventMonitoringThread(CreateSuspended);
			}
		}

		/// <summary>
		/// Execute reads this module's library handle and slots, so it must be assigned before the
		/// loop runs.
		/// </summary>
		protected internal TElPKCS11Module FModule;

		protected internal TElSlotEventMonitoringThreadEvent FOnSlotEvent;

		/// <summary>
		/// True selects the polling path in Execute, and false selects the C_WaitForSlotEvent path.
		/// </summary>
		protected internal bool FUseGetSlotInfo;

		/// <summary>
		/// Milliseconds slept after each polling pass; the C_WaitForSlotEvent path uses its own
		/// fixed 500 ms wait instead.
		/// </summary>
		protected internal int FDelay;

		/// <summary>
		/// Execute sets this immediately before each SlotIDEvent call, which is how the slot ID
		/// reaches the handlers.
		/// </summary>
		protected internal uint FLastSlotID;

		protected internal bool FSynchronizeGUI;

		/// <summary>
		/// Handlers are combined into FOnSlotEvent; removing the last one leaves it null, which
		/// SlotIDEvent checks before invoking.
		/// </summary>
		public event TElSlotEventMonitoringThreadEvent OnSlotEvent
		{
			add
			{
				this.FOnSlotEvent = (Delegate.Combine(this.FOnSlotEvent, value) as TElSlotEventMonitoringThreadEvent);
			}
			remove
			{
				this.FOnSlotEvent = (Delegate.Remove(this.FOnSlotEvent, value) as TElSlotEventMonitoringThreadEvent);
			}
		}

		protected override void Execute()
		{
			while (!base.Terminated)
			{
				if (!this.FUseGetSlotInfo)
				{
					uint slotID = 0u;
					// A zero return means an event was reported and slotID holds its slot. Any
					// other return leads to a 500 ms sleep before the next try, while a success
					// loops straight into the next call.
					uint rv = __Global.C_WaitForSlotEvent(this.FModule.HLib, 1u, ref slotID, 0);
					if (rv == 0)
					{
						this.FLastSlotID = slotID;
						this.SlotIDEvent();
					}
					else
					{
						System.Threading.Thread.Sleep(500);
					}
				}
				else
				{
					try
					{
						// Each slot's TokenPresent is read, the slot is refreshed, and the two
						// values are compared; a change in either direction fires the event with
						// that slot's ID. Example: a slot that reads false before RefreshSlot and
						// true after it fires once, and the next pass reads true both times and
						// stays quiet.
						int bound = this.FModule.SlotCount - 1;
						int i = 0;
						if (i <= bound)
						{
							bound++;
							do
							{
								bool tokenPresent = this.FModule.get_Slot(i).TokenPresent;
								this.FModule.get_Slot(i).RefreshSlot();
								if (tokenPresent != this.FModule.get_Slot(i).TokenPresent)
								{
									this.FLastSlotID = this.FModule.get_Slot(i).SlotID;
									this.SlotIDEvent();
								}
								i++;
							}
							while (i != bound);
						}
					}
					catch (Exception ex)
					{
						// An exception from the polling pass goes to DefaultExceptionHandler. It
						// is rethrown, ending Execute, only when the handler returns true;
						// otherwise the loop carries on to the sleep and the next pass.
						if (SBUtils.__Global.DefaultExceptionHandler(ex))
						{
							throw;
						}
					}
					// The sleep follows every polling pass, including one whose exception was
					// swallowed, so failing slots are retried every FDelay ms rather than in a
					// tight loop.
					System.Threading.Thread.Sleep(this.FDelay);
				}
			}
		}

		/// <summary>
		/// Called from Execute, so handlers run on the monitoring loop's thread and receive this
		/// thread as sender along with FLastSlotID.
		/// </summary>
		protected internal void SlotIDEvent()
		{
			if (this.FOnSlotEvent != null)
			{
				this.FOnSlotEvent(this, this.FLastSlotID);
			}
		}

		/// <summary>
		/// Passes true to the base constructor, as the bool overload also does.
		/// </summary>
		public TElSlotEventMonitoringThread(TElPKCS11Module PKCS11Module, bool SynchronizeGUI, bool UseGetSlotInfo, int Delay)
			: base(true)
		{
			this.FModule = PKCS11Module;
			this.FSynchronizeGUI = SynchronizeGUI;
			this.FUseGetSlotInfo = UseGetSlotInfo;
			this.FDelay = Delay;
		}

		/// <summary>
		/// Defaults are no module, the C_WaitForSlotEvent path and a 1000 ms delay. FModule must be
		/// set before Execute runs, since both paths read it.
		/// </summary>
		public TElSlotEventMonitoringThread(bool CreateSuspended)
			: base(true)
		{
			this.FModule = null;
			this.FSynchronizeGUI = false;
			this.FUseGetSlotInfo = false;
			this.FDelay = 1000;
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return TElSlotEventMonitoringThread.MetaClass.fInstance;
		}
	}
	/// <summary>
	/// Same pass-through pattern as the Authenticode error type: each constructor forwards its
	/// arguments unchanged to the matching ESecureBlackboxError constructor and adds nothing.
	/// </summary>
	[ComVisible(true)]
	public class EElPKCS11ModuleError : ESecureBlackboxError
	{
		public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPKCS11ModuleError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPKCS11ModuleError(string AMessage) : base(AMessage)
		{
		}
	}
	/// <summary>
	/// Serializes the Attribs array in order; reading back is refused with an EElPKCS11Error.
	/// </summary>
	[ComVisible(true)]
	public class TElAttributes : TElDynStruct
	{
		/// <summary>
		/// Holds the array passed to the constructor by reference, so later changes to the caller's
		/// array show up in the next serialization.
		/// </summary>
		public TPKCS11Attribute[] Attribs;

		/// <summary>
		/// A null array and an empty array both give count 0 and write nothing; otherwise each
		/// element goes through WriteStruct in index order.
		/// </summary>
		protected internal override void DoSerialize()
		{
			TPKCS11Attribute[] attribs = this.Attribs;
			int count;
			if (attribs != null)
			{
				count = attribs.Length;
			}
			else
			{
				count = 0;
			}
			int bound = count - 1;
			int i = 0;
			if (i <= bound)
			{
				bound++;
				do
				{
					base.WriteStruct(this.Attribs[i]);
					i++;
				}
				while (i != bound);
			}
		}

		protected internal override void DoDeserialize()
		{
			throw new EElPKCS11Error("Not implemented");
		}

		/// <summary>
		/// FAlignment is forced to 1 after the base constructor runs, so the Alignment argument
		/// does not survive in that field.
		/// </summary>
		public TElAttributes(int Alignment, int PointerSize, int LongIntSize, TPKCS11Attribute[] Value) : base(Alignment, PointerSize, LongIntSize)
		{
			this.FAlignment = 1;
			this.Attribs = Value;
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
