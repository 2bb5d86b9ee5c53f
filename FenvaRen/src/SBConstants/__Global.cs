/*
 * Collects the program's shared constants as public const fields of one partial class, so every
 * value is a compile-time literal and there is no state, method or call order. The groups are
 * line-break strings and byte codes, time-unit counts, 0/1 offset pairs, certificate algorithm
 * IDs, generalized algorithm IDs in 0x7000-0x75FF blocks bounded by FIRST and LAST markers,
 * CryptoAPI-style composed codes, elliptic-curve and GOST parameter IDs, and message texts. C#
 * copies const values into each referencing assembly at compile time, so a changed number reaches
 * other assemblies only after they are rebuilt. Several names share one value, so a number
 * identifies a meaning only within its own group.
 */
using System;
using System.Runtime.InteropServices;

namespace SBConstants
{
  [ComVisibleAttribute(true)]
  public partial class __Global
  { 
    // CR LF
    public const string CRLFStr = "\r\n";
    
    // CR
    public const char CRStr = '\r';
    
    // LF 
    public const char LFStr = '\n';

    // LFLF 
    public const string LFLFStr = "\n\n";                           
    
    // CR LF CR LF 
    public const string CRLFCRLFStr = "\r\n\r\n";                 
    
    // CR LF CR LF zero sign
    public const string CRLFCRLFZeroStr = "\r\n\r\n\0";                 
    
    // CR LF TAB
    public const string CRLFTABStr = "\r\n\t";
    
    // CR LF space
    public const string CRLFSPACEStr = "\r\n ";

    // Two dashes "--"
    public const string TwoDashesStr = "--";
    
    // Space
    public const char SpaceStr = (char)SpaceByte;
    
    // Equal char
    public const char EqualCharStr = '=';

    // TAB
    public const int TabByte = 9;

    // CR
    public const int CRByte = 13;

    // LF
    public const int LFByte = 10;

    // Space
    public const int SpaceByte = 32;

    // Double quote
    public const int DoubleQuoteByte = 34;

    // Colon
    public const int ColonByte = 58;

    // Backslash
    public const int BackslashByte = 92;


    /// <summary>
    /// Equals SecondsInHour times HoursInDay, 3600 * 24 = 86400. SecsPerDay further down holds the
    /// same number, and the two must be kept equal by hand.
    /// </summary>
    public const int SecondsInDay = 86400;          // 60 * 60 * 24, i.e. 60 * 1440

    /// <summary>
    /// Derived as SecondsInMinute * MinutesInHour = 60 * 60, but written as a literal rather than
    /// an expression, so it does not follow if either of those changes.
    /// </summary>
    public const int SecondsInHour = 3600;          // 60 * 60

    /// <summary>
    /// Base unit for the two constants above. SecsPerMin in the time region repeats the value.
    /// </summary>
    public const int SecondsInMinute = 60;          // 60

    /// <summary>
    /// Duplicated by HoursPerDay in the time region. Both are plain literals with no link between
    /// them.
    /// </summary>
    public const int HoursInDay = 24;               // 24
    /// <summary>
    /// Duplicated by MinsPerHour in the time region.
    /// </summary>
    public const int MinutesInHour = 60;            // 60
    /// <summary>
    /// HoursInDay * MinutesInHour = 24 * 60 = 1440, which is why SecondsInDay can be written as 60
    /// * 1440. MinsPerDay repeats the value.
    /// </summary>
    public const int MinutesInDay = 1440;           // 1440;

    //-----------------------------------------------------------
    // AnsiStr base and offset
    //-----------------------------------------------------------
        
    public const int AnsiStrStartOffset = 0;
    /// <summary>
    /// Forms a 0/1 pair with AnsiStrStartOffset. The String and SysString pairs below hold the same
    /// two numbers, so the three pairs are equal by value and differ only in name.
    /// </summary>
    public const int AnsiStrStartInvOffset = 1;

    //-----------------------------------------------------------
    // String base and offset
    //-----------------------------------------------------------

    public const int StringStartOffset = 0;
    /// <summary>
    /// Same 1 as AnsiStrStartInvOffset. Nothing ties the pairs together, so giving one pair a new
    /// value leaves the others unchanged.
    /// </summary>
    public const int StringStartInvOffset = 1;

    //-----------------------------------------------------------
    // SysValKey base and offset
    //-----------------------------------------------------------

    public const int SysStringStartOffset = 0;
    /// <summary>
    /// Third copy of the 0/1 pair. Like the others it is a literal, not a reference to
    /// AnsiStrStartInvOffset.
    /// </summary>
    public const int SysStringStartInvOffset = 1;

    //-----------------------------------------------------------
    // Inversion detectors
    //-----------------------------------------------------------

    // constant for comparison.    
    public const int MaxInt = 0x7FFFFFFF;       

    // Int64 constants analog of the MaxInt constant
    public const long MaxInt64 = 0x7fffffffffffffff;	

    //-----------------------------------------------------------
    //---------- XL path representation separator ---------------
    //-----------------------------------------------------------
    public const char cSBPathSeparator = '\\';

    #region Certificate Algorithm ID constants

    //-----------------------------------------------------------
    //----------- Certificate Algorithm ID constants ------------
    //-----------------------------------------------------------

    // To make a possible conversion to ASN1Enumerated this constants are Int32

    //------- OIDs in the form of 1.2.840.113549.1.1.1 ----------
    public const int SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION = 0;            // 1.2.840.113549.1.1.1
    /// <summary>
    /// The certificate algorithm IDs are small consecutive integers, not encodings of the OIDs in
    /// the trailing comments. RSA encryption is 0 and MD2 with RSA is 1, while their OID arcs end
    /// in 1 and 2, so an ID says nothing about its OID by itself.
    /// </summary>
    public const int SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION = 1;           // 1.2.840.113549.1.1.2
    public const int SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION = 2;           // 1.2.840.113549.1.1.4
    public const int SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION = 3;          // 1.2.840.113549.1.1.5
    
    /// <summary>
    /// Key algorithm ID, as opposed to DSA_SHA1 = 5 below, which names the signature combination of
    /// DSA with SHA-1.
    /// </summary>
    public const int SB_CERT_ALGORITHM_ID_DSA = 4;                       // 1.2.840.10040.4.1    

    public const int SB_CERT_ALGORITHM_ID_DSA_SHA1 = 5;                  // 1.2.840.10040.4.3    

    /// <summary>
    /// Diffie-Hellman public key ID. It continues the consecutive run of values that ends at 35.
    /// </summary>
    public const int SB_CERT_ALGORITHM_DH_PUBLIC = 6;                    // 1.2.840.113549.1.3.1          

    /// <summary>
    /// Value order does not follow OID order. SHA-224 with RSA gets 7 although its OID ends in 14,
    /// while SHA-256 with RSA gets 8 for an OID ending in 11. Sorting by ID therefore gives a
    /// different order from sorting by OID.
    /// </summary>
    public const int SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION  = 7;       // 1.2.840.113549.1.1.14         
    public const int SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION  = 8;       // 1.2.840.113549.1.1.11         
    public const int SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION  = 9;       // 1.2.840.113549.1.1.12         
    public const int SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION  = 10;      // 1.2.840.113549.1.1.13         

    /// <summary>
    /// PSS and OAEP get IDs 11 and 12 of their own, separate from the hash-specific RSA signature
    /// IDs 1-3 and 7-10.
    /// </summary>
    public const int SB_CERT_ALGORITHM_ID_RSAPSS  = 11;                  // 1.2.840.113549.1.1.10         
    public const int SB_CERT_ALGORITHM_ID_RSAOAEP  = 12;                 // 1.2.840.113549.1.1.7          

    public const int SB_CERT_ALGORITHM_RSASIGNATURE_RIPEMD160 = 13;      // 1.3.36.3.3.1.2                

    public const int SB_CERT_ALGORITHM_ID_ELGAMAL = 14;                  // 1.3.14.7.2.1.1                

    public const int SB_CERT_ALGORITHM_SHA1_ECDSA = 15;                  // 1.2.840.10045.4.1             
    
    public const int SB_CERT_ALGORITHM_RECOMMENDED_ECDSA = 16;           // 1.3.14.3.2.26 // Recommended for code 0x25 because OID 1.2.840.10045.4.2 is WRONG !   

    /// <summary>
    /// SHA-2 ECDSA signatures occupy 17-20 in digest-size order 224, 256, 384, 512. The RSA block
    /// 7-10 and the SHA-3 blocks 48-59 use the same order.
    /// </summary>
    public const int SB_CERT_ALGORITHM_SHA224_ECDSA = 17;                // 1.2.840.10045.4.3.1           
    public const int SB_CERT_ALGORITHM_SHA256_ECDSA = 18;                // 1.2.840.10045.4.3.2           
    public const int SB_CERT_ALGORITHM_SHA384_ECDSA = 19;                // 1.2.840.10045.4.3.3           
    public const int SB_CERT_ALGORITHM_SHA512_ECDSA = 20;                // 1.2.840.10045.4.3.4           

    /// <summary>
    /// Names the elliptic-curve key type itself, distinct from the ECDSA signature IDs around it,
    /// in the same way that 4 is DSA and 5 is DSA with SHA-1.
    /// </summary>
    public const int SB_CERT_ALGORITHM_EC = 21;                          // 1.2.840.10045.2.1             

    public const int SB_CERT_ALGORITHM_SPECIFIED_ECDSA  = 22;            // 1.2.840.10045.2.0 //?         

    /// <summary>
    /// The 1994 and 2001 GOST key algorithms are 23 and 24. Their signature forms with GOST R 34.11
    /// hashing follow at 25 and 26.
    /// </summary>
    public const int SB_CERT_ALGORITHM_GOST_R3410_1994 = 23;             // 1.2.643.2.2.19                
    public const int SB_CERT_ALGORITHM_GOST_R3410_2001 = 24;             // 1.2.643.2.2.20                

    public const int SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994  = 25;
    public const int SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001  = 26; // 1.2.643.2.2.3                 

    /// <summary>
    /// The _PLAIN ECDSA variants form their own run, 27-32, instead of sharing IDs with 15-20. A
    /// plain and a non-plain signature over the same hash therefore never compare equal: SHA-256 is
    /// 18 in one run and 29 in the other.
    /// </summary>
    public const int SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN      = 27;       // 0.4.0.127.0.7.1.1.4.1.1       
    public const int SB_CERT_ALGORITHM_SHA224_ECDSA_PLAIN    = 28;       // 0.4.0.127.0.7.1.1.4.1.2       
    public const int SB_CERT_ALGORITHM_SHA256_ECDSA_PLAIN    = 29;       // 0.4.0.127.0.7.1.1.4.1.3       
    public const int SB_CERT_ALGORITHM_SHA384_ECDSA_PLAIN    = 30;       // 0.4.0.127.0.7.1.1.4.1.4       
    public const int SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN    = 31;       // 0.4.0.127.0.7.1.1.4.1.5       
    public const int SB_CERT_ALGORITHM_RIPEMD160_ECDSA_PLAIN = 32;       // 0.4.0.127.0.7.1.1.4.1.7       

    public const int SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION = 33;    // 1.2.840.113549.1.1.16     

    /// <summary>
    /// DSA with SHA-224 and SHA-256 take 34 and 35, the highest values of the consecutive run that
    /// starts at 0.
    /// </summary>
    public const int SB_CERT_ALGORITHM_ID_DSA_SHA224 = 34;               // 2.16.840.1.101.3.4.3.1       
    public const int SB_CERT_ALGORITHM_ID_DSA_SHA256 = 35;               // 2.16.840.1.101.3.4.3.2       

    /// <summary>
    /// The numbering jumps from 35 to 48 here. The SHA-3 groups then run 48-61 in steps of four
    /// sizes: SHA3-256 is 49 with RSA, 53 with ECDSA and 57 as plain ECDSA.
    /// </summary>
    public const int SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION = 48;	 // 2.16.840.1.101.3.4.3.13        
    public const int SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION = 49;     // 2.16.840.1.101.3.4.3.14        
    public const int SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION = 50;     // 2.16.840.1.101.3.4.3.15        
    public const int SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION = 51;     // 2.16.840.1.101.3.4.3.16        

    public const int SB_CERT_ALGORITHM_SHA3_224_ECDSA = 52;              // 2.16.840.1.101.3.4.3.9         
    public const int SB_CERT_ALGORITHM_SHA3_256_ECDSA = 53;              // 2.16.840.1.101.3.4.3.10        
    public const int SB_CERT_ALGORITHM_SHA3_384_ECDSA = 54;              // 2.16.840.1.101.3.4.3.11        
    public const int SB_CERT_ALGORITHM_SHA3_512_ECDSA = 55;              // 2.16.840.1.101.3.4.3.12        

    public const int SB_CERT_ALGORITHM_SHA3_224_ECDSA_PLAIN = 56;        // 0.4.0.127.0.7.1.1.4.1.8        
    public const int SB_CERT_ALGORITHM_SHA3_256_ECDSA_PLAIN = 57;        // 0.4.0.127.0.7.1.1.4.1.9        
    public const int SB_CERT_ALGORITHM_SHA3_384_ECDSA_PLAIN = 58;        // 0.4.0.127.0.7.1.1.4.1.10       
    public const int SB_CERT_ALGORITHM_SHA3_512_ECDSA_PLAIN = 59;        // 0.4.0.127.0.7.1.1.4.1.11       

    /// <summary>
    /// Only the 224 and 256 sizes have DSA-with-SHA-3 IDs, so this group has two entries instead of
    /// four.
    /// </summary>
    public const int SB_CERT_ALGORITHM_ID_DSA_SHA3_224 = 60;             // 2.16.840.1.101.3.4.3.5         
    public const int SB_CERT_ALGORITHM_ID_DSA_SHA3_256 = 61;             // 2.16.840.1.101.3.4.3.6         

    /// <summary>
    /// The BLAKE2 signature IDs come in three blocks of eight with one fixed order: BLAKE2s
    /// 128/160/224/256, then BLAKE2b 160/256/384/512. Each entry therefore sits 8 above its match
    /// in the previous block. For example, BLAKE2b-256 is 67 with RSA, 75 with ECDSA and 83 as
    /// plain ECDSA.
    /// </summary>
    public const int SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION = 62;  // 1.3.6.1.4.1.1722.12.2.3.2.6          
    public const int SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION = 63;     
    public const int SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION = 64;     
    public const int SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION = 65;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION = 66;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION = 67;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION = 68;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION = 69;     

    /// <summary>
    /// ECDSA block, 70-77, in the same hash order as the RSA block above.
    /// </summary>
    public const int SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA = 70;  // 1.3.6.1.4.1.1722.12.2.2.1.6            
    public const int SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA = 71;     
    public const int SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA = 72;     
    public const int SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA = 73;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA = 74;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA = 75;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA = 76;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA = 77;    

    /// <summary>
    /// Plain ECDSA block, 78-85, the last of the three BLAKE2 signature blocks.
    /// </summary>
    public const int SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA_PLAIN = 78;  // 1.3.6.1.4.1.1722.12.2.2.3.6  
    public const int SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA_PLAIN = 79;     
    public const int SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA_PLAIN = 80;     
    public const int SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA_PLAIN = 81;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA_PLAIN = 82;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA_PLAIN = 83;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA_PLAIN = 84;     
    public const int SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA_PLAIN = 85;    

    /// <summary>
    /// DSA with BLAKE2s has only the 224 and 256 sizes, at 86 and 87.
    /// </summary>
    public const int SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224 = 86; // 1.3.6.1.4.1.1722.12.2.1.3       
    public const int SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256 = 87;    

    /// <summary>
    /// Ed25519 and Ed448 take 88 and 89, and their _PH forms take 90 and 91. 91 is the largest ID
    /// in the consecutive signature range.
    /// </summary>
    public const int SB_CERT_ALGORITHM_EDDSA_ED25519 = 88;     
    public const int SB_CERT_ALGORITHM_EDDSA_ED448 = 89;     
    public const int SB_CERT_ALGORITHM_EDDSA_ED25519_PH = 90;     
    public const int SB_CERT_ALGORITHM_EDDSA_ED448_PH = 91;    

    //-------- Mask Generation Functions OIDs -------
    
    public const int SB_CERT_MGF1                 = 513; /* 1.2.840.113549.1.1.8            */                 
    /// <summary>
    /// The MGF1 IDs start at 513, above every signature ID (the largest is 91), so the two sets
    /// cannot collide. Bare MGF1 is 513, and each hash-specific form adds one, from SHA-1 at 514 to
    /// Whirlpool at 520.
    /// </summary>
    public const int SB_CERT_MGF1_SHA1            = 514; /* 1.2.840.113549.1.1.8.1.3.14.3.2.26 */
    public const int SB_CERT_MGF1_SHA224          = 515; /* 1.2.840.113549.1.1.8.2.16.840.1.101.3.4.2.4 */
    public const int SB_CERT_MGF1_SHA256          = 516; /* 1.2.840.113549.1.1.8.2.16.840.1.101.3.4.2.1 */
    public const int SB_CERT_MGF1_SHA384          = 517; /* 1.2.840.113549.1.1.8.2.16.840.1.101.3.4.2.2 */
    public const int SB_CERT_MGF1_SHA512          = 518; /* 1.2.840.113549.1.1.8.2.16.840.1.101.3.4.2.3 */
    public const int SB_CERT_MGF1_RIPEMD160       = 519; /* 1.2.840.113549.1.1.8.1.3.6.1.2 */
    public const int SB_CERT_MGF1_WHIRLPOOL       = 520; /* 1.2.840.113549.1.1.8.1.3.6.1.55 */
    
    /// <summary>
    /// 65535 is 0xFFFF, the largest 16-bit unsigned value. It lies far above both the 0-91
    /// signature IDs and the 513-520 MGF1 IDs, so it does not clash with any assigned ID.
    /// </summary>
    public const int SB_CERT_ALGORITHM_UNKNOWN = 65535;

    #endregion

    #region Generalized Algorithms related constants

    //-----------------------------------------------------------
    //--------- Generalized Algorithms related constants --------
    //-----------------------------------------------------------

    // 28672 = 0x7000
    public const int SB_ALGORITHM_CNT_BASE = 28672;
    /// <summary>
    /// Each generalized family has an int BASE and short members numbered from BASE + 1; here RC4
    /// is 0x7000 + 1 = 28673. The highest block ends at 0x75FF = 30207, below the short maximum of
    /// 32767, so every member fits its short type.
    /// </summary>
    public const short SB_ALGORITHM_CNT_RC4 = 28673;
    /// <summary>
    /// FIRST and LAST bound the symmetric cipher block, so a test FIRST &lt;= v &lt;= LAST picks
    /// out 28673-28708. That test also accepts the numbers left unassigned inside the block, such
    /// as 28680-28681, 28683-28687 and 28703.
    /// </summary>
    public const short SB_ALGORITHM_CNT_FIRST = 28673;
    public const short SB_ALGORITHM_CNT_DES = 28674;
    public const short SB_ALGORITHM_CNT_3DES = 28675;
    public const short SB_ALGORITHM_CNT_RC2 = 28676;
    public const short SB_ALGORITHM_CNT_AES128 = 28677;
    public const short SB_ALGORITHM_CNT_AES192 = 28678;
    public const short SB_ALGORITHM_CNT_AES256 = 28679;

    /// <summary>
    /// IDENTITY is BASE + 10 = 28682.
    /// </summary>
    public const short SB_ALGORITHM_CNT_IDENTITY = 28682;

    /// <summary>
    /// Blowfish begins a second run at 0x7010 = 28688.
    /// </summary>
    public const short SB_ALGORITHM_CNT_BLOWFISH = 28688;
    public const short SB_ALGORITHM_CNT_TWOFISH = 28689;
    public const short SB_ALGORITHM_CNT_CAMELLIA = 28690;
    public const short SB_ALGORITHM_CNT_CAST128 = 28691;
    public const short SB_ALGORITHM_CNT_IDEA = 28692;      
    public const short SB_ALGORITHM_CNT_SERPENT = 28693;  
    /// <summary>
    /// Key-size-specific Twofish IDs sit beside the generic TWOFISH at 28689. Camellia and Serpent
    /// follow the same generic-then-sized pattern.
    /// </summary>
    public const short SB_ALGORITHM_CNT_TWOFISH128 = 28694; 
    public const short SB_ALGORITHM_CNT_TWOFISH192 = 28695; 
    public const short SB_ALGORITHM_CNT_TWOFISH256 = 28696; 

    public const short SB_ALGORITHM_CNT_CAMELLIA128 = 28697; 
    public const short SB_ALGORITHM_CNT_CAMELLIA192 = 28698; 
    public const short SB_ALGORITHM_CNT_CAMELLIA256 = 28699; 
    public const short SB_ALGORITHM_CNT_SERPENT128 = 28700; 
    public const short SB_ALGORITHM_CNT_SERPENT192 = 28701; 
    public const short SB_ALGORITHM_CNT_SERPENT256 = 28702;
    /// <summary>
    /// SEED starts a third run at 0x7020 = 28704, one past the skipped 28703.
    /// </summary>
    public const short SB_ALGORITHM_CNT_SEED = 28704;
    public const short SB_ALGORITHM_CNT_RABBIT = 28705;
    /// <summary>
    /// SYMMETRIC is itself a member of the cipher block at 28706, so it falls inside FIRST..LAST.
    /// </summary>
    public const short SB_ALGORITHM_CNT_SYMMETRIC = 28706;
    public const short SB_ALGORITHM_CNT_GOST_28147_1989 = 28707;
    public const short SB_ALGORITHM_CNT_CHACHA20 = 28708;

    /// <summary>
    /// LAST is a separate literal equal to CHACHA20. A cipher added with a higher number lies
    /// outside FIRST..LAST until LAST is raised as well.
    /// </summary>
    public const short SB_ALGORITHM_CNT_LAST = 28708;

    //-----------------------------------------------------

    // 29696 = 0x7400
    public const int SB_ALGORITHM_PK_BASE = 29696;
    /// <summary>
    /// Public-key block. The base is 0x7400 = 29696, and RSA at BASE + 1 doubles as FIRST.
    /// </summary>
    public const short SB_ALGORITHM_PK_RSA = 29697;
    public const short SB_ALGORITHM_PK_FIRST = 29697;
    public const short SB_ALGORITHM_PK_DSA = 29698;
    public const short SB_ALGORITHM_PK_ELGAMAL = 29699;
    public const short SB_ALGORITHM_PK_GOST_R3410_1994 = 29700;
    /// <summary>
    /// EC, ECDSA and ECDH get separate IDs (29701, 29702, 29705), as do the 1994 and 2001 GOST key
    /// algorithms (29700, 29706).
    /// </summary>
    public const short SB_ALGORITHM_PK_EC = 29701;
    public const short SB_ALGORITHM_PK_ECDSA = 29702;
    public const short SB_ALGORITHM_PK_DH = 29703;
    public const short SB_ALGORITHM_PK_SRP = 29704;
    public const short SB_ALGORITHM_PK_ECDH = 29705;
    public const short SB_ALGORITHM_PK_GOST_R3410_2001 = 29706;
    public const short SB_ALGORITHM_PK_EDDSA = 29707;

    /// <summary>
    /// Equal to EDDSA. The block 29697-29707 has no gaps, so a FIRST..LAST test matches exactly the
    /// eleven public-key IDs.
    /// </summary>
    public const short SB_ALGORITHM_PK_LAST = 29707;

    //-----------------------------------------------------

    // 28928 = 0x7100
    //0x7100 - 0x71FF - Digests
    public const int SB_ALGORITHM_DGST_BASE = 28928;
    /// <summary>
    /// Digest block. The base is 0x7100 = 28928, and SHA-1 at BASE + 1 doubles as FIRST.
    /// </summary>
    public const short SB_ALGORITHM_DGST_SHA1 = 28929;
    public const short SB_ALGORITHM_DGST_FIRST = 28929;
    public const short SB_ALGORITHM_DGST_MD5 = 28930;
    public const short SB_ALGORITHM_DGST_MD2 = 28931;
    public const short SB_ALGORITHM_DGST_SHA256 = 28932;
    public const short SB_ALGORITHM_DGST_SHA384 = 28933;
    public const short SB_ALGORITHM_DGST_SHA512 = 28934;
    public const short SB_ALGORITHM_DGST_SHA224 = 28935;
    public const short SB_ALGORITHM_DGST_MD4 = 28936;
    public const short SB_ALGORITHM_DGST_RIPEMD160 = 28937;
    public const short SB_ALGORITHM_DGST_CRC32 = 28938;
    public const short SB_ALGORITHM_DGST_SSL3 = 28939;
    public const short SB_ALGORITHM_DGST_GOST_R3411_1994 = 28940;
    public const short SB_ALGORITHM_DGST_WHIRLPOOL = 28941;
    /// <summary>
    /// A digest-family ID, distinct from SB_ALGORITHM_MAC_POLY1305 = 29462 in the MAC block. The
    /// two numbers cannot be swapped for each other.
    /// </summary>
    public const short SB_ALGORITHM_DGST_POLY1305 = 28942;
    public const short SB_ALGORITHM_DGST_SHA3_224 = 28943;
    /// <summary>
    /// SHA-3 values do not follow size order: 224 is 28943, 384 is 28944, 512 is 28945 and 256 is
    /// 28946. A SHA-3 ID cannot be computed as a start value plus a size index.
    /// </summary>
    public const short SB_ALGORITHM_DGST_SHA3_256 = 28946;
    public const short SB_ALGORITHM_DGST_SHA3_384 = 28944;
    public const short SB_ALGORITHM_DGST_SHA3_512 = 28945;

    /// <summary>
    /// BLAKE2 digests run 28947-28954 in the same s-128 through b-512 order as the signature and
    /// HMAC BLAKE2 blocks.
    /// </summary>
    public const short SB_ALGORITHM_DGST_BLAKE2S_128 = 28947;
    public const short SB_ALGORITHM_DGST_BLAKE2S_160 = 28948;
    public const short SB_ALGORITHM_DGST_BLAKE2S_224 = 28949;
    public const short SB_ALGORITHM_DGST_BLAKE2S_256 = 28950;
    public const short SB_ALGORITHM_DGST_BLAKE2B_160 = 28951;
    public const short SB_ALGORITHM_DGST_BLAKE2B_256 = 28952;
    public const short SB_ALGORITHM_DGST_BLAKE2B_384 = 28953;
    public const short SB_ALGORITHM_DGST_BLAKE2B_512 = 28954;
    public const short SB_ALGORITHM_DGST_SHAKE_128 = 28955;
    public const short SB_ALGORITHM_DGST_SHAKE_256 = 28956;

    /// <summary>
    /// SHAKE-128 and SHAKE-256 each have a second ID with a _LEN suffix, 28957 and 28958, separate
    /// from 28955 and 28956.
    /// </summary>
    public const short SB_ALGORITHM_DGST_SHAKE_128_LEN = 28957;
    public const short SB_ALGORITHM_DGST_SHAKE_256_LEN = 28958;

    /// <summary>
    /// Equal to SHAKE_256_LEN, 0x711E. The digest block 28929-28958 has no gaps, so FIRST..LAST
    /// matches all 30 digest IDs.
    /// </summary>
    public const short SB_ALGORITHM_DGST_LAST = 28958;

    //-----------------------------------------------------

    // 29184 = 0x7200
    // 0x7200-0x72FF - PBE Encryption Scheme Algorithms - PKCS12
    public const int SB_ALGORITHM_PBE_BASE = 29184;
    /// <summary>
    /// PBE block. The base is 0x7200 = 29184, and the PKCS#12 schemes take 29185-29189. Unlike the
    /// cipher, public-key, digest and MAC blocks, this block defines no FIRST or LAST.
    /// </summary>
    public const short SB_ALGORITHM_PBE_SHA1_RC4_128 = 29185;
    public const short SB_ALGORITHM_PBE_SHA1_RC4_40 = 29186;
    public const short SB_ALGORITHM_PBE_SHA1_3DES = 29187;
    public const short SB_ALGORITHM_PBE_SHA1_RC2_128 = 29188;
    public const short SB_ALGORITHM_PBE_SHA1_RC2_40 = 29189;

    // 0x7220-0x722F - PBE Encryption Scheme Algorithms - PKCS5
    public const short SB_ALGORITHM_P5_PBE_MD2_DES = 29217;
    /// <summary>
    /// MD2 with RC2 is 0x7222 = 29218. Each PBE sub-range starts at a multiple of 0x10 plus one.
    /// </summary>
    public const short SB_ALGORITHM_P5_PBE_MD2_RC2 = 29218;
    public const short SB_ALGORITHM_P5_PBE_MD5_DES = 29219;
    public const short SB_ALGORITHM_P5_PBE_MD5_RC2 = 29220;
    public const short SB_ALGORITHM_P5_PBE_SHA1_DES = 29221;
    public const short SB_ALGORITHM_P5_PBE_SHA1_RC2 = 29222;

    // 0x7240-0x724F - PKCS5 Scheme
    public const short SB_ALGORITHM_P5_PBES1 = 29249;
    /// <summary>
    /// PBES2 is 0x7242 = 29250, one above PBES1.
    /// </summary>
    public const short SB_ALGORITHM_P5_PBES2 = 29250;

    // 0x7250-0x725F - Key derivation functions
    public const short SB_ALGORITHM_P5_PBKDF1 = 29265;
    /// <summary>
    /// PBKDF2 is 0x7252 = 29266, one above PBKDF1.
    /// </summary>
    public const short SB_ALGORITHM_P5_PBKDF2 = 29266;

    // 0x7260-0x726F - MAC
    public const short SB_ALGORITHM_P5_PBMAC1 = 29281;

    //-----------------------------------------------------

    // 29440 = 0x7300
    public const int SB_ALGORITHM_MAC_BASE = 29440;
    /// <summary>
    /// MAC block. The base is 0x7300 = 29440, and HMAC-SHA1 at BASE + 1 doubles as FIRST.
    /// </summary>
    public const short SB_ALGORITHM_MAC_HMACSHA1 = 29441;
    public const short SB_ALGORITHM_MAC_FIRST = 29441;
    public const short SB_ALGORITHM_MAC_HMACSHA224 = 29442;
    public const short SB_ALGORITHM_MAC_HMACSHA256 = 29443;
    public const short SB_ALGORITHM_MAC_HMACSHA384 = 29444;
    public const short SB_ALGORITHM_MAC_HMACSHA512 = 29445;
    public const short SB_ALGORITHM_MAC_HMACMD5 = 29446;
    public const short SB_ALGORITHM_MAC_HMACRIPEMD = 29447;
    /// <summary>
    /// This general HMAC ID, 29448, follows the hash-specific HMACs 29441-29447 and lies within
    /// FIRST..LAST. A range test therefore does not separate it from them.
    /// </summary>
    public const short SB_ALGORITHM_HMAC = 29448;               // HMAC general identifier

    // Symmetric MAC
    public const short SB_ALGORITHM_UMAC32 = 29456;
    /// <summary>
    /// UMAC starts at 0x7310 = 29456, which leaves 29449-29455 unassigned inside the MAC range.
    /// </summary>
    public const short SB_ALGORITHM_UMAC64 = 29457;
    public const short SB_ALGORITHM_UMAC96 = 29458;
    public const short SB_ALGORITHM_UMAC128 = 29459;
    public const short SB_ALGORITHM_MAC_GOST_28147_1989 = 29460;
    public const short SB_ALGORITHM_HMAC_GOST_R3411_1994 = 29461;
    /// <summary>
    /// MAC form of Poly1305. The digest block uses 28942 for POLY1305.
    /// </summary>
    public const short SB_ALGORITHM_MAC_POLY1305 = 29462;

    /// <summary>
    /// HMAC with SHA-3 runs in size order 224, 256, 384, 512 (29463-29466), unlike the SHA-3 digest
    /// IDs, where 256 comes last.
    /// </summary>
    public const short SB_ALGORITHM_MAC_HMACSHA3_224 = 29463;
    public const short SB_ALGORITHM_MAC_HMACSHA3_256 = 29464;
    public const short SB_ALGORITHM_MAC_HMACSHA3_384 = 29465;
    public const short SB_ALGORITHM_MAC_HMACSHA3_512 = 29466;

    /// <summary>
    /// HMAC BLAKE2 IDs 29467-29474 follow the BLAKE2 digest order, so each is exactly 520 above its
    /// digest: 29467 - 28947 = 520.
    /// </summary>
    public const short SB_ALGORITHM_MAC_HMACBLAKE2S_128 = 29467;
    public const short SB_ALGORITHM_MAC_HMACBLAKE2S_160 = 29468;
    public const short SB_ALGORITHM_MAC_HMACBLAKE2S_224 = 29469;
    public const short SB_ALGORITHM_MAC_HMACBLAKE2S_256 = 29470;
    public const short SB_ALGORITHM_MAC_HMACBLAKE2B_160 = 29471;
    public const short SB_ALGORITHM_MAC_HMACBLAKE2B_256 = 29472;
    public const short SB_ALGORITHM_MAC_HMACBLAKE2B_384 = 29473;
    public const short SB_ALGORITHM_MAC_HMACBLAKE2B_512 = 29474;

    /// <summary>
    /// Equal to HMACBLAKE2B_512. LAST must be raised by hand when a MAC with a higher number is
    /// added.
    /// </summary>
    public const short SB_ALGORITHM_MAC_LAST = 29474;

    //-----------------------------------------------------

    // 29952 = 0x7500
    //0x7500 - 0x75FF - AEAD
    public const int SB_ALGORITHM_AEAD_BASE = 29952;
    /// <summary>
    /// AEAD block. The base is 0x7500 = 29952, and ChaCha20-Poly1305 is BASE + 1. No FIRST or LAST
    /// is defined for this block.
    /// </summary>
    public const short SB_ALGORITHM_AEAD_CHACHA20_POLY1305 = 29953;
    public const short SB_ALGORITHM_AEAD_AES128_GCM = 29954;
    public const short SB_ALGORITHM_AEAD_AES192_GCM = 29955;
    /// <summary>
    /// AES-GCM takes 29954-29956 and AES-CCM takes 29957-29959, each in key sizes 128, 192 and 256.
    /// </summary>
    public const short SB_ALGORITHM_AEAD_AES256_GCM = 29956;
    public const short SB_ALGORITHM_AEAD_AES128_CCM = 29957;
    public const short SB_ALGORITHM_AEAD_AES192_CCM = 29958;
    public const short SB_ALGORITHM_AEAD_AES256_CCM = 29959;

    //-----------------------------------------------------

    public const short SB_ALGORITHM_UNKNOWN = 32767;


    // This is exact copy of WinCrypt.h ALG_CLASS_DATA_ENCRYPT = (3 << 13).            
    // This and some following constants were introduced for sake of projects that    
    // support *nix thus not including WinCrypt.h headers, but using some constants from it, for example:
    //                                                                                    
    // ----- WinCrypto.h excerpt -------                                                   
    //                                                                                    
    // #define ALG_CLASS_DATA_ENCRYPT (3 << 13)                                              
    //       
    // #define ALG_TYPE_BLOCK        (3 << 9)                                                
    // #define ALG_TYPE_STREAM       (4 << 9)                                                
    //       
    // #define ALG_SID_DES           1                                                       
    // #define ALG_SID_3DES          3                                                       
    // #define ALG_SID_RC2           2                                                       
    // #define ALG_SID_RC4           1                                                       
    //       
    // #define CALG_DES   (ALG_CLASS_DATA_ENCRYPT|ALG_TYPE_BLOCK|ALG_SID_DES)                
    // #define CALG_3DES  (ALG_CLASS_DATA_ENCRYPT|ALG_TYPE_BLOCK|ALG_SID_3DES)               
    // #define CALG_RC2   (ALG_CLASS_DATA_ENCRYPT|ALG_TYPE_BLOCK|ALG_SID_RC2)                 
    // #define CALG_RC4   (ALG_CLASS_DATA_ENCRYPT|ALG_TYPE_STREAM|ALG_SID_RC4)                
    //                                                                                    
    // ---------------------------------

    public const short ALG_CLASS_DATA_ENCRYPT = (3 << 13);
    /// <summary>
    /// 3 &lt;&lt; 9 = 1536 (0x600) occupies bits 9-10, while ALG_CLASS_DATA_ENCRYPT is 3 &lt;&lt;
    /// 13 = 24576 (0x6000) in bits 13-14. The two do not overlap.
    /// </summary>
    public const short ALG_TYPE_BLOCK = (3 << 9);
    /// <summary>
    /// 4 &lt;&lt; 9 = 2048 (0x800) is bit 11, which overlaps neither the block bits nor the class
    /// bits, so OR-ing type and class never mixes fields.
    /// </summary>
    public const short ALG_TYPE_STREAM = (4 << 9);

    /// <summary>
    /// DES and RC4 both use SID 1. Their CALG values differ only through the block versus stream
    /// type bits.
    /// </summary>
    public const short ALG_SID_DES = 1;
    public const short ALG_SID_3DES = 3;
    public const short ALG_SID_RC2 = 2;
    public const short ALG_SID_RC4 = 1;

    /// <summary>
    /// 24576 | 1536 | 1 = 26113 (0x6601). The three parts share no bits, so the OR equals their
    /// sum, and the result stays below 32767, so the short constant compiles.
    /// </summary>
    public const short CALG_DES = (ALG_CLASS_DATA_ENCRYPT | ALG_TYPE_BLOCK | ALG_SID_DES);
    /// <summary>
    /// 24576 | 1536 | 3 = 26115 (0x6603).
    /// </summary>
    public const short CALG_3DES = (ALG_CLASS_DATA_ENCRYPT | ALG_TYPE_BLOCK | ALG_SID_3DES);
    /// <summary>
    /// 24576 | 1536 | 2 = 26114 (0x6602). By value, RC2 falls between DES and 3DES even though it
    /// is listed after both.
    /// </summary>
    public const short CALG_RC2 = (ALG_CLASS_DATA_ENCRYPT | ALG_TYPE_BLOCK | ALG_SID_RC2);
    /// <summary>
    /// 24576 | 2048 | 1 = 26625 (0x6801), the only stream cipher of the four.
    /// </summary>
    public const short CALG_RC4 = (ALG_CLASS_DATA_ENCRYPT | ALG_TYPE_STREAM | ALG_SID_RC4);


    //-----------------------------------------------------
    //----------------- EC Field Type ---------------------
    //-----------------------------------------------------

    // 24576 = 0x6000
    public const int SB_EC_FLD_TYPE_BASE = 24576;
    /// <summary>
    /// Here the base value itself, 24576 (0x6000), is the UNKNOWN field type, and the real types
    /// start at BASE + 1. The same number is ALG_CLASS_DATA_ENCRYPT, so a bare 24576 means either
    /// one depending on which group the reader expects.
    /// </summary>
    public const short SB_EC_FLD_TYPE_UNKNOWN = 24576;
    public const short SB_EC_FLD_TYPE_FP = 24577;
    public const short SB_EC_FLD_TYPE_F2MP = 24578;
    public const short SB_EC_FLD_TYPE_F2MN = 24579;


    //-----------------------------------------------------
    //--------- FIPS 186-2 Elliptic Curves Names ----------
    //-----------------------------------------------------

    //0x6100-0x61FF
    public const int SB_EC_FLD_BASE = 24832;
    /// <summary>
    /// FIPS curve block. The base is 0x6100 = 24832, and FIRST and CUSTOM both equal it, so a
    /// FIRST..LAST test over 24832-24842 includes the custom value.
    /// </summary>
    public const short SB_EC_FLD_FIRST = 24832;
    public const short SB_EC_FLD_CUSTOM = 24832;
    /// <summary>
    /// These FIPS-style IDs are separate from the SB_EC_NIST_* names further down. P-256 is 24835
    /// here but SB_EC_NIST_P256 is 25101, so a value from one set never matches the other.
    /// </summary>
    public const short SB_EC_FLD_NIST_P192S = 24833;
    public const short SB_EC_FLD_NIST_P224S = 24834;
    public const short SB_EC_FLD_NIST_P256S = 24835;
    public const short SB_EC_FLD_NIST_P384 = 24836;
    public const short SB_EC_FLD_NIST_P521 = 24837;
    public const short SB_EC_FLD_NIST_B163 = 24838;
    public const short SB_EC_FLD_NIST_B233 = 24839;
    public const short SB_EC_FLD_NIST_B283 = 24840;
    public const short SB_EC_FLD_NIST_B409 = 24841;
    public const short SB_EC_FLD_NIST_B571 = 24842;

    public const short SB_EC_FLD_LAST = 24842;

    //----------------------------------------------

    // Obsolete
    public const int SB_ECDSA_WRAP_SHIFT = 0;
    public const int SB_ECDSA_WRAP_MOD_N = 1;

    //---------------------------------------------------------
    //------ SEC2 and ANSI X9.62 Elliptic Curves Names --------
    //---------------------------------------------------------

    //0x6200-0x62FF
    public const int SB_EC_BASE = 25088;
    /// <summary>
    /// SEC2/X9.62 curve block. The base is 0x6200 = 25088, and, as in the FIPS block, FIRST and
    /// CUSTOM equal the base.
    /// </summary>
    public const short SB_EC_FIRST = 25088;

    public const short SB_EC_CUSTOM = 25088;
    /// <summary>
    /// Prime-field SECP curves run 25089-25103, then the binary-field SECT curves run 25104-25121,
    /// each in ascending size.
    /// </summary>
    public const short SB_EC_SECP112R1 = 25089;
    public const short SB_EC_SECP112R2 = 25090;
    public const short SB_EC_SECP128R1 = 25091;
    public const short SB_EC_SECP128R2 = 25092;
    public const short SB_EC_SECP160K1 = 25093;
    public const short SB_EC_SECP160R1 = 25094;
    public const short SB_EC_SECP160R2 = 25095;
    public const short SB_EC_SECP192K1 = 25096;
    public const short SB_EC_SECP192R1 = 25097;
    public const short SB_EC_SECP224K1 = 25098;
    public const short SB_EC_SECP224R1 = 25099;
    public const short SB_EC_SECP256K1 = 25100;
    public const short SB_EC_SECP256R1 = 25101;
    public const short SB_EC_SECP384R1 = 25102;
    public const short SB_EC_SECP521R1 = 25103;
    public const short SB_EC_SECT113R1 = 25104;
    public const short SB_EC_SECT113R2 = 25105;
    public const short SB_EC_SECT131R1 = 25106;
    public const short SB_EC_SECT131R2 = 25107;
    public const short SB_EC_SECT163K1 = 25108;
    public const short SB_EC_SECT163R1 = 25109;
    public const short SB_EC_SECT163R2 = 25110;
    public const short SB_EC_SECT193R1 = 25111;
    public const short SB_EC_SECT193R2 = 25112;
    public const short SB_EC_SECT233K1 = 25113;
    public const short SB_EC_SECT233R1 = 25114;
    public const short SB_EC_SECT239K1 = 25115;
    public const short SB_EC_SECT283K1 = 25116;
    public const short SB_EC_SECT283R1 = 25117;
    public const short SB_EC_SECT409K1 = 25118;
    public const short SB_EC_SECT409R1 = 25119;
    public const short SB_EC_SECT571K1 = 25120;
    public const short SB_EC_SECT571R1 = 25121;

    /// <summary>
    /// Aliases reuse existing numbers, so the X9.62, NIST and SEC names for one curve compare
    /// equal. A C# switch cannot list two such names as separate case labels, because duplicate
    /// case values do not compile.
    /// </summary>
    public const short SB_EC_PRIME192V1 = 25097;    // The same as SB_EC_SECP192R1
    /// <summary>
    /// Numbering for curves with their own value resumes at 25122, right after SECT571R1 = 25121.
    /// </summary>
    public const short SB_EC_PRIME192V2 = 25122;
    public const short SB_EC_PRIME192V3 = 25123;
    public const short SB_EC_PRIME239V1 = 25124;
    public const short SB_EC_PRIME239V2 = 25125;
    public const short SB_EC_PRIME239V3 = 25126;
    public const short SB_EC_PRIME256V1 = 25101;    // The same as SB_EC_SECP256R1
    /// <summary>
    /// The binary-field X9.62 curves take 25127-25146 in the order listed.
    /// </summary>
    public const short SB_EC_C2PNB163V1 = 25127;
    public const short SB_EC_C2PNB163V2 = 25128;
    public const short SB_EC_C2PNB163V3 = 25129;
    public const short SB_EC_C2PNB176W1 = 25130;
    public const short SB_EC_C2TNB191V1 = 25131;
    public const short SB_EC_C2TNB191V2 = 25132;
    public const short SB_EC_C2TNB191V3 = 25133;
    public const short SB_EC_C2ONB191V4 = 25134;
    public const short SB_EC_C2ONB191V5 = 25135;
    public const short SB_EC_C2PNB208W1 = 25136;
    public const short SB_EC_C2TNB239V1 = 25137;
    public const short SB_EC_C2TNB239V2 = 25138;
    public const short SB_EC_C2TNB239V3 = 25139;
    public const short SB_EC_C2ONB239V4 = 25140;
    public const short SB_EC_C2ONB239V5 = 25141;
    public const short SB_EC_C2PNB272W1 = 25142;
    public const short SB_EC_C2PNB304W1 = 25143;
    public const short SB_EC_C2TNB359V1 = 25144;
    public const short SB_EC_C2PNB368W1 = 25145;
    public const short SB_EC_C2TNB431R1 = 25146;

    /// <summary>
    /// The fifteen NIST aliases add no new values, so the distinct numbers in this block still stop
    /// at 25146 before the GOST curves.
    /// </summary>
    public const short SB_EC_NIST_P192 = 25097;     // The same as SB_EC_SECP192R1
    public const short SB_EC_NIST_P224 = 25099;     // The same as SB_EC_SECP224R1
    public const short SB_EC_NIST_P256 = 25101;     // The same as SB_EC_SECP256R1
    public const short SB_EC_NIST_P384 = 25102;     // The same as SB_EC_SECP384R1
    public const short SB_EC_NIST_P521 = 25103;     // The same as SB_EC_SECP521R1
    public const short SB_EC_NIST_B163 = 25110;     // The same as SB_EC_SECT163R2
    public const short SB_EC_NIST_B233 = 25114;     // The same as SB_EC_SECT233R1
    public const short SB_EC_NIST_B283 = 25117;     // The same as SB_EC_SECT283R1
    public const short SB_EC_NIST_B409 = 25119;     // The same as SB_EC_SECT409R1
    public const short SB_EC_NIST_B571 = 25121;     // The same as SB_EC_SECT571R1
    public const short SB_EC_NIST_K163 = 25108;     // The same as SB_EC_SECT163K1
    public const short SB_EC_NIST_K233 = 25113;     // The same as SB_EC_SECT233K1
    public const short SB_EC_NIST_K283 = 25116;     // The same as SB_EC_SECT283K1
    public const short SB_EC_NIST_K409 = 25118;     // The same as SB_EC_SECT409K1
    public const short SB_EC_NIST_K571 = 25120;     // The same as SB_EC_SECT571K1

    // GOST R 34.10-2001 Elliptic Curves Names 
    public const short SB_EC_GOST_CP_TEST = 25147;
    /// <summary>
    /// GOST R 34.10-2001 curve IDs continue the same block at 25147-25152.
    /// </summary>
    public const short SB_EC_GOST_CP_A = 25148;
    public const short SB_EC_GOST_CP_B = 25149;
    public const short SB_EC_GOST_CP_C = 25150;
    public const short SB_EC_GOST_CP_XCHA = 25151;
    public const short SB_EC_GOST_CP_XCHB = 25152;

    // Brainpool Elliptic Curves
    public const short SB_EC_BRAINPOOLP160R1 = 25153;
    /// <summary>
    /// Brainpool curves alternate R1 and T1 variants, with R1 at odd values and T1 at even ones:
    /// P256R1 is 25159 and P256T1 is 25160.
    /// </summary>
    public const short SB_EC_BRAINPOOLP160T1 = 25154;
    public const short SB_EC_BRAINPOOLP192R1 = 25155;
    public const short SB_EC_BRAINPOOLP192T1 = 25156;
    public const short SB_EC_BRAINPOOLP224R1 = 25157;
    public const short SB_EC_BRAINPOOLP224T1 = 25158;
    public const short SB_EC_BRAINPOOLP256R1 = 25159;
    public const short SB_EC_BRAINPOOLP256T1 = 25160;
    public const short SB_EC_BRAINPOOLP320R1 = 25161;
    public const short SB_EC_BRAINPOOLP320T1 = 25162;
    public const short SB_EC_BRAINPOOLP384R1 = 25163;
    public const short SB_EC_BRAINPOOLP384T1 = 25164;
    public const short SB_EC_BRAINPOOLP512R1 = 25165;
    public const short SB_EC_BRAINPOOLP512T1 = 25166;

    /// <summary>
    /// Curve25519 is 25167 and Curve448 is 25168, the last two IDs of the curve block.
    /// </summary>
    public const short SB_EC_CURVE25519 = 25167;
    public const short SB_EC_CURVE448 = 25168;

    /// <summary>
    /// LAST is 25168 = 0x6250 and equals CURVE448. A curve added with a higher number needs LAST
    /// raised to stay inside FIRST..LAST.
    /// </summary>
    public const short SB_EC_LAST = 25168;

    //-----------------------------------------------------
    //------ GOST R 28147-1989 Parameters Constants -------
    //-----------------------------------------------------

    // 25344 = 0x6300
    public const int SB_GOST_PARAM_BASE = 25344;
    /// <summary>
    /// GOST parameter block. The base is 0x6300 = 25344. As with the EC field types, the base
    /// itself is used, here for NONE, and CUSTOM is BASE + 1.
    /// </summary>
    public const short SB_GOST_PARAM_NONE = 25344;
    public const short SB_GOST_PARAM_CUSTOM = 25345;
    /// <summary>
    /// GOST 28147-89 parameter sets take 25346-25353.
    /// </summary>
    public const short SB_GOST_28147_1989_PARAM_CP_TEST = 25346;
    public const short SB_GOST_28147_1989_PARAM_CP_A = 25347;
    public const short SB_GOST_28147_1989_PARAM_CP_B = 25348;
    public const short SB_GOST_28147_1989_PARAM_CP_C = 25349;
    public const short SB_GOST_28147_1989_PARAM_CP_D = 25350;
    public const short SB_GOST_28147_1989_PARAM_CP_OSCAR_11 = 25351;
    public const short SB_GOST_28147_1989_PARAM_CP_OSCAR_10 = 25352;
    public const short SB_GOST_28147_1989_PARAM_CP_RIC_1 = 25353;

    //-----------------------------------------------------
    //-------- GOST R 3411-1994 Parameters Constants ------
    //-----------------------------------------------------

    public const short SB_GOST_R3411_1994_PARAM_CP_TEST = 25354;
    /// <summary>
    /// The R 34.11-94 and R 34.10-94 parameter sets continue the same sequence, 25354-25363,
    /// without a base of their own. Every GOST parameter ID therefore lies in 25344-25363.
    /// </summary>
    public const short SB_GOST_R3411_1994_PARAM_CP = 25355;

    //-----------------------------------------------------
    //------- GOST R 3410-1994 Parameters Constants -------
    //-----------------------------------------------------

    public const short SB_GOST_R3410_1994_PARAM_CP_TEST = 25356;
    public const short SB_GOST_R3410_1994_PARAM_CP_A = 25357;
    public const short SB_GOST_R3410_1994_PARAM_CP_B = 25358;
    public const short SB_GOST_R3410_1994_PARAM_CP_C = 25359;
    public const short SB_GOST_R3410_1994_PARAM_CP_D = 25360;
    public const short SB_GOST_R3410_1994_PARAM_CP_XCHA = 25361;
    public const short SB_GOST_R3410_1994_PARAM_CP_XCHB = 25362;
    /// <summary>
    /// Highest GOST parameter ID, 25363 = 0x6313.
    /// </summary>
    public const short SB_GOST_R3410_1994_PARAM_CP_XCHC = 25363;

    #endregion

    #region Time constants

    //-----------------------------------------------------
    //--------------- Time constants ----------------------
    //-----------------------------------------------------

    public const string LowerAlphabet = "0123456789abcdef";
    /// <summary>
    /// Hex digit tables in which the character at index n is the digit for value n, from 0 to 15.
    /// For a byte 0xAB the two nibbles give indexes 10 and 11, producing "ab" from LowerAlphabet or
    /// "AB" from UpperAlphabet. Both strings are 16 characters, so any 4-bit index stays in range.
    /// </summary>
    public const string UpperAlphabet = "0123456789ABCDEF";

    // Number of hours in one day
    public const int HoursPerDay = 24;
    // Number of minutes in hour
    public const int MinsPerHour = 60;
    //Number of seconds in minute
    public const int SecsPerMin = 60;
    //Number of milliseconds in seconds
    public const int MSecsPerSec = 1000;
    // Number of minutes in one day
    public const int MinsPerDay = 1440;
    // Number of seconds in day
    public const int SecsPerDay = 86400;
    // Number of milliseconds in day
    public const int MSecsPerDay = 86400000;
    #endregion

    #region Error messages

    //-----------------------------------------------------
    //----------------- Error messages --------------------
    //-----------------------------------------------------

    // general error messages    
    public const string SUnexpectedMessage = "Unexpected message";
    /// <summary>
    /// The general messages are plain literals without placeholders and need no formatting step
    /// before use.
    /// </summary>
    public const string SUnsupportedOperation = "Unsupported operation";
    public const string SBadParameters = "Bad parameters";
    public const string SInvalidRequest = "Invalid request";
    public const string SInternalError = "Internal error";
    public const string SNotImplemented = "Not implemented";
    public const string SInvalidKeyMaterial = "Invalid key material";
    public const string SInvalidContext = "Invalid context";
    public const string SInvalidAlgorithm = "Invalid algorithm";
    public const string SInvalidTypeCast = "Invalid type cast";
    public const string SInvalidParameter = "Invalid parameter";
    public const string SInvalidDataSequence = "Invalid data sequence";
    public const string SUnexpectedEndOfData = "Unexpected end of data";

    // connection messages
    public const string SInterruptedByUser = "Operation interrupted by user";
    /// <summary>
    /// The text names a property called Address literally, so renaming that property leaves this
    /// message out of date.
    /// </summary>
    public const string SAddressNotSet = "Address property is not set";
    public const string SConnectionAlreadyEstablished = "Connection already established";
    public const string SConnectionClosedByUser = "Connection closed by user";
    public const string SConnectionNotPresent = "Connection not present";
    public const string SConnectionTimeout = "Connection timeout";
    /// <summary>
    /// This message and the two below carry a C-style %d placeholder for an error number. .NET
    /// composite formatting such as string.Format works with {0} and leaves %d as it is, so the
    /// number has to be put in by some other means.
    /// </summary>
    public const string SConnectionLost = "Connection lost due to error %d";
    public const string SConnectionFailed = "Connection failed due to error %d";
    public const string SConnectionError = "Connection error %d";
    #endregion
  }
}
