using System;
using System.Collections;
using SBUtils;
using SBX509;
using SBConstants;

namespace SBX509Ext
{
    /// <summary>
    /// Defines a policy descriptor.
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(true)] 
	public class TElSinglePolicyInformation : TSBDisposableBase
	{
		/// <summary>
		/// Holds a private copy of the OID bytes, because the setter clones whatever array it is
		/// given.
		/// </summary>
		protected internal byte[] FPolicyIdentifier;
		protected internal ArrayList FPolicyQualifiers;

	    protected internal void SetPolicyIdentifier(byte[] V)
	    {
		    // Cloning keeps later changes to the caller's array from reaching the stored
		    // identifier.
		    FPolicyIdentifier = SBUtils.__Global.CloneArray(V);
	    }

	    protected internal int GetQualifierCount()
	    {
            return FPolicyQualifiers.Count;
	    }

	    /// <summary>
	    /// Shrinking frees each qualifier it drops, working from the end so indices stay valid.
	    /// Growing appends new empty qualifiers. Example: going from a count of 3 to 1 frees
	    /// entries 2 and 1.
	    /// </summary>
	    protected internal void SetQualifierCount(int Value)
	    {
		    int i;
            if (Value < FPolicyQualifiers.Count)
            {
                // Walks down from the last entry so that RemoveAt never shifts an entry that still
                // has to be visited.
                for (i = FPolicyQualifiers.Count - 1; i >= Value; i--)
                {
                    ((TElSinglePolicyQualifier) (FPolicyQualifiers[i])).Free();
                    FPolicyQualifiers.RemoveAt(i);
                }
            }
            else
            {
                for (i = FPolicyQualifiers.Count; i <= Value - 1 ; i++)
                {
                    FPolicyQualifiers.Add(new TElSinglePolicyQualifier());
                }
            }
	    }

        protected internal TElSinglePolicyQualifier GetPolicyQualifier(int Index)
        {
            return (TElSinglePolicyQualifier)FPolicyQualifiers[Index];
        }

	    public TElSinglePolicyInformation() : base()
	    {
		    FPolicyQualifiers = new ArrayList();
	    }

	    /// <summary>
	    /// Qualifiers belong to this object, so each one is freed before the list itself is
	    /// released.
	    /// </summary>
	    public override void Destroy()
	    {
		    int i;
            for (i = 0; i <= FPolicyQualifiers.Count - 1; i++)
            {
                ((TElSinglePolicyQualifier)(FPolicyQualifiers[i])).Free();
            }

            object __tmpvar_FPolicyQualifiers = FPolicyQualifiers;
            SBUtils.__Global.FreeAndNil(ref __tmpvar_FPolicyQualifiers);
            FPolicyQualifiers = (ArrayList)__tmpvar_FPolicyQualifiers;

	        base.Destroy();
	    }
    	
	    /// <summary>
        /// Accesses policy OID.
        /// </summary>
        /// <remarks>Read this property to get policy OID. Write it to set policy OID.</remarks>
        public byte[] PolicyIdentifier
        {
		    get { return FPolicyIdentifier; }
		    set { SetPolicyIdentifier(value); }
	    }
	    /// <summary>
	    /// Accesses qualifier count (the number of qualifier descriptors).
	    /// </summary>
	    /// <remarks>Read this property to get the number of qualifier descriptors. Write this
        /// property to set the number of qualifier descriptors.</remarks>
	    public int QualifierCount
        {
		    get { return GetQualifierCount(); }
		    set { SetQualifierCount(value); }
	    }
	    /// <summary>
        /// Accesses qualifier descriptors.
	    /// </summary>
	    /// <param name="Index">Zero-based qualifier index.</param>
	    /// <returns>Reference to qualifier</returns>
	    [System.Runtime.CompilerServices.IndexerName("Qualifiers")]
	    public TElSinglePolicyQualifier this[int Index]
        {
		    get { return GetPolicyQualifier(Index); }
	    }
    }
}
