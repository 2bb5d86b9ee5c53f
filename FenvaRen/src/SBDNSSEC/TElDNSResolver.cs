/*
 * Resolves a DNS name against configured or system name servers and, when UseSecurity is on,
 * checks DNSSEC signatures on the answers, on the key sets that signed them and on proofs that a
 * name or record type does not exist. Lookup is the only entry point: it creates FClient and
 * FCache, runs DoLookup, and frees both when it finishes, so every other method depends on Lookup
 * running. DoLookup sends queries through QueryServers and QueryServer, then calls Verify,
 * VerifyKeys, VerifyRecords and the non-existence checks. Those checks call DoLookup again for
 * DNSKEY and DS sets, so validation climbs from zone to zone. One TimeLeft budget is passed by
 * reference through all of these calls and shrinks with every query and key event. FTempServers,
 * FTempOwner and FBypass are shared flags that change how nested calls behave for a short time.
 */
#pragma warning disable 109, 114, 219, 168, 162, 618

namespace SBDNSSEC
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	using SBUtils;
	using SBStringList;
	using SBStrUtils;
	using SBDNSSECUtils;
	using SBDNSSECTypes;
	
	
	/// <summary>
	/// <para>[Ansi] Represents a method that handles the OnDNSResolverError event of TElDNSResolver.</para>
	/// </summary>
	/// <param name="Sender">The object which fired  the event.</param>
	/// <param name="ErrorCode">Error code.</param>
	/// <param name="ErrorMessage">Error text.</param>
	public delegate void TSBDNSResolverErrorEvent(object Sender,  int ErrorCode,  string ErrorMessage);
	
	
	/// <summary>
	/// <para>Represents a method that will handle the OnDNSResolverPrepare event of TElDNSResolver.</para>
	/// </summary>
	/// <param name="Sender">The object which fired the event.</param>
	/// <param name="ServerName">Name of server to be queried. May be empty.</param>
	/// <param name="ServerAddress">Address of server to be queried.</param>
	/// <param name="ServerPort">Port of server to be queried.</param>
	/// <param name="Criteria">Name for which information is queried.</param>
	/// <param name="InfoType">Type of information being queried.</param>
	public delegate void TSBDNSResolverPrepareEvent(object Sender,  string ServerName,  string ServerAddress,  ushort ServerPort,  string Criteria,  TSBDNSResourceType InfoType);
	/// <summary>
	/// <para>Represents a method that will handle the OnDNSResolverRequest event of TElDNSResolver.</para>
	/// </summary>
	/// <param name="Sender">The object which fired the event.</param>
	/// <param name="Request">Just formed request.</param>
	public delegate void TSBDNSResolverRequestEvent(object Sender,  TElDNSMessage Request);
	/// <summary>
	/// <para>Represents a method that will handle the OnDNSResolverResponse event of TElDNSResolver.</para>
	/// </summary>
	/// <param name="Sender">The object which fired the event.</param>
	/// <param name="Response">Just received response.</param>
	public delegate void TSBDNSResolverResponseEvent(object Sender,  TElDNSMessage Response);
	
	
	/// <summary>
	/// <para>[Cross-Platform] Implements a robust DNS lookup client with all security mechanisms implemented.</para>
	/// </summary>
	/// <remarks><para>Use TElDNSResolver to query DNS as well as to perform DNSSEC validation procedure after a response was received.</para>
	/// <para>Note that since UI thread should not be blocked while doing
	/// blocking operations, OnDNSKeyNeeded,  OnDNSKeyValidate,  OnDNSResolverError,  OnDNSResolverPrepare,  OnDNSResolverRequest and OnDNSResolverResponse events 
	/// could be fired in the context of the thread other than the main thread.</para></remarks>
	[System.ComponentModel.ToolboxItem(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSResolver : TSBComponentBase
	{
		
		/// <summary>
		/// Set only while VerifyNonExistenceOfData checks the SOA set for a DS query. During that
		/// time VerifyRecords skips the key lookup when the SOA signer equals the name being
		/// checked.
		/// </summary>
		protected internal bool FBypass;
		
		/// <summary>
		/// Keys already proven during one Lookup call, searched by signer, key tag and algorithm.
		/// Lookup creates it and frees it, so no key carries over from one lookup to the next.
		/// </summary>
		protected internal TElDNSCache FCache;
		
		/// <summary>
		/// Created per Lookup call; QueryServer overwrites its Address and Timeout before every
		/// query, so one client serves every server in turn.
		/// </summary>
		protected internal TElDNSClient FClient;
		
		protected internal ushort FPort;
		
		/// <summary>
		/// Each entry is either a bare address or "name=address". Lookup copies it before use, so
		/// the rotation in QueryServers never reorders this list.
		/// </summary>
		protected internal TElStringList FServers;
		
		/// <summary>
		/// Upper bound for one query; QueryServer uses the smaller of this and the remaining
		/// TimeLeft.
		/// </summary>
		protected internal int FQueryTimeout;
		
		/// <summary>
		/// Starting value of TimeLeft for a whole Lookup; zero or below means int.MaxValue.
		/// </summary>
		protected internal int FTotalTimeout;
		
		/// <summary>
		/// Zone whose servers sit in FTempServers; DoLookup sends a query to FTempServers when its
		/// name matches this one, ignoring case.
		/// </summary>
		protected internal string FTempOwner;
		
		/// <summary>
		/// Null except inside DoDSWorkaround. While it is set, DS queries and queries for
		/// FTempOwner go to these servers instead of the caller's list.
		/// </summary>
		protected internal TElStringList FTempServers;
		
		/// <summary>
		/// Besides being copied to the client, it makes ExtractNameServers also take AAAA
		/// addresses.
		/// </summary>
		protected internal bool FUseIPv6;
		
		protected internal bool FUseSecurity;
		
		/// <summary>
		/// Each Do method below calls its handler field only when it is non-null, except
		/// DoKeyValidate, which throws when no handler is set.
		/// </summary>
		protected internal TSBDNSResolverErrorEvent FOnError;
		
		protected internal TSBDNSKeyNeededEvent FOnKeyNeeded;
		
		protected internal TSBDNSKeyValidateEvent FOnKeyValidate;
		
		protected internal TSBDNSResolverPrepareEvent FOnPrepare;
		
		protected internal TSBDNSResolverRequestEvent FOnRequest;
		
		protected internal TSBDNSResolverResponseEvent FOnResponse;
		
		
		protected internal virtual void  DoError(int ErrorCode, string ErrorMessage)
		{
			if (FOnError != null)
				FOnError(this, ErrorCode, ErrorMessage);
		}
		
		/// <summary>
		/// With no handler, Key and ReleaseKey stay as the caller set them (null and false in
		/// VerifyWithEvent), so VerifyWithEvent gives up at once. With several handlers, each sees
		/// the Key left by the ones before it and can overwrite it.
		/// </summary>
		protected internal virtual void  DoKeyNeeded(TElDNSSignatureRecord Signature, ref TElDNSPublicKeyRecord Key, ref bool ReleaseKey)
		{
			if (FOnKeyNeeded != null)
				FOnKeyNeeded(this, Signature.Signer, Signature.KeyTag, Signature.Algorithm, ref Key, ref ReleaseKey);
		}
		
		/// <summary>
		/// Result starts false, so a handler that never sets it rejects the key. QueryServer
		/// rethrows an ESecureBlackboxError with code 42832 instead of only reporting it.
		/// </summary>
		protected internal virtual bool  DoKeyValidate(TElDNSPublicKeyRecord Key)
		{
			bool Result = false;
			if (FOnKeyValidate != null)
				FOnKeyValidate(this, Key, ref Result);
			else
				throw new EElDNSSECError(42832, "DNS key validation handler is not assigned. Please handle the OnDNSKeyValidate event and implement proper key validation code there.");
			
			return Result;
		}
		
		protected internal virtual void  DoPrepare(string ServerName, string ServerAddress, ushort ServerPort, string Criteria, TSBDNSResourceType InfoType)
		{
			if (FOnPrepare != null)
				FOnPrepare(this, ServerName, ServerAddress, ServerPort, Criteria, InfoType);
		}
		
		protected internal virtual void  DoRequest(TElDNSMessage Request)
		{
			if (FOnRequest != null)
				FOnRequest(this, Request);
		}
		
		protected internal virtual void  DoResponse(TElDNSMessage Response)
		{
			if (FOnResponse != null)
				FOnResponse(this, Response);
		}

		/// <summary>
		/// Attached to FClient.OnSending in Lookup, so every request the client sends reaches
		/// OnRequest.
		/// </summary>
		protected internal void  ClientSendingHandler(object Sender, TElDNSMessage Request)
		{
			DoRequest(Request);
		}
		
		/// <summary>
		/// VerifyKeys calls this when a DS lookup returns 42753. It asks for the NS set of the name
		/// made of LabelCount-1 labels of Criteria. Those servers' addresses go into FTempServers,
		/// and the DS query is then repeated through DoLookup, which routes DS queries to
		/// FTempServers. For example, if LabelCount returns 3, ExtractLabels is asked for 2 labels.
		/// </summary>
		protected internal int DoDSWorkaround(TElStringList Servers, string Criteria, TElDNSResourceRecordSet Response, out byte SecurityStatus, ref int TimeLeft)
		{
			int LabelCount = SBDNSSECUtils.__Global.LabelCount(Criteria);
            // A name with no labels has no parent to ask, so the method returns 42752 at once and
            // SecurityStatus stays 1.
            if (LabelCount == 0)
			{
				SecurityStatus = (byte) (1);
				return 42752;
			}
			TElDNSMessage Msg = new TElDNSMessage();
			try
			{
				SecurityStatus = (byte) (1);
				string OwnerZone = SBDNSSECUtils.__Global.ExtractLabels(Criteria, LabelCount - 1);
				int result = QueryServers(Servers, OwnerZone, TSBDNSResourceType.dnsNameServer, ref Msg, ref TimeLeft);
				// 42755 is what QueryServer returns once TimeLeft is used up. It passes through
				// unchanged so callers can turn it into 42779.
				if (result == 42755)
				{
					return 42755;
				}
				else if (result == 0)
				{
					// A list already present from an enclosing call is reused after clearing; only
					// a list created here is freed in the finally block.
					bool FreeList = FTempServers == null;
					if (FTempServers == null)
						FTempServers = new TElStringList();
					else
						FTempServers.Clear();
					try
					{
						// Set before DoLookup so that nested queries for this zone name also go to
						// the extracted servers.
						FTempOwner = OwnerZone;
						// The overload without a name filter takes NS records of every owner in
						// the answer section. False means there was no NS record, which the method
						// reports as 42754.
						if (ExtractNameServers(Msg.Answers, Msg.Additionals, FTempServers))
							result = DoLookup(Servers, Criteria, TSBDNSResourceType.dnsDelegationSigner, Response, out SecurityStatus, ref TimeLeft);
						else
							result = 42754;
					}
					finally
					{
						if (FreeList)
						{
							object TempList = FTempServers;
							SBUtils.__Global.FreeAndNil(ref TempList);
							// FTempServers goes back to null, which switches DoLookup back to the
							// caller's server list.
							FTempServers = (TElStringList) TempList;
						}
					}
					SBUtils.__Global.ReleaseString(ref OwnerZone);
				}
				else
				{
					result = 42754;
				}
				return result;
			}
			finally
			{
				object TempMsg = Msg;
				SBUtils.__Global.FreeAndNil(ref TempMsg);
				Msg = (TElDNSMessage) TempMsg;
			}
		}
		
		/// <summary>
		/// Queries for Criteria and InfoType, follows CNAME records, appends every matching answer
		/// record to Response and, with UseSecurity, verifies them. It returns 0 on success or a
		/// status code: the query's own code, 42753 when there is no data and 42754 on a referral.
		/// SecurityStatus starts at 1 and changes only when a proof or signature check runs.
		/// </summary>
		protected internal int DoLookup(TElStringList Servers, string Criteria, TSBDNSResourceType InfoType, TElDNSResourceRecordSet Response, out byte SecurityStatus, ref int TimeLeft)
		{
			// Keeps the outcome of the CNAME chain check; 42778 means no chain was followed, and
			// only then is SecurityStatus left without the chain's status.
			int Result = 42778;
			SecurityStatus = (byte) (1);
			TElDNSMessage Msg = new TElDNSMessage();
			try
			{
                // Despite its name, this holds the status code of the query and later the code
                // this method returns.
                int LabelCount = 0;
				// DS queries, and queries for the zone named in FTempOwner, use the servers
				// DoDSWorkaround found while FTempServers is set.
				if (FTempServers != null && (InfoType == TSBDNSResourceType.dnsDelegationSigner || SBStrUtils.__Global.SameText(FTempOwner, Criteria)))
					LabelCount = QueryServers(FTempServers, Criteria, InfoType, ref Msg, ref TimeLeft);
				else
					LabelCount = QueryServers(Servers, Criteria, InfoType, ref Msg, ref TimeLeft);

				// A 42752 reply is checked as a proof that the name does not exist. The method
				// still returns 42752, but SecurityStatus now comes from the proof. 42779 from the
				// proof becomes 42755, the same code a timed-out query gives.
				if (LabelCount == 42752 && FUseSecurity)
				{
					int Code = VerifyNonExistenceOfName(Servers, Msg, Criteria, InfoType, ref TimeLeft);
					if (Code == 42779)
						LabelCount = 42755;
					else
						SecurityStatus = __Global.VCodeToStatus(Code);
				}
				if (LabelCount != 0)
					return LabelCount;
				
				if (Msg.Answers.Count > 0)
				{
					// The CNAME walk changes Criteria to the last name of the chain, so the Find
					// below collects the target's records. For example, answers "www CNAME web"
					// and "web A ..." for an A query on www make Criteria "web", and the A record
					// is copied.
					if (InfoType != TSBDNSResourceType.dnsCanonicalName)
						Result = FollowCanonicalNames(Servers, Msg.Answers, ref Criteria, ref TimeLeft);
					// Response is not cleared here, so records are added after anything the caller
					// already put in it.
					int Index = Msg.Answers.Find(Criteria, InfoType, 0);
					if (Index >= 0)
					{
						do
						{
							Response.AddCopy(Msg.Answers[Index]);
							Index =  Msg.Answers.Find(Criteria, InfoType, Index + 1);
						}
						while (Index >= 0);

						if (FUseSecurity)
						{
							int Code = Verify(Servers, Msg.Answers, Criteria, InfoType, ref TimeLeft);
							if (Code == 42779)
								LabelCount = 42755;
							else
							{
	                            // MuxStatus merges the chain's status with the answer's status;
	                            // the merged value is used only when a chain was followed.
	                            SecurityStatus = __Global.VCodeToStatus(Code);
								if (Result != 42778)
									SecurityStatus = __Global.MuxStatus(SecurityStatus, __Global.VCodeToStatus(Result));
							}
						}
						// Here the value is 0, or 42755 if verification ran out of time.
						return LabelCount;
					}
				}
				
				// Reached when the answer section holds nothing of the wanted name and type.
				// Authority records without NS mean no data (42753), which is checked with a
				// proof. Authority records with NS are a referral (42754). An empty authority
				// section gives 42753 with no proof, so SecurityStatus stays 1.
				if (Msg.Authorities.Count > 0)
				{
					int Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNameServer, 0);
					if (Index < 0)
					{
						LabelCount = 42753;
						if (FUseSecurity)
						{
							int Code = VerifyNonExistenceOfData(Servers, Msg, Criteria, InfoType, ref TimeLeft);
							if (Code == 42779)
								LabelCount = 42755;
							else
							{
	                            SecurityStatus = __Global.VCodeToStatus(Code);
							}
						}
						return LabelCount;
					}
					else
					{
						LabelCount = 42754;
					}
				}
				else
				{
					LabelCount = 42753;
				}
				return LabelCount;
			}

			finally
			{
				object TempMsg = Msg;
				SBUtils.__Global.FreeAndNil(ref TempMsg);
				Msg = (TElDNSMessage) TempMsg;
			}
		}
		
		/// <summary>
		/// Collects the name servers of the NS records owned by Criteria. A host becomes
		/// "host=address" for its AAAA record (only with FUseIPv6) and for its A record; a host
		/// with neither is added as a bare host name. It returns true when at least one NS record
		/// was found, even if no address was.
		/// </summary>
		protected internal bool ExtractNameServers(TElDNSResourceRecordSet Results, TElDNSResourceRecordSet Additionals, string Criteria, TElStringList FoundServers)
		{
			bool Result = false;
			if (Results == null)
				return Result;
			// Without a separate additional section, addresses are looked up in the same record
			// set.
			if (Additionals == null)
				Additionals = Results;

			int Index = Results.Find(Criteria, TSBDNSResourceType.dnsNameServer, 0);
			while (Index >= 0)
			{
				bool Found = false;
				Result = true;
				string Hostname = ((TElDNSNameServerRecord)Results[Index]).HostName;
				int i;
				if (FUseIPv6)
				{
					i = Additionals.Find(Hostname, TSBDNSResourceType.dnsIPv6Address, 0);
					if (i >= 0)
					{
                        FoundServers.Add(Hostname + "=" + ((TElDNSIPv6AddressRecord)Additionals[i]).Address);
						Found = true;
					}
				}
				
				i = Additionals.Find(Hostname, TSBDNSResourceType.dnsIPv4Address, 0);
				if (i >= 0)
				{
                    FoundServers.Add(Hostname + "=" + ((TElDNSIPv4AddressRecord)Additionals[i]).Address);
					Found = true;
				}
				
				// QueryServer uses an entry without '=' as the address itself, so an unresolved
				// host name is passed to the client as is.
				if (!Found)
					FoundServers.Add(Hostname);
				
				SBUtils.__Global.ReleaseString(ref Hostname);
				Index = Results.Find(Criteria, TSBDNSResourceType.dnsNameServer, Index + 1);
			}
			if (FoundServers.Count > 0)
				FoundServers.Sort(new NameServersComparer());
			return Result;
		}
		
		/// <summary>
		/// Same as the overload above, but it takes NS records of every owner instead of only those
		/// named Criteria.
		/// </summary>
		protected internal bool ExtractNameServers(TElDNSResourceRecordSet Results, TElDNSResourceRecordSet Additionals, TElStringList FoundServers)
		{
			bool Result = false;
			if (Results == null)
				return Result;
			if (Additionals == null)
				Additionals = Results;

			int Index = Results.FindAny(TSBDNSResourceType.dnsNameServer, 0);
			while (Index >= 0)
			{
				bool Found = false;
				Result = true;
				string Hostname;
				Hostname = ((TElDNSNameServerRecord)Results[Index]).HostName;
				int i;
				if (FUseIPv6)
				{
					i = Additionals.Find(Hostname, TSBDNSResourceType.dnsIPv6Address, 0);
					if (i >= 0)
					{
						FoundServers.Add(Hostname + "=" + ((TElDNSIPv6AddressRecord)Additionals[i]).Address);
						Found = true;
					}
				}
				
				i = Additionals.Find(Hostname, TSBDNSResourceType.dnsIPv4Address, 0);
				if (i >= 0)
				{
					FoundServers.Add(Hostname + "=" + ((TElDNSIPv4AddressRecord)Additionals[i]).Address);
					Found = true;
				}
				
				if (!Found)
					FoundServers.Add(Hostname);
				
				SBUtils.__Global.ReleaseString(ref Hostname);
				Index = Results.FindAny(TSBDNSResourceType.dnsNameServer, Index + 1);
			}
			if (FoundServers.Count > 0)
				FoundServers.Sort(new NameServersComparer());
			return Result;
		}
		
		/// <summary>
		/// Walks the CNAME chain in RRset starting from Criteria and leaves Criteria at the last
		/// name reached. It returns 42778 when Criteria has no CNAME, 42780 for each link when
		/// UseSecurity is off, 42779 when verification runs out of time, and otherwise the worst
		/// link result.
		/// </summary>
		protected internal int FollowCanonicalNames(TElStringList Servers, TElDNSResourceRecordSet RRset, ref string Criteria, ref int TimeLeft)
		{
			int Result = 42778;
			List<string> Seen = new List<string>();
			while (true)
			{
				int Index = RRset.Find(Criteria, TSBDNSResourceType.dnsCanonicalName, 0);
				if (Index < 0)
					break;
				
				if (FUseSecurity)
				{
					// 42779 stops the walk at once, so Criteria still names the link whose check
					// timed out.
					int Code = Verify(Servers, RRset, Criteria, TSBDNSResourceType.dnsCanonicalName, ref TimeLeft);
					if (Code == 42779)
                    {
						Result = 42779;
						break;
					}

					// The first link sets Result. After that, 42782 always wins, 42780 replaces
					// anything but 42782, 42781 replaces only 0, and 0 never replaces anything.
					// For example, links that give 0, 42781 and 42780 leave Result at 0, then
					// 42781, then 42780.
					if (Result == 42778)
						Result = Code;
					else
                    {
						switch (Code)
						{
							case 42780:
                                if (Result != 42782)
                                    Result = 42780;
                                break;
							case 42781:
								if (Result == 0)
									Result = 42781;
								break;
							case 42782:
								Result = 42782;
								break;
						}
					}
				}
				else
					Result = 42780;
				
				// A chain that leads back to an earlier name stops at that name.
				Seen.Add(Criteria);
				// Only the first CNAME record found for a name is followed.
				Criteria = ((TElDNSCanonicalNameRecord)RRset[Index]).Domain;
				bool Repeated = false;
				// For example, a→b→a records a and b, and after b the target a is already in Seen,
				// so the walk stops with Criteria equal to a.
				foreach (string SeenName in Seen)
					if (SBStrUtils.__Global.SameText(SeenName, Criteria))
						Repeated = true;
				if (Repeated)
					break;
			}
			return Result;
		}
		
		/// <summary>
		/// Sends one query to one server entry. It returns 0 for a no-error reply, 42752 for a
		/// server-error reply, 42755 when no time is left, and 42754 for every other reply or
		/// failure. TimeLeft is reduced in the finally block, so time spent is charged even on an
		/// early return or an exception.
		/// </summary>
		protected internal int QueryServer(string Server, string Criteria, TSBDNSResourceType InfoType, ref TElDNSMessage Response, ref int TimeLeft)
		{
			uint StartTime = SBUtils.__Global.GetTickCount();
			try
			{
				if (TimeLeft <= 0)
					return 42755;
				int Result = 42754;
				// "tag=address" splits at the first '='; the tag only goes to OnPrepare, and the
				// client gets the address.
				int Index = SBStrUtils.__Global.StringIndexOf(Server, '=');
				string Tag = "";
				string Address = "";
				if (Index < 0)
				{
					Tag = SBStrUtils.__Global.EmptyString;
					Address = Server;
				}
				else
				{
					Tag = SBStrUtils.__Global.StringSubstring(Server, 0, Index);
					Address = SBStrUtils.__Global.StringSubstring(Server, Index + 1);
				}
				FClient.Address = Address;
				// For example, FQueryTimeout 5000 with TimeLeft 1200 gives the client 1200.
				FClient.Timeout = (int) SBUtils.__Global.Min((long) FQueryTimeout, (long) TimeLeft);
				DoPrepare(Tag, Address, FClient.Port, Criteria, InfoType);
				SBUtils.__Global.ReleaseString(ref Tag);
				SBUtils.__Global.ReleaseString(ref Address);
				
				try
				{
					FClient.Lookup(Criteria, InfoType, ref Response);
					DoResponse(Response);
					
					// Truncated replies, and replies that are neither recursive nor authoritative,
					// keep 42754 so that QueryServers moves on to the next server.
					if (Response.Truncated || (!Response.RecursionAvailable && !Response.Authoritative))
						return Result;
					
					if (Response.ResponseCode == TSBDNSResponseCode.dnsServerError)
						Result = 42752;
					else if (Response.ResponseCode == TSBDNSResponseCode.dnsNoError)
						Result = 0;
				}
				catch (ESecureBlackboxError E)
				{
					DoError(E.ErrorCode, E.Message);
					if (E.ErrorCode == 42832)
						throw ;
				}
				catch (Exception E_o)
				{
					// DefaultExceptionHandler decides whether an error is rethrown; if it is not,
					// OnError gets code 0.
					if (SBUtils.__Global.DefaultExceptionHandler(E_o))
						throw ;
					DoError(0, E_o.Message);
				}

				return Result;
			}
			finally
			{
				TimeLeft = TimeLeft - (int) SBUtils.__Global.TickDiff(StartTime, SBUtils.__Global.GetTickCount());
			}
		}
		
		/// <summary>
		/// Asks each server in the list at most once, always querying the head of the list. A head
		/// that gives 42754 is moved to the end, and any other code ends the loop. For example,
		/// with [A,B,C], if A fails and B answers, the list is left as [B,C,A]. The caller's list
		/// is reordered, so its next query starts with B. An empty list gives 42754.
		/// </summary>
		protected internal int QueryServers(TElStringList Servers, string Criteria, TSBDNSResourceType InfoType, ref TElDNSMessage Response, ref int TimeLeft)
		{
			int Result = 42754;
			for (int i = 0; i < Servers.Count; i++)
			{
				Result = QueryServer(Servers[0], Criteria, InfoType, ref Response, ref TimeLeft);
				if (Result != 42754)
					break;
				
				if (Servers.Count > 1)
				{
					Servers.Add(Servers[0]);
					Servers.RemoveAt(0);
				}
			}
			return Result;
		}
		
		/// <summary>
		/// DNSKEY sets need the chain-of-trust checks in VerifyKeys; other record types only need a
		/// key that signs them.
		/// </summary>
		protected internal int Verify(TElStringList Servers, TElDNSResourceRecordSet RRset, string Criteria, TSBDNSResourceType InfoType, ref int TimeLeft)
		{
			int Result;
			if (InfoType == TSBDNSResourceType.dnsPublicKey)
				Result = VerifyKeys(Servers, RRset, Criteria, ref TimeLeft);
			else
				Result = VerifyRecords(Servers, RRset, Criteria, InfoType, ref TimeLeft);
			return Result;
		}
		
		/// <summary>
		/// Proves a DNSKEY set for Criteria in four stages, each tried only if the ones before it
		/// failed. First, a signature over the set by a key already in the cache. Second, a key in
		/// the set that signed it and that OnKeyValidate accepts. Third, a DS record from the
		/// parent that matches a key that signed the set. Fourth, a signature by a key fetched for
		/// a different signer. Any success caches every key of the set and returns 0; otherwise the
		/// result of the third and fourth stages is returned.
		/// </summary>
		protected internal int VerifyKeys(TElStringList Servers, TElDNSResourceRecordSet RRset, string Criteria, ref int TimeLeft)
		{
            int Index = RRset.FindSignature(Criteria, TSBDNSResourceType.dnsPublicKey, 0);
            // A key set with no signature over it cannot be checked at all and returns 42780.
            if (Index < 0)
                return 42780;
            TElDNSSignatureRecord Signature;
            TElDNSPublicKeyRecord Key;
            int KeyIndex;
            while (Index >= 0)
            {
                Signature = RRset[Index] as TElDNSSignatureRecord;
                KeyIndex = FCache.FindKey(Signature.Signer, Signature.KeyTag, Signature.Algorithm, 0);
                while (KeyIndex >= 0)
                {
                    if (RRset.Verify(Signature, FCache[KeyIndex] as TElDNSPublicKeyRecord) == 0)
                    {
                        AddKeysToCache(RRset, Criteria);
                        return 0;
                    }
                    KeyIndex = FCache.FindKey(Signature.Signer, Signature.KeyTag, Signature.Algorithm, KeyIndex + 1);
                };
                Index = RRset.FindSignature(Criteria, TSBDNSResourceType.dnsPublicKey, Index + 1);
            };
            // Only keys that signed their own set are offered to OnKeyValidate. DoKeyValidate
            // throws when no handler is set, but only once this stage is reached.
            Index = RRset.Find(Criteria, TSBDNSResourceType.dnsPublicKey, 0);
            while (Index >= 0)
            {
                Key = RRset[Index] as TElDNSPublicKeyRecord;
                KeyIndex = RRset.FindSignature(Criteria, TSBDNSResourceType.dnsPublicKey, Key, 0);
                if (KeyIndex >= 0 && DoKeyValidate(Key))
                {
                    while (KeyIndex >= 0)
                    {
                        if (RRset.Verify(RRset[KeyIndex] as TElDNSSignatureRecord, Key) == 0)
                        {
                            Index = RRset.Find(Criteria, TSBDNSResourceType.dnsPublicKey, 0);
                            while (Index >= 0)
                            {
                                FCache.AddCopy(RRset[Index]);
                                Index = RRset.Find(Criteria, TSBDNSResourceType.dnsPublicKey, Index + 1);
                            };
                            return 0;
                        }
                        KeyIndex = RRset.FindSignature(Criteria, TSBDNSResourceType.dnsPublicKey, Key, KeyIndex + 1);
                    };
                }
                Index = RRset.Find(Criteria, TSBDNSResourceType.dnsPublicKey, Index + 1);
            };
            TElDNSResourceRecordSet Response = new TElDNSResourceRecordSet();
            byte SecurityStatus;
            int Result;
            int LookupResult;
            TElDNSDelegationSignerRecord DSRecord;
            int i;
            try
            {
                // The DS stage runs only when the set has a self-signed signature; otherwise
                // Result starts at 42780 for the fourth stage.
                Index = RRset.FindSelfSignedSignature(Criteria, TSBDNSResourceType.dnsPublicKey, 0);
                if (Index < 0)
                    Result = 42780;
                else
                {
                    LookupResult = DoLookup(Servers, Criteria, TSBDNSResourceType.dnsDelegationSigner, Response, out SecurityStatus, ref TimeLeft);
                    if (LookupResult == 42755)
                        return 42779;
                    if (LookupResult == 42753)
                        LookupResult = DoDSWorkaround(Servers, Criteria, Response, out SecurityStatus, ref TimeLeft);
                    if (LookupResult == 42755)
                        return 42779;
                    // The order of the tests matters: 42752 or status 4 gives 42782 before 42754
                    // or status 2 can give 42781. Only a lookup whose status is none of 1, 2 or 4
                    // goes on to match DS records.
                    if (LookupResult == 42752 || SecurityStatus == 4)
                        Result = 42782;
                    else if (LookupResult == 42754 || SecurityStatus == 2)
                        Result = 42781;
                    else if (LookupResult == 42753 && SecurityStatus == 8)
                        Result = 42781;
                    else if (SecurityStatus == 1)
                        Result = 42780;
                    else
                    {
                        // A DS record counts only if the key it names passes DSRecord.Validate and
                        // that same key signed the set; no DS record passing these tests gives
                        // 42782.
                        Index = Response.Find(Criteria, TSBDNSResourceType.dnsDelegationSigner, 0);
                        while (Index >= 0)
                        {
                            DSRecord = Response[Index] as TElDNSDelegationSignerRecord;
                            // Verify if the DS corresponds to any locally obtained key
                            KeyIndex = RRset.FindKey(DSRecord.Name, DSRecord.KeyTag, DSRecord.Algorithm, 0);
                            while (KeyIndex >= 0)
                            {
                                Key = RRset[KeyIndex] as TElDNSPublicKeyRecord;
                                if (DSRecord.Validate(Key) == 0)
                                {
                                    // Now check that it is used to sign the key set 
                                    i = RRset.FindSignature(Criteria, TSBDNSResourceType.dnsPublicKey, Key, 0);
                                    while (i >= 0)
                                    {
                                        Signature = RRset[i] as TElDNSSignatureRecord;
                                        if (RRset.Verify(Signature, Key) == 0)
                                        {
                                            AddKeysToCache(RRset, Criteria);
                                            return 0;
                                        }
                                        i = RRset.FindSignature(Criteria, TSBDNSResourceType.dnsPublicKey, Key, i + 1);
                                    };
                                }
                                KeyIndex = RRset.FindKey(DSRecord.Name, DSRecord.KeyTag, DSRecord.Algorithm, KeyIndex + 1);
                            }
                            Index = Response.Find(Criteria, TSBDNSResourceType.dnsDelegationSigner, Index + 1);
                        };
                        Result = 42782;
                    }
                }
            }
            finally
            {
                object TempSet = Response;
                SBUtils.__Global.FreeAndNil(ref TempSet);
                Response = (TElDNSResourceRecordSet) TempSet;
            }
            // The fourth stage starts with the result of the third stage. A key lookup can make
            // that result worse but never better, and only a verified signature returns 0.
            Response = new TElDNSResourceRecordSet();
            try
            {
                Index = RRset.FindSignatureByUpperLevel(Criteria, TSBDNSResourceType.dnsPublicKey, 0);
                while (Index >= 0)
                {
                    Signature = RRset[Index] as TElDNSSignatureRecord;
                    // Response keeps the keys of the last signer fetched. A new DoLookup runs only
                    // when it holds no key for this signature's signer, so two signatures by one
                    // signer cause one lookup.
                    KeyIndex = Response.Find(Signature.Signer, TSBDNSResourceType.dnsPublicKey, 0);
                    if (Response.Count == 0 || KeyIndex < 0)
                    {
                        Response.Clear();
                        LookupResult = DoLookup(Servers, Signature.Signer, TSBDNSResourceType.dnsPublicKey, Response, out SecurityStatus, ref TimeLeft);
                        if (LookupResult == 42755)
                            return 42779;
                        if (LookupResult == 42752 || SecurityStatus == 4)
                            Result = 42782;
                        else if (LookupResult == 42754 || SecurityStatus == 2)
                        {
                            if (Result != 42782)
                                Result = 42781;
                        }
                        else if (LookupResult == 42753 && SecurityStatus == 8)
                        {
                            if (Result != 42782)
                                Result = 42781;
                        }
                        else if (SecurityStatus == 1 && Result == 0)
                            Result = 42780;
                    }
                    // The fetched keys are tried even when the lookup's status made Result worse.
                    KeyIndex = Response.FindKey(Signature.Signer, Signature.KeyTag, Signature.Algorithm, 0);
                    while (KeyIndex >= 0)
                    {
                        Key = Response[KeyIndex] as TElDNSPublicKeyRecord;
                        if (RRset.Verify(Signature, Key) == 0)
                        {
                            AddKeysToCache(RRset, Criteria);
                            return 0;
                        }
                        KeyIndex = Response.FindKey(Signature.Signer, Signature.KeyTag, Signature.Algorithm, KeyIndex + 1);
                    }
                    Index = RRset.FindSignatureByUpperLevel(Criteria, TSBDNSResourceType.dnsPublicKey, Index + 1);
                };
            }
            finally
            {
                object TempSet = Response;
                SBUtils.__Global.FreeAndNil(ref TempSet);
                Response = (TElDNSResourceRecordSet) TempSet;
            }
            return Result;
        }
        
		/// <summary>
		/// Checks a proof that Criteria exists but has no record of InfoType. It needs a SOA record
		/// in the authority section (42782 without one) and a verified SOA set, then an NSEC proof
		/// or, failing that, an NSEC3 proof. With neither, it gives 42780.
		/// </summary>
		protected internal int VerifyNonExistenceOfData(TElStringList Servers, TElDNSMessage Msg, string Criteria, TSBDNSResourceType InfoType, ref int TimeLeft)
		{
			int Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsStartOfAuthority, 0);
			if (Index < 0)
				return 42782;
			string ZoneName = ((TElDNSStartOfAuthorityRecord)Msg.Authorities[Index]).Name;
			// For a DS query, VerifyRecords may accept an SOA set signed by the zone itself as
			// 42781 instead of fetching that zone's keys.
			if (InfoType == TSBDNSResourceType.dnsDelegationSigner)
				FBypass = true;
			int Result = VerifyRecords(Servers, Msg.Authorities, ZoneName, TSBDNSResourceType.dnsStartOfAuthority, ref TimeLeft);
			// Cleared right away so that later VerifyRecords calls fetch keys as usual.
			FBypass = false;
			if (Result != 0)
				return Result;
			if (!VerifyNonExistenceOfDataUsingNSEC(Servers, Msg, Criteria, ZoneName, InfoType, ref TimeLeft, ref Result))
				if (!VerifyNonExistenceOfDataUsingNSEC3(Servers, Msg, Criteria, ZoneName, InfoType, ref TimeLeft, ref Result))
					Result = 42780;
			
			SBUtils.__Global.ReleaseString(ref ZoneName);
			return Result;
		}
		
		/// <summary>
		/// Returns true as soon as any NSEC record is present, which stops NSEC3 from being tried;
		/// the proof's outcome goes into VResult. It tries two kinds of proof: an NSEC owned by
		/// Criteria itself, or a covering NSEC together with a wildcard NSEC.
		/// </summary>
		protected internal bool VerifyNonExistenceOfDataUsingNSEC(TElStringList Servers, TElDNSMessage Msg, string Criteria, string ZoneName, TSBDNSResourceType InfoType, ref int TimeLeft, ref int VResult)
		{
			bool Result = false;
			int Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNextSecure, 0);
			if (Index < 0)
				return Result;
			
			Result = true;
			
			// When an NSEC owned by Criteria exists, a type bitmap that lists InfoType disproves
			// the claim (42782). A signature whose label count equals the owner's label count
			// finishes the proof with VResult 0. Otherwise the wildcard checks below still run.
			Index = Msg.Authorities.Find(Criteria, TSBDNSResourceType.dnsNextSecure, 0);
			int SignIndex;
			if (Index >= 0)
			{
				VResult = VerifyRecords(Servers, Msg.Authorities, Criteria, TSBDNSResourceType.dnsNextSecure, ref TimeLeft);
				if (VResult != 0)
					return Result;
				
				if (((TElDNSNextSecureRecord)Msg.Authorities[Index]).get_ResourceByType(InfoType))
				{
					VResult = 42782;
					return Result;
				}
				
				SignIndex = Msg.Authorities.FindSignature(Criteria, TSBDNSResourceType.dnsNextSecure, 0);
                int SigLabels = SBDNSSECUtils.__Global.LabelCount(((TElDNSNextSecureRecord)Msg.Authorities[Index]).Name);
                if (SigLabels == ((TElDNSSignatureRecord)Msg.Authorities[SignIndex]).Labels && SigLabels >= 0)
				{
					return Result;
				}
			}
			
			bool WildcardDenial = false;
			bool MaxOwnerDenial = false;
			Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNextSecure, 0);
			while (Index >= 0)
			{

				// A covering NSEC has an owner that sorts before Criteria and a next name that
				// sorts after it, or a next name equal to the zone name. For example, NSEC
				// "a.zone" with next "d.zone" covers "c.zone".
				if (!WildcardDenial && SBDNSSECUtils.__Global.CompareDomainNames(Msg.Authorities[Index].Name, Criteria) < 0)
				{
					if (SBStrUtils.__Global.SameText(((TElDNSNextSecureRecord)Msg.Authorities[Index]).NextDomainName, ZoneName) || SBDNSSECUtils.__Global.CompareDomainNames(Criteria, ((TElDNSNextSecureRecord)Msg.Authorities[Index]).NextDomainName) < 0)
					{
						VResult = VerifyRecords(Servers, Msg.Authorities, Msg.Authorities[Index].Name, TSBDNSResourceType.dnsNextSecure, ref TimeLeft);
						if (VResult != 0)
							return Result;
						
						WildcardDenial = true;
					}
				}
				if (!MaxOwnerDenial)
				{
					string SBNameCopy = Msg.Authorities[Index].Name;
					// Any NSEC whose owner starts with '*' counts as the wildcard record; its
					// bitmap must not list InfoType.
					if ((SBNameCopy != null ? SBNameCopy.Length : 0) > 0 && Msg.Authorities[Index].Name[0] == '*')
					{

						VResult = VerifyRecords(Servers, Msg.Authorities, Msg.Authorities[Index].Name, TSBDNSResourceType.dnsNextSecure, ref TimeLeft);
						if (VResult != 0)
							return Result;

						MaxOwnerDenial = true;
						if (((TElDNSNextSecureRecord)Msg.Authorities[Index]).get_ResourceByType(InfoType))
						{
							VResult = 42782;
							return Result;
						}
					}
				}
				Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNextSecure, Index + 1);
			}
			// Unless both the covering NSEC and the wildcard NSEC were verified, the result is
			// marked 42782.
			if (!(WildcardDenial && MaxOwnerDenial))
				VResult = 42782;
			return Result;
		}
		
		/// <summary>
		/// NSEC3 form of the no-data proof; it looks only at NSEC3 records whose Algorithm equals
		/// 1. The first such record gives the salt and iteration count for all hashing. It returns
		/// false, leaving VResult untouched, when no such record exists.
		/// </summary>
		protected internal bool VerifyNonExistenceOfDataUsingNSEC3(TElStringList Servers, TElDNSMessage Msg, string Criteria, string ZoneName, TSBDNSResourceType InfoType, ref int TimeLeft, ref int VResult)
		{
			string ZoneCopyNextOwner = null;
			string WildcardDenialString = null;
			bool Result = false;
			int Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNextSecure3, 0);
			while (Index >= 0 && !(((TElDNSNextSecure3Record)Msg.Authorities[Index]).Algorithm == 1))
				Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNextSecure3, Index + 1);
			if (Index < 0)
				return Result;

			Result = true;
			TElNSEC3Hash Hasher = new TElNSEC3Hash(ZoneName, ZoneName, ((TElDNSNextSecure3Record)Msg.Authorities[Index]).Salt, ((TElDNSNextSecure3Record)Msg.Authorities[Index]).Iterations);
			try
			{
				// When an NSEC3 record's owner is the hash of Criteria, that record alone decides:
				// after it is verified, a bitmap that lists InfoType or CNAME gives 42782.
				Index = Msg.Authorities.Find(__Global.NSEC3HashToDomainName(__Global.HashNSEC3ToBuffer(Criteria, Hasher.Salt, Hasher.Iterations), ZoneName, true), TSBDNSResourceType.dnsNextSecure3, 0);
				int OptOutIndex, ZoneCopyIndex;
				if (Index >= 0)
				{
					VResult = VerifyRecords(Servers, Msg.Authorities, Msg.Authorities[Index].Name, TSBDNSResourceType.dnsNextSecure3, ref TimeLeft);
					if (VResult != 0)
						return Result;
					
					if (((TElDNSNextSecure3Record)Msg.Authorities[Index]).get_ResourceByType(InfoType) || ((TElDNSNextSecure3Record)Msg.Authorities[Index]).get_ResourceByType(TSBDNSResourceType.dnsCanonicalName))
						VResult = 42782;
				}
				else
				{

					// Otherwise FindClosestEncloser supplies a name and two record indexes; both
					// indexed records must verify before the type-specific checks.
					if (!__Global.FindClosestEncloser(Msg.Authorities, Hasher, Criteria, out ZoneCopyNextOwner, out Index, out OptOutIndex))
					{
						VResult = 42782;
						return Result;
					}
					
					VResult = VerifyRecords(Servers, Msg.Authorities, ((TElDNSNextSecure3Record)Msg.Authorities[Index]).Name, TSBDNSResourceType.dnsNextSecure3, ref TimeLeft);
					if (VResult != 0)
						return Result;
					
					VResult = VerifyRecords(Servers, Msg.Authorities, ((TElDNSNextSecure3Record)Msg.Authorities[OptOutIndex]).Name, TSBDNSResourceType.dnsNextSecure3, ref TimeLeft);
					if (VResult != 0)
						return Result;
					
					// For a DS query, the record at the second index must have its OptOut flag
					// set, or the result is 42782.
					if (InfoType == TSBDNSResourceType.dnsDelegationSigner)
					{
						if (!((TElDNSNextSecure3Record)Msg.Authorities[OptOutIndex]).OptOut)
							VResult = 42782;
					}
					else
					{

						// For other types, an NSEC3 record owned by the hash of "*" or "*.<name>"
						// must exist with Algorithm 1, must verify, and must not list InfoType or
						// CNAME.
						if ((ZoneCopyNextOwner != null ? ZoneCopyNextOwner.Length : 0) == 0)
							WildcardDenialString = "*";
						else
							WildcardDenialString = "*." + ZoneCopyNextOwner;
						
						WildcardDenialString = __Global.NSEC3HashToDomainName(__Global.HashNSEC3ToBuffer(WildcardDenialString, Hasher.Salt, Hasher.Iterations), ZoneName, true);
						ZoneCopyIndex = Msg.Authorities.Find(WildcardDenialString, TSBDNSResourceType.dnsNextSecure3, 0);
						while (ZoneCopyIndex >= 0 && !(((TElDNSNextSecure3Record)Msg.Authorities[ZoneCopyIndex]).Algorithm == 1))
							ZoneCopyIndex = Msg.Authorities.Find(WildcardDenialString, TSBDNSResourceType.dnsNextSecure3, ZoneCopyIndex + 1);
						if (ZoneCopyIndex < 0)
						{
							VResult = 42782;
							return Result;
						}
						
						VResult = VerifyRecords(Servers, Msg.Authorities, WildcardDenialString, TSBDNSResourceType.dnsNextSecure3, ref TimeLeft);
						if (VResult != 0)
							return Result;
						
						if (((TElDNSNextSecure3Record)Msg.Authorities[ZoneCopyIndex]).get_ResourceByType(InfoType) || ((TElDNSNextSecure3Record)Msg.Authorities[ZoneCopyIndex]).get_ResourceByType(TSBDNSResourceType.dnsCanonicalName))
							VResult = 42782;
					}
				}
			}
			finally
			{
				// Runs on every early return as well, so the hasher is always freed.
				object TempHasher = Hasher;
				SBUtils.__Global.FreeAndNil(ref TempHasher);
				Hasher = (TElNSEC3Hash) TempHasher;
				SBUtils.__Global.ReleaseString(ref WildcardDenialString);
				SBUtils.__Global.ReleaseString(ref ZoneCopyNextOwner);
			}
			return Result;
		}
		
		/// <summary>
		/// Checks a proof that Criteria does not exist at all. The authority section must hold a
		/// SOA record, and the SOA set must verify. Then either the NSEC records or the Algorithm 1
		/// NSEC3 records must cover both the name and the wildcard that could have matched it.
		/// Missing records give 42782, and having neither kind gives 42780.
		/// </summary>
		protected internal int VerifyNonExistenceOfName(TElStringList Servers, TElDNSMessage Msg, string Criteria, TSBDNSResourceType InfoType, ref int TimeLeft)
		{
			string ZoneCopyZone = null;
            string CloserCopyWildcardString = null;
            int Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsStartOfAuthority, 0);
			if (Index < 0)
				return 42782;

			string ZoneName = ((TElDNSStartOfAuthorityRecord)Msg.Authorities[Index]).Name;
			int Result = VerifyRecords(Servers, Msg.Authorities, ZoneName, TSBDNSResourceType.dnsStartOfAuthority, ref TimeLeft);
			if (Result != 0)
				return Result;
			
			Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNextSecure, 0);
			int LabelCount;
			if (Index >= 0)
			{
				// FindCoveringNSEC picks the first NSEC whose interval contains Criteria.
				Index = FindCoveringNSEC(Msg.Authorities, Criteria, ZoneName);
				if (Index < 0)
				{
					Result = 42782;
					return Result;
				}
				
				Result = VerifyRecords(Servers, Msg.Authorities, Msg.Authorities[Index].Name, TSBDNSResourceType.dnsNextSecure, ref TimeLeft);
				if (Result != 0)
					return Result;
				
				// The wildcard is built one label up: one label gives "*", and with LabelCount
				// returning 3, "*." is joined to 2 labels extracted from Criteria. The variable
				// then holds a record index, not a count.
				LabelCount = SBDNSSECUtils.__Global.LabelCount(Criteria);
				if (LabelCount == 1)
					LabelCount = FindCoveringNSEC(Msg.Authorities, "*", ZoneName);
				else
					LabelCount = FindCoveringNSEC(Msg.Authorities, "*." + SBDNSSECUtils.__Global.ExtractLabels(Criteria, LabelCount - 1), ZoneName);
				if (LabelCount < 0)
				{
					Result = 42782;
					return Result;
				}
				
				// When one NSEC covers both the name and the wildcard, it is already verified and
				// is not checked twice.
				if (LabelCount != Index)
					Result = VerifyRecords(Servers, Msg.Authorities, Msg.Authorities[LabelCount].Name, TSBDNSResourceType.dnsNextSecure, ref TimeLeft);
				return Result;
			}
			
			Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNextSecure3, 0);
			while (Index >= 0 && !(((TElDNSNextSecure3Record)Msg.Authorities[Index]).Algorithm == 1))
				Index = Msg.Authorities.FindAny(TSBDNSResourceType.dnsNextSecure3, Index + 1);
			if (Index >= 0)
			{
				TElNSEC3Hash Hasher = new TElNSEC3Hash(ZoneName, ZoneName, ((TElDNSNextSecure3Record)Msg.Authorities[Index]).Salt, ((TElDNSNextSecure3Record)Msg.Authorities[Index]).Iterations);
				try
				{
					// FindClosestEncloser fills ZoneCopyZone with a name and gives two record
					// indexes; LabelCount again holds an index here.
					if (!__Global.FindClosestEncloser(Msg.Authorities, Hasher, Criteria, out ZoneCopyZone, out Index, out LabelCount))
					{
						Result = 42782;
						return Result;
					}
					
					// A closest-encloser record whose indexer at 39 returns true fails the proof.
					if (((TElDNSNextSecure3Record)Msg.Authorities[Index])[39])
					{
						Result = 42782;
						return Result;
					}
					
					// A closest-encloser record whose bitmap has NS but not SOA also fails the
					// proof.
					if (((TElDNSNextSecure3Record)Msg.Authorities[Index]).get_ResourceByType(TSBDNSResourceType.dnsNameServer) && !((TElDNSNextSecure3Record)Msg.Authorities[Index]).get_ResourceByType(TSBDNSResourceType.dnsStartOfAuthority))
					{
						Result = 42782;
						return Result;
					}
					
					Result = VerifyRecords(Servers, Msg.Authorities, Msg.Authorities[Index].Name, TSBDNSResourceType.dnsNextSecure3, ref TimeLeft);
					if (Result != 0)
						return Result;
					
					Result = VerifyRecords(Servers, Msg.Authorities, Msg.Authorities[LabelCount].Name, TSBDNSResourceType.dnsNextSecure3, ref TimeLeft);
					if (Result != 0)
						return Result;
					
					// The wildcard under the closest encloser's name must be covered by an NSEC3
					// record found through the same hasher.
					if ((ZoneCopyZone != null ? ZoneCopyZone.Length : 0) == 0)
						CloserCopyWildcardString = "*";
					else
						CloserCopyWildcardString = "*." + ZoneCopyZone;
					
					LabelCount = __Global.FindCoveringNSEC3(Msg.Authorities, CloserCopyWildcardString, Hasher);
					if (LabelCount < 0)
					{
						Result = 42782;
						return Result;
					}
					
					Result = VerifyRecords(Servers, Msg.Authorities, Msg.Authorities[LabelCount].Name, TSBDNSResourceType.dnsNextSecure3, ref TimeLeft);
				}
				finally
				{
					object TempHasher = Hasher;
					SBUtils.__Global.FreeAndNil(ref TempHasher);
					Hasher = (TElNSEC3Hash) TempHasher;
					SBUtils.__Global.ReleaseString(ref ZoneName);
					SBUtils.__Global.ReleaseString(ref ZoneCopyZone);
					SBUtils.__Global.ReleaseString(ref CloserCopyWildcardString);
				}
			}
			else
				return 42780;
			
			return Result;
		}
		
		/// <summary>
		/// Finds a key that verifies a signature over the records of Criteria and InfoType. For
		/// each signature that passes Validate, it tries cached keys, then OnKeyNeeded, then keys
		/// fetched once through DoLookup. A cached or event key gives 0 at once; a fetched key
		/// gives 0 only when its lookup status was 8. With no signature the result is 42780.
		/// </summary>
		protected internal int VerifyRecords(TElStringList Servers, TElDNSResourceRecordSet RRset, string Criteria, TSBDNSResourceType InfoType, ref int TimeLeft)
		{
			byte SecurityStatus = 0;
			TElDNSResourceRecordSet Response = null;
			try
			{
				int Result = 42780;
                int Index = RRset.FindSignature(Criteria, InfoType, 0);
                if (Index < 0)
                    return Result;
                TElDNSSignatureRecord Signature;
                int Code, KeyIndex;
                TElDNSPublicKeyRecord Key;
                do
                {
                    Signature = RRset[Index] as TElDNSSignatureRecord;
                    // Signatures failing Validate are skipped. They change Result from 42780 to
                    // 42782 unless their code is 42771 or 42772.
                    Code = Signature.Validate();
                    if (Code == 0)
                    {
                        KeyIndex = FCache.FindKey(Signature.Signer, Signature.KeyTag, Signature.Algorithm, 0);
                        while (KeyIndex >= 0)
                        {
                            Key = FCache[KeyIndex] as TElDNSPublicKeyRecord;
                            if (RRset.Verify(Signature, Key) == 0)
                            {
                                return 0;
                            }
                            KeyIndex = FCache.FindKey(Signature.Signer, Signature.KeyTag, Signature.Algorithm, KeyIndex + 1);
                        };
                        // 0 or 42779 from the event ends the method. Any other code falls through
                        // to fetching keys.
                        Code = VerifyWithEvent(RRset, Signature, ref TimeLeft);
                        if (Code == 0 || Code == 42779)
                            return Code;
                        // Keys are fetched at most once per call, for the first signer that
                        // reaches this point. Later signatures reuse that set, filtered by their
                        // own signer.
                        if (Response == null)
                        {
                            // With FBypass set, a SOA set signed under its own name gets 42781
                            // without a lookup. continue goes on to the next signature through the
                            // loop condition.
                            if (InfoType == TSBDNSResourceType.dnsStartOfAuthority && FBypass && SBStrUtils.__Global.SameText(Criteria, Signature.Signer))
                            {
                                Result = 42781;
                                Index = RRset.FindSignature(Criteria, InfoType, Index + 1);
                                continue;
                            }
                            Response = new TElDNSResourceRecordSet();
                            // This nested DNSKEY lookup goes back through Verify to VerifyKeys,
                            // which is how validation climbs to parent zones.
                            Code = DoLookup(Servers, Signature.Signer, TSBDNSResourceType.dnsPublicKey, Response, out SecurityStatus, ref TimeLeft);
                            if (Code == 42755)
                                return 42779;
                            if (Code == 42754)
                                return 42781;
                            if (Code != 0)
                                return 42782;
                            if (SecurityStatus == 4)
                                return 42782;
                        };
                        KeyIndex = Response.FindKey(Signature.Signer, Signature.KeyTag, Signature.Algorithm, 0);
                        while (KeyIndex >= 0)
                        {
                            Key = Response[KeyIndex] as TElDNSPublicKeyRecord;
                            Code = RRset.Verify(Signature, Key);
                            if (Code == 0)
                            {
                                if (SecurityStatus == 8)
                                    return 0;
                                if (SecurityStatus == 2 && Result == 42781)
                                    Result = 42781;
                            }
                            else
                                Result = 42782;
                            KeyIndex = Response.FindKey(Signature.Signer, Signature.KeyTag, Signature.Algorithm, KeyIndex + 1);
                        };
                    }
                    else if (Result == 42780 && Code != 42771 && Code != 42772)
                        Result = 42782;
                    Index = RRset.FindSignature(Criteria, InfoType, Index + 1);
                }
                while (Index >= 0);
                return Result;
            }
            finally
            {
                object TempSet = Response;
                SBUtils.__Global.FreeAndNil(ref TempSet);
                Response = (TElDNSResourceRecordSet) TempSet;
            }
        }
        
		/// <summary>
		/// Keeps asking OnKeyNeeded for a key until a key verifies the signature (0) or the handler
		/// gives none or throws a swallowed exception (42774). Each round's time is charged to
		/// TimeLeft. A failed round that uses up the time returns 42779, so a handler that keeps
		/// supplying failing keys is asked again until then.
		/// </summary>
		protected internal int VerifyWithEvent(TElDNSResourceRecordSet RRset, TElDNSSignatureRecord Signature, ref int TimeLeft)
        {
            int result = 42774;
            while (true)
            {
                uint StartTime = SBUtils.__Global.GetTickCount();
                try
                {
                    TElDNSPublicKeyRecord Key = null;
                    bool ReleaseKey = false;
                    try
                    {
                        DoKeyNeeded(Signature, ref Key, ref ReleaseKey);
                    }
                    catch (Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                        break;
                    }
                    if (Key == null)
                        break;
                    int Code = RRset.Verify(Signature, Key);
                    // ReleaseKey set by the handler means the key was made for this call, so it is
                    // freed right after use.
                    if (ReleaseKey)
                    {
                        object TempKey = Key;
                        SBUtils.__Global.FreeAndNil(ref TempKey);
                        Key = (TElDNSPublicKeyRecord) TempKey;
                    }
                    if (Code == 0)
                    {
                        result = 0;
                        break;
                    }
                }
                finally
                {
                    TimeLeft = TimeLeft - (int)SBUtils.__Global.TickDiff(StartTime, SBUtils.__Global.GetTickCount());
                }

                if (TimeLeft <= 0)
                {
                    result = 42779;
                    return result;
                }
            }
            return result;
        }
		
		protected internal void  SetServers(TElStringList Value)
		{
			// Copies the entries, so the caller keeps ownership of the list it passed.
			FServers.Assign(Value);
		}
		
		/// <summary>
		/// FClient and FCache are not created here; only Lookup creates them.
		/// </summary>
		public  TElDNSResolver()
		{
			FBypass = false;
			FPort = 53;
			FServers = new TElStringList();
			FQueryTimeout = 5000;
			FTotalTimeout = 30000;
			FTempServers = null;
			FUseSecurity = true;
			FUseIPv6 = false;
		}
		
		public override void  Destroy()
		{
			// Only FServers is owned across calls; the client and cache are already freed at the
			// end of each Lookup.
			object TempServers = (object) FServers;
			SBUtils.__Global.FreeAndNil(ref TempServers);
			FServers = (TElStringList) TempServers;
			base.Destroy();
		}
		
		/// <summary>
		/// Copies settings only; event handlers and per-lookup state stay as they are.
		/// </summary>
		public virtual void  Assign(TElDNSResolver Source)
        {
            FPort = Source.FPort;
            FServers.Assign(Source.FServers);
            FQueryTimeout = Source.FQueryTimeout;
            FTotalTimeout = Source.FTotalTimeout;
            FUseIPv6 = Source.UseIPv6;
            FUseSecurity = Source.FUseSecurity;
        } 
		
		/// <summary>
		/// Returns 0 with the records added to FoundInfo, or a status code; SecurityStatus stays 1
		/// unless DoLookup sets it. The cache and client are new for every call, and both are freed
		/// even when an exception leaves DoLookup.
		/// </summary>
		public int Lookup(string Criteria, TSBDNSResourceType InfoType, TElDNSResourceRecordSet FoundInfo, out byte SecurityStatus)
		{
			SecurityStatus = (byte) (1);
			FCache = new TElDNSCache();
			FClient = new TElDNSClient();
			TElStringList NameServers;
			int Timeout, Result;
			try
			{
				FClient.Port = FPort;
				FClient.UseIPv6 = FUseIPv6;
				// Recursion is always requested, because QueryServer rejects replies that are
				// neither recursive nor authoritative.
				FClient.UseRecursion = true;
				FClient.UseSecurity = FUseSecurity;
				FClient.OnSending += new TSBDNSClientSendingEvent(ClientSendingHandler);
				NameServers = new TElStringList();
				try
				{
					if (FServers.Count == 0)
					{
						// A failure to read the system servers is ignored; the empty list then
						// gives 42754 below.
						try
						{
							__Global.GetSystemNameServers(NameServers, FUseIPv6);
						}
						catch (Exception)
						{
						}
					}
					else
					{
						// A copy is used because QueryServers reorders the list it is given.
						NameServers.Assign(FServers);
					}
					
					// For example, TotalTimeout 0 gives int.MaxValue as the budget.
					if (FTotalTimeout > 0)
						Timeout = FTotalTimeout;
					else
						Timeout = int.MaxValue;
					
					if (NameServers.Count == 0)
                    {
						Result = 42754;
						return Result;
					}

					Result = DoLookup(NameServers, Criteria, InfoType, FoundInfo, out SecurityStatus, ref Timeout);
				}

				finally
				{
					object TempNameServers = (object) NameServers;
					SBUtils.__Global.FreeAndNil(ref TempNameServers);
					NameServers = (TElStringList) TempNameServers;
				}
			}
			finally
			{
				object TempClient = (object) FClient;
				// The client is deactivated before it is freed; the cache is cleared before it is
				// freed.
				FClient.Deactivate();
				SBUtils.__Global.FreeAndNil(ref TempClient);
				FClient = (TElDNSClient) TempClient;
				FCache.Clear();
				object TempCache = (object) FCache;
				SBUtils.__Global.FreeAndNil(ref TempCache);
				FCache = (TElDNSCache) TempCache;
			}
			return Result;
		}
		
		/// <summary>
		/// <para>[Cross-Platform] Use Port to specify IP port which is used by name servers.</para>
		/// </summary>
		/// <remarks>
		/// <para>Servers list is initialized with system default name servers at startup,
		/// so if there is no need in using different port, then there is no need to change this property.</para>
		/// <para> By default set to port 53 (default DNS port).</para>
		/// </remarks>
		[System.ComponentModel.DefaultValue(53)]
		[System.ComponentModel.DescriptionAttribute(@"Specifies IP port which is used by name servers.")]
		public ushort Port
		{
			get
			{
				return FPort;
			}
			
			// Copied into the client only when Lookup starts; a change during a lookup has no
			// effect on it.
			set
			{
				FPort = value;
			}
		}
		
		/// <summary>
		/// <para>[Cross-Platform] Use Servers to specify addresses or addresses along with hostnames of name servers to query.</para>
		/// </summary>
		/// <remarks>
		/// <para>If the list is empty,  system default name servers are used.</para>
		/// </remarks>
		[System.ComponentModel.DescriptionAttribute(@"Addresses of name servers to query. If the list is empty, system default name servers are used.")]
		public TElStringList Servers
		{
			// Returns the live list, so editing it changes later lookups; the setter copies the
			// entries instead.
			get
			{
				return FServers;
			}
            set
            {
                SetServers(value);
            }
		}
		
		/// <summary>
		/// <para>[Cross-Platform] Use QueryTimeout to specify timeout interval for each DNS query.</para>
		/// </summary>
		/// <remarks><para>Also see the TotalTimeout property.</para></remarks>
		[System.ComponentModel.DefaultValue(5000)]
		[System.ComponentModel.DescriptionAttribute(@"Specifies timeout interval for each DNS query.")]
		public int QueryTimeout
		{
			get
			{
				return FQueryTimeout;
			}
			
			// Only caps each query; the budget shared by all queries comes from TotalTimeout.
			set
			{
				FQueryTimeout = value;
			}
		}
		
		/// <summary>
		/// <para>[Cross-Platform] Use TotalTimeout to specify timeout interval for complete resolving process.</para>
		/// </summary>
		/// <remarks>
		/// <para>Complete resolving process consists of several queries and security status verifications.</para>
		/// <para> Also see the QueryTimeout property.</para>
		/// </remarks>
		[System.ComponentModel.DefaultValue(30000)]
		[System.ComponentModel.DescriptionAttribute(@"Specifies timeout interval for complete resolving process.")]
		public int TotalTimeout
		{
			get
			{
				return FTotalTimeout;
			}
			
			// The value is read once when Lookup starts and becomes the shared TimeLeft budget.
			set
			{
				FTotalTimeout = value;
			}
		}
		
		/// <summary>
		/// <para>[Cross-Platform] Use UseIPv6 to specify whether IPv6 protocol should be used.</para>
		/// </summary>
		/// <remarks><para> When UseIPv6 is TRUE, AAAA query records are used in addition to A query records and NS records 
		/// IP address may be IPv4 either IPv6.</para>
		/// <para> By default set to false.</para></remarks>
		[System.ComponentModel.Description("Specifies whether IPv6 protocol should be used.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool UseIPv6
		{
			get
			{
				return FUseIPv6;
			}
			
			set
			{
				FUseIPv6 = value;
			}
		}
		
		/// <summary>
		/// <para>[Cross-Platform] Use UseSecurity to specify if signed responses should be requested.</para>
		/// </summary>
		/// <remarks><para> Note that there is no way 
		/// to request unsigned responses with TElDNSResolver.</para>
		/// <para> Also note that by default set to TRUE in contrast to TElDNSClient.UseSecurity.</para></remarks>
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Description("Specifies if signed responses should be requested.")]
		public bool UseSecurity
		{
			get
			{
				return FUseSecurity;
			}
			
			set
			{
				FUseSecurity = value;
			}
		}


		/// <summary>
		/// <para>[Ansi] Use the OnError event to perform custom actions on errors occured during domain name resolving.</para>
		/// </summary>
		/// <remarks><para>Also see the OnPrepare, OnRequest, OnResponse and OnKeyNeeded events.</para></remarks>
		public virtual event TSBDNSResolverErrorEvent OnError
		{
		    add
		    {
		        FOnError = (TSBDNSResolverErrorEvent) System.Delegate.Combine(FOnError, value);
		    }
		
		    remove
		    {
		        FOnError = (TSBDNSResolverErrorEvent) System.Delegate.Remove(FOnError, value);
		    }
		}
		
		/// <summary>
		/// <para>Use the OnKeyNeeded event to specify a key used for DNSSEC response verification.</para>
		/// </summary>
		/// <remarks><para>The TElDNSResolver class verifies a signed answer obtaining from a name server using the TElDNSClient
		/// component.</para>
		/// <para>The Signature parameter of the OnDNSKeyNeeded handler  specifies a record containing a DNSSEC signature.</para>
		/// <para>The Key parameter is used by the event handler to 
		/// pass the key needed to validate the DNSSEC response. If you
		/// assign the Key parameter to nil,  the TElDNSClient 
		/// component will implicitly request the appropriate key by querying the
		/// name servers.</para>
		/// <para>Since the return may have been created specially for this purpose 
		/// by the event handler or it may be an internal structure of the DNS
		/// cache, the ReleaseKey parameter defines whether it is necessary
		/// to release it after the signature is verified or not. Use
		/// the ReleaseKey parameter to tell the TElDNSClient component if the 
		/// key supplied is an internal cache structure
		/// (ReleaseKey must be false) or if it has been created
		/// specially for this purpose (ReleaseKey must be true).</para>
		/// <para>Also see the OnKeyValidate, OnError, OnPrepare, OnRequest and OnResponse events.</para></remarks>
		public virtual event TSBDNSKeyNeededEvent OnKeyNeeded
		{
		    add
		    {
		        FOnKeyNeeded = (TSBDNSKeyNeededEvent) System.Delegate.Combine(FOnKeyNeeded, value);
		    }
		
		    remove
		    {
		        FOnKeyNeeded = (TSBDNSKeyNeededEvent) System.Delegate.Remove(FOnKeyNeeded, value);
		    }
		}
		
		/// <summary>
		/// <para>Use the OnKeyValidate event to specify a key used for DNSSEC response or key verification.</para>
		/// </summary>
		/// <remarks>
		/// <para>Information about using this event when performing key verification against a DS mechanism is incomplete.  
		/// It is necessary to pass either a TXT record as a member of the authority set or some other means are necessary for verifying whether the key is in
		/// authoritative set and/or using that key also to sign the authoritative keyset.</para>
		/// <para>Also see the OnKeyNeeded, OnError, OnPrepare, OnRequest and OnResponse events.</para></remarks>
		public virtual event TSBDNSKeyValidateEvent OnKeyValidate
		{
		    // A handler must be assigned before any lookup that reaches VerifyKeys' second stage,
		    // or that lookup throws.
		    add
		    {
		        FOnKeyValidate = (TSBDNSKeyValidateEvent) System.Delegate.Combine(FOnKeyValidate, value);
		    }
		
		    remove
		    {
		        FOnKeyValidate = (TSBDNSKeyValidateEvent) System.Delegate.Remove(FOnKeyValidate, value);
		    }
		}
		
		/// <summary>
		/// <para>Use OnPrepare event to inspect a query before request is sent.</para>
		/// </summary>
		/// <remarks>
		/// <para>Also see the OnError, OnRequest,  OnResponse and OnKeyNeeded events.</para></remarks>
		public virtual event TSBDNSResolverPrepareEvent OnPrepare
		{
		    add
		    {
		        FOnPrepare = (TSBDNSResolverPrepareEvent) System.Delegate.Combine(FOnPrepare, value);
		    }
		
		    remove
		    {
		        FOnPrepare = (TSBDNSResolverPrepareEvent) System.Delegate.Remove(FOnPrepare, value);
		    }
		}
		
		/// <summary>
		/// <para>Use the OnRequest event to perform some extra security checks or to forward a copy of a request to another entity.</para>
		/// </summary>
		/// <remarks><para>Also see the OnError, OnPrepare, OnResponse and OnKeyNeeded events.</para></remarks>
		public virtual event TSBDNSResolverRequestEvent OnRequest
		{
		    add
		    {
		        FOnRequest = (TSBDNSResolverRequestEvent) System.Delegate.Combine(FOnRequest, value);
		    }
		
		    remove
		    {
		        FOnRequest = (TSBDNSResolverRequestEvent) System.Delegate.Remove(FOnRequest, value);
		    }
		}
		
		/// <summary>
		/// <para>Use the OnResponse event to perform some extra security checks or to forward a copy of a response to another entity.</para>
		/// </summary>
		/// <remarks><para>Also see the OnError, OnPrepare, OnRequest and OnKeyNeeded events.</para></remarks>
		public virtual event TSBDNSResolverResponseEvent OnResponse
		{
		    add
		    {
		        FOnResponse = (TSBDNSResolverResponseEvent) System.Delegate.Combine(FOnResponse, value);
		    }
		
		    remove
		    {
		        FOnResponse = (TSBDNSResolverResponseEvent) System.Delegate.Remove(FOnResponse, value);
		    }
		}

		/// <summary>
		/// Returns the one shared MetaClass object, not a new one per resolver.
		/// </summary>
		public virtual TElDNSResolver.MetaClass GetMetaClass()
		{
			return TElDNSResolver.MetaClass.fInstance;
		}

		#region Class MetaClass

		public class MetaClass
		{
			public  MetaClass()
			{
			}


			/// <summary>
			/// Created once in the static constructor and shared by all callers.
			/// </summary>
			internal static readonly TElDNSResolver.MetaClass fInstance;

			public static TElDNSResolver.MetaClass Instance
			{
				get
				{
					return TElDNSResolver.MetaClass.fInstance;
				}
			}

			public virtual System.Type ActualType
			{
			    get
			    {
			        return typeof(TElDNSResolver);
			    }
			}

			/// <summary>
			/// Builds a resolver with default settings and no servers.
			/// </summary>
			public virtual object @new()
			{
				return new TElDNSResolver();
			}

			static MetaClass()
			{
				fInstance = new TElDNSResolver.MetaClass();
			}
		}
		#endregion


		/// <summary>
		/// Caches every DNSKEY owned by Criteria, not only the key that verified, so later checks
		/// find any of them by signer, tag and algorithm.
		/// </summary>
		private void AddKeysToCache(TElDNSResourceRecordSet RRset, string Criteria)
        {
            int Index = RRset.Find(Criteria, TSBDNSResourceType.dnsPublicKey, 0);
            while (Index >= 0)
            {
                FCache.AddCopy(RRset[Index]);
                Index = RRset.Find(Criteria, TSBDNSResourceType.dnsPublicKey, Index + 1);
            }
        }

        /// <summary>
        /// Returns the index of the first NSEC whose owner sorts before Name and whose next name
        /// sorts after Name or equals the zone name. It returns a negative index when there is
        /// none.
        /// </summary>
        private int FindCoveringNSEC(TElDNSResourceRecordSet RRset, string Name, string ZoneName)
        {
            int Index = RRset.FindAny(TSBDNSResourceType.dnsNextSecure, 0);
            while (Index >= 0)
            {
                TElDNSNextSecureRecord Sec = RRset[Index] as TElDNSNextSecureRecord;

                if (SBDNSSECUtils.__Global.CompareDomainNames(Sec.Name, Name) < 0)
                {
                    if (SBStrUtils.__Global.SameText(Sec.NextDomainName, ZoneName) || SBDNSSECUtils.__Global.CompareDomainNames(Name, Sec.NextDomainName) < 0)
                    {
                        return Index;
                    }
                }
                Index = RRset.FindAny(TSBDNSResourceType.dnsNextSecure, Index + 1);
            }

            return Index;
        }
	}
}
