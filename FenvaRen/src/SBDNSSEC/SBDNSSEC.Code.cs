/*
 * Computes and caches the NSEC3 hash of a name under a zone, along with its text and domain forms,
 * and recomputes them whenever the name, salt or iteration count changes. The constructor, the
 * Name setter and Validate all store their inputs and then call Recalc, which refreshes the three
 * cached results. A separate comparer orders name-server entries by the text after their '='.
 */
using System.Collections;
using System.DirectoryServices;
namespace SBDNSSEC
{
	internal class TElNSEC3Hash : SBUtils.TSBDisposableBase
	{
		private string FDomain;
		private ushort FIterations;
		private string FName;
		private byte[] FSalt;
		private string FText;
		private byte[] FValue;
		private string FZone;
		/// <summary>
		/// Value must be computed first, because Text and Domain are both derived from it.
		/// </summary>
		private void Recalc()
		{
			FValue = __Global.HashNSEC3ToBuffer(FName, FSalt, FIterations);
			FText = __Global.NSEC3HashToString(FValue, true);
			FDomain = __Global.NSEC3HashToDomainName(FValue, FZone, true);
		}
		
		private void SetName(string AValue)
		{
			TElNSEC3Hash self = this;
			// Recomputes only when SameText finds the new name different, so setting an equal name
			// keeps the cached results.
			if (!SBStrUtils.__Global.SameText(FName, AValue)) {
				FName = AValue;
				self.Recalc();
			}
		}
		
		public TElNSEC3Hash(string AName, string AZone, byte[] ASalt, ushort AIterations) : base()
		{
			TElNSEC3Hash self = this;
			FIterations = AIterations;
			FName = AName;
			FSalt = SBUtils.__Global.CloneArray(ASalt);
			FZone = AZone;
			self.Recalc();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FDomain);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseArray(ref FSalt);
			SBUtils.__Global.ReleaseString(ref FText);
			SBUtils.__Global.ReleaseArray(ref FValue);
			SBUtils.__Global.ReleaseString(ref FZone);
		}
		
		public void Validate(byte[] ASalt, ushort AIterations)
		{
			TElNSEC3Hash self = this;
			// Recomputes when the iteration count differs, or when it matches but CompareMem finds
			// the salts unequal. Otherwise the cached hash is kept.
			if (FIterations == AIterations ? !SBUtils.__Global.CompareMem(FSalt, ASalt) : true) {
				FIterations = AIterations;
				FSalt = SBUtils.__Global.CloneArray(ASalt);
				self.Recalc();
			}
		}
		
		public string Domain
		{
			get {
				return FDomain;
			}
		}
		public ushort Iterations
		{
			get {
				return FIterations;
			}
		}
		public string Name
		{
			get {
				return FName;
			}
			set {
				TElNSEC3Hash self = this;
				self.SetName(value);
			}
		}
		public byte[] Salt
		{
			get {
				return FSalt;
			}
		}
		public string Text
		{
			get {
				return FText;
			}
		}
		public byte[] Value
		{
			get {
				return FValue;
			}
		}
		public string Zone
		{
			get {
				return FZone;
			}
		}
	}
	
	/// <summary>
	/// Entries without '=' are treated as empty. Two empty values compare equal.
	/// </summary>
	internal class NameServersComparer : IComparer
	{
		public int Compare(object X, object Y)
		{
			string left = X as string;
			int index = SBStrUtils.__Global.StringIndexOf(left, '=');
			if (index >= 0) {
				left = SBStrUtils.__Global.StringSubstring(left, index + 1);
			} else {
				left = SBStrUtils.__Global.EmptyString;
			}
			string right = Y as string;
			index = SBStrUtils.__Global.StringIndexOf(right, '=');
			if (index >= 0) {
				right = SBStrUtils.__Global.StringSubstring(right, index + 1);
			} else {
				right = SBStrUtils.__Global.EmptyString;
			}
			int leftLength = left != null ? left.Length : 0;
			bool bothEmpty;
			if (leftLength == 0) {
				int rightLength = right != null ? right.Length : 0;
				bothEmpty = rightLength == 0;
			} else {
				bothEmpty = false;
			}
			int result;
			if (bothEmpty) {
				result = 0;
			} else {
				bool leftIsIPv6 = SBStrUtils.__Global.StringIndexOf(left, ':') >= 0;
				bool rightIsIPv6 = SBStrUtils.__Global.StringIndexOf(right, ':') >= 0;
				if (leftIsIPv6 == rightIsIPv6) {
					result = 0;
				} else if (leftIsIPv6) {
					result = -1;
				} else {
					result = 1;
				}
			}
			SBUtils.__Global.ReleaseString(ref left);
			SBUtils.__Global.ReleaseString(ref right);
			return result;
		}
	}
}
