/*
 * Lets the time-stamp server work directly on streams. It reads a request from the stream's
 * current position to its end and passes it to ProcessRequest. For the reply, it writes whatever
 * CreateReply builds into the output stream.
 */
using System;
using System.IO;
using SBASN1Tree;
using SBUtils;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace SBTSPServer
{

	[System.ComponentModel.ToolboxItem(true)]
	[ComVisible(true)]
	public class TElFileTSPServer : TElCustomTSPServer
	{
		public bool SaveReplyToStream(int ServerResult, int FailureInfo, Stream Stream)
		{

			byte[] Reply = null;
			bool result = CreateReply(ServerResult, FailureInfo, ref Reply);
			if (result)
			{
				// Nothing is written when CreateReply returns false.
				Stream.Write(Reply, 0, (Reply != null) ? Reply.Length : 0);
			}
			SBUtils.__Global.ReleaseArray<Byte>(ref Reply);
			return result;
		}

		public int LoadRequestFromStream(Stream Stream)
		{

			byte[] buffer = null;
			// The buffer covers only the bytes after Position. ProcessRequest's result code is
			// returned unchanged.
			SBUtils.__Global.SetLength(ref buffer, (int)(Stream.Length - Stream.Position));
			Stream.Read(buffer, 0, (buffer != null) ? buffer.Length : 0);
			int i = ProcessRequest(buffer);
			SBUtils.__Global.ReleaseArray<Byte>(ref buffer);
			return i;

		}


		public TElFileTSPServer(SBUtils.TSBComponentBase Owner) : base(Owner)
		{

		}

		public TElFileTSPServer() 
		{

		}				
	}
}
