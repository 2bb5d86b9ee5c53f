/*
 * Parses proxy headers in both the text form and the binary form of the HAProxy PROXY protocol,
 * holds the settings for local socket bindings, and resolves host names through a configurable DNS
 * resolver. TElHAPROXYHeaderInfo.Parse reads a received buffer and fills the source and
 * destination fields that the base class and the subclass declare. The binding classes are plain
 * value holders that copy themselves through Assign. TElDNSSettings builds a TElDNSResolver from
 * its own fields for each lookup and sends the resolver's key callbacks back through its own
 * events. ResolveHostName wraps InternalResolveHostName and can fall back to the system resolver.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using SBUtils;
using SBStringList;
using SBDNSSEC;
using SBDNSSECTypes;


namespace SBSocket
{
    /// <summary>
    /// Abstract base for proxy header results. It holds the source endpoint and the raw header
    /// bytes, and leaves the parsing to subclasses through Parse.
    /// </summary>
    [ComVisibleAttribute(true)]
    public abstract class TElCustomProxyHeaderInfo
    {
        protected internal int FSourcePort;
        /// <summary>
        /// Raw address bytes whose encoding depends on the subclass and the header version. The
        /// HAPROXY v1 path stores the address text as it appeared in the line, and the v2 path
        /// stores binary address bytes.
        /// </summary>
        protected internal byte[] FSourceAddress;
        protected internal byte[] FCompleteRawHeader;
        /// <summary>
        /// In the override shown here, the return value is the header length in bytes when parsing
        /// succeeds, 0 when the buffer is too short to decide, and -1 when the data is malformed.
        /// </summary>
        protected internal abstract int Parse(byte[] Buffer);
        /// <summary>
        /// Subclasses that own more arrays override this and must call the base so that the source
        /// address and raw header are released too.
        /// </summary>
        protected internal virtual void ReleaseFields()
        {
            SBUtils.__Global.ReleaseArrays(ref FSourceAddress, ref FCompleteRawHeader);
        }

        public TElCustomProxyHeaderInfo()
            : base()
        {
            FSourceAddress = SBUtils.__Global.EmptyArray();
            FCompleteRawHeader = SBUtils.__Global.EmptyArray();
        }

        public int SourcePort
        {
            get
            {
                return FSourcePort;
            }
        }

        public byte[] SourceAddress
        {
            get
            {
                return FSourceAddress;
            }
        }

        public byte[] CompleteRawHeader
        {
            get
            {
                return FCompleteRawHeader;
            }
        }
        /// <summary>
        /// Returns the shared MetaClass singleton. Subclasses override this so a caller can get the
        /// actual runtime type and create new instances without knowing the subclass.
        /// </summary>
        public virtual TElCustomProxyHeaderInfo.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        public class MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass()
                : base()
            {
            }

            public static MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public virtual Type ActualType
            {
                get
                {
                    return typeof(TElCustomProxyHeaderInfo);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            /// <summary>
            /// The base class is abstract, so this factory throws. Only the MetaClass of a concrete
            /// subclass overrides it to construct an object.
            /// </summary>
            public virtual object @new()
            {
                throw new Exception("abstract method");
            }
        }
    }

    /// <summary>
    /// Header info for the HAProxy PROXY protocol. Parse accepts the text line form (version 1) or
    /// the binary form (version 2) and fills the address family, command, protocol type and both
    /// endpoints.
    /// </summary>
    [ComVisibleAttribute(true)]
    public class TElHAPROXYHeaderInfo : TElCustomProxyHeaderInfo
    {
        protected internal byte[] FDestAddress;
        protected internal byte[] FRawHeaderExtra;
        protected internal int FDestPort;
        /// <summary>
        /// Uses the numbering of the v2 family nibble: 0 is unspecified, 1 is IPv4, 2 is IPv6 and 3
        /// is a Unix socket path. The v1 path maps TCP4 to 1 and TCP6 to 2.
        /// </summary>
        protected internal byte FAddressFamily;
        /// <summary>
        /// Set only by the v2 path, where it must be 0 or 1. Addresses are read only when it is 1.
        /// </summary>
        protected internal byte FCommand;
        /// <summary>
        /// Set to 1 for TCP4 and TCP6 in v1. In v2 it is the low nibble of the family byte, limited
        /// to 0 through 2.
        /// </summary>
        protected internal byte FProtocolType;
        protected internal byte FProtocolVersion;
        /// <summary>
        /// Releases the arrays this subclass adds after the base arrays, so none of the owned
        /// arrays is left behind.
        /// </summary>
        protected internal override void ReleaseFields()
        {
            base.ReleaseFields();
            SBUtils.__Global.ReleaseArrays(ref FDestAddress, ref FRawHeaderExtra);
        }

        /// <summary>
        /// Checks the start of Buffer against the v1 and v2 signatures and takes the matching
        /// branch. Variable i ends as the total header length, m walks the fields, and k holds a
        /// field end or a number being built. Callers can tell "wait for more bytes" (0) apart from
        /// "not a valid header" (-1).
        /// </summary>
        protected internal override int Parse(byte[] Buffer)
        {
            // Resets every field first, numbers to zero and arrays through ReleaseArrays, so a
            // failed or partial parse does not keep results from an earlier call on the same
            // object.
            FProtocolVersion = 0;
            FCommand = 0;
            FProtocolType = 0;
            FAddressFamily = 0;
            FDestPort = 0;
            FSourcePort = 0;
            SBUtils.__Global.ReleaseArrays(ref FDestAddress, ref FSourceAddress, ref FRawHeaderExtra, ref FCompleteRawHeader);
            int Result;
            int m = 0;
            int i = 0;
            int k = 0;
            // Fewer than 15 bytes is treated as incomplete (0), not as an error. The caller is
            // expected to retry after more data arrives.
            if (((Buffer == null) ? 0 : ((Buffer.Length))) < 15)
            {
                Result = 0;
                return Result;
            }

            // Text form: one line ending in CR LF. The protocol token, two addresses and two ports
            // follow the signature and are separated by single spaces.
            if (SBUtils.__Global.CompareContent(Buffer, 0, __Global.HAPROXY_HEADER_V1.Length(), (byte[])(__Global.HAPROXY_HEADER_V1)))
            {
                FProtocolVersion = 1;
                i = __Global.HAPROXY_HEADER_V1.Length();
                m = i;
                // Moves i forward until Buffer[i] and Buffer[i+1] are CR (13) and LF (10), or
                // until the buffer runs out. Afterwards, i points at the CR when one is found.
                while ((((Buffer == null) ? 0 : ((Buffer.Length))) > i + 1) && (!(Buffer[i] == 13) || !(Buffer[i + 1] == 10)))
                {
                    i++;
                }

                // No CR LF yet means the line is not complete, so this returns 0 and not -1.
                if ((((Buffer == null) ? 0 : ((Buffer.Length))) <= i + 1) || (!(Buffer[i] == 13) || !(Buffer[i + 1] == 10)))
                {
                    Result = 0;
                    return Result;
                }

                // The token is compared at m, right after the signature. Only a token that matches
                // one of TCP4, TCP6 or UNKNOWN is accepted, and anything else returns -1.
                if (SBUtils.__Global.CompareContent(Buffer, m, __Global.HAPROXY_PROTOCOL_TCP4.Length(), (byte[])(__Global.HAPROXY_PROTOCOL_TCP4)))
                {
                    FProtocolType = 1;
                    FAddressFamily = 1;
                    m = m + __Global.HAPROXY_PROTOCOL_TCP4.Length();
                }

                else if (SBUtils.__Global.CompareContent(Buffer, m, __Global.HAPROXY_PROTOCOL_TCP6.Length(), (byte[])(__Global.HAPROXY_PROTOCOL_TCP6)))
                {
                    FProtocolType = 1;
                    FAddressFamily = 2;
                    m = m + __Global.HAPROXY_PROTOCOL_TCP6.Length();
                }

                else if (SBUtils.__Global.CompareContent(Buffer, m, __Global.HAPROXY_PROTOCOL_UNKNOWN.Length(), (byte[])(__Global.HAPROXY_PROTOCOL_UNKNOWN)))
                {
                    // UNKNOWN leaves type and family at zero, so the address parsing below is
                    // skipped. Whatever else is on the line is kept only inside CompleteRawHeader.
                    FProtocolType = 0;
                    FAddressFamily = 0;
                    m = m + __Global.HAPROXY_PROTOCOL_UNKNOWN.Length();
                }

                else
                {
                    Result = -1;
                    return Result;
                }

                if (FProtocolType != 0)
                {
                    // Exactly one space (32) must follow the token. A missing space, or a line
                    // that ends right after the token, is malformed.
                    if ((m < i) && (Buffer[m] == 32))
                    {
                        m++;
                    }

                    else
                    {
                        Result = -1;
                        return Result;
                    }

                    // Scans to the next space to find the end of the source address. If the line
                    // ends first, the address has no terminator and parsing fails.
                    k = m;
                    while ((k < i) && (Buffer[k] != 32))
                    {
                        k++;
                    }

                    if (k >= i)
                    {
                        Result = -1;
                        return Result;
                    }

                    // The address text bytes are copied as they are, with no conversion to binary
                    // form.
                    FSourceAddress = SBUtils.__Global.CloneArray(Buffer, m, k - m);
                    k++;
                    m = k;
                    while ((k < i) && (Buffer[k] != 32))
                    {
                        k++;
                    }

                    if (k >= i)
                    {
                        Result = -1;
                        return Result;
                    }

                    FDestAddress = SBUtils.__Global.CloneArray(Buffer, m, k - m);
                    // Moves past the space after the destination address. k is reused below as a
                    // decimal accumulator for the source port.
                    m = k + 1;
                    k = 0;
                    while ((m < i) && (Buffer[m] != 32))
                    {
                        // Only ASCII digits 48 to 57 are allowed. A sign or any other character
                        // makes the header malformed.
                        if ((Buffer[m] < 48) || (Buffer[m] > 57))
                        {
                            Result = -1;
                            return Result;
                        }

                        // Builds the number one digit at a time. For "443", k goes 4, then 44,
                        // then 443.
                        k = (k * 10) + (Buffer[m] - 48);
                        m++;
                        // Checked after each digit, so a value above 65535 fails as soon as it is
                        // reached, for example at the fifth digit of "70000".
                        if (k > 65535)
                        {
                            Result = -1;
                            return Result;
                        }
                    }

                    // The source port must end with a space, because the destination port is the
                    // last field. Reaching the CR here means that field is missing.
                    if (m >= i)
                    {
                        Result = -1;
                        return Result;
                    }

                    FSourcePort = k;
                    m++;
                    k = 0;
                    // The destination port runs up to the CR at i, so trailing characters that are
                    // not digits are rejected.
                    while (m < i)
                    {
                        if ((Buffer[m] < 48) || (Buffer[m] > 57))
                        {
                            Result = -1;
                            return Result;
                        }

                        k = (k * 10) + (Buffer[m] - 48);
                        m++;
                        if (k > 65535)
                        {
                            Result = -1;
                            return Result;
                        }
                    }

                    FDestPort = k;
                }

                // Adds 2 for CR LF, so both the returned length and CompleteRawHeader include the
                // line ending.
                i = i + 2;
                FCompleteRawHeader = SBUtils.__Global.CloneArray(Buffer, 0, i);
            }

            else if (SBUtils.__Global.CompareContent(Buffer, 0, __Global.HAPROXY_HEADER_V2.Length(), (byte[])(__Global.HAPROXY_HEADER_V2)))
            {
                // Binary form: after the signature come a version/command byte, a family/protocol
                // byte, a 16-bit big-endian payload length and then the payload.
                m = __Global.HAPROXY_HEADER_V2.Length();
                // The high nibble must be 2. For example, byte 0x21 gives version 2 and command 1.
                FProtocolVersion = (byte)((Buffer[m] & 240) >> 4);
                if (FProtocolVersion != 2)
                {
                    Result = -1;
                    return Result;
                }

                FCommand = (byte)(Buffer[m] & 15);
                m++;
                FAddressFamily = (byte)((Buffer[m] & 240) >> 4);
                FProtocolType = (byte)(Buffer[m] & 15);
                // Values outside the known nibble ranges (command up to 1, family up to 3,
                // protocol up to 2) are rejected as malformed.
                if ((FCommand > 1) || (FAddressFamily > 3) || (FProtocolType > 2))
                {
                    Result = -1;
                    return Result;
                }

                m++;
                // The two length bytes must be present. Otherwise the header is incomplete and 0
                // is returned.
                if (((Buffer == null) ? 0 : ((Buffer.Length))) <= m + 1)
                {
                    Result = 0;
                    return Result;
                }

                // k is the payload length. The full header is the signature plus 4 fixed bytes
                // plus k.
                k = SBUtils.__Global.GetWordBEFromByteArray(Buffer, m);
                m = m + 2;
                // A payload that is not fully in Buffer yet is reported as incomplete (0).
                if (m + k > ((Buffer == null) ? 0 : ((Buffer.Length))))
                {
                    Result = 0;
                    return Result;
                }

                // i marks the end of the header. Bytes in Buffer after i belong to the proxied
                // stream and are not consumed.
                i = m + k;
                if (FCommand == 1)
                {
                    // The IPv4 block is 4+4 address bytes and 2+2 big-endian port bytes, 12 in
                    // total. Shorter payloads skip address parsing without an error.
                    if ((FAddressFamily == 1) && (k >= 12))
                    {
                        FSourceAddress = SBUtils.__Global.CloneArray(Buffer, m, 4);
                        m = m + 4;
                        FDestAddress = SBUtils.__Global.CloneArray(Buffer, m, 4);
                        m = m + 4;
                        FSourcePort = SBUtils.__Global.GetWordBEFromByteArray(Buffer, m);
                        m = m + 2;
                        FDestPort = SBUtils.__Global.GetWordBEFromByteArray(Buffer, m);
                        m = m + 2;
                    }

                    else if ((FAddressFamily == 2) && (k >= 36))
                    {
                        // The IPv6 block is 16+16 address bytes plus two 2-byte ports, 36 bytes in
                        // total.
                        FSourceAddress = SBUtils.__Global.CloneArray(Buffer, m, 16);
                        m = m + 16;
                        FDestAddress = SBUtils.__Global.CloneArray(Buffer, m, 16);
                        m = m + 16;
                        FSourcePort = SBUtils.__Global.GetWordBEFromByteArray(Buffer, m);
                        m = m + 2;
                        FDestPort = SBUtils.__Global.GetWordBEFromByteArray(Buffer, m);
                        m = m + 2;
                    }

                    else if ((FAddressFamily == 3) && (k >= 216))
                    {
                        // For family 3 the payload holds two 108-byte path blocks (216 bytes) and
                        // no ports, so both ports stay 0.
                        FSourceAddress = SBUtils.__Global.CloneArray(Buffer, m, 108);
                        m = m + 108;
                        FDestAddress = SBUtils.__Global.CloneArray(Buffer, m, 108);
                        m = m + 108;
                    }
                }

                // Whatever is left of the payload after the address block is kept unparsed. When
                // command is 0 or the family is 0, that is the whole payload.
                if (m < i)
                {
                    FRawHeaderExtra = SBUtils.__Global.CloneArray(Buffer, m, i - m);
                }

                FCompleteRawHeader = SBUtils.__Global.CloneArray(Buffer, 0, i);
            }

            else
            {
                Result = -1;
                return Result;
            }

            // On success this is the number of header bytes to consume from the start of Buffer.
            Result = i;
            return Result;
        }

        public TElHAPROXYHeaderInfo()
            : base()
        {
            FDestAddress = SBUtils.__Global.EmptyArray();
            FRawHeaderExtra = SBUtils.__Global.EmptyArray();
        }

        public byte AddressFamily
        {
            get
            {
                return FAddressFamily;
            }
        }

        public byte Command
        {
            get
            {
                return FCommand;
            }
        }

        public int DestinationPort
        {
            get
            {
                return FDestPort;
            }
        }

        public byte[] DestinationAddress
        {
            get
            {
                return FDestAddress;
            }
        }

        public byte ProtocolType
        {
            get
            {
                return FProtocolType;
            }
        }

        public byte ProtocolVersion
        {
            get
            {
                return FProtocolVersion;
            }
        }

        public byte[] RawHeaderExtra
        {
            get
            {
                return FRawHeaderExtra;
            }
        }
        public override TElCustomProxyHeaderInfo.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        public new class MetaClass : TElCustomProxyHeaderInfo.MetaClass
        {
            internal static new readonly MetaClass fInstance;

            public MetaClass()
                : base()
            {
            }

            public new static MetaClass Instance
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
                    return typeof(TElHAPROXYHeaderInfo);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public override object @new()
            {
                return new TElHAPROXYHeaderInfo();
            }
        }
    }

    /// <summary>
    /// Local binding settings for a socket: the interface address, the port and whether the address
    /// may be reused. Port 0 and an empty address are the defaults.
    /// </summary>
    [ComVisibleAttribute(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    [SerializableAttribute()]
    public class TElCustomSocketBinding
    {
        protected internal int FPort;
        protected internal string FLocalIntfAddress;
        protected internal bool FReuseAddress;
        public TElCustomSocketBinding()
            : base()
        {
            FLocalIntfAddress = SBStrUtils.__Global.EmptyString;
            FPort = 0;
            FReuseAddress = false;
        }

        /// <summary>
        /// Copies the three binding fields. A null Source is ignored, and the current values are
        /// kept.
        /// </summary>
        public virtual void Assign(TElCustomSocketBinding Source)
        {
            if (Source != null)
            {
                FLocalIntfAddress = Source.FLocalIntfAddress;
                FPort = Source.FPort;
                FReuseAddress = Source.FReuseAddress;
            }
        }

        public string LocalIntfAddress
        {
            get
            {
                return FLocalIntfAddress;
            }
            set
            {
                FLocalIntfAddress = value;
            }
        }

        public int Port
        {
            get
            {
                return FPort;
            }
            set
            {
                FPort = value;
            }
        }

        public bool ReuseAddress
        {
            get
            {
                return FReuseAddress;
            }
            set
            {
                FReuseAddress = value;
            }
        }
        public virtual TElCustomSocketBinding.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        public class MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass()
                : base()
            {
            }

            public static MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public virtual Type ActualType
            {
                get
                {
                    return typeof(TElCustomSocketBinding);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public virtual object @new()
            {
                return new TElCustomSocketBinding();
            }
        }
    }

    /// <summary>
    /// Client binding that adds a port range next to the inherited single Port. Both range ends
    /// default to 0.
    /// </summary>
    [ComVisibleAttribute(true)]
    public class TElClientSocketBinding : TElCustomSocketBinding
    {
        protected internal int FPortRangeFrom;
        protected internal int FPortRangeTo;
        public TElClientSocketBinding()
            : base()
        {
            FPortRangeFrom = 0;
            FPortRangeTo = 0;
        }

        /// <summary>
        /// The range is copied only when Source is also a client binding. A plain
        /// TElCustomSocketBinding leaves the current range unchanged.
        /// </summary>
        public override void Assign(TElCustomSocketBinding Source)
        {
            base.Assign(Source);
            if (Source is TElClientSocketBinding)
            {
                FPortRangeFrom = ((TElClientSocketBinding)Source).FPortRangeFrom;
                FPortRangeTo = ((TElClientSocketBinding)Source).FPortRangeTo;
            }
        }

        public int PortRangeFrom
        {
            get
            {
                return FPortRangeFrom;
            }
            set
            {
                FPortRangeFrom = value;
            }
        }

        public int PortRangeTo
        {
            get
            {
                return FPortRangeTo;
            }
            set
            {
                FPortRangeTo = value;
            }
        }
        public override TElCustomSocketBinding.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        public new class MetaClass : TElCustomSocketBinding.MetaClass
        {
            internal static new readonly MetaClass fInstance;

            public MetaClass()
                : base()
            {
            }

            public new static MetaClass Instance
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
                    return typeof(TElClientSocketBinding);
                }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public override object @new()
            {
                return new TElClientSocketBinding();
            }
        }
    }

    /// <summary>
    /// DNS configuration that creates a TElDNSResolver for each lookup and passes the resolver's
    /// key callbacks and lookup results on through its own events.
    /// </summary>
    [ComVisibleAttribute(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class TElDNSSettings : TSBDisposableBase
    {
        /// <summary>
        /// Bitmask of acceptable security statuses, passed to CheckLookupResult. ResolveHostName
        /// also tests bit 1 to decide whether a system fallback is allowed.
        /// </summary>
        protected internal byte FAllowStatuses;
        protected internal bool FEnabled;
        protected internal ushort FPort;
        protected internal TElStringList FServers;
        protected internal int FQueryTimeout;
        protected internal int FTotalTimeout;
        /// <summary>
        /// Set only through the protected internal SocketTimeout property. While it is 0,
        /// CreateResolver uses QueryTimeout and TotalTimeout as they are.
        /// </summary>
        protected internal int FSocketTimeout;
        protected internal bool FUseIPv6;
        protected internal bool FUseSecurity;
        protected internal bool FUseSocketTimeout;
        /// <summary>
        /// Result code of the last resolver lookup. Each InternalResolveHostName call resets it to
        /// its initial value, and it keeps that value when no lookup runs.
        /// </summary>
        protected internal int FLastLookupResult;
        protected internal TSBDNSKeyNeededEvent FOnKeyNeeded;
        protected internal TSBDNSKeyValidateEvent FOnKeyValidate;
        protected internal TSBDNSResolveEvent FOnResolve;
        /// <summary>
        /// Builds a resolver from the current settings. DnsServers overrides FServers when given.
        /// The result is typed as object, so callers cast it. The caller owns the resolver and
        /// frees it.
        /// </summary>
        protected internal object CreateResolver(TElStringList DnsServers)
        {
            TElDNSSettings target = this;
            TElDNSResolver Result;
            Result = new TElDNSResolver();
            Result.Port = FPort;
            if (DnsServers == null)
            {
                Result.Servers.Assign(FServers);
            }

            else
            {
                Result.Servers.Assign(DnsServers);
            }

            // When socket-timeout mode is on and a socket timeout is set, the whole timeout budget
            // is shared across the servers.
            if (target.UseSocketTimeout && (target.SocketTimeout != 0))
            {
                Result.TotalTimeout = target.SocketTimeout;
                // For example, SocketTimeout 30000 with 2 servers gives 15000 per query. A nonzero
                // QueryTimeout of 10000 then lowers it to 10000, while TotalTimeout stays 30000.
                Result.QueryTimeout = target.SocketTimeout / Result.Servers.Count;
                if ((FQueryTimeout != 0) && (FQueryTimeout < Result.QueryTimeout))
                {
                    Result.QueryTimeout = FQueryTimeout;
                }
            }

            else
            {
                Result.QueryTimeout = FQueryTimeout;
                Result.TotalTimeout = FTotalTimeout;
            }

            Result.UseIPv6 = FUseIPv6;
            Result.UseSecurity = FUseSecurity;
            // Routes the resolver's key callbacks to this object's handlers, so that subscribers
            // to OnKeyNeeded and OnKeyValidate receive this settings object as the sender, not the
            // resolver.
            Result.OnKeyNeeded += new TSBDNSKeyNeededEvent(HandleKeyNeeded);
            Result.OnKeyValidate += new TSBDNSKeyValidateEvent(HandleKeyValidate);
            return Result;
        }

        /// <summary>
        /// The handler may supply Key and set ReleaseKey. With no subscriber, both ref values stay
        /// as the resolver passed them.
        /// </summary>
        protected internal virtual void DoKeyNeeded(string Owner, ushort KeyTag, byte Algorithm, ref TElDNSPublicKeyRecord Key, ref bool ReleaseKey)
        {
            if (FOnKeyNeeded != null)
            {
                FOnKeyNeeded(this, Owner, KeyTag, Algorithm, ref Key, ref ReleaseKey);
            }
        }

        /// <summary>
        /// With no subscriber, Valid keeps the value the resolver passed in.
        /// </summary>
        protected internal virtual void DoKeyValidate(TElDNSPublicKeyRecord Key, ref bool Valid)
        {
            if (FOnKeyValidate != null)
            {
                FOnKeyValidate(this, Key, ref Valid);
            }
        }

        /// <summary>
        /// Raised after each record lookup, with the raw result code and the security status,
        /// whether or not an address is produced.
        /// </summary>
        protected internal virtual void DoResolve(string HostName, TElDNSResourceRecordSet Response, int ResolveResult, byte SecurityStatus)
        {
            if (FOnResolve != null)
            {
                FOnResolve(this, HostName, Response, ResolveResult, SecurityStatus);
            }
        }

        /// <summary>
        /// Adapter that drops the resolver sender and calls the virtual DoKeyNeeded, so subclasses
        /// can override the behaviour without subscribing to the event.
        /// </summary>
        protected internal void HandleKeyNeeded(object Sender, string Owner, ushort KeyTag, byte Algorithm, ref TElDNSPublicKeyRecord Key, ref bool ReleaseKey)
        {
            DoKeyNeeded(Owner, KeyTag, Algorithm, ref Key, ref ReleaseKey);
        }

        protected internal void HandleKeyValidate(object Sender, TElDNSPublicKeyRecord Key, ref bool Valid)
        {
            DoKeyValidate(Key, ref Valid);
        }

        /// <summary>
        /// Copies the contents into the owned list and keeps the FServers reference. The caller
        /// keeps ownership of Value.
        /// </summary>
        protected internal void SetServers(TElStringList Value)
        {
            FServers.Assign(Value);
        }

        /// <summary>
        /// The defaults match the DefaultValue attributes on the properties. FServers starts empty,
        /// which makes lookups use the system name servers.
        /// </summary>
        public TElDNSSettings()
            : base()
        {
            FAllowStatuses = 11;
            FEnabled = true;
            FPort = 53;
            FServers = new TElStringList();
            FQueryTimeout = 15000;
            FTotalTimeout = 30000;
            FSocketTimeout = 0;
            FUseIPv6 = false;
            FUseSecurity = false;
            FUseSocketTimeout = true;
            FLastLookupResult = 42754;
        }

        /// <summary>
        /// Frees the owned server list before the base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            object o;
            o = FServers;
            SBUtils.__Global.FreeAndNil(ref o);
            FServers = (TElStringList)o;
            base.Destroy();
        }

        /// <summary>
        /// Copies all configuration and the last lookup result. Event handlers are not copied, and
        /// the server list is copied by contents.
        /// </summary>
        public virtual void Assign(TElDNSSettings Source)
        {
            FAllowStatuses = Source.FAllowStatuses;
            FEnabled = Source.FEnabled;
            FPort = Source.FPort;
            FServers.Assign(Source.FServers);
            FQueryTimeout = Source.FQueryTimeout;
            FTotalTimeout = Source.FTotalTimeout;
            FSocketTimeout = Source.FSocketTimeout;
            FUseSocketTimeout = Source.FUseSocketTimeout;
            FLastLookupResult = Source.FLastLookupResult;
            FUseIPv6 = Source.FUseIPv6;
            FUseSecurity = Source.FUseSecurity;
        }

        /// <summary>
        /// Returns an address or null. Disabled settings, "localhost" and IP literals are handled
        /// without DNS. Otherwise the IPv6 lookup is tried first when both the OS and the UseIPv6
        /// argument allow it, and then the IPv4 lookup.
        /// </summary>
        public IPAddress InternalResolveHostName(string HostName, bool UseIPv6)
        {
            TElDNSSettings target = this;
            TElStringList DNSServers;
            TElDNSResolver Resolver;
            TElDNSResourceRecordSet Response;
            object o;
            // Reset before any early return, so ResolveHostName sees the initial code whenever no
            // lookup ran.
            FLastLookupResult = 42754;
            IPAddress Result = null;
            // When the internal resolver is disabled, the work goes straight to the global
            // system-based resolution.
            if (!FEnabled)
            {
                Result = __Global.ResolveHostName(HostName, UseIPv6);
                return Result;
            }

            // Case-insensitive match. The loopback address returned follows the UseIPv6 argument.
            if (SBStrUtils.__Global.StringEquals(HostName, "localhost", true))
            {
                if (UseIPv6)
                {
                    Result = IPAddress.Parse("::1");
                }

                else
                {
                    Result = IPAddress.Parse("127.0.0.1");
                }

                return Result;
            }

            // A literal address is returned as it is, except that an IPv6 literal gives null when
            // IPv6 is not requested. FLastLookupResult keeps its initial code in that case, so
            // ResolveHostName may try the system resolver.
            if (IPAddress.TryParse(HostName, out Result))
            {
                if ((Result.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) && !UseIPv6)
                {
                    Result = null;
                }

                return Result;
            }

            DNSServers = null;
            Resolver = null;
            try
            {
                // With no configured servers, the system name servers are gathered into a
                // temporary list that is freed in the outer finally. If none are found, an
                // EElSocketError is thrown.
                if (FServers.Count == 0)
                {
                    DNSServers = new TElStringList();
                    // The discovery uses the FUseIPv6 setting, while the record type chosen below
                    // uses the UseIPv6 argument.
                    if (!SBDNSSEC.__Global.CheckSystemNameServers(DNSServers, FUseIPv6))
                    {
                        throw new EElSocketError(96260, "No DNS servers specified and no system servers obtained");
                    }
                }

                Resolver = target.CreateResolver(DNSServers) as TElDNSResolver;
                Response = new TElDNSResourceRecordSet();
                try
                {
                    byte Status;
                    int Res;
                    // The IPv6 attempt returns only when the status check passes and the first
                    // record parses as an address. Otherwise execution continues to the IPv4
                    // lookup.
                    if (System.Net.Sockets.Socket.OSSupportsIPv6 && UseIPv6)
                    {
                        Res = Resolver.Lookup(HostName, TSBDNSResourceType.dnsIPv6Address, Response, out Status);
                        DoResolve(HostName, Response, Res, Status);
                        FLastLookupResult = Res;
                        // Only when the configured list was used is the resolver's server list
                        // copied back into FServers. Temporary system servers are never stored.
                        if (DNSServers == null)
                        {
                            FServers.Assign(Resolver.Servers);
                        }

                        if (__Global.CheckLookupResult(FUseSecurity, FAllowStatuses, Res, Status) && IPAddress.TryParse(((TElDNSIPv6AddressRecord)Response[0]).Address, out Result))
                        {
                            return Result;
                        }
                    }

                    // The same Response set is reused for the IPv4 lookup, and the OnResolve event
                    // and the last result code are updated again.
                    Res = Resolver.Lookup(HostName, TSBDNSResourceType.dnsIPv4Address, Response, out Status);
                    DoResolve(HostName, Response, Res, Status);
                    FLastLookupResult = Res;
                    if (DNSServers == null)
                    {
                        FServers.Assign(Resolver.Servers);
                    }

                    // Result changes only through the out parameter of TryParse. When the status
                    // check fails, it keeps its null value. When the check passes but the text
                    // does not parse, it is set to null explicitly.
                    if (__Global.CheckLookupResult(FUseSecurity, FAllowStatuses, Res, Status) && !IPAddress.TryParse(((TElDNSIPv4AddressRecord)Response[0]).Address, out Result))
                    {
                        Result = null;
                    }
                }

                finally
                {
                    // Each Lookup allocation is freed in its own finally block, so the response
                    // set, resolver and temporary server list are released even when a lookup
                    // throws.
                    o = Response;
                    SBUtils.__Global.FreeAndNil(ref o);
                    Response = (TElDNSResourceRecordSet)o;
                }
            }

            finally
            {
                o = Resolver;
                SBUtils.__Global.FreeAndNil(ref o);
                Resolver = (TElDNSResolver)o;
                o = DNSServers;
                SBUtils.__Global.FreeAndNil(ref o);
                DNSServers = (TElStringList)o;
            }

            return Result;
        }

        /// <summary>
        /// Public entry that adds a system fallback. The fallback runs only when the internal
        /// result is null, the resolver is enabled, bit 1 of AllowStatuses is set and the last code
        /// is one of two specific values.
        /// </summary>
        public IPAddress ResolveHostName(string HostName, bool UseIPv6)
        {
            TElDNSSettings target = this;
            IPAddress addr;
            addr = target.InternalResolveHostName(HostName, UseIPv6);
            if ((addr == null) && FEnabled && (((1 & target.AllowStatuses) == 1)))
            {
                // 42754 is the code InternalResolveHostName sets before it does any work, so for
                // example an IPv6 literal rejected without IPv6 reaches this fallback.
                if ((FLastLookupResult == 42752) || (FLastLookupResult == 42754))
                {
                    addr = __Global.ResolveHostName(HostName, UseIPv6);
                }
            }

            return addr;
        }

        /// <summary>
        /// Read by CreateResolver together with UseSocketTimeout. Only a nonzero value changes how
        /// the resolver timeouts are computed.
        /// </summary>
        protected internal int SocketTimeout
        {
            get
            {
                return FSocketTimeout;
            }
            set
            {
                FSocketTimeout = value;
            }
        }

        /// <summary>
        /// The add and remove accessors combine delegates, so several subscribers can be attached.
        /// Each one is called with the settings object as the sender.
        /// </summary>
        protected internal event TSBDNSKeyNeededEvent OnKeyNeeded
        {
            add
            {
                FOnKeyNeeded = Delegate.Combine(FOnKeyNeeded, value) as TSBDNSKeyNeededEvent;
            }
            remove
            {
                FOnKeyNeeded = Delegate.Remove(FOnKeyNeeded, value) as TSBDNSKeyNeededEvent;
            }
        }

        protected internal event TSBDNSKeyValidateEvent OnKeyValidate
        {
            add
            {
                FOnKeyValidate = Delegate.Combine(FOnKeyValidate, value) as TSBDNSKeyValidateEvent;
            }
            remove
            {
                FOnKeyValidate = Delegate.Remove(FOnKeyValidate, value) as TSBDNSKeyValidateEvent;
            }
        }

        protected internal event TSBDNSResolveEvent OnResolve
        {
            add
            {
                FOnResolve = Delegate.Combine(FOnResolve, value) as TSBDNSResolveEvent;
            }
            remove
            {
                FOnResolve = Delegate.Remove(FOnResolve, value) as TSBDNSResolveEvent;
            }
        }

        [DefaultValueAttribute(11)]
        [DescriptionAttribute("Specifies security statuses that are acceptable while resolving host names.")]
        public byte AllowStatuses
        {
            get
            {
                return FAllowStatuses;
            }
            set
            {
                FAllowStatuses = value;
            }
        }

        [DescriptionAttribute("Specifies if internal DNS resolver should be used instead of system DNS API.")]
        [DefaultValueAttribute(true)]
        public bool Enabled
        {
            get
            {
                return FEnabled;
            }
            set
            {
                FEnabled = value;
            }
        }

        [DefaultValueAttribute(53)]
        [DescriptionAttribute("Specifies a port number be used to send queries to the servers.")]
        public ushort Port
        {
            get
            {
                return FPort;
            }
            set
            {
                FPort = value;
            }
        }

        [DescriptionAttribute("Addresses of name servers to query. If the list is empty, system default name servers are used.")]
        public TElStringList Servers
        {
            get
            {
                return FServers;
            }
            // Assigning copies the items into the existing list and does not keep the given list
            // object.
            set
            {
                TElDNSSettings target = this;
                target.SetServers(value);
            }
        }

        [DefaultValueAttribute(15000)]
        [DescriptionAttribute("Specifies timeout interval for each DNS query.")]
        public int QueryTimeout
        {
            get
            {
                return FQueryTimeout;
            }
            set
            {
                FQueryTimeout = value;
            }
        }

        [DescriptionAttribute("Specifies timeout interval for complete resolving process.")]
        [DefaultValueAttribute(30000)]
        public int TotalTimeout
        {
            get
            {
                return FTotalTimeout;
            }
            set
            {
                FTotalTimeout = value;
            }
        }

        [DefaultValueAttribute(true)]
        [DescriptionAttribute("When true, TElSocket.SocketTimeout is used to initialize QueryTimeout and TotalTimeout properties.")]
        public bool UseSocketTimeout
        {
            get
            {
                return FUseSocketTimeout;
            }
            // Takes effect only in CreateResolver, and only while SocketTimeout is nonzero.
            // Otherwise QueryTimeout and TotalTimeout are used as they are.
            set
            {
                FUseSocketTimeout = value;
            }
        }

        [DescriptionAttribute("Specifies whether IPv6 protocol family should be used.")]
        [DefaultValueAttribute(false)]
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

        [DescriptionAttribute("Specifies if data signatures should be requested and verified.")]
        [DefaultValueAttribute(false)]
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
    }
}
