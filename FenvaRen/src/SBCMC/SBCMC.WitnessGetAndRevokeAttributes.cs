/*
 * Holds four CMC control attributes that each write their fields as an ASN.1 SEQUENCE through the
 * tag tree and read them back with strict shape checks. Each SaveToBuffer builds a temporary root
 * tag, adds one child per field in a fixed order, leaves out optional fields that still hold their
 * unset value, and serializes the root. Each LoadFromBuffer parses into a temporary root, expects
 * exactly one constrained child, and checks field counts and types while assigning fields,
 * throwing EElCertificateRequestError at the first mismatch; a failed load can therefore leave
 * earlier fields already changed. Both methods release the temporary root in a finally block, and
 * each class exposes a nested MetaClass singleton that reports its concrete type and creates
 * default instances.
 */
namespace SBCMC
{
 #pragma warning disable 1591

	using System;
	using System.Runtime.InteropServices;
	using SBStrUtils;
	using SBUtils;
	using SBX509;
	using SBConstants;
	using SBCustomCertStorage;
	using SBRandom;
	using SBSHA;
	using SBPKCS10;
	using SBPKCS7Utils;
	using SBX509Ext;
	using SBASN1Tree;
	using SBASN1;
	using SBSymmetricCrypto;
	using SBCryptoProv;
	using SBPKCS12;
	using SBPKCS5;
	using SBRSA;
	using SBCertValidator;
	using SBCMS;
	using SBPEM;
	using SBDSA;
	using SBRDN;
	using static SBConstants.__Global;
	using static SBUtils.__Global;
	using static SBStrUtils.__Global;
	using static SBASN1Tree.__Global;
	using static SBASN1.__Global;
	using static SBCMC.__Global;
	
	/// <summary>
	/// Control attribute holding one body part id and a list of body ids, encoded as SEQUENCE {
	/// INTEGER, SEQUENCE OF INTEGER }.
	/// </summary>
	[ComVisible(true)]
	public class TElLraPopWitnessAttribute : TElControlAttribute
	{
		private int FBodyPartId;
		/// <summary>
		/// Body ids in encoding order; the constructor starts the array empty, and SaveToBuffer
		/// treats null the same as empty.
		/// </summary>
		private int[] FBodyIds;

		#region Property Access Methods

		protected override byte[] GetOID()
		{
			return SB_CMC_OID_LRA_POP_WITNESS;
		}

		private int GetBodyPartId( )
		{
			return FBodyPartId;
		}

		private void SetBodyPartId(int Value)
		{
			FBodyPartId = Value;
		}

		private int[] GetBodyIds( )
		{
			// Returns the stored array itself, so edits made through the returned reference change
			// what SaveToBuffer writes; only the setter takes a copy.
			return FBodyIds;
		}

		private void SetBodyIds(int[] Value)
		{
			// Copies the caller's array, so later edits to that array do not reach this attribute.
			FBodyIds = CloneArray(Value);
		}

		#endregion

		#region Constructor & Destructor

		public TElLraPopWitnessAttribute () 
		{
			FBodyPartId = 0;
			SetLength(ref FBodyIds, 0);
		}

		public override void Destroy()
		{
			// Releases the body id array before the base class runs its own teardown.
			ReleaseArray(ref FBodyIds);
            base.Destroy();
		}

		#endregion

		#region Properties

		public byte[] OID
		{
		 get {return this.GetOID();}
	 } 
		public int BodyPartId
		{
		 get {return this.GetBodyPartId();}
		 set {this.SetBodyPartId(value);}
	 } 
		public int[] BodyIds
		{
		 get {return this.GetBodyIds();}
		 set {this.SetBodyIds(value);}
	 } 

	#endregion

		/// <summary>
		/// Writes BodyPartId followed by an inner SEQUENCE of the body ids in array order. Example:
		/// BodyPartId 5 with BodyIds [1, 2] gives SEQUENCE { 5, SEQUENCE { 1, 2 } }.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag FltagMain = null;
			TElASN1SimpleTag ftagToken = null;
			TElASN1ConstrainedTag ftagTokens = null;
			int i = 0;
			bool SaveToBuffer = false;

			try 
			{
                FltagMain = TElASN1ConstrainedTag.CreateInstance();
                FltagMain.TagId = (int)SBASN1.__Global.SB_ASN1_SEQUENCE;

                // AddField returns the index of the new child, and false requests a primitive tag;
                // AsSimpleTag exposes that tag so the integer can be written into it.
                ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                ASN1WriteInteger(ftagToken, FBodyPartId);

                // The second child is a constrained tag retagged as SEQUENCE. It is added even
                // when there are no ids, so an empty list still produces an empty inner SEQUENCE.
                ftagTokens = FltagMain.GetField(FltagMain.AddField(true)) as TElASN1ConstrainedTag;
                ftagTokens.TagId = (int)SBASN1.__Global.SB_ASN1_SEQUENCE;

                for (i = 0; i < (FBodyIds == null ? 0 : FBodyIds.Length); i++ )
				{
					ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ftagTokens.GetField(ftagTokens.AddField(false)));
					ASN1WriteInteger(ftagToken, FBodyIds[i]);                    
                }

                // The return value and the final Size come from the tag tree's own serialization;
                // this method adds no checks of its own.
                SaveToBuffer = FltagMain.SaveToBuffer(ref Buffer, StartIndex, ref Size);                     

			}
			finally 
			{
                // The root is freed in finally, so it is released on the exception path as well as
                // on success.
                object tmp = FltagMain;
                FreeAndNil(ref tmp);
                FltagMain = null;
			}
			return SaveToBuffer;
		}
		
		/// <summary>
		/// Parses Size bytes starting at StartIndex and expects SEQUENCE { INTEGER, SEQUENCE } as
		/// the only element. Any shape mismatch throws EElCertificateRequestError, and BodyPartId
		/// is assigned before BodyIds is rebuilt.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
		{
			TElASN1ConstrainedTag FltagMain = null;
			TElASN1ConstrainedTag ftagToken = null;
			TElASN1ConstrainedTag ftagTokens = null;
			TElASN1SimpleTag ftag = null;
			int i = 0;
			
    		try 
    		{
                FltagMain = TElASN1ConstrainedTag.CreateInstance();
				// A parse failure reported by the tag tree raises the same corruption exception as
				// a shape error.
				if(!FltagMain.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				// The buffer must hold exactly one element, and it must be constrained. Checking
				// this first keeps the cast below from yielding null.
				if (FltagMain.Count != 1 || !FltagMain.GetField(0).IsConstrained) 
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				ftagToken = FltagMain.GetField(0) as TElASN1ConstrainedTag;
				// Requires a SEQUENCE of exactly two fields, an INTEGER and then a SEQUENCE. Any
				// other layout is rejected before any field is assigned.
				if(!ftagToken.CheckType((int)SBASN1.__Global.SB_ASN1_SEQUENCE, true) 
					|| ftagToken.Count != 2 
					|| !ftagToken.GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false)
					|| !ftagToken.GetField(1).CheckType((int)SBASN1.__Global.SB_ASN1_SEQUENCE, true))
					throw new EElCertificateRequestError("Control attribute values is corrupted");


                FBodyPartId = ASN1ReadInteger(ftagToken.GetField(0));

                ftagTokens = ftagToken.GetField(1) as TElASN1ConstrainedTag;
                // The array is sized to the entry count up front, so its length always matches the
                // inner SEQUENCE even when some entries are skipped below.
                SetLength(ref FBodyIds, ftagTokens.Count);

                for (i = 0; i < ftagTokens.Count; i++)
				{
					// Constrained entries are skipped without being read, so their slot keeps
					// whatever SetLength left there and no error is raised.
					if(ftagTokens.GetField(i).IsConstrained)
						continue;
					ftag = ftagTokens.GetField(i) as TElASN1SimpleTag;
                    // Primitive entries are not type-checked and go straight to ASN1ReadInteger at
                    // the same index, so order is kept: an inner SEQUENCE { 3, 7 } gives BodyIds
                    // [3, 7].
                    FBodyIds[i] = ASN1ReadInteger(ftag);
                }                       
                    
			}
			finally 
			{
                object tmp = FltagMain;
                FreeAndNil(ref tmp);
                FltagMain = null;
			}
		}

	
		/// <summary>
		/// Meta class for TElLraPopWitnessAttribute
		/// </summary>
		new public class MetaClass : TElControlAttribute.MetaClass
		{
			public MetaClass()
			{
			}

			/// <summary>
			/// Shared instance created once by the static constructor; both Instance and
			/// GetMetaClass return it.
			/// </summary>
			internal static readonly MetaClass fInstance;

			public static MetaClass Instance
			{
				 get
				 {
					 return fInstance;
				 }
			 } 

			public override Type ActualType
			{
				 get
				 {
					 return typeof(TElLraPopWitnessAttribute);
				 }
			 } 


			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// Creates a new attribute with default field values, so code that holds only the
			/// metaclass can build instances of this exact type.
			/// </summary>
			public override object @new()
			{
				return new TElLraPopWitnessAttribute();;
			}
		} /*class MetaClass*/
		
		/// <summary>
		/// Returns the shared metaclass rather than a new one, so every instance of this class
		/// reports the same object.
		/// </summary>
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			 return TElLraPopWitnessAttribute.MetaClass.fInstance;
		 }
	}
	
	/// <summary>
	/// Control attribute naming a certificate by issuer general name and serial number, encoded as
	/// a two-field SEQUENCE.
	/// </summary>
	[ComVisible(true)]
	public class TElGetCertificateAttribute : TElControlAttribute
	{
		private TElGeneralName FIssuerName;
		/// <summary>
		/// The serial number is a plain int, so it goes through the integer helpers and is limited
		/// to the int range.
		/// </summary>
		private int FSerialNumber;

		#region Property Access Methods

		protected override byte[] GetOID()
		{
			return SB_CMC_OID_GET_CERT;
		}

		private TElGeneralName GetIssuerName( )
		{
			return FIssuerName;
		}

		private void SetIssuerName(TElGeneralName Value)
		{
			// Stores the reference as given, without making a copy.
			FIssuerName = Value;
		}

		private int GetSerialNumber( )
		{
			return FSerialNumber;
		}

		private void SetSerialNumber(int Value)
		{
			FSerialNumber = Value;
		}
		
		#endregion

		#region Constructor & Destructor

		public TElGetCertificateAttribute () 
		{
			FIssuerName = null;
			FSerialNumber = 0;
		}

		public override void Destroy()
		{
			// Only clears the reference and does not release the name object, unlike the name
			// fields of TElGetCRLAttribute.
			FIssuerName = null;
            base.Destroy();
		}

		#endregion

		#region Properties

		public byte[] OID
		{
		 get {return this.GetOID();}
	 } 
		public TElGeneralName IssuerName
		{
		 get {return this.GetIssuerName();}
		 set {this.SetIssuerName(value);}
	 } 
		public int SerialNumber
		{
		 get {return this.GetSerialNumber();}
		 set {this.SetSerialNumber(value);}
	 } 

	#endregion

		/// <summary>
		/// Always writes both fields, in the order issuer name then INTEGER serial. FIssuerName is
		/// used without a null check, so it must be set before saving.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag FltagMain = null;
			TElASN1SimpleTag FltagToken = null;
			bool SaveToBuffer = false;
			
			try 
			{
                FltagMain = TElASN1ConstrainedTag.CreateInstance();
                FltagMain.TagId = (int)SBASN1.__Global.SB_ASN1_SEQUENCE;

                // The issuer name fills a primitive child tag through its own SaveToTag.
                FltagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                FIssuerName.SaveToTag(FltagToken);

                FltagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                ASN1WriteInteger(FltagToken, FSerialNumber);

                SaveToBuffer = FltagMain.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally 
			{
                object tmp = FltagMain;
                FreeAndNil(ref tmp);
                FltagMain = null;
			}
			return SaveToBuffer;
		}
		
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
		{
			TElASN1ConstrainedTag FltagMain = null;
			TElASN1ConstrainedTag ftagToken = null;

    		try 
    		{
                FltagMain = TElASN1ConstrainedTag.CreateInstance();
				if(!FltagMain.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				// The single top-level element must be constrained before it is cast; otherwise
				// the cast below would produce null.
				if (FltagMain.Count != 1 || !FltagMain.GetField(0).IsConstrained) 
					throw new EElCertificateRequestError("Control attribute values is corrupted");

                ftagToken = FltagMain.GetField(0) as TElASN1ConstrainedTag;
				// Only the second field's type is checked here. The first field is validated by
				// TElGeneralName.LoadFromTag below.
				if(!ftagToken.CheckType((int)SBASN1.__Global.SB_ASN1_SEQUENCE, true)
					|| ftagToken.Count != 2 
					|| !ftagToken.GetField(1).CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

                // Each load creates a new name object, so a name assigned earlier through the
                // property is no longer referenced by this attribute.
                FIssuerName = new TElGeneralName();                    
                if(!FIssuerName.LoadFromTag(ftagToken.GetField(0)))
					throw new EElCertificateRequestError("Control attribute values is corrupted");
                    
                // The serial is read only after the issuer name loads successfully, so a bad name
                // leaves SerialNumber unchanged.
                FSerialNumber = ASN1ReadInteger(ftagToken.GetField(1));                    
                    
			}
			finally 
			{
                object tmp = FltagMain;
                FreeAndNil(ref tmp);
                FltagMain = null;
			}
	}
	
		/// <summary>
		/// Meta class for TElGetCertificateAttribute
		/// </summary>
		new public class MetaClass : TElControlAttribute.MetaClass
		{
			public MetaClass()
			{
			}

			/// <summary>
			/// Single metaclass instance built by the static constructor and returned by both
			/// Instance and GetMetaClass.
			/// </summary>
			internal static readonly MetaClass fInstance;

			public static MetaClass Instance
			{
				 get
				 {
					 return fInstance;
				 }
			 } 

			public override Type ActualType
			{
				 get
				 {
					 return typeof(TElGetCertificateAttribute);
				 }
			 } 


			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// Creates a new attribute with no issuer name and serial number 0.
			/// </summary>
			public override object @new()
			{
				return new TElGetCertificateAttribute();;
			}
		} /*class MetaClass*/
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			 return TElGetCertificateAttribute.MetaClass.fInstance;
		 }
	}
	
	/// <summary>
	/// Control attribute asking for a CRL. It has a required issuer distinguished name followed by
	/// an optional CRL name, time and reason flags.
	/// </summary>
	[ComVisible(true)]
	public class TElGetCRLAttribute : TElControlAttribute
	{
		private TElRelativeDistinguishedName FIssuerName;
		private TElGeneralName FCRLName;
		/// <summary>
		/// DateTime.FromOADate(0) marks the time as not set: the constructor assigns it, and
		/// SaveToBuffer leaves the time out while the field still equals it.
		/// </summary>
		private DateTime FTime;
		/// <summary>
		/// Zero means no reason flags, and SaveToBuffer writes the BIT STRING only when this value
		/// is non-zero.
		/// </summary>
		private int FReasonFlags;

		#region Property Access Methods

		protected override byte[] GetOID()
		{
			return SB_CMC_OID_GET_CRL;
		}

		private TElRelativeDistinguishedName GetIssuerName( )
		{
			return FIssuerName;
		}

		private void SetIssuerName(TElRelativeDistinguishedName Value)
		{
			FIssuerName = Value;
		}

		private TElGeneralName GetCRLName( )
		{
			return FCRLName;
		}

		private void SetCRLName(TElGeneralName Value)
		{
			FCRLName = Value;
		}

		private DateTime GetTime( )
		{
			return FTime;
		}

		private void SetTime(DateTime Value)
		{
			FTime = Value;
		}

		private int GetReasons( )
		{
			return FReasonFlags;
		}

		private void SetReasons(int Value)
		{
			FReasonFlags = Value;
		}

		#endregion
		
		#region Constructor & Destructor

		public TElGetCRLAttribute () 
		{
			FIssuerName = null;
			FCRLName = null;
			FTime = DateTime.FromOADate(0);
            FReasonFlags = 0;
		}

		public override void Destroy()
		{
			// Frees both name objects, including ones supplied through the property setters, so a
			// caller must not free or reuse those objects after Destroy.
			if(FIssuerName != null)
			{
                object Obj = FIssuerName;
                FreeAndNil(ref Obj);
                FIssuerName = null;
			}

            if (FCRLName != null)
            {
                object Obj = FCRLName;
                FreeAndNil(ref Obj);
                FCRLName = null;
            }
                    
            base.Destroy();
		}

		#endregion

		#region Properties

		public byte[] OID
		{
		 get {return this.GetOID();}
	 } 
		public TElRelativeDistinguishedName IssuerName
		{
		 get {return this.GetIssuerName();}
		 set {this.SetIssuerName(value);}
	 } 
		public TElGeneralName CRLName
		{
		 get {return this.GetCRLName();}
		 set {this.SetCRLName(value);}
	 } 
		public DateTime Time
		{
		 get {return this.GetTime();}
		 set {this.SetTime(value);}
	 } 
		public int Reasons
		{
		 get {return this.GetReasons();}
		 set {this.SetReasons(value);}
	 } 

	#endregion


		/// <summary>
		/// Writes the issuer first, then whichever of CRL name, time and reasons are set, in that
		/// order. Example: a CRL name and non-zero reasons with no time give a three-element
		/// SEQUENCE of issuer, name and BIT STRING.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag FltagMain = null;
			TElASN1ConstrainedTag ftagIssuer = null;
			TElASN1SimpleTag ftagToken = null;
			bool SaveToBuffer = false;
			
			try 
			{
                FltagMain = TElASN1ConstrainedTag.CreateInstance();
                FltagMain.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;

                ftagIssuer = FltagMain.GetField(FltagMain.AddField(true)) as TElASN1ConstrainedTag;
                // FIssuerName is required and used without a null check; it writes itself into a
                // constrained child tag.
                FIssuerName.SaveToTag(ftagIssuer);

                // A null CRL name is left out, which shifts the later optional fields down by one
                // position.
                if(FCRLName != null)
                {
                    ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                    FCRLName.SaveToTag(ftagToken);
                }

                if(FTime != DateTime.FromOADate(0))
                {
                    ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                    // Turning WriteHeader off stops the tag from emitting its own header. The
                    // bytes from WriteGeneralizedTime are written exactly as returned.
                    ftagToken.WriteHeader = false;
                    ftagToken.Content = WriteGeneralizedTime(FTime);
                }
                
                if(FReasonFlags != 0)
                {
                    ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                    ftagToken.WriteHeader = false;
                    // As with the time, the helper's output is written without the tag adding its
                    // own header.
                    ftagToken.Content = WriteReasonFlags(FReasonFlags);
                }
                
                SaveToBuffer = FltagMain.SaveToBuffer(ref Buffer, StartIndex, ref Size);			
                    
			}
			finally 
			{
                object tmp = FltagMain;
                FreeAndNil(ref tmp);
                FltagMain = null;
			}
			return SaveToBuffer;
		}
		
		/// <summary>
		/// Accepts the layout SaveToBuffer writes: an issuer name and up to three optional fields,
		/// matched by position and type.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
		{
			TElASN1ConstrainedTag FltagMain = null;
			TElASN1ConstrainedTag ftagIssuer = null;
			TElASN1ConstrainedTag ftagSubCRL = null;
			int i = 0;
			bool f = false;
			TElASN1CustomTag ftag = null;
			
    		try 
    		{
                FltagMain = TElASN1ConstrainedTag.CreateInstance();

				if(!FltagMain.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				if (FltagMain.Count != 1 || !FltagMain.GetField(0).IsConstrained) 
					throw new EElCertificateRequestError("Control attribute values is corrupted");

                ftagIssuer = FltagMain.GetField(0) as TElASN1ConstrainedTag;
				// Allows one to four children, the issuer plus at most three optional fields.
				if(ftagIssuer.Count < 1 || ftagIssuer.Count > 4)
					throw new EElCertificateRequestError("Control attribute values is corrupted");                    

                // The issuer must be a constrained element; a primitive first field throws.
                if (!ftagIssuer.GetField(0).IsConstrained)
					throw new EElCertificateRequestError("Control attribute values is corrupted");

                ftagSubCRL = ftagIssuer.GetField(0) as TElASN1ConstrainedTag;
                FIssuerName = new TElRelativeDistinguishedName();                    
                if(!FIssuerName.LoadFromTag(ftagSubCRL, false))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

                // Walks the optional fields from index 1. The flag f records that index 1 has
                // already failed as a CRL name, so it is not tried as one again.
                i = 1;
                while(i < ftagIssuer.Count)
                {
                    ftag = ftagIssuer.GetField(i) as TElASN1CustomTag;
                    // The first optional slot is tried once as a CRL name. If LoadFromTag rejects
                    // it, the partly built name is freed, f is set, and continue repeats index 1
                    // without advancing, so the same element is retested as a time or reason
                    // flags. Example: for [issuer, GeneralizedTime], i = 1 fails as a name, then
                    // passes as a time, and the loop ends at i = 2.
                    if (i == 1 && !f)
					{
						FCRLName = new TElGeneralName();                    
                        if(!FCRLName.LoadFromTag(ftag))
						{
                            object Obj = FCRLName;
                            FreeAndNil(ref Obj);
                            FCRLName = null;
							f = true;
							continue;
						}
					}
                    else if ((i == 1 || i == 2) && ftag.CheckType((int)SB_ASN1_GENERALIZED_TIME, false))
						FTime = GeneralizedTimeToDateTime(StringOfBytes(((TElASN1SimpleTag)ftag).Content));
					else if(ftag.CheckType((int)SBASN1.__Global.SB_ASN1_BITSTRING, false))
						FReasonFlags = ReadReasonFlags(((TElASN1SimpleTag)ftag).Content);
					else
						throw new EElCertificateRequestError("Control attribute values is corrupted");
                    // Only reached by branches that did not continue, so each element is consumed
                    // once, apart from the retried index 1.
                    i++;
                }
			}
			finally 
			{
                object tmp = FltagMain;
                FreeAndNil(ref tmp);
                FltagMain = null;
			}
		}

	
		/// <summary>
		/// Meta class for TElGetCRLAttribute
		/// </summary>
		new public class MetaClass : TElControlAttribute.MetaClass
		{
			public MetaClass()
			{
			}

			/// <summary>
			/// Shared metaclass instance set once by the static constructor.
			/// </summary>
			internal static readonly MetaClass fInstance;

			public static MetaClass Instance
			{
				 get
				 {
					 return fInstance;
				 }
			 } 

			public override Type ActualType
			{
				 get
				 {
					 return typeof(TElGetCRLAttribute);
				 }
			 } 


			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// Creates a new attribute whose time holds the FromOADate(0) unset value and whose
			/// reasons are 0.
			/// </summary>
			public override object @new()
			{
				return new TElGetCRLAttribute();;
			}
		} /*class MetaClass*/
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			 return TElGetCRLAttribute.MetaClass.fInstance;
		 }
	}
	
	/// <summary>
	/// Control attribute requesting revocation. It has an issuer name, serial number and reason,
	/// plus an optional invalidity date, shared secret and comment.
	/// </summary>
	[ComVisible(true)]
	public class TElRevocationRequestAttribute : TElControlAttribute
	{
		private TElRelativeDistinguishedName FIssuerName;
		private int FSerialNumber;
		/// <summary>
		/// Revocation reason written with the ENUMERATED tag. The constructor sets it to 1, and it
		/// is always written.
		/// </summary>
		private int FReason;
		/// <summary>
		/// FromOADate(0) means no invalidity date; SaveToBuffer leaves the date out while the field
		/// holds that value.
		/// </summary>
		private DateTime FInvalidityDate;
		/// <summary>
		/// A null or empty array means no shared secret is written.
		/// </summary>
		private byte[] FSharedSecret;
		private string FComment;

		#region Property Access Methods

		protected override byte[] GetOID()
		{
			return SB_CMC_OID_REVOKE_REQUEST;
		}

		private TElRelativeDistinguishedName GetIssuerName( )
		{
			return FIssuerName;
		}

		private void SetIssuerName(TElRelativeDistinguishedName Value)
		{
			FIssuerName = Value;
		}

		private int GetSerialNumber( )
		{
			return FSerialNumber;
		}

		private void SetSerialNumber(int Value)
		{
			FSerialNumber = Value;
		}

		private int GetReason( )
		{
			return FReason;
		}

		private void SetReason(int Value)
		{
			FReason = Value;
		}

		private DateTime GetInvalidityDate( )
		{
			return FInvalidityDate;
		}

		private void SetInvalidityDate(DateTime Value)
		{
			FInvalidityDate = Value;
		}

		private byte[] GetSharedSecret( )
		{
			// Returns the stored bytes directly; only the setter makes a copy.
			return FSharedSecret;
		}

		private void SetSharedSecret(byte[] Value)
		{
			FSharedSecret = CloneArray(Value);
		}

		private string GetComment( )
		{
			return FComment;
		}

		private void SetComment(string Value)
		{
			FComment = Value;
		}
		
		#endregion

		#region Constructor & Destructor

		public TElRevocationRequestAttribute () 
		{
			FIssuerName = null;
			FSerialNumber = 0;
			FReason = 1;
			FInvalidityDate = DateTime.FromOADate(0);
			FSharedSecret = EmptyArray();
			FComment = "";
		}

		public override void Destroy()
		{
			if(FIssuerName != null)
			{
                object Obj = FIssuerName;
                FreeAndNil(ref Obj);
                FIssuerName = null;
			}
            base.Destroy();
		}

		#endregion

		#region Properties

		public byte[] OID
		{
		 get {return this.GetOID();}
	 } 
		public TElRelativeDistinguishedName IssuerName
		{
		 get {return this.GetIssuerName();}
		 set {this.SetIssuerName(value);}
	 } 
		public int SerialNumber
		{
		 get {return this.GetSerialNumber();}
		 set {this.SetSerialNumber(value);}
	 } 
		public int Reason
		{
		 get {return this.GetReason();}
		 set {this.SetReason(value);}
	 } 
		public DateTime InvalidityDate
		{
		 get {return this.GetInvalidityDate();}
		 set {this.SetInvalidityDate(value);}
	 } 
		public byte[] SharedSecret
		{
		 get {return this.GetSharedSecret();}
		 set {this.SetSharedSecret(value);}
	 } 
		public string Comment
		{
		 get {return this.GetComment();}
		 set {this.SetComment(value);}
	 } 

	#endregion

		/// <summary>
		/// The required fields always come first, in the order issuer, serial, reason. The optional
		/// ones follow as date, secret, comment and are left out when unset. Example: serial 42,
		/// reason 1, no date, a 4-byte secret and an empty comment give four elements: issuer,
		/// INTEGER 42, ENUMERATED 1, OCTET STRING.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag FltagMain = null;
			TElASN1ConstrainedTag ftagIssuer = null;
			TElASN1SimpleTag ftagToken = null;
			bool SaveToBuffer = false;
			
			try 
			{
                FltagMain = TElASN1ConstrainedTag.CreateInstance();
                FltagMain.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;                

                ftagIssuer = FltagMain.GetField(FltagMain.AddField(true)) as TElASN1ConstrainedTag;
                FIssuerName.SaveToTag(ftagIssuer);

                ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                ASN1WriteInteger(ftagToken, FSerialNumber);                    
                    
                ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
				ASN1WriteInteger(ftagToken, FReason);                    
				// The reason is written with the integer helper and then retagged. Its content
				// keeps the integer encoding, but it carries the ENUMERATED tag that
				// LoadFromBuffer checks for.
				ftagToken.TagId = (int)SB_ASN1_ENUMERATED;
                    
                if(FInvalidityDate != DateTime.FromOADate(0))
                {
                    ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                    ftagToken.WriteHeader = false;
                    ftagToken.Content = WriteGeneralizedTime(FInvalidityDate);
                }
                    
                // A null or empty secret is left out entirely rather than written as an empty
                // OCTET STRING.
                if((FSharedSecret == null? 0 : FSharedSecret.Length) > 0)
                {
                    ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                    ftagToken.WriteHeader = false;
                    ftagToken.Content = WriteOctetString(FSharedSecret);
                }

                // A null or empty comment is left out, so a load never sees an empty UTF8String
                // from this method.
                if((FComment == null? 0 : FComment.Length) > 0)
                {
                    ftagToken = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(FltagMain.GetField(FltagMain.AddField(false)));
                    ftagToken.WriteHeader = false;
                    ftagToken.Content = WriteUTF8String(FComment);
                }
                    
                SaveToBuffer = FltagMain.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally 
			{
                object tmp = FltagMain;
                FreeAndNil(ref tmp);
                FltagMain = null;
			}
			return SaveToBuffer;
		}
		
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
		{
			TElASN1ConstrainedTag FltagMain = null;
			TElASN1ConstrainedTag ftagIssuer = null;
			TElASN1ConstrainedTag ftagSerial = null;
			int i = 0;
			TElASN1CustomTag ftag = null;
			
    		try 
    		{
                FltagMain = TElASN1ConstrainedTag.CreateInstance();
                
				if(!FltagMain.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				if (FltagMain.Count != 1 || !FltagMain.GetField(0).IsConstrained) 
					throw new EElCertificateRequestError("Control attribute values is corrupted");

                ftagIssuer = FltagMain.GetField(0) as TElASN1ConstrainedTag;
				// Three required fields plus up to three optional ones give the allowed range of 3
				// to 6.
				if(ftagIssuer.Count < 3 || ftagIssuer.Count > 6)
					throw new EElCertificateRequestError("Control attribute values is corrupted");                    

                    // The issuer must be a constrained element holding the distinguished name; a
                    // primitive first field throws.
                    if (ftagIssuer.GetField(0).IsConstrained)
				{
					ftagSerial = ftagIssuer.GetField(0) as TElASN1ConstrainedTag;
                    FIssuerName = new TElRelativeDistinguishedName();                    
                    if(!FIssuerName.LoadFromTag(ftagSerial, false))
						throw new EElCertificateRequestError("Control attribute values is corrupted");
                }
				else
					throw new EElCertificateRequestError("Control attribute values is corrupted");
                        
                ftag = ftagIssuer.GetField(1);                    
                if(!ftag.CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

                FSerialNumber = ASN1ReadInteger(ftag);                    

                ftag = ftagIssuer.GetField(2);                    
                // The reason must carry the ENUMERATED tag that SaveToBuffer sets; a plain INTEGER
                // here is rejected.
                if(!ftag.CheckType((int)SB_ASN1_ENUMERATED, false))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

                FReason = ASN1ReadInteger(ftag);                    
                    
                // Optional fields are matched by position and type: a time only at index 3, an
                // OCTET STRING at index 3 or 4, and a UTF8String at any later index; anything else
                // throws. Example: a five-element SEQUENCE ending in OCTET STRING and UTF8String
                // sets the secret at i = 3 and the comment at i = 4, and leaves InvalidityDate
                // untouched.
                for(i = 3; i < ftagIssuer.Count; i++)
                {
                    ftag = ftagIssuer.GetField(i);

                    if(i == 3 && ftag.CheckType((int)SB_ASN1_GENERALIZED_TIME, false))
                    {
                        FInvalidityDate = GeneralizedTimeToDateTime(StringOfBytes(((TElASN1SimpleTag)ftag).Content));
                        continue;
                    }
                    else if((i == 3 || i == 4) && ftag.CheckType((int)SB_ASN1_OCTET_STRING, false))
                    {
                        FSharedSecret = ((TElASN1SimpleTag)ftag).Content;
                        continue;
                    }
					else if(ftag.CheckType((int)SB_ASN1_UTF8_STRING, false))
					{
                        // The comment bytes are decoded from UTF-8, and a repeated UTF8String
                        // overwrites the earlier comment.
                        FComment = UTF8ToStr(((TElASN1SimpleTag)ftag).Content);
                        continue;
					}
					else
						throw new EElCertificateRequestError("Control attribute values is corrupted");
                }                    
			}
			finally 
			{
                object tmp = FltagMain;
                FreeAndNil(ref tmp);
                FltagMain = null;
			}
		}

	
		/// <summary>
		/// Meta class for TElRevocationRequestAttribute
		/// </summary>
		new public class MetaClass : TElControlAttribute.MetaClass
		{
			public MetaClass()
			{
			}

			/// <summary>
			/// Single metaclass instance, returned by Instance and by GetMetaClass of every
			/// TElRevocationRequestAttribute.
			/// </summary>
			internal static readonly MetaClass fInstance;

			public static MetaClass Instance
			{
				 get
				 {
					 return fInstance;
				 }
			 } 

			public override Type ActualType
			{
				 get
				 {
					 return typeof(TElRevocationRequestAttribute);
				 }
			 } 


			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// Creates a new attribute with reason 1, an empty secret, an empty comment and the
			/// unset invalidity date.
			/// </summary>
			public override object @new()
			{
				return new TElRevocationRequestAttribute();;
			}
		} /*class MetaClass*/
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			 return TElRevocationRequestAttribute.MetaClass.fInstance;
		 }
	}
}    
