/*
 * Runs the static constructors of all TPlCharset subclasses in the executing assembly, so any
 * registration done in those constructors takes effect; Unit adds nothing.
 */
namespace SBChSConvCharsets
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		internal static bool bIsInit = false;
		
		public static void Initialize()
		{
			if (bIsInit)
				return;
			
			// Set before scanning, so repeated or re-entrant calls return early.
			bIsInit = true;
			
			foreach (System.Type CType in System.Reflection.Assembly.GetExecutingAssembly().GetTypes())
			{
				if (CType.IsClass && CType.IsSubclassOf(typeof(SBChSConvBase.TPlCharset)))
				{
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(CType.TypeHandle);
				}
			}
		}
	}
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit: __Global
	{
	}
}
