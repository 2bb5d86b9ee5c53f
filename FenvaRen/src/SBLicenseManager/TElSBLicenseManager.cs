/*
 * Stores a license key and applies it to the library through __Global.SetLicenseKey, taking it
 * directly, from a file's bytes, or from a registry key's default value. Each property setter
 * funnels into SetLicenseKey, which ignores unchanged values and stores empty ones without
 * applying them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SBUtils;

namespace SBLicenseManager
{
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElSBLicenseManager : TSBControlBase
	{
		private String FLicenseKey;
		private String FLicenseKeyFile;
		private RegistryKey FRegistryKey;

		private void SetLicenseKey(String Value)
		{
			if (__Global.CompareStr(Value, FLicenseKey) != 0)
			{
				if ((Value != null ? Value.Length : 0) > 0) __Global.SetLicenseKey(Value);
				FLicenseKey = Value;
			}
		}

		private void SetLicenseKeyFile(String Value)
		{
			if (__Global.CompareStr(Value, FLicenseKeyFile) != 0)
			{
				if ((Value != null ? Value.Length : 0) > 0)
				{
					byte[] Key = null;
					FileStream sr = new FileStream(Value, FileMode.Open, FileAccess.Read);
					try
					{
						// The buffer is sized to the whole file, then converted to a string and
						// applied as the key.
						__Global.SetLength(ref Key, (int)sr.Length);
						sr.Read(Key, 0, Key!= null ? Key.Length : 0);
						SetLicenseKey(__Global.StringOfBytes(Key));
					}
					finally 
					{
						// Closing in finally releases the file handle even when reading or
						// applying the key throws.
						sr.Close();
						Key = null;
					}
				}
				FLicenseKeyFile = Value;
			}
		}

		private void SetRegistryKey(RegistryKey Value) 
		{
			if (!ReferenceEquals(Value, FRegistryKey) )
			{
				bool V = false;
				String S;
				S = Value.GetValue("").ToString();
				SetLicenseKey(S);
				V = true;
				if (V) FRegistryKey = Value; else throw new ESecureBlackboxError("Failed to read license key");
			}
		}
	
		public TElSBLicenseManager()
			: base()
		{
			// Empty defaults make any first non-empty key compare as changed, so it gets applied.
			FLicenseKey = "";
			FLicenseKeyFile = "";
			FRegistryKey = null;
		}
		
		public RegistryKey RegistryKey 
		{
			get
			{
				return FRegistryKey;
			}
			set
			{ 
				SetRegistryKey(value);
			}
		}

		public String LicenseKey
		{
			get
			{
				return FLicenseKey;
			}
			set
			{
				SetLicenseKey(value);
			}
		}

		public String LicenseKeyFile
		{
			get
			{
				return FLicenseKeyFile;
			}
			set 
			{ 
				SetLicenseKeyFile(value);
			}
		}
	}
}
