/*
 * Holds two strings, s1 and s2, which Destroy releases before the base disposal runs.
 */
using Microsoft.Win32;
using SBUtils;
using SBStrUtils;
namespace SBXMLDefs
{
	using SBXMLDefs;

	internal class tRandomData : TSBDisposableBase
	{
	internal string s1;
	internal string s2;
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref s1);
		SBUtils.__Global.ReleaseString(ref s2);
		base.Destroy();
	}}

}
