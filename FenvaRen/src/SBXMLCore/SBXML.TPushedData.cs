/*
 * Holds a pushed data string, its marker and three position counters; Destroy releases both
 * strings before the base disposal runs.
 */
using Microsoft.Win32;
using SBUtils;
using SBStrUtils;
namespace SBXMLCore
{
	using SBXMLDefs;

	internal class TPushedData : TSBDisposableBase
	{
		internal string Data;
		internal string Marker;
		internal int Pos;
		internal int LastPos;
		internal int StoredPos;
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref Data);
			SBUtils.__Global.ReleaseString(ref Marker);
			base.Destroy();
		}
	}

}
