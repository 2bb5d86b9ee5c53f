using System.Runtime.InteropServices;

namespace SBRabbit
{
	#region Record types
	/// <summary>
	/// Rabbit cipher instance.
	/// </summary>
	[ComVisible(true)]
	public struct Rabbit_Instance
	{
		public uint[] X;
		public uint[] C;
		public uint[] K;
		public byte Carry;
	}

	/// <summary>
	/// Rabbit cipher context.
	/// </summary>
	[ComVisible(true)]
	public struct Rabbit_Context
	{
		public Rabbit_Instance Rabbit;
		public Rabbit_Instance Rabbit_Master;
	}
	#endregion
}
