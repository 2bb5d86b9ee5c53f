/*
 * Declares the COM-visible enums and delegates shared by the PKCS#11 layer: certificate categories
 * and types, object kinds, ways of obtaining procedures from the module, slot event monitoring
 * modes and token access modes. It also declares the notification, slot event and
 * monitoring-thread callbacks.
 */
using System;
using System.Runtime.InteropServices;

namespace SBPKCS11Base
{
	/// <summary>
	/// Has the same values 0 to 3 as TSBPKCS11CertCategory, so an integer cast between the two maps
	/// member to member as the code stands.
	/// </summary>
	[ComVisible(true)]
	public enum TElPKCS11CertificateCategory : int
	{
		pccUnspecified = 0,
		pccTokenUser = 1,
		pccAuthority = 2,
		pccOtherEntity = 3
	}

	[ComVisible(true)]
	public enum TElPKCS11CertificateType : int
	{
		pctX509 = 0,
		pctWTLS = 1,
		pctAttribute = 2,
		pctVendorDefined = 3
	}

	[ComVisible(true)]
	public enum TSBPKCS11CertCategory : int
	{
		ccUnspecified = 0,
		ccTokenUser = 1,
		ccAuthority = 2,
		ccOtherEntity = 3
	}

	/// <summary>
	/// Unlike TElPKCS11CertificateType, this enum has no vendor-defined member, so the value 3 has
	/// no name here.
	/// </summary>
	[ComVisible(true)]
	public enum TSBPKCS11CertType : int
	{
		ctX509 = 0,
		ctWTLS = 1,
		ctAttribute = 2
	}

	[ComVisible(true)]
	public enum TSBPKCS11MIDPSecurityDomain : int
	{
		msdUnspecified = 0,
		msdManufacturer = 1,
		msdOperator = 2,
		msdThirdParty = 3
	}

	[ComVisible(true)]
	public enum TSBPKCS11ObjectType : int
	{
		/// <summary>
		/// otUnknown is 0 and so is the default object type.
		/// </summary>
		otUnknown = 0,
		otData = 1,
		otCertificate = 2,
		otX509Certificate = 3,
		otWTLSCertificate = 4,
		otX509AttributeCertificate = 5,
		otPublicKey = 6,
		otPrivateKey = 7,
		otSecretKey = 8,
		otHardwareFeature = 9,
		otDomainParameters = 10,
		otMechanism = 11,
		otVendorDefined = 12,
		otCertificateExtension = 13
	}

	[ComVisible(true)]
	public enum TSBPKCS11ProcAccess : int
	{
		/// <summary>
		/// ppaAuto is the zero value and so the default.
		/// </summary>
		ppaAuto = 0,
		ppaAutoRelaxed = 1,
		ppaGetFunctionList = 2,
		ppaGetProcAddress = 3
	}

	[ComVisible(true)]
	public enum TSBPKCS11SlotEventMonitoringMode : int
	{
		/// <summary>
		/// semNoMonitoring is 0, so monitoring is off in a default value.
		/// </summary>
		semNoMonitoring = 0,
		semStandard = 1,
		semSynchronous = 2,
		semPolling = 3
	}

	[ComVisible(true)]
	public enum TSBPKCS11TokenAccessMode : int
	{
		tamCompatible = 0,
		tamFull = 1,
		tamOptimalForReadOnly = 2
	}

	/// <summary>
	/// AbortOperation is ref, so the caller sees the handler's choice after the call.
	/// </summary>
	[ComVisible(true)]
	public delegate void TElPKCSNotifyEvent(object Sender, TElPKCS11SessionInfo SessionInfo, UInt32 NotificationFlag, ref bool AbortOperation);
	[ComVisible(true)]
	public delegate void TElPKCSSlotEventEvent(object Sender, TElPKCS11SlotInfo Slot);
	[ComVisible(true)]
	public delegate void TElSlotEventMonitoringThreadEvent(object Sender, UInt32 SlotID);

	/// <summary>
	/// Matches the native PKCS#11 notify callback shape: a session handle, an event code and an
	/// application pointer, returning an unsigned code.
	/// </summary>
	[ComVisible(true)]
	public delegate UInt32 TPKCS11NotifyCallback(UInt32 hSession, UInt32 aEvent, IntPtr pApplication);
}
