using System;
using System.Runtime.InteropServices;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	///   Desrcibes protection element.
	/// </summary>
	[ComVisible(true)]
	public class TElBuiltInProtectedObjectInfo
	{
		/// <summary>
		///   Object constructor.
		/// </summary>
		/// <param name="Protection">Protection info.</param>
		/// <param name="Element">Protected element.</param>
		public TElBuiltInProtectedObjectInfo(TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element)
		{
			// Stores both references as passed, with no null check, so either property can return
			// null if the caller supplied null.
			FProtection = Protection;
			FElement = Element;
		}

		/// <summary>
		/// Protected rather than private so derived classes can set or replace these; the class
		/// itself only assigns them in the constructor.
		/// </summary>
		protected TElBuiltInCryptoKeyContainerFileProtectionInfo FProtection;
		protected TElBuiltInCryptoKeyContainerFileEncapsulatedElement FElement;

		/// <summary>
		///   Protection information.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileProtectionInfo Protection
		{
			// Read-only, with no setter.
			get
			{
				return FProtection;
			}

		}

		/// <summary>
		///   Protected element.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element
		{
			get
			{
				return FElement;
			}
		}
	}

}
