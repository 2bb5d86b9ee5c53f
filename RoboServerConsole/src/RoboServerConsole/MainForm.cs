/*
 * Hosts the server's administration window: a tree of nine pages on the left swaps one of nine
 * long-lived user controls into the right-hand panel, and a tray icon hides and restores the
 * window. On load it shows a modal progress dialog. Its background work makes sure the Windows
 * service named RoboFTPServer exists and runs, sets its recovery options and, when needed, its
 * DCOM permissions. On first run it builds the two server entries from an old INI file, or from
 * new keys, a certificate and free ports. When the license is not normal, a two-second timer
 * watches for a settings file dropped into ProgramData and replays it through a stop, import and
 * restart of the service. Native helpers look up the owner of a TCP port, grant an account the
 * service logon right, and set service recovery actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;

using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.ServiceProcess;
using System.Management;
using System.IO;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Net;
using System.Runtime.InteropServices;
using System.Reflection;

using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.Runtime.CompilerServices;

using SBX509;
using SBX509Ex;
using SBSSHKeyStorage;

using System.Security.Authentication;
using System.Security;
using FenvaRen;
using Common.Logging;

namespace RoboServerConsole
{
    public class MainForm : Form
    {
        /// <summary>
        /// Logger shared by every method of the form, including the background startup work and the
        /// timer handler.
        /// </summary>
        private ILog logger = LogManager.GetLogger<MainForm>();

        /// <summary>
        /// Configuration manager handed in by the constructor; it supplies the install directory,
        /// system file paths, permissions, version imports and the ImportOffered and UpgradeFrom
        /// flags.
        /// </summary>
        public IConfigManager Registry { get; private set; }

        /// <summary>
        /// Each page control below is created once in the constructor and reused; selecting a tree
        /// node clears the panel and re-adds the matching instance rather than building a new one.
        /// </summary>
        private FTPServer controlFTPServer;
        private SFTPServer controlSFTPServer;
        private Users controlUsers;
        private Information controlInformation;
        private VirtualFolders controlVirtualFolders;
        private ServerAccess controlServerAccess;
        private Automation controlAutomation;
        private Administration controlAdministration;
        private FenvaRen.LicenseTab controlLicense;

        /// <summary>
        /// One-shot veto of closing: MainForm_FormClosing cancels a close while this is true and
        /// then resets it, so only the next close attempt is blocked.
        /// </summary>
        private bool bCancelExitRoboServer;

        /// <summary>
        /// Copied from Registry.InstallDir at construction. Several callers append a leading
        /// backslash to it, such as "\Robo-EDIT.exe", so it is used without a trailing separator.
        /// </summary>
        private string InstallDir;

        /// <summary>
        /// Name of the tree node to select once loading finishes. The background startup work and
        /// MainForm_Load both write it, and the load handler's write comes last.
        /// </summary>
        private string sFirstNodeToShow;

        /// <summary>
        /// Created lazily in MainForm_Load, at most once, and only when the license is not normal.
        /// </summary>
        private System.Windows.Forms.Timer serviceRestartMonTimer;

        /// <summary>
        /// Native TCP table query used by PortInUse. Called with a zero-sized buffer, it fails and
        /// writes the needed size to pdwSize, so callers call it twice.
        /// </summary>
        [DllImport("iphlpapi.dll")]
        public static extern uint GetExtendedTcpTable(IntPtr pTcpTable, ref int pdwSize, bool bOrder, int ulAf, TCP_TABLE_CLASS TableClass, int Reserved);

        /// <summary>
        /// Mirrors the native table-class numbering from 0 to 8 by declaration order, so members
        /// must not be reordered; PortInUse asks for TCP_TABLE_OWNER_PID_ALL, value 5, to get the
        /// owning process id of every row.
        /// </summary>
        public enum TCP_TABLE_CLASS
        {
            TCP_TABLE_BASIC_LISTENER,
            TCP_TABLE_BASIC_CONNECTIONS,
            TCP_TABLE_BASIC_ALL,
            TCP_TABLE_OWNER_PID_LISTENER,
            TCP_TABLE_OWNER_PID_CONNECTIONS,
            TCP_TABLE_OWNER_PID_ALL,
            TCP_TABLE_OWNER_MODULE_LISTENER,
            TCP_TABLE_OWNER_MODULE_CONNECTIONS,
            TCP_TABLE_OWNER_MODULE_ALL
        }

        /// <summary>
        /// Resolves an account name to a SID. GrantLogonAsService calls it once with a null buffer
        /// to learn the SID and domain sizes, then again with buffers of those sizes.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true, PreserveSig = true)]
        static extern bool LookupAccountName(
            string lpSystemName, string lpAccountName,
            [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
            ref uint cbsid,
            StringBuilder domainName, ref uint cbdomainLength, ref SID_NAME_USE use);

        /// <summary>
        /// Returns the process id that owns an IPv4 TCP endpoint matching addr and port, 0 when no
        /// row matches, and -1 when any step throws, including a bad addr string. Callers treat any
        /// nonzero value as in use, so -1 also counts as busy.
        /// </summary>
        public int PortInUse(string addr, int port)
        {
            int iReturn = 0;
            try
            {
                IntPtr buffTable = IntPtr.Zero;
                int buffSize = 0;
                // First call with a null buffer only reports the size. A nonzero result here is
                // the expected path. If it returns 0, the method skips the lookup and returns 0.
                if (GetExtendedTcpTable(buffTable, ref buffSize, true, 2, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0) != 0)
                {
                    try
                    {
                        // Parsed before allocating, so a malformed address throws with buffTable
                        // still zero and nothing to free.
                        IPAddress wantedAddr = IPAddress.Parse(addr);
                        buffTable = Marshal.AllocHGlobal(buffSize);
                        // The second call fills the table. The value 2 passed as ulAf is the IPv4
                        // address family, so IPv6 listeners are never reported.
                        if (GetExtendedTcpTable(buffTable, ref buffSize, true, 2, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0) == 0)
                        {
                            // Only dwNumEntries is taken from this struct; the rows are read one
                            // at a time from rowPtr below.
                            MIB_TCPTABLE_OWNER_PID tab = (MIB_TCPTABLE_OWNER_PID)Marshal.PtrToStructure(buffTable, typeof(MIB_TCPTABLE_OWNER_PID));
                            // Rows start right after the 4-byte entry count, because the size of a
                            // uint is 4.
                            IntPtr rowPtr = (IntPtr)((long)buffTable + Marshal.SizeOf(tab.dwNumEntries));

                            for (int i = 0; i < tab.dwNumEntries; i++)
                            {
                                MIB_TCPROW_OWNER_PID tcpRow = (MIB_TCPROW_OWNER_PID)Marshal.PtrToStructure(rowPtr, typeof(MIB_TCPROW_OWNER_PID));

                                long localAddr = tcpRow.dwLocalAddr;
                                // Rebuilds the port from the bytes of the native DWORD, which
                                // holds it in network byte order. Bytes 1 and 2 are the port's
                                // high and low byte. For port 990 (0x03DE), byte 1 is 3 and byte 2
                                // is 222, so 3 << 8 plus 222 gives 990. Bytes 3 and 4 are normally
                                // zero.
                                int localPort = (tcpRow.dwLocalPort1 << 8) + tcpRow.dwLocalPort2 + (tcpRow.dwLocalPort3 << 24) + (tcpRow.dwLocalPort4 << 16);

                                IPEndPoint localEndPoint = new IPEndPoint(localAddr, localPort);
                                // Compares the textual forms of both addresses, so the same
                                // address however it was built matches.
                                if (localEndPoint.Address.ToString() == wantedAddr.ToString() && localEndPoint.Port == port)
                                {
                                    iReturn = (int)tcpRow.dwOwningPid;
                                    break;
                                }

                                // Advances by the managed size of one row, which matches the
                                // native row layout declared below.
                                rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(typeof(MIB_TCPROW_OWNER_PID)));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Inner failures such as the parse error are reported as -1. The buffer is
                        // still released below.
                        iReturn = -1;
                    }
                    if (buffTable != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(buffTable);
                    }
                }
            }
            catch (Exception ex)
            {
                iReturn = -1;
            }
            return iReturn;
        }

        /// <summary>
        /// Native routine that releases a SID allocated by the system; callers pass an unmanaged
        /// pointer.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern void FreeSid(IntPtr pSid);

        /// <summary>
        /// Access masks for opening the local security policy. The 13 flags run from 0x1 to 0x1000,
        /// so ORing them all gives 0x1FFF, the mask GrantLogonAsService passes.
        /// </summary>
        public enum LSA_AccessPolicy : long
        {
            POLICY_VIEW_LOCAL_INFORMATION = 0x00000001L,
            POLICY_VIEW_AUDIT_INFORMATION = 0x00000002L,
            POLICY_GET_PRIVATE_INFORMATION = 0x00000004L,
            POLICY_TRUST_ADMIN = 0x00000008L,
            POLICY_CREATE_ACCOUNT = 0x00000010L,
            POLICY_CREATE_SECRET = 0x00000020L,
            POLICY_CREATE_PRIVILEGE = 0x00000040L,
            POLICY_SET_DEFAULT_QUOTA_LIMITS = 0x00000080L,
            POLICY_SET_AUDIT_REQUIREMENTS = 0x00000100L,
            POLICY_AUDIT_LOG_ADMIN = 0x00000200L,
            POLICY_SERVER_ADMIN = 0x00000400L,
            POLICY_LOOKUP_NAMES = 0x00000800L,
            POLICY_NOTIFICATION = 0x00001000L
        }

        /// <summary>
        /// Counted UTF-16 string used by the LSA calls. Length and MaximumLength are byte counts,
        /// not character counts, and the buffer need not end in a null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct LSA_UNICODE_STRING
        {
            public UInt16 Length;
            public UInt16 MaximumLength;
            public IntPtr Buffer;
        }

        /// <summary>
        /// Attributes passed to LsaOpenPolicy; GrantLogonAsService passes an instance with every
        /// field zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct LSA_OBJECT_ATTRIBUTES
        {
            public uint Length;
            public IntPtr RootDirectory;
            public LSA_UNICODE_STRING ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        /// <summary>
        /// Returns an NTSTATUS, where 0 means success. Failures are turned into Win32 codes with
        /// LsaNtStatusToWinError before logging.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern UInt32 LsaOpenPolicy(
            ref LSA_UNICODE_STRING SystemName,
            ref LSA_OBJECT_ATTRIBUTES ObjectAttributes,
            UInt32 DesiredAccess,
            out IntPtr PolicyHandle);

        /// <summary>
        /// Adds the rights in UserRights to the account whose SID bytes are given, under an open
        /// policy handle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern UInt32 LsaAddAccountRights(
            IntPtr PolicyHandle,
            [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
            LSA_UNICODE_STRING[] UserRights,
            UInt32 CountOfRights);

        /// <summary>
        /// Closes a policy handle opened by LsaOpenPolicy.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern UInt32 LsaClose(IntPtr ObjectHandle);

        [DllImport("advapi32.dll")]
        private static extern UInt32 LsaNtStatusToWinError(UInt32 status);

        [DllImport("kernel32.dll")]
        private static extern UInt32 GetLastError();

        /// <summary>
        /// Win32 error codes compared against the result of the first LookupAccountName call.
        /// </summary>
        const int ERROR_INSUFFICIENT_BUFFER = 122;
        const int ERROR_INVALID_FLAGS = 1004;
        const int ERROR_ACCESS_DENIED = 5;

        /// <summary>
        /// Account kinds reported by LookupAccountName, numbered from 1 as in the native enum.
        /// </summary>
        enum SID_NAME_USE : int
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }

        //  Converts a string service account name to a SID
        //  and grants it the Logon As A Service right.
        public void GrantLogonAsService(string strAccount)
        {
            // Remove .\ if present
            string serviceAccount = strAccount;
            // For the input ".\svcuser", only "svcuser" is looked up. Names without the ".\"
            // prefix are passed through as they are.
            if (strAccount.StartsWith(@".\")) serviceAccount = strAccount.Substring(2);

            byte[] SID = null;
            uint cbSid = 0;
            StringBuilder referencedDomainName = new StringBuilder();
            uint cbReferencedDomainName = 0;
            SID_NAME_USE peUse = SID_NAME_USE.SidTypeUnknown;

            // Size probe: with a null SID and zero sizes the call is expected to fail and report
            // the sizes it needs in cbSid and cbReferencedDomainName.
            if (!LookupAccountName(
                string.Empty, serviceAccount, SID, ref cbSid,
                referencedDomainName, ref cbReferencedDomainName, ref peUse))
            {
                int iLookupResult = Marshal.GetLastWin32Error();
                // Either code is accepted as meaning the sizes were filled in. Any other code is
                // logged and the method returns without granting anything.
                if (iLookupResult == ERROR_INSUFFICIENT_BUFFER || iLookupResult == ERROR_INVALID_FLAGS)
                {
                    // Ok, we do need an account name

                    referencedDomainName.EnsureCapacity((int)cbReferencedDomainName);

                    // Sized exactly from the probe, so the second call can write the whole SID.
                    SID = new byte[cbSid];

                    if (LookupAccountName(
                        string.Empty, serviceAccount, SID, ref cbSid,
                        referencedDomainName, ref cbReferencedDomainName, ref peUse))
                    {
                        // Got the account name successfully

                        LSA_UNICODE_STRING username = new LSA_UNICODE_STRING();
                        IntPtr hPolicy = IntPtr.Zero;
                        LSA_OBJECT_ATTRIBUTES objAttribs = new LSA_OBJECT_ATTRIBUTES();
                        // All LSA_AccessPolicy flags
                        uint uiAccess = 0x1FFF;


                        // A zeroed system name and attributes open the policy of the local
                        // computer.
                        uint uiReturn = LsaOpenPolicy(ref username, ref objAttribs, uiAccess, out hPolicy);


                        if (uiReturn == 0)
                        {
                            // Opened the policy successfully

                            string privilege = "SeServiceLogonRight";
                            LSA_UNICODE_STRING[] privileges = new LSA_UNICODE_STRING[1];
                            privileges[0] = new LSA_UNICODE_STRING();
                            // The string is copied to unmanaged memory because LSA reads the
                            // Buffer pointer directly.
                            privileges[0].Buffer = Marshal.StringToHGlobalUni(privilege);
                            privileges[0].Length = (UInt16)(privilege.Length * 2);
                            privileges[0].MaximumLength = (UInt16)((privilege.Length + 1) * 2);


                            uiReturn = LsaAddAccountRights(hPolicy, SID, privileges, 1);

                            // The NTSTATUS is mapped to a Win32 code for logging; only a nonzero
                            // mapped code is logged. The handle is closed whether or not the add
                            // worked.
                            if (uiReturn != 0)
                            {
                                uint ret = LsaNtStatusToWinError(uiReturn);
                                if (ret != 0)
                                {
                                    logger.WarnFormat("LsaAddAccountRights failed: {0}", ret);
                                }
                            }

                            LsaClose(hPolicy);
                        }
                        else
                        {
                            uint ret = LsaNtStatusToWinError(uiReturn);
                            if (ret != 0)
                            {
                                logger.WarnFormat("LsaOpenPolicy failed: {0}", ret);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // error occured account not found/
                        logger.WarnFormat("Second call to LookupAccountName returned {0}", Marshal.GetLastWin32Error());
                        return;
                    }
                }
                else
                {
                    // error occurred?
                    logger.WarnFormat("LookupAccountName returned {0}", iLookupResult);
                    return;
                }
            }
            else
            {
                // Reached when the size probe itself succeeds, which this flow does not expect; it
                // only logs, and no right is granted.
                logger.Warn("LookupAccountName huh!?!");
            }
        }

        /// <summary>
        /// Sets or reads the one-shot close veto that MainForm_FormClosing checks and then clears.
        /// </summary>
        public bool CancelExiting
        {
            get { return bCancelExitRoboServer; }
            set { bCancelExitRoboServer = value; }
        }

        /// <summary>
        /// CS_NOCLOSE class style. ORed into the window class, it disables the title-bar close
        /// button and the Close item of the system menu, so the window is closed through the menus
        /// instead.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams myCp = base.CreateParams;
                myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }

        /// <summary>
        /// Write-only switch for the tray icon: true shows the active icon, false the standby icon.
        /// The startup work sets it from whether either server is set to run.
        /// </summary>
        public bool IsServerActive
        {
            set
            {
                if (value)
                {
                    notifyIconTaskBar.Icon = RoboServerConsole.Properties.Resources.active;
                }
                else
                {
                    notifyIconTaskBar.Icon = RoboServerConsole.Properties.Resources.standby;
                }
            }
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The page controls held in fields are
            // disposed only while they are children of the panel.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("FTP Server");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("SFTP Server");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Users");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("VirtualFolders");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Server Access");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Information");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Automation");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Administration");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("License");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.treeViewMainForm = new System.Windows.Forms.TreeView();
            this.panelMainForm = new System.Windows.Forms.Panel();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scriptEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configuratorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStripRoboServerConsole = new System.Windows.Forms.MenuStrip();
            this.notifyIconTaskBar = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStripNotifyIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.administerRoboFTPServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitRoboFTPServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStripRoboServerConsole.SuspendLayout();
            this.contextMenuStripNotifyIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewMainForm
            // 
            this.treeViewMainForm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.treeViewMainForm.Location = new System.Drawing.Point(16, 33);
            this.treeViewMainForm.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewMainForm.Name = "treeViewMainForm";
            treeNode1.Name = "NodeFTPServer";
            treeNode1.Text = "FTP Server";
            treeNode2.Name = "NodeSFTPServer";
            treeNode2.Text = "SFTP Server";
            treeNode3.Name = "NodeUsers";
            treeNode3.Text = "Users";
            treeNode4.Name = "NodeVirtualFolders";
            treeNode4.Text = "VirtualFolders";
            treeNode5.Name = "NodeServerAccess";
            treeNode5.Text = "Server Access";
            treeNode6.Name = "NodeInformation";
            treeNode6.Text = "Information";
            treeNode7.Name = "NodeAutomation";
            treeNode7.Text = "Automation";
            treeNode8.Name = "NodeAdministration";
            treeNode8.Text = "Administration";
            treeNode9.Name = "NodeLicense";
            treeNode9.Text = "License";
            this.treeViewMainForm.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8,
            treeNode9});
            this.treeViewMainForm.Size = new System.Drawing.Size(212, 581);
            this.treeViewMainForm.TabIndex = 0;
            this.treeViewMainForm.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMainForm_AfterSelect);
            this.treeViewMainForm.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.treeViewMainForm_PreviewKeyDown);
            // 
            // panelMainForm
            // 
            this.panelMainForm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMainForm.Location = new System.Drawing.Point(237, 33);
            this.panelMainForm.Margin = new System.Windows.Forms.Padding(4);
            this.panelMainForm.Name = "panelMainForm";
            this.panelMainForm.Size = new System.Drawing.Size(587, 582);
            this.panelMainForm.TabIndex = 1;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(44, 24);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(108, 26);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.scriptEditorToolStripMenuItem,
            this.configuratorToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(56, 24);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // scriptEditorToolStripMenuItem
            // 
            this.scriptEditorToolStripMenuItem.Name = "scriptEditorToolStripMenuItem";
            this.scriptEditorToolStripMenuItem.Size = new System.Drawing.Size(243, 26);
            this.scriptEditorToolStripMenuItem.Text = "Robo-EDIT Script Editor";
            this.scriptEditorToolStripMenuItem.Click += new System.EventHandler(this.scriptEditorToolStripMenuItem_Click);
            // 
            // configuratorToolStripMenuItem
            // 
            this.configuratorToolStripMenuItem.Name = "configuratorToolStripMenuItem";
            this.configuratorToolStripMenuItem.Size = new System.Drawing.Size(243, 26);
            this.configuratorToolStripMenuItem.Text = "Script Settings";
            this.configuratorToolStripMenuItem.Click += new System.EventHandler(this.configuratorToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(53, 24);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(125, 26);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // menuStripRoboServerConsole
            // 
            this.menuStripRoboServerConsole.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStripRoboServerConsole.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStripRoboServerConsole.Location = new System.Drawing.Point(0, 0);
            this.menuStripRoboServerConsole.Name = "menuStripRoboServerConsole";
            this.menuStripRoboServerConsole.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
            this.menuStripRoboServerConsole.Size = new System.Drawing.Size(845, 28);
            this.menuStripRoboServerConsole.TabIndex = 2;
            // 
            // notifyIconTaskBar
            // 
            this.notifyIconTaskBar.ContextMenuStrip = this.contextMenuStripNotifyIcon;
            this.notifyIconTaskBar.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconTaskBar.Icon")));
            this.notifyIconTaskBar.Text = "Robo-FTP Server Console";
            this.notifyIconTaskBar.Visible = true;
            this.notifyIconTaskBar.DoubleClick += new System.EventHandler(this.notifyIconTaskBar_DoubleClick);
            // 
            // contextMenuStripNotifyIcon
            // 
            this.contextMenuStripNotifyIcon.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripNotifyIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.administerRoboFTPServerToolStripMenuItem,
            this.exitRoboFTPServerToolStripMenuItem});
            this.contextMenuStripNotifyIcon.Name = "contextMenuStripNotifyIcon";
            this.contextMenuStripNotifyIcon.Size = new System.Drawing.Size(274, 52);
            // 
            // administerRoboFTPServerToolStripMenuItem
            // 
            this.administerRoboFTPServerToolStripMenuItem.Name = "administerRoboFTPServerToolStripMenuItem";
            this.administerRoboFTPServerToolStripMenuItem.Size = new System.Drawing.Size(273, 24);
            this.administerRoboFTPServerToolStripMenuItem.Text = "Administer Robo-FTP Server...";
            this.administerRoboFTPServerToolStripMenuItem.Click += new System.EventHandler(this.administerRoboFTPServerToolStripMenuItem_Click);
            // 
            // exitRoboFTPServerToolStripMenuItem
            // 
            this.exitRoboFTPServerToolStripMenuItem.Name = "exitRoboFTPServerToolStripMenuItem";
            this.exitRoboFTPServerToolStripMenuItem.Size = new System.Drawing.Size(273, 24);
            this.exitRoboFTPServerToolStripMenuItem.Text = "Exit Robo-FTP Server Console";
            this.exitRoboFTPServerToolStripMenuItem.Click += new System.EventHandler(this.exitRoboFTPServerToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.ClientSize = new System.Drawing.Size(845, 630);
            this.Controls.Add(this.treeViewMainForm);
            this.Controls.Add(this.panelMainForm);
            this.Controls.Add(this.menuStripRoboServerConsole);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStripRoboServerConsole;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Robo-FTP Server Console";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.LocationChanged += new System.EventHandler(this.MainForm_LocationChanged);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.menuStripRoboServerConsole.ResumeLayout(false);
            this.menuStripRoboServerConsole.PerformLayout();
            this.contextMenuStripNotifyIcon.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Designer-created controls; the constructor needs notifyIconTaskBar, so
        /// InitializeComponent must run before the page controls are built.
        /// </summary>
        private System.Windows.Forms.MenuStrip menuStripRoboServerConsole;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scriptEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configuratorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.TreeView treeViewMainForm;
        private System.Windows.Forms.Panel panelMainForm;
        private System.Windows.Forms.NotifyIcon notifyIconTaskBar;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripNotifyIcon;
        private System.Windows.Forms.ToolStripMenuItem administerRoboFTPServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitRoboFTPServerToolStripMenuItem;

        /// <summary>
        /// Managed copy of one native TCP row with owner pid: state, local address, local port as
        /// four raw bytes, remote address, remote port as four bytes, and the owning pid. That is
        /// 24 bytes with sequential layout. PortInUse steps through rows by this size.
        /// </summary>
        public struct MIB_TCPROW_OWNER_PID
        {
            public TcpState dwState;
            public uint dwLocalAddr;
            public byte dwLocalPort1;
            public byte dwLocalPort2;
            public byte dwLocalPort3;
            public byte dwLocalPort4;
            public uint dwRemoteAddr;
            public byte dwRemotePort1;
            public byte dwRemotePort2;
            public byte dwRemotePort3;
            public byte dwRemotePort4;
            public int dwOwningPid;
        }

        /// <summary>
        /// Header of the native table. Only dwNumEntries is read; the single row field just matches
        /// the start of the variable-length array.
        /// </summary>
        public struct MIB_TCPTABLE_OWNER_PID
        {
            public uint dwNumEntries;
            public MIB_TCPROW_OWNER_PID table;
        }

        /// <summary>
        /// Builds every page control once. InitializeComponent runs first because the FTP and SFTP
        /// pages receive the tray icon it creates. The license page's begin and end events are
        /// wired here so the service is stopped and restarted around license changes. The
        /// Information page gets the configuration manager last. The cmdLine argument is not read
        /// in this constructor.
        /// </summary>
        public MainForm(IConfigManager _registry, string[] cmdLine)
        {
            Registry = _registry;
            InstallDir = Registry.InstallDir;

            logger.Debug("Initializing Component!");
            InitializeComponent();

            logger.Debug("Creating FTPServer control!");
            controlFTPServer = new FTPServer(this.notifyIconTaskBar);

            logger.Debug("Creating SFTPServer control!");
            controlSFTPServer = new SFTPServer(this.notifyIconTaskBar, Registry);

            logger.Debug("Creating Users control!");
            controlUsers = new Users();

            logger.Debug("Creating Information control!");
            controlInformation = new Information();

            logger.Debug("Creating Virtual Folders control!");
            controlVirtualFolders = new VirtualFolders();
                
            logger.Debug("Creating Server Access control!");
            controlServerAccess = new ServerAccess();

            logger.Debug("Creating automation control!");
            controlAutomation = new Automation();

            logger.Debug("Creating administration control!");
            controlAdministration = new Administration();

            logger.Debug("Creating license control!");
            controlLicense = new FenvaRen.LicenseTab(this.Registry, "Robo-FTP Server 3.5");
            logger.Debug("Done creating license control!");
            controlLicense.BeginManageLicense += controlLicense_BeginManageLicense;
            controlLicense.EndManageLicense += controlLicense_EndManageLicense;

            controlInformation.Initialize(this.Registry, "Robo-FTP Server 3.5");
        }

        /// <summary>
        /// Sums the area of the window that falls inside each screen's working area and compares it
        /// with the window's own area. For an 800 by 600 window with a 200 by 600 strip visible,
        /// the ratio is 120000 / 480000 = 0.25, which passes the default threshold. A zero-sized
        /// window gives 0 / 0, which is NaN; the comparison is then false and the window counts as
        /// off-screen.
        /// </summary>
        bool IsOnScreen(double minPercentOnScreen = 0.25)
        {
            double totalOverlapArea = 0;

            Rectangle formArea = new Rectangle(this.Left, this.Top, this.Width, this.Height);

            foreach (Screen screen in Screen.AllScreens)
            {
                Rectangle overlap = Rectangle.Intersect(formArea, screen.WorkingArea);
                totalOverlapArea += (overlap.Width * overlap.Height);
            }

            double percentOnScreen = totalOverlapArea / (formArea.Width * formArea.Height);

            return percentOnScreen >= minPercentOnScreen;
        }

        /// <summary>
        /// Centres on the first screen in Screen.AllScreens using only its working-area width and
        /// height. For a 1920 by 1040 area and a 900 by 700 window, Left is (1920 - 900) / 2 = 510
        /// and Top is (1040 - 700) / 2 = 170.
        /// </summary>
        private void MoveToCenter()
        {
            var screen = Screen.AllScreens[0];
            Left = (screen.WorkingArea.Width - this.Width) / 2;
            Top = (screen.WorkingArea.Height - this.Height) / 2;
        }
        
        /// <summary>
        /// When less than a quarter of the window is visible, for example after a saved position
        /// from another monitor layout, it logs the position before and after moving the window to
        /// the centre.
        /// </summary>
        private void FormShownHandler(object sender, EventArgs e)
        {
            if(!IsOnScreen())
            {
                logger.WarnFormat("RoboServerConsole window partially offscreen (x:{0}, y:{1}, w:{2}, h:{3})", Left, Top, Width, Height);
                MoveToCenter();
                logger.WarnFormat("RoboServerConsole window moved to: (x:{0}, y:{1}, w:{2}, h:{3})", Left, Top, Width, Height);
            }
        }

        /// <summary>
        /// Runs after license management finishes. It starts the service and waits up to 60 seconds
        /// when it is not running. Any failure, including a timeout, is logged and shown in a
        /// message box; it does not stop the flow.
        /// </summary>
        private void controlLicense_EndManageLicense(object sender, EventArgs e)
        {
            // Restart service so changes take effect.
            ServiceController serviceController = new ServiceController("RoboFTPServer");
            try
            {
                // Checking the status first avoids calling Start on a service that is already
                // running, which would throw.
                if (serviceController.Status != ServiceControllerStatus.Running)
                {
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                Program.Show("Service installation problem. Please contact support", "Robo-FTP Server 3.5", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Runs before license management. The user can cancel at the prompt. Otherwise the service
        /// is stopped, with a wait of up to 60 seconds. Setting e.Cancel tells the license page not
        /// to go on, both when the user declines and when the stop fails.
        /// </summary>
        private void controlLicense_BeginManageLicense(object sender, CancelEventArgs e)
        {
            DialogResult result = Program.Show("License management requires stopping the Robo-FTP Server service.\r\nIt will be restarted after you are done.\r\nWould you like to proceed?",
                "Robo-FTP Server 3.5", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

            if (result == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }

            // Stop service so changes take effect.
            ServiceController serviceController = new ServiceController("RoboFTPServer");
            try
            {
                if (serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    serviceController.Stop();
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                Program.Show("Service installation problem. Please contact support", "Robo-FTP Server 3.5", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Swaps the page for the chosen node into the panel and reloads its settings. This only
        /// happens while the Administration page reports the service as Running; otherwise a
        /// warning is shown and the Administration page is forced in, whatever node was clicked.
        /// </summary>
        private void treeViewMainForm_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (controlAdministration.ServiceState == ServiceControllerStatus.Running)
            {
                switch (e.Node.Name)
                {
                    case "NodeFTPServer":
                        // Each case first clears the panel, so only one page control is ever a
                        // child of it at a time.
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(controlFTPServer);
                        controlFTPServer.Dock = DockStyle.Fill;
                        controlFTPServer.LoadGeneralSettings();
                        controlFTPServer.LoadSSLSettings();
                        controlFTPServer.LoadAdvanced();
                        controlFTPServer.Focus();
                        break;
                    case "NodeSFTPServer":
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(controlSFTPServer);
                        controlSFTPServer.Dock = DockStyle.Fill;
                        controlSFTPServer.LoadGeneralSettings();
                        controlSFTPServer.LoadSSHSettings();
                        controlSFTPServer.Focus();
                        break;
                    case "NodeUsers":
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(controlUsers);
                        controlUsers.Dock = DockStyle.Fill;
                        controlUsers.LoadUserSettings();
                        controlUsers.Focus();
                        break;
                    case "NodeVirtualFolders":
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(this.controlVirtualFolders);
                        this.controlVirtualFolders.Dock = DockStyle.Fill;
                        this.controlVirtualFolders.LoadSettings();
                        this.controlVirtualFolders.Focus();
                        break;
                    case "NodeServerAccess":
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(this.controlServerAccess);
                        this.controlServerAccess.Dock = DockStyle.Fill;
                        this.controlServerAccess.LoadSettings();
                        this.controlServerAccess.Focus();
                        break;
                    case "NodeInformation":
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(controlInformation);
                        controlInformation.Dock = DockStyle.Fill;
                        controlInformation.LoadClientsOnlineSettings();
                        controlInformation.LoadLoggingSettings();
                        controlInformation.Focus();
                        break;
                    case "NodeAutomation":
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(controlAutomation);
                        controlAutomation.Dock = DockStyle.Fill;
                        controlAutomation.LoadEventScriptConfig();
                        controlAutomation.Focus();
                        break;
                    case "NodeLicense":
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(controlLicense);
                        controlLicense.Dock = DockStyle.Fill;
                        controlLicense.UpdateLicenseTabEnabled();
                        controlLicense.Focus();
                        break;
                    // "NodeAdministration" has no case of its own and lands here, as does any
                    // other node name.
                    default:
                        panelMainForm.Controls.Clear();
                        panelMainForm.Controls.Add(controlAdministration);
                        controlAdministration.Dock = DockStyle.Fill;
                        controlAdministration.LoadServiceSettings();
                        controlAdministration.Focus();
                        break;
                }
            }
            else
            {
                Program.Show("This program will not function properly until Robo-FTP Server is running as a Windows Service.",
                                "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                panelMainForm.Controls.Clear();
                panelMainForm.Controls.Add(controlAdministration);
                controlAdministration.LoadServiceSettings();
                controlAdministration.LoadServiceSettings();
                // Opens the first page of the Administration control, where the service state is
                // shown.
                controlAdministration.SelectPage(0);
                controlAdministration.Focus();
            }

        }

        /// <summary>
        /// Moves the three config-sync files saved by PreserveConfigSyncSettings from
        /// InstallDir\ProgramData back into InstallDir, replacing any copy there. If one step
        /// throws, the files after it in the list are skipped and the error is only logged.
        /// </summary>
        private void RestoreConfigSyncSettings()
        {
            try
            {
                string[] files = new string[] { "slave_id.txt", "slave_list.txt", "slavemaster_behavior.txt" };

                foreach (string file in files)
                {
                    // Only files that were actually saved are moved back; missing ones leave the
                    // install-directory copy as it is.
                    var perSystemFile = Path.Combine(InstallDir, "ProgramData", file);
                    if (File.Exists(perSystemFile))
                    {
                        var srcFile = Path.Combine(InstallDir, file);

                        if (File.Exists(srcFile))
                        {
                            // File.Move throws when the target exists, so the current copy is
                            // deleted first.
                            File.Delete(srcFile);
                        }

                        File.Move(perSystemFile, srcFile);
                    }

                }
            }
            catch (Exception e)
            {
                logger.WarnFormat("PreserveConfigSyncSettings() failed: {0}", e.Message);
            }
        }

        /// <summary>
        /// Copies the three config-sync files from InstallDir into InstallDir\ProgramData, so that
        /// they survive the import in serviceRestartMonitor, which deletes the FTP\Servers key. The
        /// originals stay in place. Errors stop the loop and are only logged.
        /// </summary>
        private void PreserveConfigSyncSettings()
        {
            try
            {
                string[] files = new string[] { "slave_id.txt", "slave_list.txt", "slavemaster_behavior.txt" };

                foreach(string file in files)
                {
                    var srcFile = Path.Combine(InstallDir, file);
                    if(File.Exists(srcFile))
                    {
                        var perSystemFile = Path.Combine(InstallDir, "ProgramData", file);
                        if (File.Exists(perSystemFile))
                        {
                            // File.Copy without overwrite throws when the target exists, so the
                            // old saved copy is removed first.
                            File.Delete(perSystemFile);
                        }
                        File.Copy(srcFile, perSystemFile);
                    }

                }
            }
            catch (Exception e)
            {
                logger.WarnFormat("PreserveConfigSyncSettings() failed: {0}", e.Message);
            }
        }

        /// <summary>
        /// Timer tick, every 2000 ms. When InstallDir\ProgramData\loadme.rsz exists and the service
        /// is running, it replays that file as the new configuration. If the service is not
        /// running, the file is left and the next tick tries again.
        /// </summary>
        private void serviceRestartMonitor(object sender, EventArgs e)
        {
            string fullPathFilename = InstallDir + "\\ProgramData\\loadme.rsz";
            if (File.Exists(fullPathFilename))
            {
                ServiceController serviceController = new ServiceController("RoboFTPServer");
                if (serviceController.Status == ServiceControllerStatus.Running)
                {
                    // Before the service stops, the users of every server are cleared and saved
                    // through the live configuration object, then the global configuration is
                    // saved.
                    RoboFTPServer.RSGlobalConfig registry = new RoboFTPServer.RSGlobalConfig();
                    {
                        RoboFTPServer.RSServerCollection servers = registry.Servers;
                        foreach(RoboFTPServer.RSServerConfig server in servers)
                        {
                            server.Users.Clear();
                            server.SaveConfig();
                        }
                        registry.SaveConfig();
                    }

                    // The stop waits up to 60 seconds; a timeout throws out of the tick handler
                    // before any of the import steps run.
                    serviceController.Stop();
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));

                    // Sync files are set aside before the Servers key is deleted and restored
                    // after the import, so a node's sync identity and behaviour are kept across
                    // the replacement.
                    this.PreserveConfigSyncSettings();
                    {
                        IConfigManager reg1 = Registry.DescendPath("FTP", false);
                        reg1.DeleteKey("Servers");
                    
                        // Imports the dropped file into the machine-wide scope. Deleting the file
                        // right after means later ticks find nothing and do not import it again.
                        FenvaRen.ImportSettingsFile.Import(Registry, fullPathFilename, "", FenvaRen.ImportDestination.LM);
                        File.Delete(fullPathFilename);
                        
                        this.RestoreConfigSyncSettings();
                        
                        // After the restart, the Users page is reloaded, the full startup sequence
                        // runs again, and the Administration page's config-sync view is refreshed.
                        serviceController.Start();
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));

                        controlUsers.LoadUserSettings();

                        StartServers();

                        controlAdministration.LoadConfigSyncSettings();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the startup sequence, picks the first page, restores the saved window position and
        /// state, and, for a license that is not normal, starts the import watch timer.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Fallback page, kept when starting the servers throws.
            sFirstNodeToShow = "NodeAdministration";

            try
            {
                StartServers();
                // For the three listed activation types the License page opens first; otherwise
                // the FTP page does. This replaces whatever node the startup work chose.
                if ((controlLicense.ActivationType == FenvaRen.RoboLicenseInternals.RoboActivationType.CloudTerm) ||
                    (controlLicense.ActivationType == FenvaRen.RoboLicenseInternals.RoboActivationType.OnPremTerm) ||
                    (controlLicense.ActivationType == FenvaRen.RoboLicenseInternals.RoboActivationType.GrandFathered3))
                {
                    sFirstNodeToShow = "NodeLicense";
                }
                else
                {
                    sFirstNodeToShow = "NodeFTPServer";
                }
            }
            catch(System.Runtime.InteropServices.COMException ex)
            {
                Program.HandleException(ex, "Unexpected error starting servers.");
            }
            catch (Exception ex)
            {
                Program.HandleException(ex, "Unexpected error starting servers.");
            }

            try
            {
                // The saved location applies only to a normal window; the saved state, which may
                // be Minimized, is applied right after.
                if (this.WindowState == FormWindowState.Normal)
                {
                    this.Location = RoboServerConsole.Properties.Settings.Default.MainFormLocation;
                }

                this.WindowState = RoboServerConsole.Properties.Settings.Default.MainFormState;

                if (sFirstNodeToShow == "NodeAdministration")
                {
                    // Selecting another node first makes the assignment below a change of
                    // selection, so AfterSelect is raised for the Administration node.
                    treeViewMainForm.SelectedNode = treeViewMainForm.Nodes["NodeFTPServer"];
                }

                treeViewMainForm.SelectedNode = treeViewMainForm.Nodes[sFirstNodeToShow];
                treeViewMainForm.Select();
            }
            catch (Exception ex)
            {
                //Just set to something valid.. Main reason for exception is screen resolution changing.
                treeViewMainForm.SelectedNode = treeViewMainForm.Nodes[sFirstNodeToShow];
                Program.HandleException(ex, "Unexpected error setting window position.");
            }

            // The null check keeps a second Load from adding a second timer and handler.
            if (serviceRestartMonTimer == null)
            {
                if (!ProcessUtils.IsLicenseNormal())
                {
                    // Config-sync settings are loaded before the first tick, so the Administration
                    // page reflects them before any import runs.
                    controlAdministration.LoadConfigSyncSettings();

                    serviceRestartMonTimer = new System.Windows.Forms.Timer();
                    serviceRestartMonTimer.Interval = 2000;
                    serviceRestartMonTimer.Tick += new System.EventHandler(this.serviceRestartMonitor);
                    serviceRestartMonTimer.Start();
                }
            }
        }

        /// <summary>
        /// Honours and then clears the one-shot veto, and saves the window location (only when
        /// normal) and the window state, so the next launch restores them.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bCancelExitRoboServer)
            {
                e.Cancel = true;
            }

            bCancelExitRoboServer = false;

            if (WindowState == FormWindowState.Normal)
            {
                RoboServerConsole.Properties.Settings.Default.MainFormLocation = this.Location;
            }

            RoboServerConsole.Properties.Settings.Default.MainFormState = this.WindowState;

            RoboServerConsole.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The File menu offers to push pending changes to sync slaves before asking whether to
        /// close. The tray menu's exit below asks only the close question.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.OfferSync();

            DialogResult dlgResult = MessageBoxEx.Show(this, "Are you sure you want to exit Robo-FTP Server Console?", "Exit Robo-FTP Server Console", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (dlgResult == DialogResult.Yes)
            {
                this.Close();
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutRoboFTPServer helpAboutRoboFTPServer = new AboutRoboFTPServer();
            helpAboutRoboFTPServer.StartPosition = FormStartPosition.CenterParent;
            Program.ShowDialog(helpAboutRoboFTPServer);
        }

        private void exitRoboFTPServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult dlgResult = MessageBoxEx.Show(this, "Are you sure you want to exit Robo-FTP Server Console?", "Exit Robo-FTP Server Console", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (dlgResult == DialogResult.Yes)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Launches the script editor from the install directory; the path is built by appending,
        /// so InstallDir must not end in a backslash.
        /// </summary>
        private void scriptEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start(InstallDir + @"\Robo-EDIT.exe");
        }

        private void configuratorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start(InstallDir + @"\Configurator.exe");
        }

        /// <summary>
        /// Saves the position on every move, but only while the window is normal, so minimized or
        /// maximized coordinates never replace the restore point.
        /// </summary>
        private void MainForm_LocationChanged(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
            {
                RoboServerConsole.Properties.Settings.Default.MainFormLocation = this.Location;
                RoboServerConsole.Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Minimizing hides the window to the tray, offering to sync pending changes first; the
        /// tray icon or its menu brings it back.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized == WindowState)
            {
                this.OfferSync();
                Hide();
            }
        }

        /// <summary>
        /// Only a minimized, and so hidden, window is restored. In any other state the click does
        /// nothing.
        /// </summary>
        private void administerRoboFTPServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized == WindowState)
            {
                Show();
                WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// When the saved state started the window minimized, it is hidden at first show so it
        /// lives only in the tray.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                Hide();
            }
        }

        /// <summary>
        /// Toggles between tray-hidden and normal. A maximized window is left as it is.
        /// </summary>
        private void notifyIconTaskBar_DoubleClick(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                Show();
                WindowState = FormWindowState.Normal;
            }
            else if (WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// Native helpers that replace the DCOM launch/activate and access permission lists of the
        /// given AppID; a nonzero return is a Win32 error code.
        /// </summary>
        [DllImport("RoboFTPDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern uint ReplaceAppIDLaunchAndActivateACL(string AppID);

        [DllImport("RoboFTPDLL.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern uint ReplaceAppIDAccessACL(string AppID);

        /// <summary>
        /// AppID passed to both DCOM permission helpers in SetDCOMPermissions.
        /// </summary>
        static string app_id = "{2D1E314E-CAB5-4924-BB53-74599FDFBE89}";

        /// <summary>
        /// Replaces the access list first, then the launch/activate list. The first nonzero code is
        /// thrown as a Win32Exception, so the second call is skipped when the first fails. The
        /// startup work calls this while the service is stopped.
        /// </summary>
        static void SetDCOMPermissions()
        {
            uint returnValue = ReplaceAppIDAccessACL(app_id);
            if (returnValue > 0)
            {
                throw new System.ComponentModel.Win32Exception(Convert.ToInt32(returnValue), "Failed replacing DCOM Access permissions");
            }
            returnValue = ReplaceAppIDLaunchAndActivateACL(app_id);
            if (returnValue > 0)
            {
                throw new System.ComponentModel.Win32Exception(Convert.ToInt32(returnValue), "Failed replacing DCOM Activate permissions");
            }
        }

        /// <summary>
        /// Managed form of the native failure-actions struct. lpsaActions carries the address of an
        /// unmanaged array of action pairs as an int, and cActions gives how many pairs it holds.
        /// </summary>
        public struct SERVICE_FAILURE_ACTIONS
        {
            public int dwResetPeriod;
            public string lpRebootMsg;
            public string lpCommand;
            public int cActions;
            public int lpsaActions;
        };

        /// <summary>
        /// Managed form of the native description struct; the string is marshalled for the call.
        /// </summary>
        public struct SERVICE_DESCRIPTION
        {
            public string lpDescription;
        };

        /// <summary>
        /// Full access rights for the service control manager and for one service, and the
        /// ChangeServiceConfig2 info levels: 1 selects the description, 2 selects failure actions.
        /// </summary>
        private const int SC_MANAGER_ALL_ACCESS = 0xF003F;
        private const int SERVICE_ALL_ACCESS = 0xF01FF;
        private const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        private const int SERVICE_CONFIG_DESCRIPTION = 1;
        private const int SERVICE_NO_CHANGE = -1;

        [DllImport("advapi32.dll")]
        public static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, int dwDesiredAccess);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern IntPtr LockServiceDatabase(IntPtr hSCManager);

        /// <summary>
        /// Both this import and ChangeServiceDescription bind to ChangeServiceConfig2 with
        /// different struct types. dwInfoLevel must match the struct passed: 2 for failure actions,
        /// 1 for the description.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2", SetLastError = true)]
        public static extern Boolean ChangeServiceFailureActions(IntPtr hService, int dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_FAILURE_ACTIONS lpInfo);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2", SetLastError = true)]
        public static extern Boolean ChangeServiceDescription(IntPtr hService, int dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_DESCRIPTION lpInfo);

        [DllImport("advapi32.dll")]
        public static extern Boolean CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern Boolean UnlockServiceDatabase(IntPtr hSCManager);

        /// <summary>
        /// Sets restart-on-failure actions and the description of the RoboFTPServer service while
        /// the service database is locked. Every error is swallowed, and the Boolean results of the
        /// two change calls are not checked. The finally block releases whatever was acquired. The
        /// startup work runs this on the UI thread through Invoke.
        /// </summary>
        public void SetServiceRecovery()
        {
            IntPtr hSCManager = IntPtr.Zero;
            IntPtr hService = IntPtr.Zero;
            IntPtr pActions = IntPtr.Zero;
            IntPtr hLock = IntPtr.Zero;

            try
            {
                try
                {
                    hSCManager = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
                    hLock = LockServiceDatabase(hSCManager);
                    hService = OpenService(hSCManager, "RoboFTPServer", SERVICE_ALL_ACCESS);

                    // Restart after 30 seconds on first failure, after 60 seconds on the second
                    int[] actions = new int[] { 1, 30000, 1, 60000 };
                    pActions = Marshal.AllocHGlobal(16);
                    Marshal.Copy(actions, 0, pActions, 4);

                    SERVICE_FAILURE_ACTIONS failureActions = new SERVICE_FAILURE_ACTIONS();
                    failureActions.cActions = 2;
                    // Reset period in seconds: after 300 s without failures the failure count
                    // starts again from the first action.
                    failureActions.dwResetPeriod = 300;
                    failureActions.lpsaActions = pActions.ToInt32();
                    failureActions.lpCommand = null;
                    failureActions.lpRebootMsg = null;
                    ChangeServiceFailureActions(hService, SERVICE_CONFIG_FAILURE_ACTIONS, ref failureActions);

                    // Zeroing the pointer after freeing it keeps the finally block from freeing it
                    // a second time.
                    Marshal.FreeHGlobal(pActions);
                    pActions = IntPtr.Zero;

                    SERVICE_DESCRIPTION serviceDescription = new SERVICE_DESCRIPTION();
                    serviceDescription.lpDescription = "Robo-FTP Server by Lordenix Systems accepts inbound connections and may be configured to launch automation event scripts. Supported protocols include: FTP, FTPS, SFTP, HTTP, and HTTPS";
                    ChangeServiceDescription(hService, SERVICE_CONFIG_DESCRIPTION, ref serviceDescription);
                }
                catch
                {
                }
            }
            finally
            {
                // The lock is released only when the manager handle was obtained, since locking
                // needs that handle.
                if (hSCManager != IntPtr.Zero)
                {
                    if (hLock != IntPtr.Zero)
                    {
                        UnlockServiceDatabase(hLock);
                    }
                    CloseServiceHandle(hSCManager);
                }
                if (hService != IntPtr.Zero)
                {
                    CloseServiceHandle(hService);
                }
                if (pActions != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pActions);
                }
            }
        }
        
        /// <summary>
        /// Shows a modal progress dialog that runs bgStartServers_DoWork. Exceptions that reach
        /// this call, including the one the work rethrows at its end when it is passed on, are
        /// handed to Program.HandleException rather than escaping.
        /// </summary>
        public void StartServers()
        {
            try
            {
                Program.ShowDialog(new FenvaRen.ProgressBarForm("Initializing Robo-FTP Server...",
                                        new DoWorkEventHandler(bgStartServers_DoWork)));
            }
            catch (Exception ex)
            {
                Program.HandleException(ex, "Robo-FTP Server Console init failed!");
            }
        }

        /// <summary>
        /// Starts the service only when it is not running. First it reads the service's logon
        /// account from WMI and passes each returned StartName to Registry.SetPermissions, so that
        /// account is granted access before the service runs. The wait for Running is capped at 60
        /// seconds.
        /// </summary>
        private void StartService(ServiceController serviceController)
        {
            if (serviceController.Status != ServiceControllerStatus.Running)
            {
                // Retrieve the service account from WMI to be included in security settings
                string s = "select StartName, StartMode from Win32_Service where Name = 'RoboFTPServer'";
                ObjectQuery q = new SelectQuery(s);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(q))
                {
                    foreach (ManagementObject service in searcher.Get())
                    {
                        Registry.SetPermissions(service["StartName"].ToString());
                    }
                }

                serviceController.Start();
                serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
            }
        }

        /// <summary>
        /// Background startup work. It makes sure the service exists and runs, applies recovery
        /// settings, and opens the global configuration, fixing DCOM permissions if access is
        /// refused. On first run, when there are no servers, it builds the FTP and SFTP entries and
        /// starts them. Otherwise it imports earlier versions once and sets the tray state.
        /// Per-step failures are logged and the last one is kept in exceptionForLater, which is
        /// rethrown at the end, so later failures replace earlier ones.
        /// </summary>
        private void bgStartServers_DoWork(object sender, DoWorkEventArgs e)
        {
            Exception exceptionForLater = null;
            ServiceController serviceController;
            BackgroundWorker worker = sender as BackgroundWorker;

            try
            {
                worker.ReportProgress(1000, "Contacting Windows service.");
                serviceController = new ServiceController("RoboFTPServer");
                this.StartService(serviceController);
            }
            catch (InvalidOperationException)
            {
                worker.ReportProgress(1000, "Creating Windows Service.");
                Process p = new Process();
                p.StartInfo.FileName = InstallDir + @"\RoboFTPServer.exe";
                p.StartInfo.Arguments = "-Service LocalSystem:Automatic";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.WorkingDirectory = InstallDir.TrimEnd('\\');
                p.Start();
                p.WaitForExit(30000);

                worker.ReportProgress(1000, "Contacting Windows service. (2)");
                serviceController = new ServiceController("RoboFTPServer");
                if (serviceController.Status != ServiceControllerStatus.Running)
                {
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
                }
            }

            worker.ReportProgress(1000, "Setting service recovery options.");
            // Runs on the UI thread through Invoke, so the background work blocks until the
            // recovery settings are applied.
            Invoke(new MethodInvoker(SetServiceRecovery));

            worker.ReportProgress(1000, "Initializing config (may take several minutes).");
            RoboFTPServer.RSGlobalConfig registry = null;

            try
            {
                registry = new RoboFTPServer.RSGlobalConfig();
            }
            catch (UnauthorizedAccessException)
            {
                worker.ReportProgress(1000, "Stopping windows service to update dcom permissions.");
                serviceController = new ServiceController("RoboFTPServer");
                if (serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    serviceController.Stop();
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));
                }
                try
                {
                    SetDCOMPermissions();
                }
                finally
                {
                    worker.ReportProgress(1000, "Restarting windows service after updating dcom permissions.");
                    this.StartService(serviceController);
                    registry = new RoboFTPServer.RSGlobalConfig();
                }
            }
            
            RoboFTPServer.RSServerCollection servers = registry.Servers;

            // No servers defined means first execution: two entries are created. The code below
            // addresses them as Servers[1] (FTP) and Servers[2] (SFTP).
            if (servers.Count == 0)
            {
                worker.ReportProgress(1000, "Preparing for first execution.");
                worker.ReportProgress(1000, "Setting initial defaults");
                RoboFTPServer.RSServerConfig registryServer;

                registryServer = new RoboFTPServer.RSServerConfig();
                registryServer.Name = "FTP Server";
                // The FTP entry turns off implicit TLS and SSH. The SFTP entry below turns off
                // FTP, implicit TLS, HTTP and HTTPS, so each entry serves only its own protocol
                // unless settings are imported later.
                registryServer.ImplicitPort = 0;
                registryServer.SSHPort = 0;
                registryServer.LoginDisabled = false;
                registryServer.RootDirectory = Registry.GetSystemFilePath("ftproot", "");
                registry.Servers.Add(registryServer);

                registryServer = null;
                registryServer = new RoboFTPServer.RSServerConfig();
                registryServer.Name = "SFTP Server";
                registryServer.FTPPort = 0;
                registryServer.ImplicitPort = 0;
                registryServer.HTTPPort = 0;
                registryServer.HTTPSPort = 0;
                registryServer.LoginDisabled = false;
                registryServer.RootDirectory = Registry.GetSystemFilePath("ftproot", "");
                registry.Servers.Add(registryServer);

                // When an INI file from an older install exists, its settings, users, virtual
                // folders and public keys are migrated. Otherwise defaults are generated: keys, a
                // certificate and free ports.
                if (File.Exists(InstallDir + @"\Robo-FTP Server.ini"))
                {
                    worker.ReportProgress(1000, "Importing Robo-FTP Server.ini");
                    IniFile regsettings = new IniFile(InstallDir + @"\Robo-FTP Server.ini");
                    registry.Servers[1].BindAddress = regsettings.IniReadValue("FTP server", "FTPListenAddress", ProcessUtils.AnyAddress);

                    // The SSLOptions value chooses how FTP is secured. 2 puts the listen port
                    // (default 990) on implicit TLS and turns plain FTP off. 1 keeps the FTP port
                    // (default 21) and requires TLS. 0 and any other value keep plain FTP on the
                    // listen port.
                    switch (regsettings.IniReadInt("FTP server", "SSLOptions", 0))
                    {
                        //fdisImplicitSSL
                        case 2:
                            registry.Servers[1].ImplicitPort = regsettings.IniReadInt("FTP server", "FTPListenPort", 990);
                            registry.Servers[1].FTPPort = 0;
                            registry.Servers[1].FTPRequireSSL = true;
                            break;
                        //fdisAuthTLS
                        case 1:
                            registry.Servers[1].FTPRequireSSL = true;
                            registry.Servers[1].FTPPort = regsettings.IniReadInt("FTP server", "FTPListenPort", 21);
                            break;
                        //fdisNone
                        case 0:
                        default:
                            registry.Servers[1].FTPPort = regsettings.IniReadInt("FTP server", "FTPListenPort", 21);
                            break;
                    }

                    registry.Servers[1].MaxConnections = regsettings.IniReadInt("FTP server", "FTPMaxConnections", 0);
                    registry.Servers[1].Timeout = regsettings.IniReadInt("FTP server", "FTPTimeout", 300);
                    registry.Servers[1].Banner = regsettings.IniReadValue("FTP server", "FTPBanner", "Welcome To Robo-FTP Server " + registry.Version);
                    registry.Servers[1].LogoutMsg = regsettings.IniReadValue("FTP server", "FTPGoodbye", "Goodbye!");
                    registry.Servers[1].RootDirectory = regsettings.IniReadValue("FTP server", "FTPHomeDir", InstallDir + @"\ftproot");
                    registry.Servers[1].RunServer = Convert.ToBoolean(regsettings.IniReadInt("FTP server", "FTPRun", 0));

                    registry.Servers[2].BindAddress = regsettings.IniReadValue("SFTP server", "SFTPListenAddress", ProcessUtils.AnyAddress);
                    registry.Servers[2].SSHPort = regsettings.IniReadInt("SFTP server", "SFTPListenPort", 21);
                    registry.Servers[2].MaxConnections = regsettings.IniReadInt("SFTP server", "SFTPMaxConnections", 0);
                    registry.Servers[2].Timeout = regsettings.IniReadInt("SFTP server", "SFTPTimeout", 300);
                    registry.Servers[2].Banner = regsettings.IniReadValue("SFTP server", "SFTPBanner", "");
                    registry.Servers[2].LogoutMsg = regsettings.IniReadValue("SFTP server", "SFTPGoodbye", "");
                    registry.Servers[2].RootDirectory = regsettings.IniReadValue("SFTP server", "SFTPHomeDir", InstallDir + @"\sftproot");
                    registry.Servers[2].RunServer = Convert.ToBoolean(regsettings.IniReadInt("SFTP server", "SFTPRun", 0));

                    // Either migrated server being set to run switches the tray icon to active.
                    // Only for SFTP are the key paths read, and a failure to load a key is logged
                    // without stopping the import.
                    if (registry.Servers[1].RunServer)
                    {
                        IsServerActive = true;
                    }
                    if (registry.Servers[2].RunServer)
                    {
                        IsServerActive = true;
                        try
                        {
                            registry.Servers[2].RSAKeyPath = regsettings.IniReadValue("SFTP server", "RSAKeyPath", "");
                        }
                        catch (Exception ex)
                        {
                            logger.Warn("Could not load SFTP RSA Key", ex);
                        }

                        try
                        {
                            registry.Servers[2].DSAKeyPath = regsettings.IniReadValue("SFTP server", "DSAKeyPath", "");
                        }
                        catch (Exception ex)
                        {
                            logger.Warn("Could not load SFTP DSA Key", ex);
                        }
                    }

                    worker.ReportProgress(1000, "Importing host restrictions.");
                    string hostRestrictions = regsettings.IniReadValue("Access filtering", "HostRestrictions", "");
                    if (hostRestrictions.Length > 0)
                    {
                        string[] hosts = hostRestrictions.Split(new char[] { '\\', '/' });
                        foreach (string host in hosts)
                        {
                            if (host.Length > 0)
                            {
                                registry.Servers[1].RestrictedHosts.Add(host);
                                registry.Servers[2].RestrictedHosts.Add(host);
                            }
                        }
                    }

                    // A disabled filter maps to RestrictNone. When enabled, HostRestrictionsAllow
                    // 0 maps to RestrictExcept and any other value to RestrictOnly, applied to
                    // both servers alike.
                    int hostRestrictionsEnabled = regsettings.IniReadInt("Access filtering", "HostRestrictionsEnabled", 0);
                    if (hostRestrictionsEnabled == 0)
                    {
                        registry.Servers[1].RestrictHostsBehavior = RoboFTPServer.RestrictBehaviors.RestrictNone;
                        registry.Servers[2].RestrictHostsBehavior = RoboFTPServer.RestrictBehaviors.RestrictNone;
                    }
                    else
                    {
                        int hostRestrictionsAllow = regsettings.IniReadInt("Access filtering", "HostRestrictionsAllow", 0);
                        if (hostRestrictionsAllow == 0)
                        {
                            registry.Servers[1].RestrictHostsBehavior = RoboFTPServer.RestrictBehaviors.RestrictExcept;
                            registry.Servers[2].RestrictHostsBehavior = RoboFTPServer.RestrictBehaviors.RestrictExcept;
                        }
                        else
                        {
                            registry.Servers[1].RestrictHostsBehavior = RoboFTPServer.RestrictBehaviors.RestrictOnly;
                            registry.Servers[2].RestrictHostsBehavior = RoboFTPServer.RestrictBehaviors.RestrictOnly;
                        }
                    }

                    worker.ReportProgress(1000, "Importing logging settings.");
                    int logEvents = regsettings.IniReadInt("Logging", "LogEvents", 0);
                    registry.Servers[1].LogFilePath = regsettings.IniReadValue("Logging", "FTPLogFilePath", "");
                    registry.Servers[2].LogFilePath = regsettings.IniReadValue("Logging", "SFTPLogFilePath", "");
                    int logResolveIP = regsettings.IniReadInt("Logging", "LogResolveIP", 0);
                    // Inverts the single-file flag: LogOneFile 1 gives RotatedLogFiles 0, and
                    // LogOneFile 0 gives 1.
                    int logRotate = 1 - regsettings.IniReadInt("Logging", "LogOneFile", 0);
                    int extendedLog = regsettings.IniReadInt("Logging", "ExtendedLog", 0);
                    int logMaxFileSize = regsettings.IniReadInt("Logging", "LogMaxFileSize", 100);

                    //can't really do much valid here
                    int remoteServerMode = regsettings.IniReadInt("Remote server commands", "RemoteServerMode", 0);
                    string allUsersRSservers = regsettings.IniReadValue("Remote server commands", "AllUsersRSServerMode", "");

                    // Exceptions may occur here and the certificate is only found when an absolute path was used.
                    try
                    {
                        registry.Servers[1].CertPath = regsettings.IniReadValue("Certificate information", "CertPath", "");
                    }
                    catch (Exception ex)
                    {
                        logger.Warn("Error importing old settings file. Unable to load SSL certificate", ex);
                    }

                    worker.ReportProgress(1000, "Importing event details.");
                    int serverScriptMode = regsettings.IniReadInt("Server Event Scripts", "ServerScriptsMode", 0);
                    string script_userLogon = regsettings.IniReadValue("Server Event Scripts", "Script_UserLogon", "");
                    string script_userLogoff = regsettings.IniReadValue("Server Event Scripts", "Script_UserLogoff", "");
                    string script_userCD = regsettings.IniReadValue("Server Event Scripts", "Script_UserCD", "");
                    string script_userUpload = regsettings.IniReadValue("Server Event Scripts", "Script_UserUpload", "");
                    string script_userDLAddress = regsettings.IniReadValue("Server Event Scripts", "Script_UserDownloadAddress", "");
                    string script_serverStart = regsettings.IniReadValue("Server Event Scripts", "Script_ServerStart", "");
                    // Copies the shared logging options and server-level event scripts to both
                    // entries, index 1 and index 2.
                    for (int i = 1; i < 3; i++)
                    {
                        registry.Servers[i].LogEvents = System.Convert.ToBoolean(logEvents);
                        registry.Servers[i].LogResolveIP = System.Convert.ToBoolean(logResolveIP);
                        registry.Servers[i].RotatedLogFiles = logRotate;
                        registry.Servers[i].ExtendedLogging = System.Convert.ToBoolean(extendedLog);
                        registry.Servers[i].LogFileMaxSize = logMaxFileSize;

                        registry.Servers[i].ServerEventScriptMode = (RoboFTPServer.ServerEvtScriptModes)serverScriptMode;
                        registry.Servers[i][RoboFTPServer.ServerEvents.LogonEvent] = script_userLogon;
                        registry.Servers[i][RoboFTPServer.ServerEvents.LogoffEvent] = script_userLogoff;
                        registry.Servers[i][RoboFTPServer.ServerEvents.ChgDirEvent] = script_userCD;
                        registry.Servers[i][RoboFTPServer.ServerEvents.UploadCompleteEvent] = script_userUpload;
                        registry.Servers[i][RoboFTPServer.ServerEvents.DownloadCompleteEvent] = script_userDLAddress;
                        registry.Servers[i][RoboFTPServer.ServerEvents.ServerStartEvent] = script_serverStart;
                    }

                    worker.ReportProgress(1000, "Importing Users.");
                    // Users come from sections "User0" to "User{UserCount-1}". A user with both
                    // flags set becomes two separate user records, one under each server, each
                    // with its own password hash, auth mode, domain and home.
                    int userCount = regsettings.IniReadInt("Users", "UserCount", 0);
                    //Read all of the users residing in the registry settings.

                    for (int loop = 0; loop < userCount; loop++)
                    {
                        string sectionName = "User" + loop;
                        string userLogin = regsettings.IniReadValue(sectionName, "Login", "");
                        string userFTPPassword = regsettings.IniReadValue(sectionName, "FTPPassword", "");
                        int userFTPAuth = regsettings.IniReadInt(sectionName, "FTPAuth", 0);
                        string userFTPDomain = regsettings.IniReadValue(sectionName, "FTPDomain", "");
                        string userFTPHome = regsettings.IniReadValue(sectionName, "FTPHomeDir", "");
                        string userSFTPPassword = regsettings.IniReadValue(sectionName, "SFTPPassword", "");
                        int userSFTPAuth = regsettings.IniReadInt(sectionName, "SFTPAuth", 0);
                        string userSFTPDomain = regsettings.IniReadValue(sectionName, "SFTPDomain", "");
                        string userSFTPRoot = regsettings.IniReadValue(sectionName, "SFTPHomeDir", "");

                        int userMaxTransfer = regsettings.IniReadInt(sectionName, "MaxTransfer", 0);
                        int userFTP = regsettings.IniReadInt(sectionName, "FTP", 0);
                        int userSFTP = regsettings.IniReadInt(sectionName, "SFTP", 0);
                        int userSSAllowed = regsettings.IniReadInt(sectionName, "SSAllowed", 0);

                        // These reuse the server-level script variables, which were already copied
                        // to the servers above, and now hold the user's own scripts.
                        script_userLogon = regsettings.IniReadValue(sectionName, "Script_UserLogon", "");
                        script_userLogoff = regsettings.IniReadValue(sectionName, "Script_UserLogoff", "");
                        script_userCD = regsettings.IniReadValue(sectionName, "Script_UserCD", "");
                        script_userUpload = regsettings.IniReadValue(sectionName, "Script_UserUpload", "");
                        script_userDLAddress = regsettings.IniReadValue(sectionName, "Script_UserDownloadAddress", "");

                        // Virtual folders for user N are read from sections "UserN Virtual
                        // Folder0", "UserN Virtual Folder1" and so on, up to the count in "UserN
                        // Virtual Folders".
                        int vFoldersCount = regsettings.IniReadInt(sectionName + " Virtual Folders", "Count", 0);
                        if (userFTP != 0)
                        {
                            RoboFTPServer.RSUserConfig registryUser = new RoboFTPServer.RSUserConfig();
                            registryUser.Name = userLogin;
                            registryUser.PasswordHash = userFTPPassword;
                            registryUser.Auth = (RoboFTPServer.UserAuth)userFTPAuth;
                            registryUser.Domain = userFTPDomain;
                            registryUser.Home = userFTPHome;
                            registryUser.MaxTransferRate = userMaxTransfer;
                            // Per-user event scripts are attached only when the user's SSAllowed
                            // value is nonzero.
                            if (userSSAllowed != 0)
                            {
                                registryUser[RoboFTPServer.ServerEvents.LogonEvent] = script_userLogon;
                                registryUser[RoboFTPServer.ServerEvents.LogoffEvent] = script_userLogoff;
                                registryUser[RoboFTPServer.ServerEvents.ChgDirEvent] = script_userCD;
                                registryUser[RoboFTPServer.ServerEvents.UploadCompleteEvent] = script_userUpload;
                                registryUser[RoboFTPServer.ServerEvents.DownloadCompleteEvent] = script_userDLAddress;
                            }
                            registry.Servers[1].Users.Add(registryUser);
                            // Saved right after the user is added, and again after each virtual
                            // folder is added below.
                            registry.Servers[1].SaveConfig();

                            for (int vFolderLoop = 0; vFolderLoop < vFoldersCount; vFolderLoop++)
                            {
                                string vFolderName = regsettings.IniReadValue(sectionName + " Virtual Folder" + vFolderLoop, "Name", "");
                                string vFolderRelativeLocation = regsettings.IniReadValue(sectionName + " Virtual Folder" + vFolderLoop, "Relative", "");
                                string vFolderResolvedLocation = regsettings.IniReadValue(sectionName + " Virtual Folder" + vFolderLoop, "Resolved", "");

                                // A folder with an empty name is not imported; it is logged with
                                // the user and its locations instead.
                                if (vFolderName.Length > 0)
                                {
                                    RoboFTPServer.RSVirtualFolder registryVFolder = new RoboFTPServer.RSVirtualFolder();
                                    // Doubled backslashes in the stored values are collapsed, so
                                    // "C:\\data" becomes "C:\data".
                                    registryVFolder.Name = vFolderName.Replace(@"\\", @"\");
                                    registryVFolder.Relative = vFolderRelativeLocation.Replace(@"\\", @"\");
                                    registryVFolder.Resolved = vFolderResolvedLocation.Replace(@"\\", @"\");
                                    registryUser.VirtualFolders.Add(registryVFolder);
                                    registry.Servers[1].SaveConfig();
                                }
                                else
                                {
                                    logger.WarnFormat("Migrating: Unable to import unnamed virtualfolder this is no longer supported. ({0}: {1}, {2})", userLogin, vFolderRelativeLocation, vFolderResolvedLocation);
                                }
                            }                            
                        }

                        if (userSFTP != 0)
                        {
                            RoboFTPServer.RSUserConfig registryUser = new RoboFTPServer.RSUserConfig();
                            registryUser.Name = userLogin;
                            registryUser.PasswordHash = userSFTPPassword;
                            registryUser.Auth = (RoboFTPServer.UserAuth)userSFTPAuth;
                            registryUser.Domain = userSFTPDomain;
                            registryUser.Home = userSFTPRoot;
                            registryUser.MaxTransferRate = userMaxTransfer;
                            if (userSSAllowed != 0)
                            {
                                registryUser[RoboFTPServer.ServerEvents.LogonEvent] = script_userLogon;
                                registryUser[RoboFTPServer.ServerEvents.LogoffEvent] = script_userLogoff;
                                registryUser[RoboFTPServer.ServerEvents.ChgDirEvent] = script_userCD;
                                registryUser[RoboFTPServer.ServerEvents.UploadCompleteEvent] = script_userUpload;
                                registryUser[RoboFTPServer.ServerEvents.DownloadCompleteEvent] = script_userDLAddress;
                            }
                            registry.Servers[2].Users.Add(registryUser);
                            registry.Servers[2].SaveConfig();

                            for (int vFolderLoop = 0; vFolderLoop < vFoldersCount; vFolderLoop++)
                            {
                                string vFolderName = regsettings.IniReadValue(sectionName + " Virtual Folder" + vFolderLoop, "Name", "");
                                string vFolderRelativeLocation = regsettings.IniReadValue(sectionName + " Virtual Folder" + vFolderLoop, "Relative", "");
                                string vFolderResolvedLocation = regsettings.IniReadValue(sectionName + " Virtual Folder" + vFolderLoop, "Resolved", "");

                                if (vFolderName.Length > 0)
                                {
                                    RoboFTPServer.RSVirtualFolder registryVFolder = new RoboFTPServer.RSVirtualFolder();
                                    registryVFolder.Name = vFolderName.Replace(@"\\", @"\");
                                    registryVFolder.Relative = vFolderRelativeLocation.Replace(@"\\", @"\");
                                    registryVFolder.Resolved = vFolderResolvedLocation.Replace(@"\\", @"\");
                                    registryUser.VirtualFolders.Add(registryVFolder);
                                    registry.Servers[2].SaveConfig();
                                }
                                else
                                {
                                    logger.WarnFormat("Migrating: Unable to import unnamed virtualfolder this is no longer supported. ({0}: {1}, {2})", userLogin, vFolderRelativeLocation, vFolderResolvedLocation);
                                }
                            }    

                            // Each public key entry names a file whose whole text is added to the
                            // SFTP user. A file that cannot be read is logged and kept as the
                            // pending exception, and the import goes on.
                            int publicKeyCount = regsettings.IniReadInt(sectionName + " Public Keys", "Count", 0);
                            for (int publicKeyloop = 0; publicKeyloop < publicKeyCount; publicKeyloop++)
                            {
                                string keyLocation = regsettings.IniReadValue(sectionName + " Public Keys", "PublicKey" + publicKeyloop, "");
                                try
                                {
                                    FileStream fileStream = new FileStream(keyLocation, FileMode.Open, FileAccess.Read);
                                    StreamReader streamReader = new StreamReader(fileStream);
                                    registryUser.PublicKeys.Add(streamReader.ReadToEnd());
                                }
                                catch (Exception exLocal)
                                {
                                    exceptionForLater = exLocal;
                                    logger.WarnFormat("Error loading public key {0}", exLocal, keyLocation);
                                }
                            }
                        }
                    }
                    worker.ReportProgress(1000, "Saving imported configuration.");
                    registry.SaveConfig();
                }
                else
                {
                    try
                    {
                        // Creates an RSA host key only when none is configured. An existing key
                        // file at the default path is reused rather than overwritten.
                        if (registry.Servers[2].RSAKeyPath.Length == 0)
                        {
                            worker.ReportProgress(1000, "Creating default RSA server key.");
                            string sFullKeyPath = Registry.GetSystemFilePath("Server Keys", "Robo-FTP Server.rsa");
                            if (!File.Exists(sFullKeyPath))
                            {
                                TElSSHKey tElSSHKey = new TElSSHKey();
                                tElSSHKey.Generate(0, 2048);
                                tElSSHKey.SavePrivateKey(sFullKeyPath, "");
                            }
                            registry.Servers[2].RSAKeyPath = sFullKeyPath;
                        }
                        // Unlike the RSA step, this one generates and saves a new key whenever no
                        // ECDSA path is configured, without checking for an existing file. The
                        // SFTP server is then marked to run.
                        if (registry.Servers[2].ECDSAKeyPath.Length == 0)
                        {
                            worker.ReportProgress(1000, "Creating default ECDSA server key.");
                            string sFullKeyPath = Registry.GetSystemFilePath("Server Keys", "Robo-FTP Server.ecdsa");
                            TElSSHKey tElSSHKey = new TElSSHKey();
                            tElSSHKey.Generate(2, 380);
                            tElSSHKey.SavePrivateKey(sFullKeyPath, "");
                            registry.Servers[2].ECDSAKeyPath = sFullKeyPath;
                        }
                        registry.Servers[2].RunServer = true;
                        registry.Servers[2].SaveConfig();
                    }
                    catch (Exception ex)
                    {
                        //fail silently, move on and let the user know in a bit
                        exceptionForLater = ex;
                        logger.Warn("Problem creating default SSH keys.", ex);
                    }

                    try
                    {
                        worker.ReportProgress(1000, "Creating default SSL certificate.");
                        // When no certificate is configured, a self-signed one is created, with
                        // the issuer set to the subject. It is valid from now for one year and
                        // uses the current region's country code. An existing file at the default
                        // path is reused. The FTP server is then marked to run.
                        if (registry.Servers[1].CertPath.Length == 0)
                        {
                            string sCertFilename = "Robo-FTP Server.pfx";
                            string sFullCertPath = Registry.GetStoreFilePath("SSL Certificates", sCertFilename);
                            if (!File.Exists(sFullCertPath))
                            {
                                TElX509CertificateEx tElX509CertificateEx = new TElX509CertificateEx(new SBUtils.TSBComponentBase());
                                TName tName;
                                tName.CommonName = "Robo-FTP Server";
                                tName.Country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                                tName.EMailAddress = "default";
                                tName.Locality = "default";
                                tName.Organization = "default";
                                tName.OrganizationUnit = "default";
                                tName.StateOrProvince = "default";
                                tElX509CertificateEx.SetSubject(tName);
                                DateTime d = DateTime.Now;
                                tElX509CertificateEx.ValidFrom = d;
                                d = d.AddYears(1);
                                tElX509CertificateEx.ValidTo = d;
                                tElX509CertificateEx.SetIssuer(tName);
                                tElX509CertificateEx.Generate(SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(0), SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(8), 2048);
                                FileStream fileStream = new FileStream(sFullCertPath, FileMode.Create);
                                tElX509CertificateEx.SaveToStreamPFX(fileStream, "");
                                fileStream.Close();
                            }

                            registry.Servers[1].CertPath = sFullCertPath;
                            registry.Servers[1].RunServer = true;
                            registry.Servers[1].SaveConfig();
                        }
                    }
                    catch (Exception ex)
                    {
                        //fail silently, move on and let the user know in a bit
                        exceptionForLater = ex;
                        logger.Warn("Problem creating default SSL certificate.", ex);
                    }

                    try
                    {
                        worker.ReportProgress(1000, "Checking available ports.");
                        // Both servers listen on every address. Each default port is taken only
                        // when PortInUse returns 0, and a busy or unknown port (any nonzero
                        // result, including -1) is set to 0 and so disabled. For example, if port
                        // 21 is already held by another process, FTPPort becomes 0 while 990 may
                        // still be used for implicit TLS.
                        registry.Servers[1].BindAddress = ProcessUtils.AnyAddress;
                        registry.Servers[2].BindAddress = ProcessUtils.AnyAddress;

                        if (PortInUse(ProcessUtils.AnyAddress, 21) != 0)
                        {
                            registry.Servers[1].FTPPort = 0;
                        }
                        else
                        {
                            registry.Servers[1].FTPPort = 21;
                        }
                        if (PortInUse(ProcessUtils.AnyAddress, 22) != 0)
                        {
                            registry.Servers[2].SSHPort = 0;
                        }
                        else
                        {
                            registry.Servers[2].SSHPort = 22;
                        }
                        registry.Servers[2].HTTPPort = 0;
                        registry.Servers[2].HTTPSPort = 0;
                        registry.Servers[2].FTPPort = 0;
                        registry.Servers[2].ImplicitPort = 0;

                        if (PortInUse(ProcessUtils.AnyAddress, 990) != 0)
                        {
                            registry.Servers[1].ImplicitPort = 0;
                        }
                        else
                        {
                            registry.Servers[1].ImplicitPort = 990;
                        }
                        registry.Servers[1].HTTPPort = 0;
                        registry.Servers[1].HTTPSPort = 0;

                        registry.SaveConfig();

                    }
                    catch (Exception ex)
                    {
                        exceptionForLater = ex;
                        logger.Warn("Problem checking available ports.", ex);
                    }
                }

                // SFTP starts before FTP, and each sets the first page to show. When both run, the
                // FTP page wins.
                worker.ReportProgress(1000, "Starting SFTP server.");
                try
                {
                    if (registry.Servers[2].RunServer)
                    {
                        sFirstNodeToShow = "NodeSFTPServer";
                        registry.Servers[2].StartServer();
                    }
                }
                catch (Exception ex)
                {
                    exceptionForLater = ex;
                    logger.Warn("Error starting SFTP server", ex);
                }

                worker.ReportProgress(1000, "Starting FTP server.");
                try
                {
                    if (registry.Servers[1].RunServer)
                    {
                        sFirstNodeToShow = "NodeFTPServer";
                        registry.Servers[1].StartServer();
                    }
                }
                catch (Exception ex)
                {
                    exceptionForLater = ex;
                    logger.Warn("Error starting FTP server", ex);
                }
            }
            else
            {
                // True when ImportOffered has not been recorded yet, so the import of earlier
                // versions runs only once per configuration.
                bool bImportOffered = !Registry.Read("ImportOffered", false);
                string versionImportStr = Registry.Read("UpgradeFrom", "v*");

                if (bImportOffered)
                {
                    string[] revisions = Registry.InitVersions(ConfigScope.Self);
                    if (revisions.Length > 0)
                    {
                        FenvaRen.ImportSettingsResults hOld;
                        hOld = new FenvaRen.ImportSettingsResults();
                        // UpgradeFrom picks which saved revisions to import by name prefix: "v33",
                        // "v320" and "v326" each select one version family, and any other value,
                        // including the default "v*", imports every revision whose name starts
                        // with the product prefix. All matches are imported in the order
                        // InitVersions returns them.
                        if (versionImportStr == "v33")
                        {
                            for (int i = 0; i < revisions.Length; i++)
                            {
                                if (revisions[i].StartsWith("Robo-FTP Server 3.3"))
                                {
                                    worker.ReportProgress(1000, "Importing settings from " + revisions[i]);
                                    Registry.ImportVersion(revisions[i], out hOld);
                                }
                            }
                        }
                        else if (versionImportStr == "v320")
                        {
                            for (int i = 0; i < revisions.Length; i++)
                            {
                                if (revisions[i].StartsWith("Robo-FTP Server 3.2.5"))
                                {
                                    worker.ReportProgress(1000, "Importing settings from " + revisions[i]);
                                    Registry.ImportVersion(revisions[i], out hOld);
                                }
                            }
                        }
                        else if (versionImportStr == "v326")
                        {
                            for (int i = 0; i < revisions.Length; i++)
                            {
                                if (revisions[i].StartsWith("Robo-FTP Server 3.2.6"))
                                {
                                    worker.ReportProgress(1000, "Importing settings from " + revisions[i]);
                                    Registry.ImportVersion(revisions[i], out hOld);
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < revisions.Length; i++)
                            {
                                if (revisions[i] != null && revisions[i].StartsWith("Robo-FTP Server"))
                                {
                                    worker.ReportProgress(1000, "Importing settings from " + revisions[i]);
                                    Registry.ImportVersion(revisions[i], out hOld);
                                }
                            }
                        }
                    }
                    // Recorded even when no revisions were found, so the import is not offered
                    // again.
                    Registry.Write("ImportOffered", true);
                }

                worker.ReportProgress(1000, "Normal load.");
                // On a normal load the servers are not started here. Only the tray icon and the
                // first page are set, and only when LicenseUtils.IsLicensed(1) holds.
                IsServerActive = false;
                if (LicenseUtils.IsLicensed(1))
                {
                    if (registry.Servers[2].RunServer)
                    {
                        sFirstNodeToShow = "NodeSFTPServer";
                        IsServerActive = true;
                    }
                    if (registry.Servers[1].RunServer)
                    {
                        sFirstNodeToShow = "NodeFTPServer";
                        IsServerActive = true;
                    }
                }
            }

            // Rethrows the last failure recorded by a step above, after all steps have run, so the
            // dialog's caller can report it.
            if (exceptionForLater != null)
            {
                throw exceptionForLater;
            }
        }

        /// <summary>
        /// F5 reloads the settings of the selected page. Nodes without a case, such as License, are
        /// left as they are.
        /// </summary>
        private void treeViewMainForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                switch (treeViewMainForm.SelectedNode.Name)
                {
                    case "NodeFTPServer":
                        controlFTPServer.LoadGeneralSettings();
                        controlFTPServer.LoadSSLSettings();
                        break;
                    case "NodeSFTPServer":
                        controlSFTPServer.LoadGeneralSettings();
                        controlSFTPServer.LoadSSHSettings();
                        break;
                    case "NodeUsers":
                        controlUsers.LoadUserSettings();
                        break;
                    case "NodeVirtualFolders":
                        controlVirtualFolders.LoadSettings();
                        break;
                    case "NodeServerAccess":
                        controlServerAccess.LoadSettings();
                        break;
                    case "NodeInformation":
                        controlInformation.LoadClientsOnlineSettings();
                        controlInformation.LoadLoggingSettings();
                        break;
                    case "NodeAutomation":
                        controlAutomation.LoadEventScriptConfig();
                        break;
                    case "NodeAdministration":
                        controlAdministration.LoadServiceSettings();
                        controlAdministration.LoadConfigSyncSettings();
                        break;
                }
            }
        }

        /// <summary>
        /// Asks whether pending changes should be pushed to config sync slaves. Program.SaveNeeded
        /// is cleared whatever the answer, so the prompt appears once for each set of pending
        /// changes.
        /// </summary>
        private void OfferSync()
        {
            if (Program.SaveNeeded)
            {
                if (MessageBoxEx.Show(this, "Changes need to be synced to configurations slaves. Would you like to do it now?", "Robo-FTP Server 3.5", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.Yes)
                {
                    Administration.PushChanges();
                }
                Program.SaveNeeded = false;
            }
        }
    }
}
