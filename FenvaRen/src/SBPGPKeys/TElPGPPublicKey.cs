/*
 * Holds an OpenPGP public key with its user IDs, user attributes, subkeys, signatures and trust
 * records, and reads it from a packet stream or writes it back. Load runs a stream processor
 * through a chain of packet handlers that hand over to one another as key, signature, trust, user
 * and subkey packets arrive. OnPacketFinish then files each finished packet under the user, subkey
 * or key that was read most recently, which the FLast fields track. Save and SaveToFile refuse to
 * run until the key is read-only, and loading or an X.509 import sets that flag. While a secret
 * key is attached, subkey reads and removals go to that secret key.
 */
#pragma warning disable 628, 219, 168

using System;
using System.IO;

using SBUtils;
using SBPGPEntities;
using SBPGPUtils;
using SBPGPConstants;
using SBPGPExceptions;
using SBX509;
using SBStringList;

namespace SBPGPKeys
{

		[SBTypes.PopulateAsyncMethods(true)]
		[System.Runtime.InteropServices.ComVisible(true)]
		public partial class TElPGPPublicKey : TElPGPCustomPublicKey
		{
				/// <summary>
				/// Signature packet being parsed. The signature states create it on tag 2, and
				/// OnPacketFinish files it under the current user, subkey or key and then frees it.
				/// </summary>
				internal TElPGPSignature FLastSignature;

				/// <summary>
				/// User ID or user attribute parsed most recently. While it is set, finished
				/// signatures attach to it, and OnPacketFinish repoints it at the stored entry in
				/// the key's list.
				/// </summary>
				internal TElPGPCustomUser FLastUser;

				/// <summary>
				/// Subkey parsed most recently. Signatures attach to it when no user is current,
				/// and it is cleared when the key packet finishes and at the end of Load.
				/// </summary>
				internal TElPGPPublicSubkey FLastSubkey;

				/// <summary>
				/// Trust record that the next trust packet (tag 12) is read into. It is set after
				/// each key, user, subkey or signature packet and nulled after a trust packet, so
				/// two trust packets in a row raise the sequence exception.
				/// </summary>
				internal TElPGPTrust FLastTrust;

				/// <summary>
				/// Set only after a version 4 key packet finishes. Until then every handler skips
				/// subkey packets (tag 14).
				/// </summary>
				internal bool FExpectingSubkey = false;

				/// <summary>
				/// Stream processor used by Load. Its packet callback is swapped among the handler
				/// methods below as parsing moves from state to state.
				/// </summary>
				protected internal TElPGPStreamProcessor FProcessor;

				protected internal bool FKeyIDCalculated;

				/// <summary>
				/// Read callback that Load hands to the processor. Without it Load clears the key
				/// and parses nothing.
				/// </summary>
				protected internal TSBPGPReadEvent FOnRead;

				protected internal TSBPGPWriteEvent FOnWrite;

				/// <summary>
				/// Handler that takes over when a packet belonging to no part of this key arrives.
				/// When none is set, parsing stops at that packet.
				/// </summary>
				protected internal TSBPGPPacketEvent FOnLastPacket;

				/// <summary>
				/// Save writes trust packets only when bit 4 is set here. Assign copies this value
				/// from the source.
				/// </summary>
				protected internal byte FWriteFlags = 0x0;

				/// <summary>
				/// Makes SaveToStream write a plain-text listing header before armored output, but
				/// only for keys older than version 4.
				/// </summary>
				protected internal bool FWriteOldPrefix = false;

				protected internal string FArmorBoundary = "";

				protected internal TElStringList FArmorHeaders;

				/// <summary>
				/// Hex digit table that AssignFromX509 uses to spell out the certificate serial
				/// number when the subject gives no name.
				/// </summary>
				private static readonly char[] BCDSymbols = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

				#region Internal methods

				/// <summary>
				/// Frees and empties user IDs, user attributes and subkeys after the base lists are
				/// cleared. Load, Assign and Destroy call it.
				/// </summary>
				protected internal override void ClearLists()
				{
						base.ClearLists();
						ClearUserIDs();
						ClearUserAttrs();
						ClearSubkeys();
				}

				/// <summary>
				/// Accepts any user ID. AddUserID uses it as a filter, so a stricter rule here
				/// would make AddUserID return -1 for a rejected user.
				/// </summary>
				protected internal bool IsValidUserID(TElPGPUserID User)
				{
						return true;
				}

				/// <summary>
				/// Accepts any user attribute. AddUserAttr uses it as a filter and returns -1 when
				/// it refuses.
				/// </summary>
				protected internal bool IsValidUserAttr(TElPGPUserAttr User)
				{
						return true;
				}

				/// <summary>
				/// Accepts any subkey. AddSubkey uses it as a filter and returns -1 when it
				/// refuses.
				/// </summary>
				protected internal bool IsValidSubkey(TElPGPPublicSubkey Subkey)
				{
						return true;
				}

				/// <summary>
				/// Returns the subkey whose fingerprint matches FP after skipping the first Index
				/// matches, or null. Example: with Index 1 and matches at positions 0 and 2, the
				/// match at 0 lowers Index to 0 and the subkey at 2 is returned.
				/// </summary>
				protected internal TElPGPPublicSubkey GetSubkeyByFP(byte[] FP, int Index = 0)
				{
					
						TElPGPPublicSubkey Result = null;

						// The count-minus-one bound, the test and the do-while form a plain loop
						// over 0..SubkeyCount-1 that runs zero times on an empty list. The same
						// pattern recurs throughout the file.
						int I__ = this.SubkeyCount - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if (SBPGPUtils.__Global.CompareKeyFP(this[I].KeyFP(), FP))
												{
														if (Index > 0)
														{
																Index--;
														}
														else
														{
																Result = this[I];
																break;
														}
												}
												I++;
										} while (I != I__);
									}
						}
						return Result;
				}

				/// <summary>
				/// Removes the Index-th subkey that matches FP, counting matches the same way
				/// GetSubkeyByFP does. Returns false when too few subkeys match or when the removal
				/// is refused.
				/// </summary>
				protected internal bool RemoveSubkey(byte[] FP, int Index = 0)
				{
					
						bool Result = false;

						int I__ = this.SubkeyCount - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if (SBPGPUtils.__Global.CompareKeyFP(this[I].KeyFP(), FP))
												{
														if (Index > 0)
														{
																Index--;
														}
														else
														{
																Result = this.RemoveSubkey(I);
																break;
														}
												}
												I++;
										} while (I != I__);
									}
						}
						return Result;
				}

				/// <summary>
				/// Frees and drops the subkey at Index. Returns false while a secret key is
				/// attached, since subkeys then come from that key, and also for an index outside
				/// 0..count-1.
				/// </summary>
				public bool RemoveSubkey(int Index)
				{
						bool Result;
						if (FSecretKey != null)
						{
								Result = false;
								return Result;
						}
						Result = (Index >= 0) && (Index < FSubkeys.Count);
						if (Result == true)
						{
								// The subkey is freed while it is still reachable through the
								// indexer, and its list slot is removed afterwards.
								this[Index].Free();
								FSubkeys.RemoveAt(Index);
						}
						return Result;
				}

				public bool RemoveSubkey(TElPGPPublicSubkey Subkey)
				{
						if (FSecretKey != null)
						{
								return false;
						}
						// IndexOf gives -1 for a subkey not in the list, and the int overload
						// turns that into false.
						int Index = FSubkeys.IndexOf(Subkey);
						return this.RemoveSubkey(Index);
				}

				/// <summary>
				/// Called by the processor after each packet is fully read, and files the result by
				/// tag: 2 signature, 12 trust, 13 user ID, 17 user attribute, 14 subkey, 6 the key
				/// itself. Continue is set to true every time, so parsing goes on.
				/// </summary>
				protected internal void OnPacketFinish(object Sender, TElPGPEntity Packet, ref bool Continue)
				{
						Continue = true;
						byte PacketType = Packet.PacketType;
						switch (PacketType)
						{
								// A signature goes to the current user if there is one, otherwise
								// to the current subkey, otherwise to the key directly. FLastTrust
								// then points at the stored signature's trust, so a trust packet
								// that follows lands there.
								case 2:
										{
												FLastSignature.FReadOnly = true;
												if (FLastUser != null)
												{
														int Index = FLastUser.AddSignature(FLastSignature);
														FLastTrust = FLastUser[Index].FTrust;
														// For version 4 keys each user or subkey signature
														// is passed on to refresh the expiration time.
														if (FKey.Version == 4)
														{
																RefreshKeyExpirationTime(FLastSignature);
														}
												}
												else
												{
														if (FLastSubkey != null)
														{
																int Index = FLastSubkey.AddSignature(FLastSignature);
																FLastTrust = FLastSubkey[Index].FTrust;
																if (FLastSubkey.FKey.Version == 4)
																{
																		FLastSubkey.RefreshKeyExpirationTime(FLastSignature);
																}
														}
														else
														{
																int Index = this.AddSignature(FLastSignature);
																FLastTrust = this[Index].FTrust;
														}
												}
												// FreeAndNil takes an object reference, so the
												// parsed signature is freed through a local variable
												// and the field ends up null.
												object o__0 = FLastSignature;
												SBUtils.__Global.FreeAndNil(ref o__0);
												FLastSignature = o__0 as TElPGPSignature;
												break;
										}

								// The trust record has been consumed. Clearing FLastTrust makes a
								// second trust packet in a row throw in the signature handlers.
								case 12:
										FLastTrust = null;
										break;

								case 13:
								case 17:
									{
										// AddUserID and AddUserAttr store a new copy or merge into
										// an equal entry. The parsed object is therefore freed and
										// FLastUser repointed at the stored entry, so later
										// signatures land in the list.
										FLastUser.FReadOnly = true;
										if (FLastUser is TElPGPUserID)
										{
												int Index = this.AddUserID(FLastUser as TElPGPUserID);
												object o__1 = FLastUser;
												SBUtils.__Global.FreeAndNil(ref o__1);
												FLastUser = o__1 as TElPGPCustomUser;
												FLastUser = this.get_UserIDs(Index);
										}
										else
										{
												((FLastUser as TElPGPUserAttr)).SynchronizeImages();
												int Index = this.AddUserAttr(FLastUser as TElPGPUserAttr);
												object o__1 = FLastUser;
												SBUtils.__Global.FreeAndNil(ref o__1);
												FLastUser = o__1 as TElPGPCustomUser;
												FLastUser = this.get_UserAttrs(Index);
										}
										FLastTrust = FLastUser.FTrust;
										FLastSignature = null;
										break;
									}

								case 14:
									{
										// The subkey's key material is captured and the subkey
										// marked read-only before it is copied in, so the stored
										// copy carries both.
										FLastSubkey.FKeyMaterial = FLastSubkey.ExportKeyMaterial();
										FLastSubkey.FReadOnly = true;
										int Index = this.AddSubkey(FLastSubkey);
										object o__1 = FLastSubkey;
										SBUtils.__Global.FreeAndNil(ref o__1);
										FLastSubkey = o__1 as TElPGPPublicSubkey;
										// As with users, the list entry replaces the parsed
										// object. FLastUser is cleared so that later signatures go
										// to this subkey and not to the previous user.
										FLastSubkey = this[Index];
										FLastTrust = FLastSubkey.FTrust;
										FLastSignature = null;
										FLastUser = null;
										break;
									}

								case 6:
										// The key packet is done: its material is captured and it
										// is marked read-only, which Save and SaveToFile require.
										// The FLast pointers are reset so that signatures
										// following it attach to the key itself.
										FKeyMaterial = this.ExportKeyMaterial();
										FReadOnly = true;
										FLastTrust = FTrust;
										FLastSignature = null;
										FLastSubkey = null;
										FLastUser = null;
										// Only version 4 keys accept subkey packets; for older
										// versions they stay skipped.
										if (FKey.Version == 4)
										{
												FExpectingSubkey = true;
										}
										break;

						}
				}

				/// <summary>
				/// First handler in the chain. The stream must start with a key packet (tag 6),
				/// which is read into FKey; the handler then switches to the key-signature state
				/// and registers OnPacketFinish. Any other tag throws, except tags 60 to 63 and
				/// skipped subkey packets, which get no entity.
				/// </summary>
				protected internal void OnKeyPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
				{
						// In every state, tags 60 through 63 are ignored by returning no entity.
						if ((PacketType >= 60) && (PacketType < 64))
						{
								Entity = null;
						}
						else
						{
								// After Load, FExpectingSubkey is false at this point, so a
								// leading subkey packet is skipped rather than rejected.
								if ((PacketType == 14) && (!FExpectingSubkey))
								{
										Entity = null;
								}
								else
								{
										if (PacketType == 6)
										{
												// FKey itself receives the packet data, so no
												// separate key object is created.
												Entity = FKey;
												(Sender as TElPGPStreamProcessor).FOnPacket = OnKeySignaturePacket;
												(Sender as TElPGPStreamProcessor).FOnPacketProcessed = OnPacketFinish;
										}
										else
										{
												throw new EElPGPInvalidPGPPublicKeyPacketSequence("Invalid public key packet sequence");
										}
									}
							}
				}

				/// <summary>
				/// State after the key packet. It takes trust and signature packets for the key
				/// itself; on any other tag it switches to OnUserPacket and processes the same
				/// packet there.
				/// </summary>
				protected internal void OnKeySignaturePacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
				{
						if ((PacketType >= 60) && (PacketType < 64))
						{
								Entity = null;
						}
						else
						{
								if ((PacketType == 14) && (!FExpectingSubkey))
								{
										Entity = null;
								}
								else
								{
										if (PacketType == 12)
										{
												// A trust packet needs a key, user, subkey or
												// signature read just before it to attach to.
												if (FLastTrust == null)
												{
														throw new EElPGPInvalidPGPPublicKeyPacketSequence("Invalid public key packet sequence");
												}
												Entity = FLastTrust.FTrust;
												Stop = false;
										}
										else
										{
												if (PacketType == 2)
												{
														FLastSignature = new TElPGPSignature();
														Entity = FLastSignature.FSignature;
												}
												else
												{
														(Sender as TElPGPStreamProcessor).FOnPacket = OnUserPacket;
														// Called directly so that the packet which ended
														// this state is not lost.
														this.OnUserPacket(Sender, PacketType, ref Entity, ref Stop);
												}
										}
								}
						}
				}

				/// <summary>
				/// State between users. Tag 13 starts a user ID and tag 17 a user attribute
				/// (version 4 only), and both move to OnUserSignaturePacket; a version 4 subkey
				/// hands over to OnSubkeyPacket. Any other tag ends this key: it goes to
				/// FOnLastPacket when one is set, otherwise parsing stops with no entity.
				/// </summary>
				protected internal void OnUserPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
				{
						if ((PacketType >= 60) && (PacketType < 64))
						{
								Entity = null;
						}
						else
						{
								if ((PacketType == 14) && (!FExpectingSubkey))
								{
										Entity = null;
								}
								else
								{
										if (PacketType == 13)
										{
												FLastUser = new TElPGPUserID();
												Entity = (FLastUser as TElPGPUserID).FPacket;
												(Sender as TElPGPStreamProcessor).FOnPacket = OnUserSignaturePacket;
										}
										else
										{
												// For keys below version 4, a tag 17 packet falls
												// through to the end-of-key branch below.
												if ((FKey.Version == 4) && (PacketType == 17))
												{
														FLastUser = new TElPGPUserAttr();
														Entity = (FLastUser as TElPGPUserAttr).FPacket;
														(Sender as TElPGPStreamProcessor).FOnPacket = OnUserSignaturePacket;
												}
												else
												{
														if ((FKey.Version == 4) && (PacketType == 14))
														{
																(Sender as TElPGPStreamProcessor).FOnPacket = OnSubkeyPacket;
																this.OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
														}
														else
														{
																// The chained handler becomes the processor callback
																// for the rest of the stream and also receives this
																// packet.
																if (FOnLastPacket != null)
																{
																		(Sender as TElPGPStreamProcessor).FOnPacket = FOnLastPacket;
																		FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
																}
																else
																{
																		Entity = null;
																		Stop = true;
																}
														}
													}
											}
									}
							}
				}

				/// <summary>
				/// Takes signatures and trust for the current user. A different tag returns to
				/// OnUserPacket, so another user or a subkey can follow.
				/// </summary>
				protected internal void OnUserSignaturePacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
				{
						if ((PacketType >= 60) && (PacketType < 64))
						{
								Entity = null;
						}
						else
						{
								if ((PacketType == 14) && (!FExpectingSubkey))
								{
										Entity = null;
								}
								else
								{
										if (PacketType == 12)
										{
												if (FLastTrust == null)
												{
														throw new EElPGPInvalidPGPPublicKeyPacketSequence("Invalid public key packet sequence");
												}
												Entity = FLastTrust.FTrust;
												Stop = false;
										}
										else
										{
												if (PacketType == 2)
												{
														FLastSignature = new TElPGPSignature();
														Entity = FLastSignature.FSignature;
												}
												else
												{
														(Sender as TElPGPStreamProcessor).FOnPacket = OnUserPacket;
														this.OnUserPacket(Sender, PacketType, ref Entity, ref Stop);
												}
										}
								}
						}
				}

				/// <summary>
				/// Subkey state: each tag 14 packet starts a new subkey and moves to
				/// OnSubkeySignaturePacket. User packets are not accepted here, so a user ID after
				/// a subkey ends the key like any other foreign tag.
				/// </summary>
				protected internal void OnSubkeyPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
				{
						if ((PacketType >= 60) && (PacketType < 64))
						{
								Entity = null;
						}
						else
						{
								if ((PacketType == 14) && (!FExpectingSubkey))
								{
										Entity = null;
								}
								else
								{
										// A subkey packet that gets this far always has
										// FExpectingSubkey true, because the check above drops it
										// otherwise.
										if (PacketType == 14)
										{
												FLastSubkey = new TElPGPPublicSubkey();
												Entity = FLastSubkey.FKey;
												(Sender as TElPGPStreamProcessor).FOnPacket = OnSubkeySignaturePacket;
										}
										else
										{
												if (FOnLastPacket != null)
												{
														(Sender as TElPGPStreamProcessor).FOnPacket = FOnLastPacket;
														FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
												}
												else
												{
														Entity = null;
														Stop = true;
												}
											}
									}
							}
				}

				/// <summary>
				/// Takes signatures and trust for the current subkey. Any other tag returns to
				/// OnSubkeyPacket for the next subkey or the end of the key.
				/// </summary>
				protected internal void OnSubkeySignaturePacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
				{
						if ((PacketType >= 60) && (PacketType < 64))
						{
								Entity = null;
						}
						else
						{
								if ((PacketType == 14) && (!FExpectingSubkey))
								{
										Entity = null;
								}
								else
								{
										if (PacketType == 12)
										{
												if (FLastTrust == null)
												{
														throw new EElPGPInvalidPGPPublicKeyPacketSequence("Invalid public key packet sequence");
												}
												Entity = FLastTrust.FTrust;
												Stop = false;
										}
										else
										{
												if (PacketType == 2)
												{
														FLastSignature = new TElPGPSignature();
														Entity = FLastSignature.FSignature;
												}
												else
												{
														(Sender as TElPGPStreamProcessor).FOnPacket = OnSubkeyPacket;
														this.OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
												}
										}
								}
						}
				}

				/// <summary>
				/// Merges another public key into this one without clearing anything first. User
				/// IDs, attributes and subkeys go through the Add methods, which update equal
				/// entries in place instead of duplicating them. Throws for a source that is not a
				/// TElPGPPublicKey.
				/// </summary>
				protected internal override void Update(TElPGPCustomPublicKey Source)
				{
						if (!(Source is TElPGPPublicKey))
						{
								throw new EElPGPInvalidTypeCastException("Invalid type cast");
						}
						else
						{
								base.Update(Source);

								int I__ = (Source as TElPGPPublicKey).UserIDCount - 1;
								int I = 0;
								if (I <= I__)
								{
										unchecked
										{
												I__ ++;
												do
												{
														this.AddUserID((Source as TElPGPPublicKey).get_UserIDs(I));
														I++;
												} while (I != I__);
											}
									}
									I__ = (Source as TElPGPPublicKey).UserAttrCount - 1;
									I = 0;
									if (I <= I__)
									{
											unchecked
											{
													I__ ++;
													do
													{
															this.AddUserAttr((Source as TElPGPPublicKey).get_UserAttrs(I));
															I++;
													} while (I != I__);
												}
										}
										I__ = (Source as TElPGPPublicKey).SubkeyCount - 1;
										I = 0;
										if (I <= I__)
										{
												unchecked
												{
														I__ ++;
														do
														{
																this.AddSubkey((Source as TElPGPPublicKey)[I]);
																I++;
														} while (I != I__);
													}
											}
								}
				}

				/// <summary>
				/// Reads the key from FOnRead under the lock. The lists are cleared and the key
				/// made writable first, then the processor starts in the OnKeyPacket state. The key
				/// becomes read-only only when a key packet finishes, so with no read callback
				/// nothing is parsed and the key stays writable.
				/// </summary>
				protected internal virtual void Load()
				{
						this.AcquireLock();
						try
						{
								this.ClearLists();
								FReadOnly = false;
								if (FOnRead != null)
								{
										try
										{
												// Reset so that a previous Load of a version 4 key
												// does not let subkey packets in before this key's
												// own packet.
												FExpectingSubkey = false;
												FProcessor.FOnRead = FOnRead;
												FProcessor.FOnPacket = OnKeyPacket;
												FProcessor.Process(null, null);
											}
											finally
											{
												// The parse pointers are cleared even when parsing
												// throws, so no stale reference survives into later
												// calls. FLastTrust is left as it is.
												FLastSignature = null;
												FLastUser = null;
												FLastSubkey = null;
											}
										}
						}
						finally
						{
								this.ReleaseLock();
						}
				}

				/// <summary>
				/// Writes the key through FOnWrite in packet order: key, direct signatures, user
				/// IDs with their signatures, then, for version 4 keys only, user attributes and
				/// subkeys with theirs. Each item is followed by its trust packet when FWriteFlags
				/// has bit 4 set. Throws unless the key is read-only, and writes nothing without a
				/// write callback.
				/// </summary>
				protected internal virtual void Save()
				{
						if (FReadOnly == false)
						{
								throw new EElPGPKeyException("Key data not set");
						}
						else
						{
								this.AcquireLock();
								try
								{
										if (FOnWrite != null)
										{
												FKey.FOnWrite = FOnWrite;
												FKey.Save(null, null);
												bool WriteTrust;
												if ((FWriteFlags & 4) != 0)
												{
														WriteTrust = true;
												}
												else
												{
														WriteTrust = false;
												}
												// The key's own trust record, written right after
												// the key packet.
												TElPGPTrust Trust = FTrust;
												if (WriteTrust)
												{
														Trust.FTrust.FOnWrite = FOnWrite;
														Trust.FTrust.Save(null, null);
												}
												int I__ = this.SignatureCount - 1;
												int I = 0;
												if (I <= I__)
												{
														unchecked
														{
																I__ ++;
																do
																{
																		// Null entries are skipped here and in every loop
																		// below.
																		if (base[I] != null)
																		{
																				base[I].FSignature.FOnWrite = FOnWrite;
																				base[I].FSignature.Save(null, null);
																				Trust = base[I].FTrust;
																				if (WriteTrust)
																				{
																						Trust.FTrust.FOnWrite = FOnWrite;
																						Trust.FTrust.Save(null, null);
																				}
																		}
																		I++;
																} while (I != I__);
															}
													}
												int I1__ = this.UserIDCount - 1;
												int I1 = 0;
												int I2__;
												int I2;
												if (I1 <= I1__)
												{
														unchecked
														{
																I1__ ++;
																do
																{
																		if (this.get_UserIDs(I1) != null)
																		{
																				this.get_UserIDs(I1).FPacket.FOnWrite = FOnWrite;
																				this.get_UserIDs(I1).FPacket.Save(null, null);
																				Trust = this.get_UserIDs(I1).FTrust;
																				if (WriteTrust)
																				{
																						Trust.FTrust.FOnWrite = FOnWrite;
																						Trust.FTrust.Save(null, null);
																				}
																				I2__ = this.get_UserIDs(I1).SignatureCount - 1;
																				I2 = 0;
																				if (I2 <= I2__)
																				{
																						unchecked
																						{
																								I2__ ++;
																								do
																								{
																										if (this.get_UserIDs(I1)[I2] != null)
																										{
																												this.get_UserIDs(I1)[I2].FSignature.FOnWrite = FOnWrite;
																												this.get_UserIDs(I1)[I2].FSignature.Save(null, null);
																												Trust = this.get_UserIDs(I1)[I2].FTrust;
																												if (WriteTrust)
																												{
																														Trust.FTrust.FOnWrite = FOnWrite;
																														Trust.FTrust.Save(null, null);
																												}
																										}
																										I2++;
																								} while (I2 != I2__);
																							}
																					}
																		}
																		I1++;
																} while (I1 != I1__);
															}
													}
												// Keys below version 4 write no user attributes and
												// no subkeys.
												if (FKey.Version == 4)
												{
														I1__ = this.UserAttrCount - 1;
														I1 = 0;
														if (I1 <= I1__)
														{
																unchecked
																{
																		I1__ ++;
																		do
																		{
																				if (this.get_UserAttrs(I1) != null)
																				{
																						this.get_UserAttrs(I1).FPacket.FOnWrite = FOnWrite;
																						this.get_UserAttrs(I1).FPacket.Save(null, null);
																						Trust = this.get_UserAttrs(I1).FTrust;
																						if (WriteTrust)
																						{
																								Trust.FTrust.FOnWrite = FOnWrite;
																								Trust.FTrust.Save(null, null);
																						}
																						I2__ = this.get_UserAttrs(I1).SignatureCount - 1;
																						I2 = 0;
																						if (I2 <= I2__)
																						{
																								unchecked
																								{
																										I2__ ++;
																										do
																										{
																												// Cast to TElPGPCustomUser to reach the attribute's
																												// signature indexer.
																												if (((TElPGPCustomUser)this.get_UserAttrs(I1))[I2] != null)
																												{
																														((TElPGPCustomUser)this.get_UserAttrs(I1))[I2].FSignature.FOnWrite = FOnWrite;
																														((TElPGPCustomUser)this.get_UserAttrs(I1))[I2].FSignature.Save(null, null);
																														Trust = ((TElPGPCustomUser)this.get_UserAttrs(I1))[I2].FTrust;
																														if (WriteTrust)
																														{
																																Trust.FTrust.FOnWrite = FOnWrite;
																																Trust.FTrust.Save(null, null);
																														}
																												}
																												I2++;
																										} while (I2 != I2__);
																									}
																							}
																				}
																				I1++;
																		} while (I1 != I1__);
																	}
															}
														I1__ = this.SubkeyCount - 1;
														I1 = 0;
														if (I1 <= I1__)
														{
																unchecked
																{
																		I1__ ++;
																		do
																		{
																				if (this[I1] != null)
																				{
																						this[I1].FKey.FOnWrite = FOnWrite;
																						this[I1].FKey.Save(null, null);
																						Trust = this[I1].FTrust;
																						if (WriteTrust)
																						{
																								Trust.FTrust.FOnWrite = FOnWrite;
																								Trust.FTrust.Save(null, null);
																						}
																						I2__ = this[I1].SignatureCount - 1;
																						I2 = 0;
																						if (I2 <= I2__)
																						{
																								unchecked
																								{
																										I2__ ++;
																										do
																										{
																												if (this[I1][I2] != null)
																												{
																														this[I1][I2].FSignature.FOnWrite = FOnWrite;
																														this[I1][I2].FSignature.Save(null, null);
																														Trust = this[I1][I2].FTrust;
																														if (WriteTrust)
																														{
																																Trust.FTrust.FOnWrite = FOnWrite;
																																Trust.FTrust.Save(null, null);
																														}
																												}
																												I2++;
																										} while (I2 != I2__);
																									}
																							}
																				}
																				I1++;
																		} while (I1 != I1__);
																	}
														}
												}
										}
								}
								finally
								{
										this.ReleaseLock();
								}
						}
				}

				#endregion

				#region GetSet methods

				protected internal int GetUserIDCount()
				{
						return FUsers.Count;
				}

				protected internal int GetUserAttrCount()
				{
						return FUserAttrs.Count;
				}

				protected internal TElPGPSecretKey GetSecretKey()
				{
						return FSecretKey as TElPGPSecretKey;
				}

				/// <summary>
				/// With a secret key attached, the count comes from the secret key's subkeys,
				/// matching GetSubkeys, and FSubkeys is not used.
				/// </summary>
				protected internal int GetSubkeyCount()
				{
						int Result;
						if (FSecretKey != null)
						{
								Result = (FSecretKey as TElPGPSecretKey).SubkeyCount;
						}
						else
						{
								Result = FSubkeys.Count;
						}
						return Result;
				}

				/// <summary>
				/// Maps the trust record to a level: 4 when a secret key is attached; owner trust
				/// 2, 5 and 6 give 1, 2 and 3; any other value gives 0.
				/// </summary>
				protected internal int GetKeyTrust()
				{
						int Result = 0;
						if (FSecretKey != null)
						{
								Result = 4;
								return Result;
						}
						if (FTrust.OwnerTrust == 2)
						{
								Result = 1;
								return Result;
						}
						if (FTrust.OwnerTrust == 5)
						{
								Result = 2;
								return Result;
						}
						if (FTrust.OwnerTrust == 6)
						{
								Result = 3;
								return Result;
						}
						return Result;
				}

				/// <summary>
				/// Writes trust flags across the whole key for a level. With a secret key the
				/// highest triple is used whatever Value is; 3 and 4 share a triple, 2 and 1 each
				/// have their own, and anything else zeroes all three bytes. The key gets
				/// TrustLevel, users and attributes get OwnerTrust, subkeys are reset to 0, and
				/// signatures get Trust.
				/// </summary>
				protected internal void SetKeyTrust(int Value)
				{
						// The local Trust hides the Trust property: this.Trust is the property,
						// while a bare Trust is this byte.
						byte Trust, OwnerTrust, TrustLevel;
						if (FSecretKey != null)
						{
								Trust = 103;
								OwnerTrust = 3;
								TrustLevel = 135;
						}
						else
						{
								if ((Value == 3) || (Value == 4))
								{
										Trust = 103;
										OwnerTrust = 3;
										TrustLevel = 6;
								}
								else
								{
										if (Value == 2)
										{
												Trust = 102;
												OwnerTrust = 2;
												TrustLevel = 5;
										}
										else
										{
												if (Value == 1)
												{
														Trust = 98;
														OwnerTrust = 1;
														TrustLevel = 2;
												}
												else
												{
														Trust = 0;
														OwnerTrust = 0;
														TrustLevel = 0;
												}
										}
								}
						}
						this.Trust.Flags = TrustLevel;
						// Bit 32 is added when the key is revoked, after its level has been set;
						// subkeys get the same treatment below.
						if (Revoked)
						{
								this.Trust.Flags |= 32;
						}
						int I__ = this.SubkeyCount - 1;
						int I = 0;
						int I1__;
						int I1;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												this[I].Trust.Flags = 0x0;
												if (this[I].Revoked)
												{
														this[I].Trust.Flags |= 32;
												}
												I1__ = this[I].SignatureCount - 1;
												I1 = 0;
												if (I1 <= I1__)
												{
														unchecked
														{
																I1__ ++;
																do
																{
																		// With a nonzero level, only signatures whose signer
																		// key ID equals this key's ID are changed, and
																		// revocations among them get 34. With level 0, every
																		// signature is set to 0.
																		if ((Trust == 0) ||
																		 SBPGPUtils.__Global.CompareKeyID(this[I][I1].SignerKeyID(), this.KeyID()))
																		{
																				if (this[I][I1].Revocation && (Trust != 0))
																				{
																						this[I][I1].Trust.Flags = 34;
																				}
																				else
																				{
																						this[I][I1].Trust.Flags = Trust;
																				}
																		}
																		I1++;
																} while (I1 != I1__);
															}
												}
												I++;
										} while (I != I__);
								}
						}
						I__ = this.SignatureCount - 1;
						I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if ((Trust == 0) ||
												 SBPGPUtils.__Global.CompareKeyID(base[I].SignerKeyID(), this.KeyID()))
												{
														if (base[I].Revocation && (Trust != 0))
														{
																base[I].Trust.Flags = 34;
														}
														else
														{
																base[I].Trust.Flags = Trust;
														}
												}
												I++;
										} while (I != I__);
								}
						}
						// User IDs and, below, user attributes take the owner-trust byte, not the
						// level byte the key got.
						I__ = this.UserIDCount - 1;
						I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												this.get_UserIDs(I).Trust.Flags = OwnerTrust;
												I1__ = this.get_UserIDs(I).SignatureCount - 1;
												I1 = 0;
												if (I1 <= I1__)
												{
														unchecked
														{
																I1__ ++;
																do
																{
																		if ((Trust == 0) ||
																		 SBPGPUtils.__Global.CompareKeyID(this.get_UserIDs(I)[I1].SignerKeyID(), this.KeyID()))
																		{
																				if (this.get_UserIDs(I)[I1].Revocation && (Trust != 0))
																				{
																						this.get_UserIDs(I)[I1].Trust.Flags = 34;
																				}
																				else
																				{
																						this.get_UserIDs(I)[I1].Trust.Flags = Trust;
																				}
																		}
																		I1++;
																} while (I1 != I1__);
															}
												}
												I++;
										} while (I != I__);
								}
						}
						I__ = this.UserAttrCount - 1;
						I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												this.get_UserAttrs(I).Trust.Flags = OwnerTrust;
												I1__ = this.get_UserAttrs(I).SignatureCount - 1;
												I1 = 0;
												if (I1 <= I1__)
												{
														unchecked
														{
																I1__ ++;
																do
																{
																		if ((Trust == 0) ||
																		 SBPGPUtils.__Global.CompareKeyID(((TElPGPCustomUser)this.get_UserAttrs(I))[I1].SignerKeyID(), this.KeyID()))
																		{
																				if (((TElPGPCustomUser)this.get_UserAttrs(I))[I1].Revocation && (Trust != 0))
																				{
																						((TElPGPCustomUser)this.get_UserAttrs(I))[I1].Trust.Flags = 34;
																				}
																				else
																				{
																						((TElPGPCustomUser)this.get_UserAttrs(I))[I1].Trust.Flags = Trust;
																				}
																		}
																		I1++;
																} while (I1 != I1__);
															}
												}
												I++;
										} while (I != I__);
								}
						}
				}

				/// <summary>
				/// Finds the first signature carrying an ExtType subpacket and returns that
				/// signature's first such subpacket, or null when none has one. It searches the
				/// key's direct signatures first, then each user ID's signatures, then each user
				/// attribute's. The preferred-algorithm getters all read from this one result.
				/// </summary>
				protected internal TElPGPSignatureSubpacket GetPreferredAlgsExt(TSBPGPSignatureExtension ExtType)
				{
						TElPGPSignatureSubpacket Result = null;
						int I__ = this.SignatureCount - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if (base[I].GetExtensionCount(ExtType) > 0)
												{
														Result = base[I].GetExtensionByType(ExtType, 0);
														return Result;
												}
												I++;
										} while (I != I__);
									}
							}
							int I1__ = this.UserIDCount - 1;
							int I1 = 0;
							int I2__;
							int I2;
							if (I1 <= I1__)
							{
									unchecked
									{
											I1__ ++;
											do
											{
													I2__ = this.get_UserIDs(I1).SignatureCount - 1;
													I2 = 0;
													if (I2 <= I2__)
													{
															unchecked
															{
																	I2__ ++;
																	do
																	{
																			if (this.get_UserIDs(I1)[I2].GetExtensionCount(ExtType) > 0)
																			{
																					Result = this.get_UserIDs(I1)[I2].GetExtensionByType(ExtType, 0);
																					return Result;
																			}
																			I2++;
																	} while (I2 != I2__);
																}
													}
													I1++;
											} while (I1 != I1__);
										}
								}
								int I1__1 = this.UserAttrCount - 1;
								int I1_1 = 0;
								if (I1_1 <= I1__1)
								{
										unchecked
										{
												I1__1 ++;
												do
												{
														int I2__1 = this.get_UserAttrs(I1_1).SignatureCount - 1;
														int I2_1 = 0;
														if (I2_1 <= I2__1)
														{
																unchecked
																{
																		I2__1 ++;
																		do
																		{
																				if (((TElPGPCustomUser)this.get_UserAttrs(I1_1))[I2_1].GetExtensionCount(ExtType) > 0)
																				{
																						Result = ((TElPGPCustomUser)this.get_UserAttrs(I1_1))[I2_1].GetExtensionByType(ExtType, 0);
																						return Result;
																				}
																				I2_1++;
																		} while (I2_1 != I2__1);
																	}
														}
														I1_1++;
												} while (I1_1 != I1__1);
											}
									}
									return Result;
						}

				/// <summary>
				/// Number of entries in the first preferred symmetric algorithms subpacket found,
				/// or 0 when there is none.
				/// </summary>
				protected internal int GetPreferredSymAlgCount()
				{
						int Result = 0;
						TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket Packet =
							GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredSymAlg) as TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket;
						if (Packet != null)
						{
								Result = Packet.PreferredCount;
								Packet = null;
						}
						return Result;
				}

				protected internal int GetPreferredHashAlgCount()
				{
						int Result = 0;
						TElPGPPreferredHashAlgorithmsSignatureSubpacket Packet =
							GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredHashAlg) as TElPGPPreferredHashAlgorithmsSignatureSubpacket;
						if (Packet != null)
						{
								Result = Packet.PreferredCount;
								Packet = null;
						}
						return Result;
				}

				protected internal int GetPreferredComprAlgCount()
				{
						int Result = 0;
						TElPGPPreferredCompressionAlgorithmsSignatureSubpacket Packet =
							GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredComprAlg) as TElPGPPreferredCompressionAlgorithmsSignatureSubpacket;
						if (Packet != null)
						{
								Result = Packet.PreferredCount;
								Packet = null;
						}
						return Result;
				}

				/// <summary>
				/// The key counts as revoked when any direct signature on it is a key revocation.
				/// User and subkey signatures are not checked.
				/// </summary>
				protected internal override bool GetRevoked()
				{
						bool Result = false;
						int I__ = this.SignatureCount - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if (base[I].IsKeyRevocation())
												{
														Result = true;
														break;
												}
												I++;
										} while (I != I__);
									}
						}
						return Result;
				}

				/// <summary>
				/// With a secret key attached, the subkey's public part is taken from it without a
				/// range check here. Otherwise an out-of-range index gives null.
				/// </summary>
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				public TElPGPPublicSubkey GetSubkeys(int Index)
				{
						TElPGPPublicSubkey Result;
						if (FSecretKey != null)
						{
								Result = (FSecretKey as TElPGPSecretKey)[Index].PublicKey;
						}
						else
						{
								if (Index >= 0 && Index < FSubkeys.Count)
								{
										Result = FSubkeys[Index] as TElPGPPublicSubkey;
								}
								else
								{
										Result = null;
								}
						}
						return Result;
				}

				/// <summary>
				/// An index outside 0..count-1 gives null, as in GetUserID below.
				/// </summary>
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				public TElPGPUserAttr GetUserAttr(int Index)
				{
						TElPGPUserAttr Result;
						if (Index >= FUserAttrs.Count || Index < 0)
						{
								Result = null;
						}
						else
						{
								Result = FUserAttrs[Index] as TElPGPUserAttr;
						}
						return Result;
				}

				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				public TElPGPUserID GetUserID(int Index)
				{
						TElPGPUserID Result;
						if (Index >= FUsers.Count || Index < 0)
						{
								Result = null;
						}
						else
						{
								Result = FUsers[Index] as TElPGPUserID;
						}
						return Result;
				}

				/// <summary>
				/// Returns the algorithm at Index in the preferred symmetric list, or -1 for a
				/// negative index, a missing subpacket, or an Index at or past PreferredCount.
				/// Example: with three preferred entries, Index 3 returns -1.
				/// </summary>
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				public int GetPreferredSymAlgs(int Index)
				{
						int Result = -1;
						if (Index < 0)
						{
								return Result;
						}
						TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket Subpacket =
							GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredSymAlg) as TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket;
						if (Subpacket != null)
						{
								if (Index < Subpacket.PreferredCount)
								{
										Result = Subpacket[Index];
								}
								Subpacket = null;
						}
						return Result;
				}

				/// <summary>
				/// Same -1 rules, applied to the preferred hash algorithms.
				/// </summary>
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				public int GetPreferredHashAlgs(int Index)
				{
						int Result = -1;
						if (Index < 0)
						{
								return Result;
						}
						TElPGPPreferredHashAlgorithmsSignatureSubpacket Subpacket =
							GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredHashAlg) as TElPGPPreferredHashAlgorithmsSignatureSubpacket;
						if ((Subpacket != null) && (Index < Subpacket.PreferredCount))
						{
								Result = Subpacket[Index];
						}
						Subpacket = null;
						return Result;
				}

				/// <summary>
				/// Same -1 rules, applied to the preferred compression algorithms.
				/// </summary>
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				public int GetPreferredComprAlgs(int Index)
				{
						int Result = -1;
						if (Index < 0)
						{
								return Result;
						}
						TElPGPPreferredCompressionAlgorithmsSignatureSubpacket Subpacket =
							GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredComprAlg) as TElPGPPreferredCompressionAlgorithmsSignatureSubpacket;
						if ((Subpacket != null) && (Index < Subpacket.PreferredCount))
						{
								Result = Subpacket[Index];
						}
						Subpacket = null;
						return Result;
				}

				#endregion

				#region Public methods

				/// <summary>
				/// Creates the owned lists, the stream processor and the armor header list.
				/// OnKeyPacket is attached to the processor's OnPacket event, and Load sets the
				/// callback again directly before each parse.
				/// </summary>
				public TElPGPPublicKey() : base()
				{
						FUsers = new TSBDisposableObjectList();
						FUserAttrs = new TSBDisposableObjectList();
						FSubkeys = new TSBDisposableObjectList();
						FProcessor = new TElPGPStreamProcessor();
						FProcessor.OnPacket += OnKeyPacket;

						FOnLastPacket = null;
						FWriteFlags = 0x0;
						FWriteOldPrefix = false;
						FExpectingSubkey = false;

						FArmorBoundary = "";
						FArmorHeaders = new TElStringList();
				}

				/// <summary>
				/// Frees the items through ClearLists, then the containers, processor and armor
				/// headers, before the base tear-down runs.
				/// </summary>
				public override void Destroy()
				{
						ClearLists();

						object o__0 = FUsers;
						SBUtils.__Global.FreeAndNil(ref o__0);
						FUsers = o__0 as TSBDisposableObjectList;

						object o__1 = FUserAttrs;
						SBUtils.__Global.FreeAndNil(ref o__1);
						FUserAttrs = o__1 as TSBDisposableObjectList;

						object o__2 = FSubkeys;
						SBUtils.__Global.FreeAndNil(ref o__2);
						FSubkeys = o__2 as TSBDisposableObjectList;

						object o__3 = FProcessor;
						SBUtils.__Global.FreeAndNil(ref o__3);
						FProcessor = o__3 as TElPGPStreamProcessor;

						object o__4 = FArmorHeaders;
						SBUtils.__Global.FreeAndNil(ref o__4);
						FArmorHeaders = o__4 as TElStringList;

						FLastSignature = null;
						FLastUser = null;
						FLastSubkey = null;
						FLastTrust = null;
						FProcessor = null;
						SBUtils.__Global.ReleaseString(ref FArmorBoundary);

						base.Destroy();
				}

				/// <summary>
				/// Replaces this key's content with Source's. The base part goes first, then the
				/// lists are cleared and refilled with copies of Source's user IDs, attributes,
				/// subkeys and direct signatures, plus write flags and armor settings. base.Assign
				/// runs before the type check, so a source of the wrong type throws after its base
				/// part has been copied.
				/// </summary>
				public override void Assign(TElPGPCustomPublicKey Source)
				{
						base.Assign(Source);

						if (!(Source is TElPGPPublicKey))
						{
								throw new EElPGPInvalidTypeCastException("Invalid type cast");
						}
						else
						{
								ClearLists();

								int I__ = (Source as TElPGPPublicKey).UserIDCount - 1;
								int I = 0;
								if (I <= I__)
								{
										unchecked
										{
												I__ ++;
												do
												{
														this.AddUserID((Source as TElPGPPublicKey).get_UserIDs(I));
														I++;
												} while (I != I__);
											}
									}
									I__ = (Source as TElPGPPublicKey).UserAttrCount - 1;
									I = 0;
									if (I <= I__)
									{
											unchecked
											{
													I__ ++;
													do
													{
															this.AddUserAttr((Source as TElPGPPublicKey).get_UserAttrs(I));
															I++;
													} while (I != I__);
												}
										}
										I__ = (Source as TElPGPPublicKey).SubkeyCount - 1;
										I = 0;
										if (I <= I__)
										{
												unchecked
												{
														I__ ++;
														do
														{
																this.AddSubkey((Source as TElPGPPublicKey)[I]);
																I++;
														} while (I != I__);
													}
											}
											I__ = (Source as TElPGPPublicKey).SignatureCount - 1;
											I = 0;
											if (I <= I__)
											{
													unchecked
													{
															I__ ++;
															do
															{
																	// Cast to the base type to use its signature indexer
																	// rather than the subkey indexer declared here.
																	this.AddSignature(((TElPGPCustomPublicKey)Source)[I]);
																	I++;
															} while (I != I__);
														}
												}
												FWriteFlags = (Source as TElPGPPublicKey).FWriteFlags;
												FArmorBoundary = (Source as TElPGPPublicKey).FArmorBoundary;
												FArmorHeaders.Assign((Source as TElPGPPublicKey).FArmorHeaders);
								}
				}

				/// <summary>
				/// Accepts only TElPGPPublicKey targets; the target's Assign does the copying.
				/// </summary>
				public override void AssignTo(TElPGPCustomPublicKey Dest)
				{
						if (!(Dest is TElPGPPublicKey))
						{
								throw new EElPGPInvalidTypeCastException("Invalid type cast");
						}
						else
						{
								(Dest as TElPGPPublicKey).Assign(this);
						}
				}

				/// <summary>
				/// Builds a version 4 key from the certificate's public key. The certificate's
				/// subject name becomes a user ID, and the certificate is turned into one signature.
				/// The key must not be read-only, and it becomes read-only on success.
				/// </summary>
				public void AssignFromX509(TElX509Certificate Certificate)
				{
						byte[] RSAModulus = null;
						byte[] RSAExp = null;
						byte[] DSAP = null;
						byte[] DSAQ = null;
						byte[] DSAG = null;
						byte[] DSAY = null;
						// The finally below releases the parameter buffers whether the import
						// succeeds or fails.
						if (FReadOnly)
						{
								throw new EElPGPKeyException("Cannot modify key");
						}
						try
						{
								FKey.Timestamp = Certificate.ValidFrom;
								FKey.Expires = 0;
								FKey.Version = 4;
								int PublicKeyAlgorithm = Certificate.PublicKeyAlgorithm;
								switch (PublicKeyAlgorithm)
								{
										case (int)TSBPublicKeyAlgorithm.caRsa:
										case (int)TSBPublicKeyAlgorithm.caRsaSign:
										case (int)TSBPublicKeyAlgorithm.caRsaEncrypt:
										case (int)TSBPublicKeyAlgorithm.caRsaSignAndEncrypt:
												{
														int ModulusLen = 0;
														int ExpLen = 0;
														// The first call only reports the lengths; the
														// buffers are then sized and the second call fills
														// them. A zero or negative length makes the import
														// fail with a certificate error.
														Certificate.GetRSAParams(ref RSAModulus, ref ModulusLen, ref RSAExp, ref ExpLen);
														if ((ExpLen <= 0) || (ModulusLen <= 0))
														{
																throw new EElCertificateError("Invalid X.509 certificate");
														}
														SBUtils.__Global.SetLength(ref RSAModulus, ModulusLen);
														SBUtils.__Global.SetLength(ref RSAExp, ExpLen);

														Certificate.GetRSAParams(ref RSAModulus, ref ModulusLen, ref RSAExp, ref ExpLen);
														// Each value is written as a multiprecision integer,
														// and algorithm 1 is set for all four RSA variants.
														FKey.RSAPublicModulus = SBPGPUtils.__Global.WriteMPInt(RSAModulus);
														FKey.RSAPublicExponent = SBPGPUtils.__Global.WriteMPInt(RSAExp);
														FKey.PublicKeyAlgorithm = 1;
														break;
												}

										case (int)TSBPublicKeyAlgorithm.caDsa:
										case (int)TSBPublicKeyAlgorithm.caDss:
												{
														int PLen = 0;
														int QLen = 0;
														int GLen = 0;
														int YLen = 0;
														// The same two-call sizing is used for the DSA
														// prime, group order, generator and public value.
														Certificate.GetDSSParams(ref DSAP, ref PLen, ref DSAQ, ref QLen, ref DSAG, ref GLen, ref DSAY, ref YLen);
														if ((PLen <= 0) || (QLen <= 0) || (GLen <= 0) || (YLen <= 0))
														{
																throw new EElCertificateError("Invalid X.509 certificate");
														}
														SBUtils.__Global.SetLength(ref DSAP, PLen);
														SBUtils.__Global.SetLength(ref DSAQ, QLen);
														SBUtils.__Global.SetLength(ref DSAG, GLen);
														SBUtils.__Global.SetLength(ref DSAY, YLen);

														Certificate.GetDSSParams(ref DSAP, ref PLen, ref DSAQ, ref QLen, ref DSAG, ref GLen, ref DSAY, ref YLen);
														FKey.DSAPublicPrime = SBPGPUtils.__Global.WriteMPInt(DSAP);
														FKey.DSAPublicGroupOrder = SBPGPUtils.__Global.WriteMPInt(DSAQ);
														FKey.DSAPublicGroupGenerator = SBPGPUtils.__Global.WriteMPInt(DSAG);
														FKey.DSAPublicKeyValue = SBPGPUtils.__Global.WriteMPInt(DSAY);
														FKey.PublicKeyAlgorithm = 17;
														break;
												}

										case (int)TSBPublicKeyAlgorithm.caDH:
												{
														int PLen = 0;
														int GLen = 0;
														int YLen = 0;
														// Diffie-Hellman parameters are stored in the
														// ElGamal fields, reusing the DSA buffers for prime,
														// generator and public value.
														Certificate.GetDHParams(ref DSAP, ref PLen, ref DSAG, ref GLen, ref DSAY, ref YLen);
														if ((PLen <= 0) || (GLen <= 0) || (YLen <= 0))
														{
																throw new EElCertificateError("Invalid X.509 certificate");
														}
														SBUtils.__Global.SetLength(ref DSAP, PLen);
														SBUtils.__Global.SetLength(ref DSAG, GLen);
														SBUtils.__Global.SetLength(ref DSAY, YLen);

														Certificate.GetDHParams(ref DSAP, ref PLen, ref DSAG, ref GLen, ref DSAY, ref YLen);
														FKey.ElGamalPrime = SBPGPUtils.__Global.WriteMPInt(DSAP);
														FKey.ElGamalGroupGenerator = SBPGPUtils.__Global.WriteMPInt(DSAG);
														FKey.ElGamalPublicKeyValue = SBPGPUtils.__Global.WriteMPInt(DSAY);
														FKey.PublicKeyAlgorithm = 20;
														break;
												}

										// Any other certificate algorithm is rejected before a
										// user ID is built, so the key fields set above stay as
										// they are.
										default:
												{
														throw new EElPGPUnsupportedAlgorithmException("Unknown Public Key algorithm");
												}
								}
								string IDStr = null;
								TElPGPUserID User = new TElPGPUserID();
								try
								{
										// The user ID name comes from the subject: common name,
										// else organization, else organizational unit.
										TName IssuerName = Certificate.SubjectName;
										IDStr = IssuerName.CommonName;
										if (IDStr == null || IDStr.Length == 0)
										{
												IssuerName = Certificate.SubjectName;
												IDStr = IssuerName.Organization;
										}
										if (IDStr == null || IDStr.Length == 0)
										{
												IssuerName = Certificate.SubjectName;
												IDStr = IssuerName.OrganizationUnit;
										}
										IssuerName = Certificate.SubjectName;
										string EmailAddress = IssuerName.EMailAddress;
										// An email address is appended in angle brackets after a
										// name that was found, or used alone when no name was
										// found.
										if (EmailAddress != null && EmailAddress.Length > 0)
										{
												if (IDStr == null || IDStr.Length == 0)
												{
														IssuerName = Certificate.SubjectName;
														IDStr = IssuerName.EMailAddress;
												}
												else
												{
														IDStr += " <" + IssuerName.EMailAddress + ">";
												}
										}
										// As a last resort the serial number is spelled in hex,
										// two digits per byte with the high nibble first, so a
										// byte 0x3C adds "3C". With no serial number the name
										// stays null.
										if (IDStr == null || IDStr.Length == 0)
										{
												if (Certificate.SerialNumber != null)
												{
														int I__ = Certificate.SerialNumber.Length - 1;
														int I = 0;
														if (I <= I__)
														{
																unchecked
																{
																		I__ ++;
																		do
																		{
																				byte B = Certificate.SerialNumber[I];
																				IDStr += new string(BCDSymbols[B >> 4], 1) + new string(BCDSymbols[B & 0x0F], 1);
																				I++;
																		} while (I != I__);
																	}
														}
												}
										}
										User.Name = IDStr;
										// The certificate itself becomes one signature on the
										// user. That signature is freed after AddSignature, and
										// the user is freed after AddUserID, which stores its own
										// copy.
										TElPGPSignature Signature = new TElPGPSignature();
										try
										{
												Signature.AssignFromX509(Certificate);
												User.AddSignature(Signature);
										}
										finally
										{
												object o__0 = Signature;
												SBUtils.__Global.FreeAndNil(ref o__0);
												Signature = o__0 as TElPGPSignature;
										}
										AddUserID(User);

								}
								finally
								{
										SBUtils.__Global.ReleaseString(ref IDStr);
										object o__1 = User;
										SBUtils.__Global.FreeAndNil(ref o__1);
										User = o__1 as TElPGPUserID;
								}
								// Read-only is set only when every step above succeeded.
								FReadOnly = true;
						}
						finally
						{
								SBUtils.__Global.ReleaseArrays(ref RSAModulus, ref RSAExp, ref DSAP, ref DSAQ, ref DSAG, ref DSAY);
						}
				}

				/// <summary>
				/// Parses the stream as a keyring and copies its first public key into this one
				/// through Assign; any further keys are ignored. A stream with no public key
				/// throws.
				/// </summary>
				public virtual void LoadFromStream(Stream Stream)
				{
						TElPGPKeyring KeyRing = new TElPGPKeyring();
						try
						{
								KeyRing.Load(Stream, null, true);
								if (KeyRing.PublicCount > 0)
								{
										this.Assign(KeyRing[0]);
								}
								else
								{
										throw new EElPGPInvalidKeyException("Invalid PGP key data");
								}
							}
							finally
							{
									object o__0 = KeyRing;
									SBUtils.__Global.FreeAndNil(ref o__0);
									KeyRing = o__0 as TElPGPKeyring;
							}
				}

				public void LoadFromFile(string Filename)
				{
						// Opened read-only with read sharing; the stream is freed even when
						// parsing fails.
						FileStream FileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
						try
						{
								LoadFromStream(FileStream);
						}
						finally
						{
								object o__0 = FileStream;
								SBUtils.__Global.FreeAndNil(ref o__0);
								FileStream = o__0 as FileStream;
						}
				}

				/// <summary>
				/// Writes this key as a one-key keyring, armored or not, with this key's armor
				/// boundary and headers. Unlike SaveToFile, it does not check that the key is
				/// read-only.
				/// </summary>
				public virtual void SaveToStream(Stream Stream, bool Armor = false)
				{
						// For armored keys older than version 4 with WriteOldPrefix set, a listing
						// header is written first. It is a column line, then "pub" with the bit
						// count, key ID, the date as yyyy/MM/dd and the first user ID's name (or
						// "Unknown"), then a blank line.
						if (FWriteOldPrefix && FKey.Version < 4 && Armor)
						{
								string Hdr = "Type Bits/KeyID    Date       User ID\r\n";
								Hdr = Hdr + "pub  ";
								string Name;
								if (this.UserIDCount > 0)
								{
										Name = this.get_UserIDs(0).Name;
								}
								else
								{
										Name = "Unknown";
								}
								string Date = this.Timestamp.Date.ToString("yyyy/MM/dd");
								Hdr = Hdr + this.BitsInKey.ToString() + "/" + SBPGPUtils.__Global.KeyID2Str(this.KeyID(), true) + " " + Date + " " + Name + "\r\n\r\n";
								byte[] HdrData = SBUtils.__Global.BytesOfString(Hdr);
								Stream.Write(HdrData, 0, (HdrData != null) ? (HdrData.Length) : (0));
								SBUtils.__Global.ReleaseString(ref Hdr);
								SBUtils.__Global.ReleaseString(ref Name);
								SBUtils.__Global.ReleaseString(ref Date);
								SBUtils.__Global.ReleaseArray(ref HdrData);
						}
						TElPGPKeyring KeyRing = new TElPGPKeyring();
						try
						{
								// This method never writes trust packets, whatever FWriteFlags
								// holds.
								KeyRing.WriteTrust = false;
								KeyRing.AddPublicKey(this);
								KeyRing.ArmorBoundary = FArmorBoundary;
								KeyRing.ArmorHeaders.Assign(FArmorHeaders);
								KeyRing.Save(Stream, null, Armor);
						}
						finally
						{
								object o__0 = KeyRing;
								SBUtils.__Global.FreeAndNil(ref o__0);
								KeyRing = o__0 as TElPGPKeyring;
						}
				}

				public void SaveToFile(string Filename, bool Armor = false)
				{
						if (FReadOnly == false)
						{
								throw new EElPGPKeyException("Key data not set");
						}
						else
						{
								// FileMode.Create replaces any existing file.
								FileStream FileStream = new FileStream(Filename, FileMode.Create);
								try
								{
										SaveToStream(FileStream, Armor);
								}
								finally
								{
										object o__0 = FileStream;
										SBUtils.__Global.FreeAndNil(ref o__0);
										FileStream = o__0 as FileStream;
								}
						}
				}

				/// <summary>
				/// Adds a copy of Subkey and returns its index, or updates the equal subkey already
				/// present and returns that index. Throws for version 2 and 3 keys. With a secret
				/// key attached, a new subkey is not added and the result is -1.
				/// </summary>
				public int AddSubkey(TElPGPPublicSubkey Subkey)
				{
						int Result = -1;

						if ((FKey.Version == 3) || (FKey.Version == 2))
						{
								throw new EElPGPInvalidKeyException("Invalid key version");
						}
						if (this.IsValidSubkey(Subkey))
						{
								int I__ = this.SubkeyCount - 1;
								int I = 0;
								if (I <= I__)
								{
										unchecked
										{
												I__ ++;
												do
												{
														if (Subkey.Compare(this[I]))
														{
																this[I].Update(Subkey);
																Result = I;
																return Result;
														}
														I++;
												} while (I != I__);
											}
									}
									if (FSecretKey == null)
									{
											TElPGPPublicSubkey NewSubkey = new TElPGPPublicSubkey();
											NewSubkey.Assign(Subkey);
											// The copy points back at this key as its parent.
											NewSubkey.FSupkey = this;
											Result = FSubkeys.Add(NewSubkey);
											NewSubkey = null;
									}
						}
						return Result;
				}

				/// <summary>
				/// Frees every entry in FSubkeys and empties it. It works on FSubkeys directly, not
				/// through SubkeyCount, so an attached secret key is ignored.
				/// </summary>
				public void ClearSubkeys()
				{
						int I__ = FSubkeys.Count - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if (FSubkeys[I] != null)
												{
														(FSubkeys[I] as TElPGPPublicSubkey).Free();
												}
												I++;
										} while (I != I__);
									}
							}
							FSubkeys.Clear();
				}

				/// <summary>
				/// Adds a copy of User and returns its index, or updates the first entry that
				/// Compare finds equal and returns that index. Returns -1 only when IsValidUserID
				/// refuses the user. Unlike the attribute path, there is no version check.
				/// </summary>
				public int AddUserID(TElPGPUserID User)
				{
						int Result = -1;
						if (this.IsValidUserID(User))
						{
								int I__ = FUsers.Count - 1;
								int I = 0;
								if (I <= I__)
								{
										unchecked
										{
												I__ ++;
												do
												{
														if (User.Compare(FUsers[I] as TElPGPUserID))
														{
																(FUsers[I] as TElPGPUserID).Update(User);
																Result = I;
																return Result;
														}
														I++;
												} while (I != I__);
											}
									}
									TElPGPUserID NewUser = new TElPGPUserID();
									NewUser.Assign(User);
									Result = FUsers.Add(NewUser);
									NewUser = null;
						}
						return Result;
				}

				/// <summary>
				/// Same merge-or-copy rule as AddUserID, applied to attributes, but throws on
				/// version 2 and 3 keys.
				/// </summary>
				public int AddUserAttr(TElPGPUserAttr User)
				{
						int Result = -1;

						if ((FKey.Version == 3) || (FKey.Version == 2))
						{
								throw new EElPGPInvalidKeyException("Invalid key version");
						}
						if (this.IsValidUserAttr(User))
						{
								int I__ = FUserAttrs.Count - 1;
								int I = 0;
								if (I <= I__)
								{
										unchecked
										{
												I__ ++;
												do
												{
														if (User.Compare(FUserAttrs[I] as TElPGPUserAttr))
														{
																(FUserAttrs[I] as TElPGPUserAttr).Update(User);
																Result = I;
																return Result;
														}
														I++;
												} while (I != I__);
											}
									}
									TElPGPUserAttr NewUserAttr = new TElPGPUserAttr();
									NewUserAttr.Assign(User);
									Result = FUserAttrs.Add(NewUserAttr);
									NewUserAttr = null;
						}
						return Result;
				}

				/// <summary>
				/// Frees and removes the user ID at Index. Returns false for an index outside
				/// 0..count-1.
				/// </summary>
				public bool RemoveUserID(int Index)
				{
						bool Result = (Index >= 0) && (Index < FUsers.Count);
						if (Result == true)
						{
								this.get_UserIDs(Index).Free();
								FUsers.RemoveAt(Index);
						}
						return Result;
				}

				/// <summary>
				/// Removes the first user ID that Compare finds equal to User, which need not be
				/// the same object. Returns false when none matches.
				/// </summary>
				public bool RemoveUserID(TElPGPUserID User)
				{
							bool Result = false;

							int I__ = this.UserIDCount - 1;
							int I = 0;
							if (I <= I__)
							{
									unchecked
									{
											I__ ++;
											do
											{
													if (this.get_UserIDs(I).Compare(User))
													{
															Result = this.RemoveUserID(I);
															return Result;
													}
													I++;
											} while (I != I__);
										}
								}
								return Result;
				}

				public bool RemoveUserAttr(int Index)
				{
						bool Result = (Index >= 0) && (Index < FUserAttrs.Count);
						if (Result == true)
						{
								this.get_UserAttrs(Index).Free();
								FUserAttrs.RemoveAt(Index);
						}
						return Result;
				}

				/// <summary>
				/// Removes the first attribute that Compare finds equal to UserAttr. Returns false
				/// when none matches.
				/// </summary>
				public bool RemoveUserAttr(TElPGPUserAttr UserAttr)
				{
						bool Result = false;

						int I__ = this.UserAttrCount - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if (this.get_UserAttrs(I).Compare(UserAttr))
												{
														Result = this.RemoveUserAttr(I);
														return Result;
												}
												I++;
										} while (I != I__);
									}
							}
							return Result;
				}

				/// <summary>
				/// Frees each user ID, then empties the list.
				/// </summary>
				public void ClearUserIDs()
				{
						int I__ = FUsers.Count - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if (FUsers[I] != null)
												{
														(FUsers[I] as TElPGPUserID).Free();
												}
												I++;
										} while (I != I__);
									}
							}
							FUsers.Clear();
				}

				public void ClearUserAttrs()
				{
						int I__ = FUserAttrs.Count - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												if (FUserAttrs[I] != null)
												{
														(FUserAttrs[I] as TElPGPUserAttr).Free();
												}
												I++;
										} while (I != I__);
									}
							}
							FUserAttrs.Clear();
				}
				#region Async methods

				/// <summary>
				/// Prepares the primary key and then each subkey with the same MultiUse setting.
				/// </summary>
				public override void PrepareForEncryption(bool MultiUse = false)
				{
						base.PrepareForEncryption(MultiUse);

						int I__ = this.SubkeyCount - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												this[I].PrepareForEncryption(MultiUse);
												I++;
										} while (I != I__);
									}
						}
				}

				/// <summary>
				/// Cancels the primary key's preparation, then each subkey's.
				/// </summary>
				public override void CancelPreparation()
				{
						base.CancelPreparation();

						int I__ = this.SubkeyCount - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												this[I].CancelPreparation();
												I++;
										} while (I != I__);
									}
						}
				}

				/// <summary>
				/// True only when the primary key and every subkey report finished. Because
				/// &amp;&amp; short-circuits, the remaining subkeys are not asked once one reports
				/// unfinished.
				/// </summary>
				public override bool AsyncOperationFinished()
				{
						bool Result = base.AsyncOperationFinished();

						int I__ = this.SubkeyCount - 1;
						int I = 0;
						if (I <= I__)
						{
								unchecked
								{
										I__ ++;
										do
										{
												Result = Result && this[I].AsyncOperationFinished();
												I++;
										} while (I != I__);
									}
							}
							return Result;
				}
				#endregion

				/// <summary>
				/// Hides the base event. Handlers are combined into FOnRead, which Load hands to
				/// the processor.
				/// </summary>
				protected internal new event TSBPGPReadEvent OnRead
				{
						add
						{
								FOnRead = Delegate.Combine(FOnRead, value) as TSBPGPReadEvent;
						}
						remove
						{
								FOnRead = Delegate.Remove(FOnRead, value) as TSBPGPReadEvent;
						}
				}

				/// <summary>
				/// Handlers are combined into FOnWrite, which Save assigns to each packet before
				/// writing it.
				/// </summary>
				protected internal new event TSBPGPWriteEvent OnWrite
				{
						add
						{
								FOnWrite = Delegate.Combine(FOnWrite, value) as TSBPGPWriteEvent;
						}
						remove
						{
								FOnWrite = Delegate.Remove(FOnWrite, value) as TSBPGPWriteEvent;
						}
				}

				#endregion

				#region Properties

				public string ArmorBoundary
				{
						get
						{
								return FArmorBoundary;
						}
						set
						{
								FArmorBoundary = value;
						}
				}

				/// <summary>
				/// Returns the list itself, so callers edit the headers in place. SaveToStream and
				/// Assign copy its contents.
				/// </summary>
				public TElStringList ArmorHeaders
				{
						get
						{
								return FArmorHeaders;
						}
				}

				/// <summary>
				/// Indexer exposed under the name Subkeys. It forwards to GetSubkeys, so it reads
				/// the secret key's subkeys when one is attached.
				/// </summary>
				[System.Runtime.CompilerServices.IndexerName("Subkeys")]
				public TElPGPPublicSubkey this[int Index]
				{
						get
						{
								return this.GetSubkeys(Index);
						}
				}

				[System.Runtime.CompilerServices.SpecialName]
				public TElPGPUserID get_UserIDs(int Index)
				{
						return this.GetUserID(Index);
				}

				[System.Runtime.CompilerServices.SpecialName]
				public TElPGPUserAttr get_UserAttrs(int Index)
				{
						return this.GetUserAttr(Index);
				}

				[System.Runtime.CompilerServices.SpecialName]
				public int get_PreferredSymAlgs(int Index)
				{
						return this.GetPreferredSymAlgs(Index);
				}

				[System.Runtime.CompilerServices.SpecialName]
				public int get_PreferredHashAlgs(int Index)
				{
						return this.GetPreferredHashAlgs(Index);
				}

				[System.Runtime.CompilerServices.SpecialName]
				public int get_PreferredComprAlgs(int Index)
				{
						return this.GetPreferredComprAlgs(Index);
				}

				public int SubkeyCount
				{
						get
						{
								return this.GetSubkeyCount();
						}
				}

				public int UserIDCount
				{
						get
						{
								return this.GetUserIDCount();
						}
				}

				public int UserAttrCount
				{
						get
						{
								return this.GetUserAttrCount();
						}
				}

				/// <summary>
				/// Trust record of the key packet; SetKeyTrust writes its flags.
				/// </summary>
				public TElPGPTrust Trust
				{
						get
						{
								return FTrust;
						}
				}

				/// <summary>
				/// Reading maps the key's owner trust to a level; writing sets flags across the
				/// key, users, subkeys and signatures.
				/// </summary>
				public int KeyTrust
				{
						get
						{
								return this.GetKeyTrust();
						}
						set
						{
								this.SetKeyTrust(value);
						}
				}

				/// <summary>
				/// Null unless a secret key is attached.
				/// </summary>
				public TElPGPSecretKey SecretKey
				{
						get
						{
								return this.GetSecretKey();
						}
				}

				public bool WriteOldPrefix
				{
						get
						{
								return FWriteOldPrefix;
						}
						set
						{
								FWriteOldPrefix = value;
						}
				}

				/// <summary>
				/// These counts come from the first matching subpacket that GetPreferredAlgsExt
				/// finds, and are 0 when there is none.
				/// </summary>
				public int PreferredSymAlgCount
				{
						get
						{
								return this.GetPreferredSymAlgCount();
						}
				}

				public int PreferredHashAlgCount
				{
						get
						{
								return this.GetPreferredHashAlgCount();
						}
				}

				public int PreferredComprAlgCount
				{
						get
						{
								return this.GetPreferredComprAlgCount();
						}
				}

				#endregion

		}

}
