/*
 * Wraps a Robo-FTP automation COM object held in one field. A session must be created before the
 * variable, working-directory and command calls, since they all use that field. Creating a session
 * ends any open one first. Command results are numeric codes that the wrapper can turn into
 * exceptions.
 */
using System;

using ROBOFTPAUTOMATIONLib;

namespace FenvaRen
{
	public class IAutomateSessionManager
	{
		private IAutomate s_robo = null;

		public Boolean LorbetorCreateSession()
		{
			LorbetorEndSession();
			s_robo = new ROBOFTPAUTOMATIONLib.Automate() as IAutomate; 
			// A start result of -1 is treated as success; any other value drops the object and
			// reports failure.
			int nTestResult = s_robo.RoboStartSession("", 1 /* Client */, 1 /* Secure */, "-m -h" );
			if (nTestResult != -1) 
			{
				s_robo = null;
				return false;
			}

			return true;

		}

		public void LorbetorEndSession()
		{
			if (s_robo != null)
			{
				s_robo.RoboEndSession();
				s_robo = null;
			}
		}

		public string RoboGetVariable(string strVarName, string strDefault)
		{
			if (strDefault == null) strDefault = "";
			// The default is passed by reference, so the returned string is whatever the COM call
			// left in it.
			s_robo.RoboGetVariable(strVarName,ref strDefault);
			return strDefault;
		}

		public void RoboSetVariable(string strVarName, string strValue)
		{
			s_robo.RoboSetVariable(strVarName,strValue);
		}

		public int RoboSetWorkingDir( string dirName )
		{
			try
			{
				s_robo.RoboSetWorkingDir(dirName);
				return 0;
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// Returns the low 16 bits of the COM error code, e.g. 0x80070003 gives 3, and 0 on
				// success.
				return ex.ErrorCode & 0xFFFF;
			}
		}

		public int LorbetorRunCommand(string strCommand, bool bThrow, int timeout)
		{
			// A result of 0 is success. A positive result means the message comes from
			// %lasterrormsg, -5 means a timeout, and below -1 means an unexpected error.
			// Exceptions are thrown only when bThrow is set; otherwise the code is simply
			// returned.
			var commErr = s_robo.RoboSendCommand(strCommand, timeout );
			if (commErr != 0)
			{
				if (commErr > 0) 
				{
					if (bThrow)
					{
						string errMessage = RoboGetVariable("%lasterrormsg", "Unknown Error!");
						throw new System.Exception(errMessage );
					}
				}
				else if ( commErr == -5 )
				{
					if (bThrow)
					{
						throw new System.Exception("Communication timed out" );
					}
				}
				else if(commErr < -1)
				{
					if (bThrow)
					{
						throw new System.Exception(
							string.Format( "Unexpected Robo-FTP Automation Error {1}", strCommand, commErr ));
					}
				}
				// -1 is returned in normal operation and is not a problem
			}

			return commErr;
		}
	}
}
