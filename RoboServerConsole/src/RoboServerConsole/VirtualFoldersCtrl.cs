/*
 * Edits a list of virtual folders in a grid and tells the owner when there are unsaved changes.
 * The grid is bound to a BindingList, so adding or removing an item through Items or the button
 * handlers updates the rows directly. New and Edit open a CreateVirtualFolder dialog through
 * Program.ShowDialog, append the returned item and then call RemoveDuplicates, which keeps only
 * the last item for each folder name. Each successful change sets CommitPending, whose setter
 * raises CommitChanged when the flag changes, then clears the selection and disables Edit and
 * Remove until a row is clicked again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace RoboServerConsole
{
    public partial class VirtualFoldersCtrl : UserControl
    {
        /// <summary>
        /// Occurs when the user makes a change to a setting.
        /// </summary>
        public event EventHandler CommitChanged;

        /// <summary>
        /// Raises CommitChanged only when the value actually changes, so setting true after each of
        /// several edits notifies the owner once; setting it back to false notifies again.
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
                    /* notify the parent that changes are all set to go (or cancelled) */
                    OnCommitChanged(new EventArgs());
                }
            }
        }
        private bool bCommitPending = false;

        public IList<VirtualFolderItem> Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Bound to the grid in the constructor; Items returns this same list, so callers filling
        /// or reading it see exactly the grid rows.
        /// </summary>
        BindingList<VirtualFolderItem> items;

        public VirtualFoldersCtrl()
        {
            items = new BindingList<VirtualFolderItem>();
            // The grid exists only after InitializeComponent, so the binding must come after it.
            InitializeComponent();
            dataGridViewVirtualFolders.DataSource = items;
        }

        #region Public Properties
        public string UserName { get; set; }
        #endregion


        protected void OnCommitChanged(EventArgs e)
        {
            if (CommitChanged != null) CommitChanged(this, e);
        }
      
        #region Pane Settings: Bind
        /// <summary>
        /// Whenever a cell on the grid gets clicked, these buttons should be enabled
        /// </summary>
        private void dataGridViewVirtualFolders_CellClick(object sender, DataGridViewCellEventArgs e)
        {

            bool selected = false;
            if (dataGridViewVirtualFolders.CurrentRow != null)
            {
                // Having a current row is not enough; the buttons follow whether that row is
                // actually selected.
                selected = dataGridViewVirtualFolders.CurrentRow.Selected;
            }
            else
            {
                selected = false;
            }

            if (selected)
            {
                buttonEdit.Enabled = true;
                buttonRemove.Enabled = true;
            }
            else
            {
                buttonEdit.Enabled = false;
                buttonRemove.Enabled = false;
            }
        }

        /// <summary>
        /// Adds a new virtual path for this user
        /// </summary>
        private void buttonNew_Click(object sender, EventArgs e)
        {
            DialogResult result;
            // A new folder starts with every permission granted; the dialog gets empty paths and
            // false as its last argument, where the edit handler passes true.
            const int initialperms = (int)RoboFTPServer.RoboPermissions.PermissionsAll;

            CreateVirtualFolder form = new CreateVirtualFolder("", "", initialperms, false);
            form.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            result = Program.ShowDialog(form);
            
            if (result == DialogResult.OK)
            {
                items.Add(form.Item);
                // Adding a folder whose name is already listed replaces the older entry, because
                // the new item is last in the list and RemoveDuplicates keeps the last one.
                RemoveDuplicates(items);
                CommitPending = true;
                dataGridViewVirtualFolders.CurrentCell = null;
                dataGridViewVirtualFolders.ClearSelection();
                buttonEdit.Enabled = false;
                buttonRemove.Enabled = false;
            }
        }

        /// <summary>
        /// Opens "Create New Virtual Path" dialog box to all existing virtual path to be edited
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (dataGridViewVirtualFolders.CurrentRow == null)
                {
                    return;
                }

                VirtualFolderItem currentitem = dataGridViewVirtualFolders.CurrentRow.DataBoundItem as VirtualFolderItem;
                // Rebuilds the full virtual path for the dialog: Relative "\" with Name "docs"
                // gives "\docs", while Relative "\pub" gives "\pub\docs".
                string fullName = currentitem.Relative;
                if (fullName == @"\")
                {
                    fullName += currentitem.Name;
                }
                else
                {
                    fullName = fullName + @"\" + currentitem.Name;
                }

                CreateVirtualFolder form = new CreateVirtualFolder(fullName,
                    currentitem.Resolved, currentitem.Permissions, true);
                form.StartPosition = FormStartPosition.CenterParent;
                DialogResult result = Program.ShowDialog(form);

                if (result == DialogResult.OK)
                {
                    CommitPending = true;
                    // The edited item is appended rather than written into the row;
                    // RemoveDuplicates then drops the old entry only if the name is unchanged.
                    items.Add(form.Item);
                    RemoveDuplicates(items);
                    dataGridViewVirtualFolders.CurrentCell = null;
                    dataGridViewVirtualFolders.ClearSelection();
                    buttonEdit.Enabled = false;
                    buttonRemove.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleException(ex, "Could not edit virtual folder.");
            }
        }

        /// <summary>
        /// Removes the selected virtual folder from the list
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridViewVirtualFolders.SelectedRows)
            {
                VirtualFolderItem currentitem = dataGridViewVirtualFolders.CurrentRow.DataBoundItem as VirtualFolderItem;
                items.Remove(currentitem);

                CommitPending = true;
                dataGridViewVirtualFolders.CurrentCell = null;
                dataGridViewVirtualFolders.ClearSelection();
                buttonEdit.Enabled = false;
                buttonRemove.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// Walks backwards, adding each element to a set; an element equal to one already in the
        /// set appears earlier in the list and is removed. With names [a, b, a] the last a is kept
        /// at index 2, b at index 1, and index 0 is removed, leaving [b, a]. Walking backwards
        /// keeps the indices of unvisited elements valid during RemoveAt.
        /// </summary>
        public static void RemoveDuplicates<T>(IList<T> list, IEqualityComparer<T> comparer = null)
        {
            comparer = comparer ?? EqualityComparer<T>.Default;
            var set = new HashSet<T>(comparer);

            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (!set.Add(list[i]))
                {
                    list.RemoveAt(i);
                }
            }
        }

        public class VirtualFolderItem
        {
            public VirtualFolderItem(string name, string relative, string resolved, int permissions)
            {
                Name = name;
                Relative = relative;
                Resolved = resolved;
                Permissions = permissions;
            }

            public VirtualFolderItem(RoboFTPServer.IRSVirtualFolder folder)
            {
                Name = folder.Name;
                Relative = folder.Relative;
                Resolved = folder.Resolved;
                Permissions = folder.Permissions;
            }

            private string name;
            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    // Null and "/" both become "", so Name is never null and GetHashCode and
                    // Equals can call it without a check.
                    if (value == null || value == "/")
                    {
                        name = "";
                    }
                    else
                    {
                        name = value;
                    }
                }
            }
            public string Relative { get; set; }
            public string Resolved { get; set; }
            public int Permissions { get; set; }

            /// <summary>
            /// Identity is the folder name alone, so items with different paths or permissions but
            /// equal names count as duplicates; the comparison is case-sensitive.
            /// </summary>
            public override int GetHashCode()
            {
                return Name.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                VirtualFolderItem other = obj as VirtualFolderItem;
                return other != null && other.Name.Equals(this.Name);
            }
        }

    }
}
