/*
 * Keeps the address, port, timeout, last error text and socket that a socket-based timestamp
 * client built on TElCustomTSPClient uses. The constructor creates a stream-type TElSocket and
 * sets the defaults, PrepareSocket closes that socket, and Destroy frees it before running the
 * base class teardown.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using System.Net.Sockets;

using SBTSPClient;
using SBUtils;
using SBSocket;

namespace SBSocketTSPClient
{
	[ComVisible(true)]
	public class __Global
	{
	}

	[ComVisible(true)]
	public class Unit : __Global
	{
	}

	// ======================================================
	// TElSocketTSPClient class
	// ======================================================

	[SBTypes.PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public partial class TElSocketTSPClient : SBTSPClient.TElCustomTSPClient
	{
		#region Protected members

		protected internal string FAddress = "";
		protected internal int FPort = 318;
		protected internal int FSocketTimeout = 0;
		protected internal SBSocket.TElSocket FSocket;
		protected internal string FErrorMessage = "";

		#endregion

		#region Protected methods

		/// <summary>
		/// Closes the socket with Close(true). Any exception goes to DefaultExceptionHandler and is
		/// rethrown only when that handler returns true; otherwise it is swallowed.
		/// </summary>
		protected internal void PrepareSocket()
		{
			try
			{
				FSocket.Close(true);
			}
			catch (System.Exception E)
			{
				if (SBUtils.Unit.DefaultExceptionHandler(E))
				{
					throw;
				}
			}
        }
		#endregion

		#region Class properties

		public SBSocket.TElSocket Socket
		{
			get
			{
				return FSocket;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return FErrorMessage;
			}
		}

		public string Address { get { return FAddress; } set { FAddress = value; } }
        public int Port { get { return FPort; } set { FPort = value; } }
		public int SocketTimeout { get { return FSocketTimeout; } set { FSocketTimeout = value; } }
		#endregion

		#region Public methods

		public TElSocketTSPClient(SBUtils.TSBComponentBase Owner) : base(Owner)
		{
			FAddress = "";
			FPort = 318;
			// The socket is created here and owned by this object, and Destroy frees it.
			FSocket = new TElSocket();
			FSocket.SocketType = SBSocket.Unit.istStream;
			FSocketTimeout = 0;
			FErrorMessage = "";
		}

		public TElSocketTSPClient() : this(null)
		{
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so the socket is moved through a local and the
			// result is written back to FSocket before the base teardown runs.
			object o = FSocket;
			SBUtils.Unit.FreeAndNil(ref o);
			FSocket = (SBSocket.TElSocket)o;
			base.Destroy();
		}
		#endregion
	}
}
