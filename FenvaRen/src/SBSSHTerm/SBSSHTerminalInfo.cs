/*
 * Holds terminal settings: a 159-slot table of terminal-mode opcode values, a character grid of
 * Cols by Rows (default 80 by 24), a Width and Height (default 0), and a terminal type string
 * (default "vt100"). __Global supplies the opcode numbers, the table bounds and the unset marker.
 * TElTerminalInfo stores each opcode at slot number minus one. Unset or out-of-range reads return
 * OPCODE_NOT_SPECIFIED, and out-of-range writes throw EElTerminalException. Size setters call
 * subscribed change handlers unless a BeginUpdate/EndUpdate batch is open, and EndUpdate then
 * fires a single notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SBSSHTerm
{
    /// <summary>
    /// Shared constants: the opcode numbers, the storage bounds OPCODE_FIRST..OPCODE_LAST and the
    /// marker for an unset entry.
    /// </summary>
    [ComVisible(true)]
public class __Global
    {
        /// <summary>
        /// OPCODE_FIRST equals OPCODE_VINTR (1), so with the offset of one, opcode 1 lives in array
        /// slot 0.
        /// </summary>
        public const Int16 OPCODE_FIRST = 1; // VINTR
        public const Int16 OPCODE_VINTR = 1;
        public const Int16 OPCODE_VQUIT = 2;
        public const Int16 OPCODE_VERASE = 3;
        public const Int16 OPCODE_VKILL = 4;
        public const Int16 OPCODE_VEOF = 5;
        public const Int16 OPCODE_VEOL = 6;
        public const Int16 OPCODE_VEOL2 = 7;
        public const Int16 OPCODE_VSTART = 8;
        public const Int16 OPCODE_VSTOP = 9;
        public const Int16 OPCODE_VSUSP = 10;
        public const Int16 OPCODE_VDSUSP = 11;
        public const Int16 OPCODE_VREPRINT = 12;
        public const Int16 OPCODE_VWERASE = 13;
        public const Int16 OPCODE_VLNEXT = 14;
        public const Int16 OPCODE_VFLUSH = 15;
        public const Int16 OPCODE_VSWTCH = 16;
        public const Int16 OPCODE_VSTATUS = 17;
        public const Int16 OPCODE_VDISCARD = 18;
        /// <summary>
        /// The numbers jump from 18 to 30, 41 to 50, 62 to 70 and 75 to 90. The gaps still have
        /// slots in the table, and they read as OPCODE_NOT_SPECIFIED after SetDefaultOpcodes or
        /// ClearOpcodes.
        /// </summary>
        public const Int16 OPCODE_IGNPAR = 30;
        public const Int16 OPCODE_PARMRK = 31;
        public const Int16 OPCODE_INPCK = 32;
        public const Int16 OPCODE_ISTRIP = 33;
        public const Int16 OPCODE_INLCR = 34;
        public const Int16 OPCODE_IGNCR = 35;
        public const Int16 OPCODE_CRNL = 36;
        public const Int16 OPCODE_IUCLC = 37;
        public const Int16 OPCODE_IXON = 38;
        public const Int16 OPCODE_IXANY = 39;
        public const Int16 OPCODE_IXOFF = 40;
        public const Int16 OPCODE_IMAXBEL = 41;
        public const Int16 OPCODE_ISIG = 50;
        public const Int16 OPCODE_ICANON = 51;
        public const Int16 OPCODE_XCASE = 52;
        public const Int16 OPCODE_ECHO = 53;
        public const Int16 OPCODE_ECHOE = 54;
        public const Int16 OPCODE_ECHOK = 55;
        public const Int16 OPCODE_ECHONL = 56;
        public const Int16 OPCODE_NOFLSH = 57;
        public const Int16 OPCODE_TOSTOP = 58;
        public const Int16 OPCODE_IEXTEN = 59;
        public const Int16 OPCODE_ECHOCTL = 60;
        public const Int16 OPCODE_ECHOKE = 61;
        public const Int16 OPCODE_PENDIN = 62;
        public const Int16 OPCODE_OPOST = 70;
        public const Int16 OPCODE_OLCUC = 71;
        public const Int16 OPCODE_ONLCR = 72;
        public const Int16 OPCODE_OCRNL = 73;
        public const Int16 OPCODE_ONOCR = 74;
        public const Int16 OPCODE_ONLRET = 75;
        public const Int16 OPCODE_CS7 = 90;
        public const Int16 OPCODE_CS8 = 91;
        public const Int16 OPCODE_PARENB = 92;
        public const Int16 OPCODE_PARODD = 93;
        /// <summary>
        /// 93 is the highest named opcode, while OPCODE_LAST (159) bounds what the table accepts,
        /// so opcodes 94..159 can be stored and read even though no constant names them.
        /// </summary>
        public const Int16 OPCODE_LAST_DEFINED = 93;
        public const Int16 OPCODE_LAST = 159;
        /// <summary>
        /// Int16.MinValue marks "no value", both inside the table and as the GetOpcodes result for
        /// an index outside 1..159. A caller that stores -32768 therefore cannot tell that entry
        /// apart from an unset one.
        /// </summary>
        public const Int16 OPCODE_NOT_SPECIFIED = -32768;
    
        /// <summary>
        /// Message carried by the EElTerminalException that RaiseInvalidOpcodeException throws.
        /// </summary>
        internal const string SInvalidOpcode = "Invalid OPCODE index";
    }
    
    /// <summary>
    /// Adds nothing of its own; because it derives from __Global, the constants can also be reached
    /// as Unit.OPCODE_...
    /// </summary>
    [ComVisible(true)]
public class Unit : __Global
    {
    }
}

namespace SBSSHTerm
{
	/// <summary>
	/// The size setters notify listeners immediately unless a batch is open. Opcode writes,
	/// ClearOpcodes and SetDefaultOpcodes never notify, so code that changes the table must trigger
	/// a notification itself, for example by wrapping the changes in BeginUpdate/EndUpdate.
	/// </summary>
	[ToolboxItem(true), ComVisible(true)]
    public class TElTerminalInfo : SBUtils.TSBControlBase  
    {
        /// <summary>
        /// 159 slots, matching OPCODE_LAST. Slot i holds opcode i+1, so opcode 159 sits at index
        /// 158.
        /// </summary>
        private short[] FOpcodes = new short[159];
        
        private int FCols;
        private int FWidth;
        private int FRows;
        private int FHeight;
        private bool FParentIsClient;
        /// <summary>
        /// True between BeginUpdate and EndUpdate. It is a plain flag, not a counter, so nested
        /// batches all end at the first EndUpdate.
        /// </summary>
        private bool FUpdating;
        /// <summary>
        /// Kept as bytes produced by SBUtils BytesOfString; the TerminalType getter converts them
        /// back on every read.
        /// </summary>
        private byte[] FTerminalType;

        /// <summary>
        /// Multicast handler list; outside code subscribes and unsubscribes through
        /// AddChangeNotification and RemoveChangeNotification.
        /// </summary>
        private event TSBTerminalChangeNotificationEvent FChangeNotifications;

        protected void NotifyChange()
        {
            // The field is null when nobody has subscribed. Each handler receives this instance as
            // its argument.
            if (FChangeNotifications != null) FChangeNotifications(this);
        }
        
        protected void ClearNotifications()
        {
            // Drops every subscriber at once, unlike RemoveChangeNotification, which takes out one
            // handler.
            FChangeNotifications = null;
        }

        protected void RaiseInvalidOpcodeException() 
	    {
		    throw new EElTerminalException(__Global.SInvalidOpcode);
	    }

        /// <summary>
        /// Cols, Width, Rows and Height setters share this pattern: store the value first, then
        /// notify, so handlers read the new value. During a batch the value is still stored, and
        /// the notification is left to EndUpdate.
        /// </summary>
        protected void SetCols(int Cols)
        {
            FCols = Cols;
            if (!FUpdating) NotifyChange();
        }

        protected void SetWidth(int Width)
        {
            FWidth = Width;
            if (!FUpdating) NotifyChange();
        }

        protected void SetRows(int Rows)
        {
            FRows = Rows;
            if (!FUpdating) NotifyChange();
        }

        protected void SetHeight(int Height)
        {
            FHeight = Height;
            if (!FUpdating) NotifyChange();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Int16 GetOpcodes(Int16 Index)
        {
            // Reads are lenient: an Index of 0 or 160 returns OPCODE_NOT_SPECIFIED instead of
            // throwing. Index 53 (ECHO) reads FOpcodes[52].
            if ((Index < __Global.OPCODE_FIRST) || (Index > __Global.OPCODE_LAST))
                return __Global.OPCODE_NOT_SPECIFIED;            
            else
                return FOpcodes[Index - 1];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetOpcodes(Int16 Index, Int16 Value)
        {
            // Writes are strict: an out-of-range index throws through RaiseInvalidOpcodeException,
            // so the array store below runs only for 1..159. No change notification is raised.
            if ((Index < __Global.OPCODE_FIRST) || (Index > __Global.OPCODE_LAST))
			    RaiseInvalidOpcodeException();
		    FOpcodes[Index - 1] = Value;
        }

        public string GetTerminalType()
	    {
		    return SBUtils.__Global.StringOfBytes(FTerminalType);
	    }

        public void SetTerminalType(string AValue)
        {
            // Notifies straight away, even inside a BeginUpdate batch, because it calls
            // NotifyChange without the FUpdating check the size setters use.
            FTerminalType = SBUtils.__Global.BytesOfString(AValue);
		    NotifyChange();
        }

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so no change notification
        /// fires during construction.
        /// </summary>
        public TElTerminalInfo(System.ComponentModel.Component AOwner) : 
            base()
        {
            FCols = 80;
            FRows = 24;
            FWidth = 0;
            FHeight = 0;
            SetDefaultOpcodes();
            FParentIsClient = false;
            FTerminalType = SBUtils.__Global.BytesOfString("vt100");
        }

        public TElTerminalInfo() : this(null)
        {
        }

		public override void Destroy()
		{
			ClearNotifications();
			base.Destroy();
		}

        public void SetDefaultOpcodes()
        {
            // Every slot 0..158 is first set to OPCODE_NOT_SPECIFIED, so opcodes without an
            // explicit default, including the gaps and 94..159, end up unset.
            for (Int32 I = (__Global.OPCODE_FIRST - 1); I <= (__Global.OPCODE_LAST - 1); I++)
                FOpcodes[I] = __Global.OPCODE_NOT_SPECIFIED;
            // The Byte casts keep each default in 0..255, and the value widens to short on store.
            // Entries assigned OPCODE_NOT_SPECIFIED below stay unset. This method raises no
            // notification.
            FOpcodes[__Global.OPCODE_VINTR - 1] = (Byte)3;
            FOpcodes[__Global.OPCODE_VQUIT - 1] = (Byte)28;
            FOpcodes[__Global.OPCODE_VERASE - 1] = (Byte)8;
            FOpcodes[__Global.OPCODE_VKILL - 1] = (Byte)21;
            FOpcodes[__Global.OPCODE_VEOF - 1] = (Byte)4;
            FOpcodes[__Global.OPCODE_VEOL - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_VEOL2 - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_VSTART - 1] = (Byte)17;
            FOpcodes[__Global.OPCODE_VSTOP - 1] = (Byte)19;
            FOpcodes[__Global.OPCODE_VSUSP - 1] = (Byte)26;
            FOpcodes[__Global.OPCODE_VDSUSP - 1] = __Global.OPCODE_NOT_SPECIFIED;  
            FOpcodes[__Global.OPCODE_VREPRINT - 1] = (Byte)18;
            FOpcodes[__Global.OPCODE_VWERASE - 1] = (Byte)23;
            FOpcodes[__Global.OPCODE_VLNEXT - 1] = (Byte)22;
            FOpcodes[__Global.OPCODE_VFLUSH - 1] = __Global.OPCODE_NOT_SPECIFIED;  
            FOpcodes[__Global.OPCODE_VSWTCH - 1] = __Global.OPCODE_NOT_SPECIFIED;  
            FOpcodes[__Global.OPCODE_VSTATUS - 1] = __Global.OPCODE_NOT_SPECIFIED;  
            FOpcodes[__Global.OPCODE_VDISCARD - 1] = (Byte)15;
            FOpcodes[__Global.OPCODE_IGNPAR - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_PARMRK - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_INPCK - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_ISTRIP - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_INLCR - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_IGNCR - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_CRNL - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_IUCLC - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_IXON - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_IXANY - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_IXOFF - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_IMAXBEL - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_ISIG - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_ICANON - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_XCASE - 1] = __Global.OPCODE_NOT_SPECIFIED;  
            FOpcodes[__Global.OPCODE_ECHO - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_ECHOE - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_ECHOK - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_ECHONL - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_NOFLSH - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_TOSTOP - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_IEXTEN - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_ECHOCTL - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_ECHOKE - 1] = (Byte)0;  
            FOpcodes[__Global.OPCODE_PENDIN - 1] = __Global.OPCODE_NOT_SPECIFIED;
            FOpcodes[__Global.OPCODE_OPOST - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_OLCUC - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_ONLCR - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_OCRNL - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_ONOCR - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_ONLRET - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_CS7 - 1] = (Byte)1;  
            FOpcodes[__Global.OPCODE_CS8 - 1] = (Byte)1;
            FOpcodes[__Global.OPCODE_PARENB - 1] = (Byte)0;
            FOpcodes[__Global.OPCODE_PARODD - 1] = (Byte)0;
        }

        /// <summary>
        /// Uses += on a multicast delegate: adding the same handler twice makes it run twice per
        /// notification, and each removal takes out one instance.
        /// </summary>
        public void AddChangeNotification(TSBTerminalChangeNotificationEvent Value)
        {
            FChangeNotifications += Value;
        }

        public void RemoveChangeNotification(TSBTerminalChangeNotificationEvent Value)
        {
            FChangeNotifications -= Value;
        }

        /// <summary>
        /// IndexerName makes this indexer appear as Opcodes, instead of the default Item, to other
        /// languages and COM clients. Get and set keep the lenient-read and strict-write rules of
        /// GetOpcodes and SetOpcodes.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Opcodes")]
        public short this[short Index]
        {
            get
            {
                return GetOpcodes(Index);
            }
                            
            set
            {
                SetOpcodes(Index, value);
            }
        }

        /// <summary>
        /// Holds back the notifications from the Cols, Width, Rows and Height setters until
        /// EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            FUpdating = true;
        }

        public void EndUpdate()
        {
            // Clears the flag before notifying, then notifies once, even if nothing changed or
            // BeginUpdate was never called.
            FUpdating = false;
            NotifyChange();
        }
        
        public void ClearOpcodes()
        {
            // Performs the same reset as the first loop of SetDefaultOpcodes but applies no
            // defaults afterwards, and raises no notification.
            for (Int32 I = (__Global.OPCODE_FIRST - 1); I <= (__Global.OPCODE_LAST - 1); I++)
                FOpcodes[I] = __Global.OPCODE_NOT_SPECIFIED;
        }
        
        public string TerminalType
        { 
            get
            {
                return GetTerminalType();
            }
                
            set
            {
                SetTerminalType(value);
            }
        }

        public int Cols
        { 
            get
            {
                return FCols;
            }
                
            set
            {
                SetCols(value);
            }
        }

        public int Width
        { 
            get
            {
                return FWidth;
            }
                
            set
            {
                SetWidth(value);
            }
        }

        public int Rows
        { 
            get
            {
                return FRows;
            }
                
            set
            {
                SetRows(value);
            }
        }

        public int Height
        { 
            get
            {
                return FHeight;
            }
                
            set
            {
                SetHeight(value);
            }
        }
    }

    /// <summary>
    /// Thrown for an opcode index outside 1..159 on write. The (info, context) constructor is the
    /// one used when the exception is deserialized.
    /// </summary>
    [ComVisible(true)]
    public class EElTerminalException : System.Exception
    {
        public EElTerminalException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
            { }

        public EElTerminalException(string message, System.Exception innerException)
            : base(message, innerException)
        { }

        public EElTerminalException(string message)
            : base(message)
        { }
        
        public EElTerminalException()
        { }
    }

}
