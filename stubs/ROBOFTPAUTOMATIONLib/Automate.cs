// Stand-in for the product's automation COM server (ROBOFTPAUTOMATIONLib), which drives the
// Robo-FTP client program; neither is on this machine. A session cannot be started here, so
// RoboStartSession answers with an error code and callers report that no session could be made.
namespace ROBOFTPAUTOMATIONLib
{
    public interface IAutomate
    {
        int RoboStartSession(string exePath, int mode, int secure, string args);
        void RoboEndSession();
        void RoboGetVariable(string name, ref string value);
        void RoboSetVariable(string name, string value);
        void RoboSetWorkingDir(string dirName);
        int RoboSendCommand(string command, int timeout);
    }

    public class Automate : IAutomate
    {
        /// <summary>
        /// -1 means started; the client program is not here, so this is 1 (not started).
        /// </summary>
        public int RoboStartSession(string exePath, int mode, int secure, string args)
        {
            return 1;
        }

        public void RoboEndSession() { }

        public void RoboGetVariable(string name, ref string value) { }

        public void RoboSetVariable(string name, string value) { }

        public void RoboSetWorkingDir(string dirName) { }

        public int RoboSendCommand(string command, int timeout)
        {
            return 1;
        }
    }
}
