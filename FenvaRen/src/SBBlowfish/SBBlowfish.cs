/*
 * Declares a COM-visible Unit class for the Blowfish unit, and a context struct that holds
 * eighteen P words and four substitution boxes as plain fields.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Xml.Serialization;

namespace SBBlowfish
{
	[ComVisibleAttribute(true)]
	public class Unit : __Global
	{
	}
	[ComVisibleAttribute(true)]
	public struct TSBBlowfishContext
	{
		/// <summary>
		/// P0 through P17 are eighteen separate 32-bit fields rather than an array.
		/// </summary>
		public uint P0;
		public uint P1;
		public uint P2;
		public uint P3;
		public uint P4;
		public uint P5;
		public uint P6;
		public uint P7;
		public uint P8;
		public uint P9;
		public uint P10;
		public uint P11;
		public uint P12;
		public uint P13;
		public uint P14;
		public uint P15;
		public uint P16;
		public uint P17;
		/// <summary>
		/// Each box is null until Initialize allocates it with 256 entries.
		/// </summary>
		public uint[] S0;
		public uint[] S1;
		public uint[] S2;
		public uint[] S3;
		public void Initialize()
		{
			S0 = new uint[256];
			S1 = new uint[256];
			S2 = new uint[256];
			S3 = new uint[256];
		}
	}
}
