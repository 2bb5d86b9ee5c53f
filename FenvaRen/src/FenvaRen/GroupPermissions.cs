/*
 * Shows and edits which file-system rights a local Windows account holds on a schedule folder,
 * using five checkboxes. The constructor first resolves the folder from the schedule store's ini
 * path and the group name. It then finds the account on the local machine and tests the folder's
 * ACL once for each of five Permission flags, ticking a box for each right granted. On OK, the
 * ticked boxes are mapped back to FileSystemRights and turned into an Allow rule and a Deny rule
 * for the logon name. The other helpers answer group-membership questions against the local
 * machine's account store.
 */
using System;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using FenvaRen.Schedule;

using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace FenvaRen {
	public class GroupPermissions : Form {

		/// <summary>
		/// Used only to log access-control failures in QueryPermission and SavePermissions.
		/// </summary>
		Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger<GroupPermissions>();
		/// <summary>
		/// Optional subfolder name under the store's ini path; null or empty means the ini path
		/// itself.
		/// </summary>
		String m_groupName;
		/// <summary>
		/// SAM account name used to find the local account, and as the identity of the rules
		/// SavePermissions builds.
		/// </summary>
		String m_logonName;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label permissionsForLabel;
		private System.Windows.Forms.CheckBox viewCheckBox;
		private System.Windows.Forms.CheckBox createCheckBox;
		private System.Windows.Forms.CheckBox deleteCheckBox;
		private System.Windows.Forms.CheckBox executeCheckBox;
		private System.Windows.Forms.CheckBox editCheckBox;

		public GroupPermissions(String groupName, String logonName) {
			m_groupName = groupName;
			m_logonName = logonName;
			InitializeComponent();
			// Runs after InitializeComponent because the results go straight into the checkboxes,
			// and after the fields are set because the path and identity come from them.
			UInt32 perms = LoadPermissions();
			viewCheckBox.Checked = (perms & (UInt32)FenvaRen.Schedule.Permission.Read) != 0;
			editCheckBox.Checked = (perms & (UInt32)FenvaRen.Schedule.Permission.Write) != 0;
			executeCheckBox.Checked = (perms & (UInt32)FenvaRen.Schedule.Permission.Execute) != 0;
			deleteCheckBox.Checked = (perms & (UInt32)FenvaRen.Schedule.Permission.Delete) != 0;
			// The Create box is tied to Permission.Grant, which PermissionToFSRights turns into
			// ChangePermissions.
			createCheckBox.Checked = (perms & (UInt32)FenvaRen.Schedule.Permission.Grant) != 0;
		}

		private void applyPermissions()
		{

		}

		private void okButton_Click(object sender, EventArgs e)
		{
			applyPermissions();
			SavePermissions();
			this.Close();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Only a not-found error counts as missing; any other failure, such as access being
		/// denied, counts as existing, so the parent walk in GetPermissionsPath stops there.
		/// </summary>
		private Boolean PathExists(String path) {
			try {
				File.GetAttributes(path);
				return true;
			} catch (FileNotFoundException) {
				return false;
			} catch (DirectoryNotFoundException) {
				return false;
			} catch (Exception) {
				return true;
			}
		}
		private String GetPermissionsPath() {
		
			String permPath = FenvaRen.Schedule.ScheduleStore.Store.IniPath;
			// The loop body runs at most once, so it works as an if: the group name is appended
			// only when it is non-empty.
			while (m_groupName != null && m_groupName.Length > 0) {
				permPath = Path.Combine(permPath, m_groupName);
				break;
			}
			// Walks up to the nearest existing ancestor, e.g. ini path C:\Data with group Ops
			// gives C:\Data\Ops, or C:\Data when that subfolder is missing; GetDirectoryName
			// yields null above a root, which ends the walk with an IOException.
			while (!PathExists(permPath)) {
				permPath = Path.GetDirectoryName(permPath);
				if (String.IsNullOrEmpty(permPath)) throw new IOException("Could not resolve permissions path");
			}
			
			return permPath;
		}
		/// <summary>
		/// Maps each of the five schedule permissions to one FileSystemRights value; any other
		/// value throws, and QueryPermission turns that into a denial.
		/// </summary>
		private FileSystemRights PermissionToFSRights(FenvaRen.Schedule.Permission p) {
			switch (p) {
				case FenvaRen.Schedule.Permission.Read:
					return FileSystemRights.Read;
				case FenvaRen.Schedule.Permission.Write:
					return FileSystemRights.Write;
				case FenvaRen.Schedule.Permission.Delete:
					return FileSystemRights.Delete;
				case FenvaRen.Schedule.Permission.Execute:
					return FileSystemRights.ExecuteFile;
				case FenvaRen.Schedule.Permission.Grant:
					return FileSystemRights.ChangePermissions;
			}
			throw new Exception("Bad permission in PermissionToFSRights: " + (UInt32)p);
		
		}
		
		/// <summary>
		/// Finds a local machine account by SAM name and builds the identity from its UPN, or, since
		/// a local account has none, from its MACHINE\name form. Returns null when there is no such
		/// account.
		/// </summary>
		private WindowsIdentity GetWindowsIdentity(String userName)
		{
			using(var ctx = new PrincipalContext(ContextType.Machine))
			{
				var u = new UserPrincipal(ctx);
				u.SamAccountName = userName;

				using(var searcher = new PrincipalSearcher(u))
				{
					using(var result = searcher.FindOne() as UserPrincipal)
					{
						
						if (null == result)							
							return null;						
						return new WindowsIdentity(result.UserPrincipalName ?? Environment.MachineName + @"\" + result.SamAccountName);
					}
				}
			}
		}
		
	
		private bool IsInGroup(String user, String group)
		{
			// The host name comes from DNS rather than Environment.MachineName, so a ".\svc" user
			// becomes "HOSTNAME\svc" before the identity is built.
			var machineName = Dns.GetHostName();
			if (user.StartsWith(@".\", StringComparison.OrdinalIgnoreCase))
			{
				user = machineName + @"\" + user.Substring(2);
			}

			using (var winUser = new WindowsIdentity(user))
			{
				var winUserPrincipal = new WindowsPrincipal(winUser);
				return winUserPrincipal.IsInRole(group);
			}
		}
		/// <summary>
		/// Returns false when no local account has that SAM name; otherwise the answer comes from
		/// IsMemberOf with the group given as a SAM name.
		/// </summary>
		public bool IsUserInGroup2(String ntname, String group)
		{ 
			using(var ctx = new PrincipalContext(ContextType.Machine))
			{
				var u = new UserPrincipal(ctx);
				u.SamAccountName = ntname;

				using(var searcher = new PrincipalSearcher(u))
				{
					using(var result = searcher.FindOne() as UserPrincipal)
					{
						if (null != result)							
							return result.IsMemberOf(ctx,IdentityType.SamAccountName,group);
					}
				}
			}
			return false;
		}

		private bool shittyWayToCheckIfIsGroup(String ntname, String group) {
			// Returns false only when the exception text contains "group does not exist"; a
			// successful membership query returns true whatever IsMemberOf answered.
			try {
				using (var ctx = new PrincipalContext(ContextType.Machine)) {
					var u = new UserPrincipal(ctx);
					u.SamAccountName = ntname;

					using (var searcher = new PrincipalSearcher(u)) {
						using (var result = searcher.FindOne() as UserPrincipal) {
							result.IsMemberOf(ctx, IdentityType.SamAccountName, group);
							return true;
						}
					}
				}
			} catch (PrincipalOperationException e) {
				if (e.ToString().Contains("group does not exist")) {
					return false;
				}
			}
			return true;
		}

		/* Returns true if user has the right */
		private bool HasAccess(FileSystemRights right, AuthorizationRuleCollection acl, WindowsPrincipal principal, WindowsIdentity identity) {
			var bAllowed = false; /* Allowed locally */
			var bInheritedAllowed = false; /* Allowed by inheritance */
			var bInheritedDenied = false; /* Denied by inheritance */

			foreach (AuthorizationRule rule in acl) {
				var fsAccessRule = rule as FileSystemAccessRule;
				if (fsAccessRule == null)
					continue;

				// A rule applies if it names the user's own SID or a group the principal belongs
				// to; the cast holds because LoadPermissions asks for rules as SecurityIdentifier.
				if (identity.User.Equals(fsAccessRule.IdentityReference)
						|| principal.IsInRole((SecurityIdentifier)fsAccessRule.IdentityReference)) {

					if (fsAccessRule.AccessControlType.Equals(AccessControlType.Deny)) {
						// A rule counts only when it covers every bit of the requested right; e.g.
						// for Read, a rule holding just ReadData is skipped.
						if ((fsAccessRule.FileSystemRights & right) != right) continue;
						if (fsAccessRule.IsInherited) /* If inherited, then we don't automatically have a denial */
							bInheritedDenied = true;
						else
							return false;
					} else if (fsAccessRule.AccessControlType.Equals(AccessControlType.Allow)) {
						if ((fsAccessRule.FileSystemRights & right) == right) {
							if (fsAccessRule.IsInherited)
								bInheritedAllowed = true;
							else
								bAllowed = true;
						}
					}
				}
			}
			// Any matching explicit Deny has already returned false, and an explicit Allow beats
			// inherited Deny. An inherited Allow wins only when no inherited Deny matched; with no
			// matching Allow the answer is false.
			if (bAllowed) return true;
			if (bInheritedAllowed) {
				return !bInheritedDenied;
			}
			return false;
		}

		/// <summary>
		/// Uses the same precedence as the overload above: explicit Deny returns false, then
		/// explicit Allow, then inherited Allow unless inherited Deny.
		/// </summary>
		private bool HasAccess(FileSystemRights right, AuthorizationRuleCollection acl, UserPrincipal principal, WindowsIdentity identity) {
			var bAllowed = false; /* Allowed locally */
			var bInheritedAllowed = false; /* Allowed by inheritance */
			var bInheritedDenied = false; /* Denied by inheritance */

			foreach (AuthorizationRule rule in acl) {
				var fsAccessRule = rule as FileSystemAccessRule;
				if (fsAccessRule == null)
					continue;
				var userName = identity.User.Equals(fsAccessRule.IdentityReference);

				if (fsAccessRule.AccessControlType.Equals(AccessControlType.Deny)) {
					/* If the rule doesn't apply to what we are looking at, then who cares */
					if ((fsAccessRule.FileSystemRights & right) != right) continue;
					/* If inherited, then we don't automatically have a denial */
					if (fsAccessRule.IsInherited)
						bInheritedDenied = true;
					else
						return false;
				} else if (fsAccessRule.AccessControlType.Equals(AccessControlType.Allow)) {
					if ((fsAccessRule.FileSystemRights & right) == right) {
						if (fsAccessRule.IsInherited)
							bInheritedAllowed = true;
						else
							bAllowed = true;
					}
				}
			}
			if (bAllowed) return true;
			if (bInheritedAllowed) {
				return !bInheritedDenied;
			}
			return false;
		}
		/// <summary>
		/// Returns the permission's own flag bit when granted, so callers can OR the results
		/// together; any exception is logged and read as 0.
		/// </summary>
		private UInt32 QueryPermission(String path, AuthorizationRuleCollection acl, WindowsPrincipal principal, WindowsIdentity identity, FenvaRen.Schedule.Permission permission) {
			try {
				var fsRight = PermissionToFSRights(permission);
				bool b = HasAccess(fsRight, acl, principal, identity);
				
				
				if (b) {
					return (UInt32)permission;
				}
				return 0;//P--no permissions
			} catch (UnauthorizedAccessException uae) {
				logger.ErrorFormat("Could not set query full permissions for path {0} and permission {1}. Defaulting to deny", uae, path, (UInt32)permission);
				return 0;//P--no permissions
			} catch (Exception ex) {
				logger.ErrorFormat("Could not set query full permissions for path {0} and permission {1}. Defaulting to deny", ex, path, (UInt32)permission);
				return 0;//P--no permissions
			}
		}
		/// <summary>
		/// Reads explicit and inherited rules once and checks all five flags against the same
		/// collection; e.g. granting Read and Execute gives the OR of those two flag values.
		/// </summary>
		private UInt32 LoadPermissions() {
			String permPath = GetPermissionsPath();
			var dir = new DirectoryInfo(permPath);
			
			var who1 = GetWindowsIdentity(m_logonName);
		
			
			var who = new WindowsPrincipal(who1);


			AuthorizationRuleCollection coll = dir.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
			UInt32 p = 0;
			p |= QueryPermission(permPath, coll, who, who1, FenvaRen.Schedule.Permission.Read);
			p |= QueryPermission(permPath, coll, who, who1, FenvaRen.Schedule.Permission.Write);
			p |= QueryPermission(permPath, coll, who, who1, FenvaRen.Schedule.Permission.Delete);
			p |= QueryPermission(permPath, coll, who, who1, FenvaRen.Schedule.Permission.Execute);
			p |= QueryPermission(permPath, coll, who, who1, FenvaRen.Schedule.Permission.Grant);
			return p;
		}
		private void SavePermissions() {
			String permPath = GetPermissionsPath();
			// Starts at no rights, so with no box ticked the Allow rule carries 0.
			FileSystemRights rights = 0;
			if (this.viewCheckBox.Checked)
				rights |= PermissionToFSRights(FenvaRen.Schedule.Permission.Read);
			if (this.editCheckBox.Checked)
				rights |= PermissionToFSRights(FenvaRen.Schedule.Permission.Write);
			if (this.executeCheckBox.Checked)
				rights |= PermissionToFSRights(FenvaRen.Schedule.Permission.Execute);
			if (this.deleteCheckBox.Checked)
				rights |= PermissionToFSRights(FenvaRen.Schedule.Permission.Delete);
			if (this.createCheckBox.Checked)
				rights |= PermissionToFSRights(FenvaRen.Schedule.Permission.Grant);
			try {
				var sec = System.IO.Directory.GetAccessControl(permPath);
				sec.AddAccessRule(new FileSystemAccessRule(m_logonName, rights, AccessControlType.Allow));
				//Need to add a deny rule for the other
				FileSystemRights invertRights = ~rights;
				sec.AddAccessRule(new FileSystemAccessRule(m_logonName, invertRights, AccessControlType.Deny));
			} catch (UnauthorizedAccessException uae) {
				logger.ErrorFormat("Could not set full permissions for path {0}", uae, permPath);
			} catch (Exception ex) {
				logger.ErrorFormat("Could not set full permissions for path {0}", ex, permPath);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; the captions View, Edit, Execute, Delete and Create line up with Read,
		/// Write, Execute, Delete and Grant in the constructor and SavePermissions.
		/// </summary>
		private void InitializeComponent() {
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.permissionsForLabel = new System.Windows.Forms.Label();
			this.viewCheckBox = new System.Windows.Forms.CheckBox();
			this.createCheckBox = new System.Windows.Forms.CheckBox();
			this.deleteCheckBox = new System.Windows.Forms.CheckBox();
			this.executeCheckBox = new System.Windows.Forms.CheckBox();
			this.editCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.okButton.Location = new System.Drawing.Point(12, 118);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cancelButton.Location = new System.Drawing.Point(97, 118);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// permissionsForLabel
			// 
			this.permissionsForLabel.AutoSize = true;
			this.permissionsForLabel.Location = new System.Drawing.Point(9, 9);
			this.permissionsForLabel.Name = "permissionsForLabel";
			this.permissionsForLabel.Size = new System.Drawing.Size(86, 13);
			this.permissionsForLabel.TabIndex = 2;
			this.permissionsForLabel.Text = "Permissions for...";
			// 
			// viewCheckBox
			// 
			this.viewCheckBox.AutoSize = true;
			this.viewCheckBox.Location = new System.Drawing.Point(12, 44);
			this.viewCheckBox.Name = "viewCheckBox";
			this.viewCheckBox.Size = new System.Drawing.Size(49, 17);
			this.viewCheckBox.TabIndex = 3;
			this.viewCheckBox.Text = "View";
			this.viewCheckBox.UseVisualStyleBackColor = true;
			// 
			// createCheckBox
			// 
			this.createCheckBox.AutoSize = true;
			this.createCheckBox.Location = new System.Drawing.Point(88, 44);
			this.createCheckBox.Name = "createCheckBox";
			this.createCheckBox.Size = new System.Drawing.Size(57, 17);
			this.createCheckBox.TabIndex = 4;
			this.createCheckBox.Text = "Create";
			this.createCheckBox.UseVisualStyleBackColor = true;
			// 
			// deleteCheckBox
			// 
			this.deleteCheckBox.AutoSize = true;
			this.deleteCheckBox.Location = new System.Drawing.Point(88, 67);
			this.deleteCheckBox.Name = "deleteCheckBox";
			this.deleteCheckBox.Size = new System.Drawing.Size(57, 17);
			this.deleteCheckBox.TabIndex = 5;
			this.deleteCheckBox.Text = "Delete";
			this.deleteCheckBox.UseVisualStyleBackColor = true;
			// 
			// executeCheckBox
			// 
			this.executeCheckBox.AutoSize = true;
			this.executeCheckBox.Location = new System.Drawing.Point(12, 90);
			this.executeCheckBox.Name = "executeCheckBox";
			this.executeCheckBox.Size = new System.Drawing.Size(65, 17);
			this.executeCheckBox.TabIndex = 6;
			this.executeCheckBox.Text = "Execute";
			this.executeCheckBox.UseVisualStyleBackColor = true;
			// 
			// editCheckBox
			// 
			this.editCheckBox.AutoSize = true;
			this.editCheckBox.Location = new System.Drawing.Point(12, 67);
			this.editCheckBox.Name = "editCheckBox";
			this.editCheckBox.Size = new System.Drawing.Size(44, 17);
			this.editCheckBox.TabIndex = 7;
			this.editCheckBox.Text = "Edit";
			this.editCheckBox.UseVisualStyleBackColor = true;
			// 
			// GroupPermissions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(184, 153);
			this.Controls.Add(this.editCheckBox);
			this.Controls.Add(this.executeCheckBox);
			this.Controls.Add(this.deleteCheckBox);
			this.Controls.Add(this.createCheckBox);
			this.Controls.Add(this.viewCheckBox);
			this.Controls.Add(this.permissionsForLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Name = "GroupPermissions";
			this.Text = "GroupPermissions";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
