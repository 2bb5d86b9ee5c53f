using System;

namespace FenvaRen.Schedule
{
    /// <summary>
    /// The settings of one job group as they travel between installations (a row of
    /// ROBO311_JOB_GROUPS). A null attach_log_files or credentials leaves the stored value as it is.
    /// </summary>
    [Serializable]
    public class GroupDetails
    {
        public string job_group;
        public string prune_old_data;
        public string email_from;
        public string email_to;
        public string message_subject;
        public string message_body;
        public bool? attach_log_files;
        public byte[] credentials;
        public string pager_to;
        public string pager_body;
    }
}
