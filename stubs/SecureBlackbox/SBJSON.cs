// Replacement for the missing value-type enum of the crypto library's SBJSON unit (written from TElJsonValue).
namespace SBJSON
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public enum TSBJsonType
	{
		jsonNull = 0,
		jsonBoolean,
		jsonNumber,
		jsonString
	}
}
