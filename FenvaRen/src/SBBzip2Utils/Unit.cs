/*
 * Emulates C-style arrays and pointer arithmetic for the bzip2 state objects. TSBDataArray keeps
 * every element as a long in an array whose length is fixed at construction and checks each index
 * against that length. The typed subclasses widen values on write and narrow them on read.
 * TSBArrayPointer and its typed subclasses pair a base array with a movable Offset, so a C
 * expression like p[i] becomes GetData(i), which reads element Offset+i. The IfThen helpers stand
 * in for conditional expressions.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Data;
using System.Xml.Serialization;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Security;
using System.ServiceProcess;
using System.Web;

using SBBzip2Types;
using SBUtils;

namespace SBBzip2Utils
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// Both branch values are evaluated by the caller before the call, so unlike the ?:
        /// operator this cannot skip a side effect or a costly computation in the branch that is
        /// not chosen.
        /// </summary>
        public static int IfThenInt(bool AValue, int ATrue, int AFalse)
        {
            int ResultValue;

            if (AValue)

            {
                ResultValue = ATrue;
            }
            else
            {
                ResultValue = AFalse;
            }
            return ResultValue;
        }

        /// <summary>
        /// Same selection as IfThenInt for 64-bit values; both arguments are evaluated before the
        /// call.
        /// </summary>
        public static Int64 IfThenInt64(bool AValue, Int64 ATrue, Int64 AFalse)
        {
            Int64 ResultValue;

            if (AValue)
            {
                ResultValue = ATrue;
            }
            else
            {
                ResultValue = AFalse;
            }
            return ResultValue;
        }

        public static double IfThenDouble(bool AValue, double ATrue, double AFalse)
        {
            double ResultValue;

            if (AValue)
            {
                ResultValue = ATrue;
            }
            else
            {
                ResultValue = AFalse;
            }
            return ResultValue;
        }

        public static uint IfThenUInt32(bool AValue, uint ATrue, uint AFalse)
        {
            uint ResultValue;

            if (AValue)
            {
                ResultValue = ATrue;
            }
            else
            {
                ResultValue = AFalse;
            }
            return ResultValue;
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global
    {
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBDataArray : TSBDisposableBase
    {
        /// <summary>
        /// Backing storage is a long[] created as System.Array; GetArrayData and SetArrayData cast
        /// it back to long[], so it must hold no other element type.
        /// </summary>
        private Array Data_Array;
        /// <summary>
        /// Fixed at construction; valid indices run from 0 to Data_Length-1 and are checked on
        /// every read and write.
        /// </summary>
        private int Data_Length;

        /// <summary>
        /// Releases the backing array through SBUtils before handing over to the base class
        /// teardown.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref Data_Array);

            base.Destroy();
        }

        /// <summary>
        /// Reads one element as a long; an index outside 0..Data_Length-1 is not used to touch the
        /// array.
        /// </summary>
        public long GetArrayData(int Index)
        {
            long ResultValue;

            if (Index >= Data_Length || Index < 0)
            {
                new ERangeError("Out of index!");

                ResultValue = 0;
            }
            else
            {
                ResultValue = ((long[])Data_Array)[Index];
            }

            return ResultValue;
        }

        public void SetArrayData(long Data, int Index)
        {
            if (Index >= Data_Length || Index < 0)
            {
                new ERangeError("Out of index!");
            }
            else
            {
                ((long[])Data_Array)[Index] = Data;
            }
        }

        /// <summary>
        /// Allocates Len longs, then writes 0 into each slot through SetArrayData.
        /// </summary>
        public TSBDataArray(int Len)
            : base()
        {
            Data_Array = Array.CreateInstance(typeof(long), Len);
            Data_Length = Len;
            {
                var _W1 = Len - 1;
                int Cnt = 0;
                // The guard keeps the do-while from running when Len is 0: _W1 is then -1 and 0 <=
                // -1 fails. For Len = 3 the body writes indices 0, 1 and 2, and stops when Cnt
                // reaches 3.
                if (Cnt <= _W1)
                    do
                    {
                        SetArrayData(0, Cnt);
                        Cnt = Cnt + 1;
                    } while (Cnt != _W1 + 1);
            }

        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBByteDataArray : TSBDisposableBase
    {
        /// <summary>
        /// Unlike TSBDataArray this holds a real byte array, reached through Array.GetValue and
        /// SetValue, which box each byte.
        /// </summary>
        private Array Data_Array;
        private int Data_Length;

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref Data_Array);

            base.Destroy();
        }

        public byte GetArrayData(int Index)
        {
            byte ResultValue;

            if (Index >= Data_Length || Index < 0)
            {
                new ERangeError("Out of index!");

                ResultValue = 0;
            }
            else
            {
                // GetValue returns a boxed byte, so this cast unboxes it directly to byte.
                ResultValue = (byte)Data_Array.GetValue(Index);
            }

            return ResultValue;
        }

        public void SetArrayData(byte Data, int Index)
        {
            if (Index >= Data_Length || Index < 0)
            {
                new ERangeError("Out of index!");
            }
            else
            {
                Data_Array.SetValue(Data, Index);
            }
        }

        public TSBByteDataArray(int Len)
            : base()
        {
            // A negative Len makes Array.CreateInstance throw before Data_Length is set; otherwise
            // the same zero-fill loop as TSBDataArray follows.
            Data_Array = Array.CreateInstance(typeof(byte), Len);
            Data_Length = Len;
            {
                var _W1 = Len - 1;
                int Cnt = 0;
                if (Cnt <= _W1)
                    do
                    {
                        SetArrayData(0, Cnt);
                        Cnt = Cnt + 1;
                    } while (Cnt != _W1 + 1);
            }

        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBByteArray : TSBDataArray
    {
        /// <summary>
        /// The byte is widened to long on write and truncated back on read; because SetData only
        /// accepts a byte, the round trip is exact.
        /// </summary>
        public byte GetData(int Index) { return (byte)this.GetArrayData(Index); }
        public void SetData(byte Data, int Index) { this.SetArrayData(Data, Index); }

        public TSBByteArray(int Len) : base(Len) { }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBInt16Array : TSBDataArray
    {
        /// <summary>
        /// Int16 is sign-extended on write, so -1 is stored as -1L and narrows back to -1.
        /// </summary>
        public Int16 GetData(int Index) { return (Int16)this.GetArrayData(Index); }
        public void SetData(Int16 Data, int Index) { this.SetArrayData(Data, Index); }

        public TSBInt16Array(int Len) : base(Len) { }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBUInt16Array : TSBDataArray
    {
        public UInt16 GetData(int Index) { return (UInt16)this.GetArrayData(Index); }
        public void SetData(UInt16 Data, int Index) { this.SetArrayData(Data, Index); }

        public TSBUInt16Array(int Len) : base(Len) { }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBInt32Array : TSBDataArray
    {
        public int GetData(int Index) { return (int)this.GetArrayData(Index); }
        public void SetData(int Data, int Index) { this.SetArrayData(Data, Index); }

        public TSBInt32Array(int Len) : base(Len) { }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBUInt32Array : TSBDataArray
    {
        /// <summary>
        /// A UInt32 such as 0xFFFFFFFF is stored as 4294967295L; long has room for it, so reading
        /// it back gives the same value.
        /// </summary>
        public UInt32 GetData(int Index) { return (UInt32)this.GetArrayData(Index); }
        public void SetData(UInt32 Data, int Index) { this.SetArrayData(Data, Index); }

        public TSBUInt32Array(int Len) : base(Len) { }
    }

    // Following is 'virtual' class with pseudo conversion - combining different sized elements.
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBUInt16onByteArray : TSBDisposableBase
    {
        /// <summary>
        /// Assigned by reference, so the view and its owner share one array.
        /// </summary>
        public TSBByteArray Base_Array;
        /// <summary>
        /// Not set by the constructor, so it starts at the language default of 0.
        /// </summary>
        public Int64 Offset;

        public TSBUInt16onByteArray(TSBByteArray Base, String ParentName)
            : base()
        {
            Base_Array = Base;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TSBByteonUInt32Array : TSBDisposableBase
    {
        /// <summary>
        /// Shared with whoever built the view; Destroy below does not release it and only runs the
        /// base teardown.
        /// </summary>
        public TSBUInt32Array Base_Array;
        public Int64 Offset;

        public TSBByteonUInt32Array(TSBUInt32Array Base, String ParentName)
            : base()
        {
            Base_Array = Base;
            Offset = 0;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class TSBUInt16onUInt32Array : TSBDisposableBase
    {
        public TSBUInt32Array Base_Array;
        public Int64 Offset;

        public TSBUInt16onUInt32Array(TSBUInt32Array Base, String ParentName)
            : base()
        {
            Base_Array = Base;
            Offset = 0;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

    // ****************** Emulates adress arithmetic. ******************************************************
    // Following 'virtual' class is used to emulate 'real' pointers. Ptr could be initialized to any array
    // which may be cast as pointer to array, and next increments(decrements) are emulated with Offset.
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBArrayPointer : TSBDisposableBase
    {
        /// <summary>
        /// The array the pointer walks; every access is bounds-checked by this array against its
        /// own length, not by the pointer.
        /// </summary>
        public TSBDataArray Base_Array;
        /// <summary>
        /// Element offset added to each index. Example: after SetOffset(5) and IncOffset(-2),
        /// Offset is 3, GetData(1) reads element 4 and GetAtPtr reads element 3.
        /// </summary>
        public Int32 Offset;

        public TSBArrayPointer(TSBDataArray Base, String ParentName)
            : base()
        {
            Base_Array = Base;
            Offset = 0;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void SetData(Int64 Data, Int32 Index)
        { Base_Array.SetArrayData(Data, Index + Offset); }

        /// <summary>
        /// Moves the pointer by a signed element count, like p += n in C; nothing is checked here,
        /// so an out-of-range Offset only shows up on the next access.
        /// </summary>
        public void IncOffset(Int32 Index)
        { Offset = Offset + Index; }

        public void SetOffset(Int32 Index)
        { Offset = Index; }

        public Int64 GetData(Int32 Index)
        { return (Int64)Base_Array.GetArrayData(Index + Offset); }

        /// <summary>
        /// Same as GetData(0), the C expression *p.
        /// </summary>
        public Int64 GetAtPtr()
        { return (Int64)Base_Array.GetArrayData(Offset); }

        public void SetAtPtr(Int64 Data)
        { Base_Array.SetArrayData(Data, Offset); }
    }

    // Following class is used for declaration of 'virtual' InPtr with element type Int32Array.
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBInt32ArrayPointer : TSBArrayPointer
    {
        /// <summary>
        /// These members hide the Int64 versions rather than override them, so a call made through
        /// a TSBArrayPointer reference reaches the Int64 method and returns an unnarrowed value.
        /// </summary>
        public void SetData(Int32 Data, Int32 Index) { base.SetData(Data, Index); }
        public Int32 GetData(Int32 Index) { return (Int32)base.GetData(Index); }
        public Int32 GetAtPtr() { return (Int32)base.GetAtPtr(); }
        public void SetAtPtr(Int32 Data) { base.SetAtPtr(Data); }

        public TSBInt32ArrayPointer(TSBDataArray Base, String ParentName) : base(Base, ParentName) { }
    }

    // Following class is used for declaration of 'virtual' InPtr with element type UInt32Array.
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBUInt32ArrayPointer : TSBArrayPointer
    {
        /// <summary>
        /// A UInt32 is widened to Int64 without sign on write, and the read narrows it back with a
        /// cast that keeps the low 32 bits.
        /// </summary>
        public void SetData(UInt32 Data, Int32 Index) { base.SetData(Data, Index); }
        public UInt32 GetData(Int32 Index) { return (UInt32)base.GetData(Index); }
        public UInt32 GetAtPtr() { return (UInt32)base.GetAtPtr(); }
        public void SetAtPtr(UInt32 Data) { base.SetAtPtr(Data); }

        public TSBUInt32ArrayPointer(TSBDataArray Base, String ParentName) : base(Base, ParentName) { }
    }

    // Following class is used for declaration of 'virtual' InPtr with element type ByteArray.
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TSBByteArrayPointer : TSBArrayPointer
    {
        public void SetData(byte Data, Int32 Index) { base.SetData(Data, Index); }
        /// <summary>
        /// Reads the long element and keeps only its low byte; a stored 0x1FF, for example, reads
        /// back as 0xFF.
        /// </summary>
        public byte GetData(Int32 Index) { return (byte)base.GetData(Index); }
        public byte GetAtPtr() { return (byte)base.GetAtPtr(); }
        public TSBByteArrayPointer(TSBDataArray Base, String ParentName) : base(Base, ParentName) { }
    }

    /// <summary>
    /// Derives from ArithmeticException, so handlers for ArithmeticException also catch it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class ERangeError : System.ArithmeticException
    {
        /// <summary>
        /// Used by the serialization machinery when the exception is deserialized.
        /// </summary>
        public ERangeError(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public ERangeError(string message, Exception innerException)
            : base(message, innerException) { }

        public ERangeError(string message)
            : base(message) { }

        public ERangeError() { }
    }
}
