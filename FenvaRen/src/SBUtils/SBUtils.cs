using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SBUtils {
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDisposalHelper
	{
		private bool FDisposed;
  
		public TElDisposalHelper() 
		{
			FDisposed = false;
		}
		public void DisposeOfMe( IElDisposalTarget Target, bool Disposing)
		{
			if (!FDisposed && Target != null)
			try
			{
				if (Disposing)
				{
					Target.Destroy();
				}
				else if ((!Disposing) && (Target is IElDisposalTargetEx))
				{
					((IElDisposalTargetEx)Target).DestroyUnmanaged();
				};
			}
			finally
			{
				FDisposed = true;
			}
  
		}
	};

	[System.Runtime.InteropServices.ComVisible(true)]
	[ToolboxItem(false)]
	public partial class TSBControlBase : Component
	{
  protected bool FDisposed;
	private object FTag;
  
  protected override void Dispose(bool Disposing)
  {
    if (!FDisposed)
    {
			try
			{
				if (Disposing)
				{
					Destroy();
				}
				else
				{
					DestroyUnmanaged();
				};
			}
			finally
			{
				FDisposed = true;
			};
    }
  }
  public TSBControlBase() 
  {
    FDisposed = false;
  }
  public virtual void Destroy()
  {
  }
  public virtual void DestroyUnmanaged()
  {
  }
  public void Free()
  {
    Dispose();
  }
  [Bindable(true)]
  [Localizable(false)]
  [DefaultValue(null)]
  [TypeConverter(typeof(StringConverter))]
	public object Tag
  {
    get 
    {
      return FTag;
    }
    set
    {
      FTag = value;
    }
  }
  [Browsable(false)]
  public bool IsDisposed
  {
    get 
    {
      return FDisposed;
    }
  }
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	[ToolboxItem(false)]
	public partial class TSBComponentBase : Component
	{
  protected bool FDisposed;
	private object FTag;
  
  protected override void Dispose(bool Disposing)
  {
    if (!FDisposed)
    {
			try
			{
				if (Disposing)
				{
					Destroy();
				}
				else
				{
					DestroyUnmanaged();
				};
			}
			finally
			{
				FDisposed = true;
			};
    }
  }
  public TSBComponentBase() 
  {
    FDisposed = false;
  }
  public virtual void Destroy()
  {
  }
  public virtual void DestroyUnmanaged()
  {
  }
  public void Free()
  {
    Dispose();
  }
  [Bindable(true)]
  [Localizable(false)]
  [DefaultValue(null)]
  [TypeConverter(typeof(StringConverter))]
	public object Tag
  {
    get 
    {
      return FTag;
    }
    set
    {
      FTag = value;
    }
  }
  [Browsable(false)]
  public bool IsDisposed
  {
    get 
    {
      return FDisposed;
    }
  }
	}

	#if !NETWIN32
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElByteArrayList
	{
		protected System.Collections.ArrayList FList;
		protected void QuickSort( int L,  int R)
		{
			{
				int I;
				int J;
				int P;
				byte[] T = null;
				if (L >= R)
				{
					return;
				}
				__Global.SetLength(ref T, 0);
				do
				{
					{
						I = L;
						J = R;
						P = L + (int)(R) >> 1;
						{
							byte[] stamp = GetItem(P);
							bool cycle = true;
							while (cycle)
								while (true)
								{
									bool cycle1 = true;
									while (cycle1)
									{
										while (CompareArrays(GetItem(I), stamp) < 0)
										{
											I++;
										}
										cycle1 = false;
									}
									cycle1 = true;
									while (cycle1)
									{
										while (CompareArrays(GetItem(J), stamp) > 0)
										{
											J--;
										}
										cycle1 = false;
									} 
									if (I <= J)
									{
										if (I != J)
										{
											T = GetItem(I);
											SetItem(I, GetItem(J));
											SetItem(J, T);
										}
										I++;
										J--;
									}
									if (I > J)
									{
										break;
									}
								} 
							cycle = false;
						}
						if (L < J)
						{
							QuickSort(L, J);
						}
						L = I;
					}
				} while(!(I >= R));
			}
		}
		protected byte[] GetItem( int Index)
		{
			return FList[Index] as byte[];
		}
		protected void SetItem( int Index,  byte[] Value)
		{
			FList[Index] = __Global.CloneArray(Value);
		}
		protected void SetCapacity( int NewCapacity)
		{
			FList.Capacity = NewCapacity;
		}
		protected int GetCapacity()
		{
			return FList.Capacity;
		}
		protected int GetCount()
		{ 
			return FList.Count; 
		}
		public TElByteArrayList()
		{
			FList = new System.Collections.ArrayList();
		}
		public int Add( byte[] S)
		{
			FList.Add(__Global.CloneArray(S));
			return Count - 1;
		}
		public void AddRange( SBUtils.TElByteArrayList List)
		{
			int I = 0;
			while (I < (int)(List.Count))
			{
				Add(List.GetItem(I));
				I++;
			}
		}
		public void Assign(  SBUtils.TElByteArrayList Source)
		{
			int I = 0;
			Clear();
			while (I < (int)(Source.Count))
			{
				Add(Source.GetItem(I));
				I++;
			}
		}
		public void Clear()
		{
			while (Count > 0)
			{
				byte[] temp = GetItem(Count - 1);
				FList.RemoveAt(Count - 1);
				__Global.ReleaseArray(ref temp);
			}
		}
		public void Delete(  int Index)
		{
			if ((Index >= 0) && (Index < FList.Count))
			{
				byte[] temp = GetItem(Index);
				FList.RemoveAt(Index);
				__Global.ReleaseArray(ref temp);
			}
		}
		public int IndexOf( byte[] S)
		{
			int I = 0;
			while (I < (int)(Count))
			{
				if (__Global.CompareContent(GetItem(I), S))
				{
					return I;
				}
				I++;
			}
			return -1;
		}
		public void Insert(int Index, byte[] S)
		{
			FList.Insert(Index, __Global.CloneArray(S));
		}
		public void Sort()
		{
			QuickSort(0, Count - 1);
		}
		public int Capacity
		{
			get 
			{ 
				return GetCapacity(); 
			} 
			set 
			{ 
				SetCapacity(value); 
			}
		}
		public int Count
		{
			get 
			{ 
				return GetCount(); 
			}
		}
		public byte[] this[int Index]
		{
			get 
			{ 
				return GetItem(Index); 
			} 
			set 
			{ 
				SetItem(Index, value); 
			}
		}
		private int CompareArrays( byte[] A,  byte[] B)
		{
			int lengthA;
			if (A != null) 
				lengthA = A.Length; 
			else 
				lengthA = 0;
			int lengthB;
			if (B != null) 
				lengthB = B.Length; 
			else 
				lengthB = 0;
			int minLength = (int)(__Global.Min(lengthA, lengthB));
			int result = 0;
			int I = 0;
			while (I < (int)(minLength))
			{
				result = A[I] - B[I];
				if (result != 0)
				{
					break;
				}
				I++;
			}
			if (result == 0)
			{
				if (lengthA > minLength)
				{
					result = 1;
				}
				else if (lengthB > minLength)
				{
					result = -1;
				}
			}
			return result;
		}
	}
  #endif

	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class ESecureBlackboxError : System.Exception
	{
		protected int FErrorCode;
		protected int FSupplErrorCode;

		protected System.Exception FInnerException;

		public ESecureBlackboxError(string AMessage)
          :base(AMessage)
        {
			FErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessage)
			: base(AMessage)
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AMessage)
		{
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}
		public ESecureBlackboxError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AMessage, InnerException)
		{
			FErrorCode = AErrorCode;
			FInnerException = InnerException;
		}
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2, Param3))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2, Param3))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2, Param3, Param4))
        {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
        }
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1))
		{
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1))
		{
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2))
		{
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2))
		{
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2))
		{
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}
		public int ErrorCode
		{
			get 
			{
				return FErrorCode;
			}
		}
		public int SupplErrorCode
		{
			get 
			{
				return FSupplErrorCode;
			}
		}
	};

	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElOutOfBoundsError : SBUtils.ESecureBlackboxError
	{

		public EElOutOfBoundsError(string AMessage)
			: base(AMessage)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
		}
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	};

	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElNonCatchableError : SBUtils.ESecureBlackboxError
	{
		public EElNonCatchableError(string AMessage)
			: base(AMessage)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
        {
		}
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		public EElNonCatchableError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElNonCatchableError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
		}
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	};

	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElLicenseError : SBUtils.EElNonCatchableError
	{
		public EElLicenseError(string AMessage)
          :base(AMessage)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessage)
          :base(AErrorCode, AMessage)
        {
		}
		public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		public EElLicenseError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElLicenseError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
          :base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, string Param1)
          :base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1)
          :base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
          :base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
          :base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
          :base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
          :base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
          :base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
          :base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElLicenseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
          :base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
		}
		public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElLicenseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	};

	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElEncryptionError : SBUtils.ESecureBlackboxError
	{
		public EElEncryptionError(string AMessage)
			: base(AMessage)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessage)
          :base(AErrorCode, AMessage)
        {
		}
		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		public EElEncryptionError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElEncryptionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
          :base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, string Param1)
          :base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1)
          :base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
          :base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
          :base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
          :base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
          :base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
          :base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
          :base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
          :base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
		}
		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	};

	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElBasicCryptoError : SBUtils.ESecureBlackboxError
	{
		public EElBasicCryptoError(string AMessage)
			: base(AMessage)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
        {
		}
		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		public EElBasicCryptoError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElBasicCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
          :base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
		}
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
		}
		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	};
	}
