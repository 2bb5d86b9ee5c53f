using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace FenvaRen.AccessControl
{
    /// <summary>
    /// Answers whether a Windows identity is a member of the local Administrators group, keeping
    /// each answer for five minutes per account.
    /// </summary>
    public class CachingAdminFinder
    {
        static readonly TimeSpan s_lifetime = TimeSpan.FromMinutes(5);
        readonly Dictionary<SecurityIdentifier, KeyValuePair<DateTime, bool>> m_cache = new Dictionary<SecurityIdentifier, KeyValuePair<DateTime, bool>>();

        public bool IsAdministrator(WindowsIdentity id)
        {
            lock (m_cache)
            {
                KeyValuePair<DateTime, bool> entry;
                if (m_cache.TryGetValue(id.User, out entry) && DateTime.UtcNow - entry.Key < s_lifetime)
                {
                    return entry.Value;
                }
                bool admin = new WindowsPrincipal(id).IsInRole(WindowsBuiltInRole.Administrator);
                m_cache[id.User] = new KeyValuePair<DateTime, bool>(DateTime.UtcNow, admin);
                return admin;
            }
        }
    }
}
