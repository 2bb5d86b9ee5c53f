/*
 * Declares a COM-visible retrieval callback that gets a certificate, a general-name kind and a
 * location string, and may return a CA certificate through its ref argument.
 */
using System.Net.Cache;
using SBUtils;
using SBCustomCertStorage;
using SBX509;
using SBX509Ext;
using SBCRL;
using System.Net.Sockets;
using System.Runtime.InteropServices;


namespace SBCertRetriever {
	[ComVisible(true)]
	#region TSBCertificateRetrievalEvent

	public delegate void TSBCertificateRetrievalEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBX509.TElX509Certificate CACertificate);
	#endregion
}
