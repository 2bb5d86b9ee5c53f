/*
 * Adds a third string, s3, which is released before the inherited strings.
 */
using Microsoft.Win32;
using SBUtils;
using SBStrUtils;
namespace SBXMLDefs
{
	using SBXMLDefs;

	internal class tRandomData2 : tRandomData
	{
	internal string s3;
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref s3);
		base.Destroy();
	}}

}
