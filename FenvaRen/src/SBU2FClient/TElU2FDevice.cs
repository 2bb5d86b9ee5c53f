/*
 * Declares what a U2F device must supply: checking whether it recognizes a key handle for an
 * application ID, registering and authenticating a user from client-data JSON with a retry count
 * and interval, and closing.
 */
using SBUtils;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SBU2FClient
{
    [ComVisible(true)]
    [ToolboxItem(false)]
    public abstract class TElU2FDevice : TSBDisposableBase
    {
        protected internal abstract void Close();

        protected internal abstract bool RecognizesKey(byte[] KeyHandle, string ApplicationID);

        protected internal abstract byte[] RegisterUser(string JSONClientData, string ApplicationID, int RetryIterations, int RetryInterval);

        protected internal abstract byte[] AuthenticateUser(string JSONClientData, string ApplicationID, byte[] KeyHandle, int RetryIterations, int RetryInterval);
    }
}
