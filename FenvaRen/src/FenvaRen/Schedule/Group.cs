/*
 * Keeps one job group's settings in the ROBO311_JOB_GROUPS table and falls back to a shared
 * "Default" group for any value the group does not set itself. Each getter returns the group's own
 * field when set, and otherwise asks the static Default instance. Each setter writes through
 * ScheduleStore.Update, keyed by the current job_group. A value equal to Default's is written as
 * NULL, so the group goes on inheriting. Credentials are kept as an encrypted blob and parsed on
 * demand into a cached three-slot array of domain, user name and password, guarded by lock(this).
 * Constructors and Refresh call InitDefaultGroup first, because every fallback and comparison
 * reads Default.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Security;
using Common.Logging;

namespace FenvaRen.Schedule
{
    public class Group
    {
        /// <summary>
        /// Every read and write goes through this store. Each Update locates the row by the
        /// "Job_group" column, using the current value of job_group.
        /// </summary>
        ScheduleStore m_Store;
        /// <summary>
        /// Row key for all updates. Only the JobGroup setter changes it, and only after the row has
        /// been renamed.
        /// </summary>
        string job_group;
        /// <summary>
        /// For a non-default group, null in this and the other setting fields means "inherit from
        /// Default" rather than "empty".
        /// </summary>
        string prune_old_data;
        string email_from;
        string email_to;
        string pager_to;
        string message_subject;
        string message_body;
        string pager_body;
        /// <summary>
        /// Null means inherit for a non-default group. For the Default group, null means nothing
        /// has been stored yet (see the AttachLogFiles getter).
        /// </summary>
        bool? attach_log_files;
        /// <summary>
        /// Encrypted form exactly as stored in the credentials column. It is decrypted again on
        /// every access and never kept in clear.
        /// </summary>
        byte[] credentials;
        /// <summary>
        /// Parsed credentials cache: [0] domain, [1] user name, [2] password. Null means the blob
        /// must be parsed again. All swaps happen under lock(this).
        /// </summary>
        string[] val;
        /// <summary>
        /// True only when job_group is "Default". The constructors and Refresh set it, and it turns
        /// off every fallback to Default.
        /// </summary>
        private bool default_;
        /// <summary>
        /// One instance shared by all groups, created once by InitDefaultGroup with the first store
        /// passed to it.
        /// </summary>
        private static Group Default;

        /// <summary>
        /// Limits deserialization to string and string[] by type name. Any other name throws, and
        /// ParseCredentials catches that and returns empty slots.
        /// </summary>
        private sealed class CredentialsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the type name is compared; the assembly name passed in plays no part.
                if (typeName == typeof(string[]).FullName || typeName == typeof(string).FullName)
                {
                    return Type.GetType(typeName);
                }
                throw new SerializationException("Unexpected type in credentials: " + typeName);
            }
        }

        /// <summary>
        /// The getter decrypts a fresh copy on each call and returns null when no blob is stored.
        /// The setter ignores null, so clearing is left to DeleteCredentials.
        /// </summary>
        internal byte[] Credentials
        {
            get { return credentials==null ? null : ConfigHelpers.DeCryptBlob(credentials); }
            private set
            {
                // && binds tighter than ||. The condition reads: a blob exists, a value is given
                // and it decrypts to different bytes; or no blob exists and a value is given.
                // Equal bytes cause no write.
                if (credentials != null && value!=null && !ConfigHelpers.DeCryptBlob(credentials).SequenceEqual(value)
                    || credentials == null && value != null)
                {
                    // The database is written first, then the in-memory field, so a failing Update
                    // leaves the object unchanged.
                    var c = ConfigHelpers.EnCryptBlob(value);
                    m_Store.Update<Group, string>("Job_group", job_group, "credentials", c);
                    lock(this)
                    {
                        credentials = c;
                        // Resetting the cache makes the next Domain, UserName, Password or Logon
                        // read parse the new blob.
                        val = null;
                    }
                }
            }
        }

        /// <summary>
        /// Double-checked locking on typeof(Group): only the first call creates Default, and later
        /// calls with a different store change nothing.
        /// </summary>
        public static void InitDefaultGroup(ScheduleStore store)
        {
            if (Default == null)
            {
                lock (typeof(Group))
                {
                    if (Default == null)
                    {
                        // This constructor reaches Refresh with job_group "Default", which sets
                        // default_ instead of calling back into InitDefaultGroup, so there is no
                        // recursion.
                        Default = new Group(store, "Default");
                    }
                }
            }
        }

        /// <summary>
        /// Counts job-detail rows outside the Default group. It uses the static
        /// ScheduleStore.Store, not any group's own store.
        /// </summary>
        public static int Count
        {
            get
            {
                return Convert.ToInt32(ScheduleStore.Store.ExecScalar("SELECT count(*) FROM ROBO311_JOB_DETAILS WHERE JOB_GROUP != 'Default'"));
            }
        }

        public string JobGroup
        {
            get
            {
                return job_group;
            }

            // Private, so a rename can happen only from inside this class.
            private set
            {
                if (default_)
                {
                    throw new InvalidOperationException("Job group default cannot be renamed!");
                }
                if (job_group != value)
                {
                    // Update must run before the field changes, since it finds the row by the old
                    // name. In the other order it would look for the new name.
                    m_Store.Update<Group, string>("Job_group", job_group, "job_group", value);
                    job_group = value;
                }
            }
        }

        /// <summary>
        /// The getter returns the group's own value, or Default's when the field is null. In the
        /// setter, an unchanged value does nothing. On a non-default group, a value equal to
        /// Default's is stored as NULL. Example: Default has "30", and the group is set to "30":
        /// the column becomes NULL, and the getter later follows any change made to Default.
        /// </summary>
        public string PruneOldData
        {
            get
            {
                return (!default_ && prune_old_data == null) ? Default.PruneOldData : prune_old_data;
            }
            set
            {
                if (prune_old_data != value)
                {
                    if (!default_ && value == Default.PruneOldData)
                    {
                        m_Store.Update<Group, string>("Job_group", job_group, "prune_old_data", DBNull.Value);
                        prune_old_data = null;
                        return;
                    }
                    m_Store.Update<Group, string>("Job_group", job_group, "prune_old_data", value);
                    prune_old_data = value;
                }
            }
        }

        /// <summary>
        /// Same inherit-or-override rule as PruneOldData, applied to the email_from column.
        /// </summary>
        public string EmailFrom
        {
            get
            {
                return (!default_ && email_from == null) ? Default.EmailFrom : email_from;
            }
            set
            {
                if (email_from != value)
                {
                    if (!default_ && value == Default.EmailFrom)
                    {
                        m_Store.Update<Group, string>("Job_group", job_group, "email_from", DBNull.Value);
                        email_from = null;
                        return;
                    }

                    m_Store.Update<Group, string>("Job_group", job_group, "email_from", value);
                    email_from = value;
                }
            }
        }

        /// <summary>
        /// Same inherit-or-override rule as PruneOldData, applied to the email_to column.
        /// </summary>
        public string EmailTo
        {
            get
            {
                return (!default_ && email_to == null) ? Default.EmailTo : email_to;
            }
            set
            {
                if (email_to != value)
                {
                    if (!default_ && value == Default.EmailTo)
                    {
                        m_Store.Update<Group, string>("Job_group", job_group, "email_to", DBNull.Value);
                        email_to = null;
                        return;
                    }

                    m_Store.Update<Group, string>("Job_group", job_group, "email_to", value);
                    email_to = value;
                }
            }
        }

        /// <summary>
        /// Follows the same rule as the other setters; on the Default group the value is stored
        /// as given.
        /// </summary>
        public string PagerTo
        {
            get
            {
                return (!default_ && pager_to == null) ? Default.PagerTo : pager_to;
            }
            set
            {
                if (pager_to != value)
                {
                    if (!default_ && value == Default.PagerTo)
                    {
                        m_Store.Update<Group, string>("Job_group", job_group, "pager_to", DBNull.Value);
                        pager_to = null;
                        return;
                    }

                    m_Store.Update<Group, string>("Job_group", job_group, "pager_to", value);
                    pager_to = value;
                }
            }
        }

        /// <summary>
        /// Same inherit-or-override rule as PruneOldData, applied to the message_subject column.
        /// </summary>
        public string MessageSubject
        {
            get
            {
                return (!default_ && message_subject == null) ? Default.MessageSubject : message_subject;
            }
            set
            {
                if (message_subject != value)
                {
                    if (!default_ && value == Default.MessageSubject)
                    {
                        m_Store.Update<Group, string>("Job_group", job_group, "message_subject", DBNull.Value);
                        message_subject = null;
                        return;
                    }

                    m_Store.Update<Group, string>("Job_group", job_group, "message_subject", value);
                    message_subject = value;
                }
            }
        }

        /// <summary>
        /// As with PagerTo, the Default group stores the value as given.
        /// </summary>
        public string MessageBody
        {
            get
            {
                return (!default_ && message_body == null) ? Default.MessageBody : message_body;
            }
            set
            {
                if (message_body != value)
                {
                    if (!default_ && value == Default.MessageBody)
                    {
                        m_Store.Update<Group, string>("Job_group", job_group, "message_body", DBNull.Value);
                        message_body = null;
                        return;
                    }

                    m_Store.Update<Group, string>("Job_group", job_group, "message_body", value);
                    message_body = value;
                }
            }
        }

        /// <summary>
        /// Same inherit-or-override rule as PruneOldData, applied to the pager_body column.
        /// </summary>
        public string PagerBody
        {
            get
            {
                return (!default_ && pager_body == null) ? Default.PagerBody : pager_body;
            }
            set
            {
                if (pager_body != value)
                {
                    if (!default_ && value == Default.PagerBody)
                    {
                        m_Store.Update<Group, string>("Job_group", job_group, "pager_body", DBNull.Value);
                        pager_body = null;
                        return;
                    }

                    m_Store.Update<Group, string>("Job_group", job_group, "pager_body", value);
                    pager_body = value;
                }
            }
        }

        public bool AttachLogFiles
        {
            // A non-default group with no value inherits from Default. A Default group with no
            // value stores true through the setter, so the first read also writes the row.
            get
            {
                if (attach_log_files != null)
                {
                    return (bool)attach_log_files;
                }
                if (!default_)
                {
                    return Default.AttachLogFiles;
                }
                else
                {
                    // On the Default group the setter skips its inherit branch and writes true to
                    // the column and the field.
                    AttachLogFiles=true;
                    return true;
                }
            }
            set
            {
                if (attach_log_files != value)
                {
                    // Reading Default.AttachLogFiles here can itself trigger Default's first-read
                    // write of true.
                    if (!default_ && value == Default.AttachLogFiles)
                    {
                        m_Store.Update<Group, string>("Job_group", job_group, "attach_log_files", DBNull.Value);
                        attach_log_files = null;
                        return;
                    }

                    m_Store.Update<Group, string>("Job_group", job_group, "attach_log_files", value);
                    attach_log_files = value;
                }
            }
        }

        /// <summary>
        /// Returns three nulls when no blob exists, and also when decryption, deserialization or
        /// the cast to string[] fails. Such a failure is logged as a warning naming the group.
        /// </summary>
        private string[] ParseCredentials()
        {
            if (credentials == null || credentials.Length == 0)
            {
                return new string[3];
            }
            else
            {
                try
                {
                            var formatter = new BinaryFormatter();
                            formatter.Binder = new CredentialsBinder();
                            var ms = new MemoryStream(ConfigHelpers.DeCryptBlob(this.credentials));
                            return (string[])formatter.Deserialize(ms);
                }
                catch (Exception e)
                {
                    LogManager.GetLogger<Group>().Warn("Could not decrypt credentials for " + job_group,e);
                    return new string[3];
                }
            }
        }

        /// <summary>
        /// Serializes the given values, encrypts them and writes the column before updating the
        /// field and cache. The readers index slots 0 to 2, so callers pass domain, user name and
        /// password in that order.
        /// </summary>
        internal void SaveCredentials(params string[] creds)
        {
            var formatter = new BinaryFormatter();
            var ms = new MemoryStream();
            formatter.Serialize(ms, creds);
            var c = ConfigHelpers.EnCryptBlob(ms.ToArray());
            m_Store.Update<Group, string>("Job_group", job_group, "credentials", c);
            lock (this)
            {
                credentials = c;
                // The cache holds the caller's own array, not a copy.
                val = creds;
            }
            GC.Collect();
        }

        /// <summary>
        /// Parses at most once per change. It shares lock(this) with the credential setters, so a
        /// reader never sees the blob and cache from different saves.
        /// </summary>
        void InitValArray()
        {
            lock (this)
            {
                if (val == null)
                {
                    val = ParseCredentials();
                }
            }
        }

        /// <summary>
        /// Example: {"DOM","svc"} gives "DOM\svc"; {null,"svc"} gives ".\svc"; a null user name
        /// gives null whatever the domain.
        /// </summary>
        internal string Logon
        {
            get
            {
                InitValArray();
                return (val[1] == null) ? null : (val[0] == null) ? ".\\" + val[1] : String.Format("{0}\\{1}", val[0], val[1]);
            }
        }

        public string Domain
        {
            get
            {
                InitValArray();
                return val[0];
            }
        }

        public string UserName
        {
            get
            {
                InitValArray();
                return val[1];
            }
        }

        /// <summary>
        /// Builds a new SecureString from the cached clear text on every call, or returns null when
        /// no password is stored.
        /// </summary>
        public SecureString Password
        {
            get
            {
                InitValArray();
                if (val[2] == null)
                {
                    return null;
                }
                var result = new SecureString();
                String str = val[2];
                for (int i = 0; i < str.Length; i++)
                {
                    char ch = str[i];
                    result.AppendChar(ch);
                }
                return result;
            }
        }
        /// <summary>
        /// Deletes the group row only when no job-detail row still names it. This object stays
        /// usable in memory afterwards.
        /// </summary>
        public void DeleteGroup()
        {
            int count = Convert.ToInt32(m_Store.ExecScalar("SELECT count(*) FROM ROBO311_JOB_DETAILS WHERE JOB_GROUP = @p1", job_group));
            if (count == 0)
            {
                m_Store.ExecNonQuery("DELETE FROM ROBO311_JOB_GROUPS WHERE JOB_GROUP = @p1", job_group);
                return;
            }
            throw new InvalidOperationException(
                "Can't delete job group that still has jobs assigned to it.");
        }

        /// <summary>
        /// Loads the row by name. If there is none, Refresh inserts a row holding only the name.
        /// </summary>
        internal Group(ScheduleStore store, string group)
        {
            m_Store = store;
            job_group = group;
            Refresh(store.GetRecord<Group>("WHERE job_group = @p1", group));
        }

        /// <summary>
        /// Builds the group from a row already read, taking its name from the job_group column.
        /// </summary>
        internal Group(ScheduleStore store, IDataRecord record)
        {
            m_Store = store;
            job_group = (string)record["job_group"];
            Refresh(record);
        }

        /// <summary>
        /// Updates an existing row from the details, or inserts a new one. On an existing row the
        /// values go through the setters, so only changed values are written, and values equal to
        /// Default's become NULL.
        /// </summary>
        public Group(ScheduleStore store, GroupDetails group)
        {
            m_Store = store;
            job_group = group.job_group;
            if (job_group != "Default")
            {
                InitDefaultGroup(m_Store);
            }
            else
            {
                default_ = true;
            }
            var r = store.GetRecord<Group>("WHERE job_group = @p1", job_group);
            if (r != null)
            {
                Refresh(r);
                // Refresh has just loaded the stored values, so each setter's change check
                // compares against the database contents.
                PruneOldData = group.prune_old_data;
                EmailFrom = group.email_from;
                EmailTo = group.email_to;
                MessageBody = group.message_body;
                MessageSubject = group.message_subject;
                // Attach-log-files and credentials are applied only when given, so null keeps the
                // stored value, while a null string setting is passed through.
                if (group.attach_log_files != null)
                {
                    AttachLogFiles = (bool)group.attach_log_files;
                }
                if (group.credentials != null)
                {
                    Credentials = group.credentials;
                }
                PagerTo = group.pager_to;
                PagerBody = group.pager_body;
                return;
            }
            // The Default group's row is inserted with the given columns and no credentials.
            if (default_)
            {
                store.ExecNonQuery(
                    "INSERT INTO ROBO311_JOB_GROUPS (job_group, prune_old_data, email_from, email_to, message_body, message_subject, attach_log_files, pager_to, pager_body) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                    job_group, group.prune_old_data, group.email_from, group.email_to, group.message_body, group.message_subject, group.attach_log_files, group.pager_to, group.pager_body);
                return;
            }
            store.ExecNonQuery(
                    "INSERT INTO ROBO311_JOB_GROUPS (job_group, prune_old_data, email_from, email_to, message_body, message_subject, attach_log_files, pager_to, pager_body) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                    job_group, group.prune_old_data, group.email_from, group.email_to, group.message_body, group.message_subject, group.attach_log_files, group.pager_to, group.pager_body);
            // For a new non-default group, the setter ignores null credentials, so the column
            // stays NULL.
            Credentials = group.credentials;
        }

        /// <summary>
        /// Fills the fields from a record. The Default group must exist before the comparisons
        /// below, and a null record only inserts a name-only row.
        /// </summary>
        void Refresh(IDataRecord r)
        {
            if (job_group != "Default")
            {
                InitDefaultGroup(m_Store);
            }
            else
            {
                default_ = true;
            }
            if (r == null)
            {
                m_Store.ExecNonQuery("INSERT INTO ROBO311_JOB_GROUPS (job_group) VALUES (@p1)", job_group);
                return;
            }
            // The `as` casts turn DBNull and values of any other type into null.
            prune_old_data = r["prune_old_data"] as string;
            if (!default_ && prune_old_data == Default.PruneOldData)
            {
                // A stored value equal to Default's is rewritten through the setter, making the
                // column NULL so the group inherits from then on.
                PruneOldData = null;
            }
            email_from = r["email_from"] as string;
            if (!default_ && email_from == Default.EmailFrom)
            {
                EmailFrom = null;
            }
            email_to = r["email_to"] as string;
            if (!default_ && email_to == Default.EmailTo)
            {
                EmailTo = null;
            }
            message_body = r["message_body"] as string;
            if (!default_ && message_body == Default.MessageBody)
            {
                MessageBody = null;
            }
            message_subject = r["message_subject"] as string;
            if (!default_ && message_subject == Default.MessageSubject)
            {
                MessageSubject = null;
            }
            attach_log_files = r["attach_log_files"] as bool?;
            if (!default_ && attach_log_files!=null && attach_log_files == Default.AttachLogFiles)
            {
                // The field is cleared first, so the setter's change check passes and it reaches
                // the branch that writes DBNull.
                attach_log_files = null;
                AttachLogFiles = Default.AttachLogFiles;
            }
            // Stored as the encrypted blob, unparsed. Parsing waits until a credential property is
            // read.
            credentials = r["credentials"] as byte[];
            pager_to = r["pager_to"] as string;
            if (!default_ && pager_to == Default.PagerTo)
            {
                PagerTo = null;
            }
            pager_body = r["pager_body"] as string;
            if (!default_ && pager_body == Default.PagerBody)
            {
                PagerBody = null;
            }
        }

        /// <summary>
        /// Same as the record constructor, exposed as a public static method taking a store and a
        /// record.
        /// </summary>
        public static Group Factory(ScheduleStore store, IDataRecord record)
        {
            return new Group(store, record);
        }

        /// <summary>
        /// Clears the credentials column and sets the cache to three nulls, so Logon, Domain,
        /// UserName and Password then read as null.
        /// </summary>
        internal void DeleteCredentials()
        {
            m_Store.Update<Group, string>("Job_group", job_group, "credentials", DBNull.Value); ;

            val = new string[3];
            GC.Collect();
        }
   }
}
