using System;
using System.Windows.Forms;
using RoboFTPServer;

namespace RoboServerConsole
{
    /// <summary>
    /// Editor of the server's host restriction: the behaviour, the list of host addresses it
    /// applies to and the maximum number of failed logins.
    /// </summary>
    public partial class IPRestrict : UserControl
    {
        /// <summary>
        /// Occurs when CommitPending changes.
        /// </summary>
        public event EventHandler CommitChanged;

        /// <summary>
        /// Set by every edit. Setting it raises CommitChanged only when the value changes.
        /// </summary>
        public bool CommitPending
        {
            get
            {
                return bCommitPending;
            }
            set
            {
                if (value != bCommitPending)
                {
                    bCommitPending = value;
                    OnCommitChanged(new EventArgs());
                }
            }
        }
        private bool bCommitPending = false;

        public IPRestrict()
        {
            InitializeComponent();
        }

        protected void OnCommitChanged(EventArgs e)
        {
            EventHandler handler = CommitChanged;
            if (handler != null) { handler(this, e); }
        }

        /// <summary>
        /// The listed host addresses, in list order.
        /// </summary>
        public string[] Addresses
        {
            get
            {
                string[] addresses = new string[listBoxAddresses.Items.Count];
                listBoxAddresses.Items.CopyTo(addresses, 0);
                return addresses;
            }
            set
            {
                listBoxAddresses.Items.Clear();
                foreach (string address in value)
                {
                    listBoxAddresses.Items.Add(address);
                }
                buttonRemove.Enabled = false;
            }
        }

        /// <summary>
        /// 0 means no limit.
        /// </summary>
        public int MaxFailedLogins
        {
            get { return (int)numericUpDownMaxFailedLogins.Value; }
            set { numericUpDownMaxFailedLogins.Value = value; }
        }

        public RestrictBehaviors RestrictBehavoir
        {
            get
            {
                if (radioButtonRestrictExcept.Checked) return RestrictBehaviors.RestrictExcept;
                if (radioButtonRestrictOnly.Checked) return RestrictBehaviors.RestrictOnly;
                return RestrictBehaviors.RestrictNone;
            }
            set
            {
                radioButtonRestrictNone.Checked = (value == RestrictBehaviors.RestrictNone);
                radioButtonRestrictExcept.Checked = (value == RestrictBehaviors.RestrictExcept);
                radioButtonRestrictOnly.Checked = (value == RestrictBehaviors.RestrictOnly);
            }
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both the button turned off and the one turned on raise this; one edit is enough.
            if ((sender as RadioButton).Checked)
            {
                CommitPending = true;
            }
        }

        private void numericUpDownMaxFailedLogins_ValueChanged(object sender, EventArgs e)
        {
            CommitPending = true;
        }

        private void textBoxAddress_TextChanged(object sender, EventArgs e)
        {
            buttonAdd.Enabled = textBoxAddress.Text.Trim().Length > 0;
        }

        private void textBoxAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && buttonAdd.Enabled)
            {
                buttonAdd_Click(sender, e);
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Adds the address typed; one already listed is not added twice.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            string address = textBoxAddress.Text.Trim();
            if (!listBoxAddresses.Items.Contains(address))
            {
                listBoxAddresses.Items.Add(address);
                CommitPending = true;
            }
            textBoxAddress.Text = "";
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            while (listBoxAddresses.SelectedItems.Count > 0)
            {
                listBoxAddresses.Items.Remove(listBoxAddresses.SelectedItems[0]);
                CommitPending = true;
            }
            buttonRemove.Enabled = false;
        }

        private void listBoxAddresses_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonRemove.Enabled = listBoxAddresses.SelectedItems.Count > 0;
        }
    }
}
