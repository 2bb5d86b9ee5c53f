using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Common.Logging;
using FenvaRen.Properties;

namespace FenvaRen
{
    /// <summary>
    /// PipeProcess is an abstract class that handles the complexity of reading a named pipe.
    /// It allows the creation of a named pipe client and takes care of the buffering and error handling for that client. 
    /// It is an abstract class because it does not process the data being read, allowing derived classes to do that.
    /// It is, however, capable of detecting the line by line protocol used to report status of running processes and informing interested clients.
    /// As part of this line reporting ability, it is able to parse those lines out of the data being read.
    /// </summary>
    public abstract partial class PipeProcess : IDisposable {
	    protected string name;
	    protected Stream pipe;
	    protected Exception m_Failure = null;
	    private LogView m_LogView = null;
        // protocol parsing
	    byte[] buffer;
	    int offset;
        static readonly sbyte[] dbj8 = new sbyte[] {7, -1, -1, -1
				, -1, 5, -1, -1
				, -1, 4, -1, -1
				, -1, -1, -1, -1
				, -1, -1, -1, -1
				, -1, -1, -1, -1
				, 6, -1, -1, -1
				, -1, -1, -1, -1
				, -1, -1, -1, -1
				, -1, -1, -1, -1
				, -1, -1, -1, -1
				, -1, -1, -1, -1
				, -1, -1, -1, 3
				, -1, -1, -1, -1
				, -1, 1, -1, 2
				, 0, -1, -1	};
        protected bool m_bRun;	    
        protected System.Threading.Timer m_tNato;
	    protected int m_nNato;

        protected Common.Logging.ILog logger = LogManager.GetLogger<PipeProcess>();

        /// <summary>
        /// Creates a PipeProcess
        /// </summary>
        /// <param name="tname"></param>
        public PipeProcess(string tname) {
		    name = tname;
		    pipe = null;
            m_LogView = null;
	    }

        public void ViewLog(IWin32Window owner) {
            LogView logView = new LogView(name);
            logView.Show(owner);
            m_LogView = logView;
        }

        /// <summary>
        /// Implements IDispose by freeing up underlying External resources.
        /// </summary>
        public void Dispose() {
		    // Clearing m_bRun ends the read loop and any connect retries.
		    m_bRun = false;
		    if (m_tNato != null) {
			    m_tNato.Change(Timeout.Infinite, Timeout.Infinite);
		    }
            if (m_LogView != null) {
                m_LogView.Dispose();
                m_LogView = null;
            }
		    if (pipe != null) {
			    // The field is cleared before disposing. As a result, PipeExceptionHandler, which
			    // runs when the pending read fails, sees null and reports nothing.
			    Stream tp = pipe; pipe = null;
			    tp.Dispose();
		    }
	    }

        /// <summary>
        /// Tries to connect the pipe specified in name (the name parameter passed into the constructor).
        /// </summary>
        /// <param name="nTimeout">Indicates the maximum number of seconds to wait for an Open state to exist</param>
        /// <returns>true if connected, false if not.</returns>
        public bool ConnectPipe(int nTimeout) {
		    Stream tp;
		    // Any earlier pipe is closed before reconnecting. The field is cleared first, so
		    // handlers that check pipe see null.
		    if (pipe != null) {
			    tp = pipe; pipe = null;
			    tp.Dispose();
		    }
		    m_bRun = true;
            m_Failure = null;
            DateTime dtTimestamp = DateTime.Now;
            // A negative timeout waits forever, zero gives one attempt, and a positive value
            // retries for that many seconds.
            if (nTimeout < 0)
                dtTimestamp = DateTime.MaxValue;
            else if (nTimeout > 0)
                dtTimestamp = dtTimestamp.AddSeconds(nTimeout);
            try {
                string pipename = @"\\.\pipe\Robo-FTP" + name;
                SafeFileHandle pipehandle = null;
                // Retries while the pipe does not exist yet, so the service can still be starting.
                // Clearing m_bRun, for example through Dispose, stops the retries at the next
                // failure.
                do {
                    pipehandle = Win32.CreateFile(pipename, Win32.GENERIC_READ, FileShare.ReadWrite,
                                    IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);
                    if (pipehandle.IsInvalid) {
                        switch (Marshal.GetLastWin32Error()) {
                            case Win32.ERROR_FILE_NOT_FOUND:
                                if (m_bRun && dtTimestamp > DateTime.Now) {
                                    Thread.Yield();
                                } else {
                                    throw new FileNotFoundException("File " + pipename + " not found");
                                }
                                break;
                            case Win32.ERROR_PATH_NOT_FOUND:
                                if (m_bRun && dtTimestamp > DateTime.Now) {
                                    Thread.Yield();
                                } else {
                                    throw new FileNotFoundException("Path " + pipename + " not found");
                                }
                                break;
                            case Win32.ERROR_PIPE_BUSY:
                                // A busy pipe means it exists but every instance is taken.
                                // WaitNamedPipe blocks until one frees up or the timeout expires,
                                // then the open is tried again.
                                if (!m_bRun || !Win32.WaitNamedPipe(pipename, (uint)(nTimeout * 1000))) {
                                    throw new System.TimeoutException("Timeout waiting on " + pipename);
                                }
                                break;
                            default:
                                throw new Win32Exception();
                        }
                    }
                } while (pipehandle.IsInvalid);
                
                UpdateStatus("Task Running", "good");
                
                pipe = new FileStream(pipehandle, FileAccess.Read);
                
                return true;
            } catch (FileNotFoundException ex) {
			    m_Failure = ex;
		    } catch (Exception ex) {
                UpdateStatus(ex.Message, "bad");
			    m_Failure = ex;
		    }
            // Because m_bRun is cleared, read callbacks and the reconnect logic treat this handler
            // as stopped.
            m_bRun = false;
            return false;
	    }
	    
        /// <summary>
        /// Abstract method to provide a way to show status of the pipe this PipeProcess is reading.
        /// </summary>
        /// <param name="message">For display about the overall status</param>
        /// <param name="status">status keyword used to choose the status display</param>
	    protected abstract void UpdateStatus(string message, string status);
	    
        /// <summary>
        /// Parses a line of text being read by the pipe for reporting of its status.
        /// Supports a simple line by line logging protocol, looking for very specific keywords.
        /// The protocol is "DASHBOARDMSGOUTPUT Message /status=Status|" and enables external processes to report their status back to us.
        /// </summary>
        /// <param name="pipe_in"></param>
        protected void MessageHandler(string pipe_in) {
		    int nCursor = 0, nCursor1 = 0;
            String message = "", tmsg, msg, status = "";
            const string match = "DASHBOARDMSGOUTPUT ";
            const string separator = "/status=";
            int slen = separator.Length, mlen = match.Length;

            const char EOSep = '|';
            
            // Only lines containing the marker change the status. Every line is still echoed to an
            // open log view.
            if (pipe_in != null && pipe_in.Length > 0) {
                // PrintLine returning false means the view can no longer take lines, so it is
                // dropped and never written to again.
                if (m_LogView != null && !m_LogView.PrintLine(pipe_in)) {
                    m_LogView = null;
                }
                message = pipe_in.TrimStart(' ');
			    nCursor = message.IndexOf(match);
			    if (nCursor > -1) {
				    // Example: "DASHBOARDMSGOUTPUT Copying files /status=good|" gives the message
				    // "Copying files" and the status "good". Without "/status=" the status stays
				    // empty, and the icon is left unchanged.
				    tmsg = message.Substring(nCursor + mlen);
				    nCursor1 = tmsg.LastIndexOf(EOSep);
				    if (nCursor1 > -1) {
					    tmsg = tmsg.Remove(nCursor1);
				    }
				    nCursor = tmsg.IndexOf(separator);
				    if (nCursor > -1) {
					    msg = tmsg.Remove(nCursor).Trim();
					    status = tmsg.Substring(nCursor + slen);
				    } else {
					    msg = tmsg.Trim();
				    }
                    UpdateStatus(msg, status);
			    }
		    }
	    }
	    
        /// <summary>
        /// Hand optimized assist method to search a byte array for a specific byte.
        /// </summary>
        /// <param name="byteToFind">Byte to search for</param>
        /// <param name="byteArray">buffer to search in</param>
        /// <param name="offset">offset within buffer to search at</param>
        /// <param name="count">number of bytes to search</param>
        /// <returns></returns>
	    public static unsafe int GetFirstOccurance(byte byteToFind, byte[] byteArray, int offset, int count) {
		    // The array is pinned so the pointer search cannot be disturbed by the garbage
		    // collector moving it.
		    fixed (byte* startPtr = byteArray) {
			    return IndexOfByte(startPtr, byteToFind, offset, count);
		    }
	    }
	    
	    /// <summary>
	    /// Splits the bytes read so far into newline-terminated lines and passes each to
	    /// MessageHandler. Any trailing partial line is kept at the start of the buffer, and the
	    /// next read appends to it. Example: count 100 with the last newline at index 89 leaves
	    /// offset 10, so bytes 90..99 move to 0..9 and the next read fills from index 9 onward.
	    /// </summary>
	    private void ProcessBuffer(byte[] buffer, int count) {
		    string status = Encoding.UTF8.GetString(buffer, 0, count);
		    int nCursor = offset;
		    int nCursor1 = 0, nCursor2 = 0;
		    // Any data arriving pushes the inactivity timer back a full m_nNato milliseconds, so a
		    // restart only happens after that long without output.
		    if (m_tNato != null) {
			    m_tNato.Change(m_nNato, Timeout.Infinite);
		    }
		    // The search starts at the old offset because the carried-over bytes before it were
		    // already searched and hold no newline. Lines are still cut from nCursor1, which
		    // starts at 0, so a carried-over fragment is joined with its rest.
		    while ((nCursor2 = GetFirstOccurance(10, buffer, nCursor, count - nCursor)) >= 0) {
			    MessageHandler(Encoding.UTF8.GetString(buffer, nCursor1, nCursor2 - nCursor1));
			    nCursor = nCursor1 = nCursor2 + 1;
		    }
		    // The unterminated tail is moved to the front. If the buffer fills with no newline at
		    // all, offset reaches buffer.Length and the next read is asked for zero bytes.
		    offset = (count - nCursor);
		    for (int i = 0; i < offset; ++i) {
			    buffer[i] = buffer[i + nCursor];
		    }		
		    // Dispose and a failed ConnectPipe clear m_bRun, which ends the chain of reads.
		    if (m_bRun) { 
			    status = Encoding.UTF8.GetString(buffer, 0, offset);
			    pipe.BeginRead(buffer, offset, buffer.Length - offset, 
				    delegate(IAsyncResult asyncResult) {
					    try {
						    // The new byte count is added to the bytes carried over, so count
						    // always measures from buffer index 0.
						    count = offset + pipe.EndRead(asyncResult);
						    // A zero-byte read means the writer closed its end of the pipe.
						    if (count == 0) {
							    PipeExceptionHandler(null);
						    } else { 
							    ProcessBuffer(buffer, count);
						    }
                        } catch (System.Exception ex) {
                            PipeExceptionHandler(ex);
					    }
				    }, this);
		    }	
	    }

        /// <summary>
        /// Starts a threaded read operation to read the pipe into a buffer of bytes, and subsequently assemble those bytes into lines
        /// of text that can be tested to parse the line by line protocol.
        /// </summary>
	    public void BeginRead() {
		    // Reading always restarts with a fresh buffer and no carried-over bytes.
		    buffer = new byte[2048];
		    offset = 0;
		    pipe.BeginRead(buffer, 0, buffer.Length, 
			    delegate(IAsyncResult asyncResult) {
				    try {
					    int count = pipe.EndRead(asyncResult);
					    if (count == 0) {
						    PipeExceptionHandler(null);
					    } else { 
						    ProcessBuffer(buffer, count);
					    }
				    } catch (System.Exception ex) {
					   PipeExceptionHandler(ex);
				    }
			    }, 
                this);
	    }
        
        /// <summary>
        /// Asynchronous exception handler for processing the pipe read
        /// </summary>
        /// <param name="ex"></param>
	    protected virtual void PipeExceptionHandler(System.Exception ex) {
		    if (pipe != null) {
                logger.Info("Done reading pipe output", ex);
                UpdateStatus("Service Stopped", "");
		    }
	    }    
    }

    
    /// <summary>
    /// ServiceHandler class is derived from PipeProcess, and handles the handling of a service process in 
    /// terms of reading the pipe and reporting the status back to the dashboard.
    /// </summary>	
    public class ServiceHandler : PipeProcess {
        private static System.Drawing.Icon Defaulticon = new System.Drawing.Icon(Resources.iconAcceptable, 16, 16);
        private static System.Drawing.Icon Badicon = new System.Drawing.Icon(Resources.iconBad, 16, 16);
        private static System.Drawing.Icon Acceptableicon = new System.Drawing.Icon(Resources.iconAcceptableAlt, 16, 16);
        private static System.Drawing.Icon Goodicon = new System.Drawing.Icon(Resources.iconGood, 16, 16);
	    private delegate void RemoveRowDelegate(DataGridViewRow row);
	    protected DataGridViewRow m_ServiceRow;
	    private IConfigManager m_Registry;

        /// <summary>
        /// Constructs a ServiceHandler
        /// </summary>
        /// <param name="registry">provides current configuration information to use for creating a ServiceHandler.</param>
        /// <param name="row">Grid view row that will represent this service in the Dashboard UI.</param>
	    public ServiceHandler(IConfigManager registry, DataGridViewRow row) : base(row.Cells[0].Value.ToString()) {
		    m_ServiceRow = row;
            row.Tag = this;
		    // Save off the servicesdefined key for this service here as long as we exist.
		    m_Registry = registry.DescendPath("ServicesDefined\\" + row.Cells[0].Value, false);
		    m_tNato = null;
        }

        /// <summary>
        /// Starts the service if it is configured to start automatically.
        /// </summary>
        public void StartServiceIfAuto() {
		    if (m_Registry == null) {
			    return;
		    }
		    if (m_Registry.Read("StartService", false)) {
			    StartService();
		    }
	    }

        /// <summary>
        /// Start the pipe.
        /// </summary>
	    private void StartRead() {
		    // NATO is stored in seconds. A value of 0 or less turns off the inactivity restart.
		    m_nNato = m_Registry.Read("NATO", 0) * 1000;
		    if (m_tNato != null) {
			    m_tNato.Dispose();
		    }
		    if (m_nNato > 0) {
			    m_tNato = new System.Threading.Timer(TimeoutHandler, null, m_nNato, Timeout.Infinite);
		    } else {
			    m_tNato = null;
		    }
		    BeginRead();
	    }

        /// <summary>
        /// starts up a read thread to connect to the pipe and start reading the pipe once connected.
        /// (used to wait around for the service upon startup)
        /// </summary>
        /// <param name="waitforseconds"></param>
	    public void StartThread(int waitforseconds) {
		    try {
			    // A connect failure here is mostly reported through m_Failure and the status set
			    // inside ConnectPipe. The catch only covers exceptions that escape it.
			    if (ConnectPipe(waitforseconds)) {
				    StartRead();
			    }
		    } catch (System.Exception ex) {
			    logger.Debug("Could not connect to pipe", ex);
                UpdateStatus("Service Down", "");
		    }
	    }

        /// <summary>
        /// Starts up the service process in question
        /// </summary>
	    public void StartService() {
            var proc = new System.Diagnostics.Process();
		    proc.StartInfo.FileName = m_Registry.InstallDir + "SrvInstaller.exe";
		    proc.StartInfo.Arguments = "-dstrt " + m_ServiceRow.Cells[0].Value;
			// This must be set before Start, or Exited is never raised.
			proc.EnableRaisingEvents = true;
			// Exited runs on a thread-pool thread. Exit code 0 means the installer started the
			// service, and the pipe wait is queued separately so this handler returns at once.
			proc.Exited += delegate(object sender, EventArgs o) {
				switch (proc.ExitCode) {
				    case 0:
                        UpdateStatus("Service Starting", "none");
					    System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state) {
						    if (ConnectPipe(30)) {
							    StartRead();
						    } else {
                                UpdateStatus("Service timed out", "bad");
						    }
					    });
					    break;
				    case -1:
					    MessageBox.Show("Robo-FTP License Failure", "Dashboard");
					    break;
				    case -2:
					    MessageBox.Show("Maximum number of supported Robo-FTP services currently active", "Dashboard");
					    break;
				    case -4:
					    MessageBox.Show("Could not install service into services manager", "Dashboard");
					    break;
				    case -5:
					    MessageBox.Show("Could not alter service definition", "Dashboard");
					    break;
				    case -6:
					    MessageBox.Show("Could not read from registry", "Dashboard");
					    break;
				    case -8:
					    MessageBox.Show("Could not read script file", "Dashboard");
					    break;
				    case -9:
					    MessageBox.Show("Invalid service name", "Dashboard");
					    break;
				    case -10:
					    MessageBox.Show("Service already installed.", "Dashboard");
					    break;
				    default:
					    // A positive exit code is treated as a Win32 error code and turned into
					    // its system message.
					    if (proc.ExitCode > 0) {
						    Win32Exception ex = new Win32Exception(proc.ExitCode);
						    MessageBox.Show("Error Starting Service: " + ex.Message, "Dashboard");
					    } else {
						    MessageBox.Show("Unexpected error Starting Service: " + proc.ExitCode, "Dashboard");
					    }
					    break;
				}
			};
            proc.Start();
	    }

        /// <summary>
        /// Requests the service process to stop.
        /// </summary>
        /// <returns></returns>
	    public System.Diagnostics.Process StopService() {
		    System.Diagnostics.ProcessStartInfo procStartInfo = new System.Diagnostics.ProcessStartInfo();
		    procStartInfo.FileName = m_Registry.InstallDir + "SrvInstaller.exe";
		    procStartInfo.Arguments = "-dstop " + m_ServiceRow.Cells[0].Value;
		    return System.Diagnostics.Process.Start(procStartInfo);
	    }

        /// <summary>
        /// Prepares removal of the service from the services list.
        /// </summary>
        /// <param name="registry">Current configuration information for the SrvInstaller to know which one to delete</param>
	    public void DeleteService(IConfigManager registry) {
		    System.Diagnostics.Process proc = new System.Diagnostics.Process();
		    proc.StartInfo.FileName = Path.Combine(registry.InstallDir, "SrvInstaller.exe");
		    proc.StartInfo.Arguments = "-dstop " + m_ServiceRow.Cells[0].Value;
			// The Exited handler runs once the started process ends.
			proc.EnableRaisingEvents = true;
			proc.Exited += delegate(object sender, EventArgs o) {
                registry.DeleteKey("ServicesDefined\\" + this.m_ServiceRow.Cells[0].Value);
                this.m_ServiceRow.DataGridView.Rows.Remove(this.m_ServiceRow);
			};
			proc.Start();
	    }
	    
        /// <summary>
        /// Disconnects from the pipe and cleans up any resources used by this readpipe.
        /// </summary>
	    public void DisconnectPipe() {
		    Dispose();
	    }
	    
        /// <summary>
        /// Provides Not Activity Timeout handling. Used to request restart of the service if it goes stale for too long.
        /// </summary>
        /// <param name="state"></param>
	    public void TimeoutHandler(object state) {
		    // The timer is stopped first so it cannot fire again while the restart below blocks
		    // for up to two minutes.
		    m_tNato.Change(Timeout.Infinite, Timeout.Infinite);
            System.Threading.ThreadPool.QueueUserWorkItem(delegate(object o) {
		        // restart service
			    string servicename = m_ServiceRow.Cells[0].Value as string;
			    ServiceController sc = new ServiceController(servicename);
			    try {
				    sc.Stop();
				    // Each wait throws System.ServiceProcess.TimeoutException after one minute.
				    // The catch then logs it, and the timer stays stopped.
				    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
                    UpdateStatus("Restarting Service", "good");
				    sc.Start();
				    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));
				    // The inactivity timer is armed again before the pipe connects, so a service
				    // that stays silent after restarting is restarted again.
				    m_tNato.Change(m_nNato, Timeout.Infinite);
				    if (ConnectPipe(30)) {
					    StartRead();
				    } else {
                        UpdateStatus("Service timed out", "bad");
				    }
			    } catch (Exception ex) {
                    logger.Error("Could not restart service for nato", ex);
			    }
		    });
        }

        /// <summary>
        /// ServiceHandler handles the pipe exceptions differently from the base class because
        /// we can re-connect to the service process if it dies - because it auto-restarts when NOT requested to stop.
        /// </summary>
        /// <param name="ex"></param>
	    protected override void PipeExceptionHandler(System.Exception ex) {
		    // Dispose and a failed connect leave pipe or m_bRun unset, so a deliberate stop does
		    // not trigger a reconnect.
		    if (pipe != null && m_bRun) {

                // Reconnect the pipe, and restart reading.  (services auto restart)
                if (ConnectPipe(0)) {
                    StartRead();
                } else
                    UpdateStatus("Service Stopped", "");
            }
        }
        
        /// <summary>
        /// Implements PipeProcess abstract class's UpdateStatus by updating the Dashboard user interface.
        /// </summary>
        /// <param name="m">message string to update on from the dashboard</param>
        /// <param name="s">status string used to choose the service's status icon</param>
        protected override void UpdateStatus(string m, string s) {
            // Pipe reads, timers and process exit events all run off the UI thread. The grid is
            // therefore only changed through Invoke on the grid's thread.
            Action<string, string> updater = delegate(string message, string status) {
                try {
                    m_ServiceRow.Cells[1].Value = message;
                    // An empty status changes only the message and keeps the current icon.
                    if (status.Length > 0) {
                        if (status == "bad" || status.StartsWith("err")) {
                            m_ServiceRow.Cells[2].Value = Badicon;
                        } else if (status == "good") {
                            m_ServiceRow.Cells[2].Value = Goodicon;
                        } else if (status == "accept" || status.StartsWith("warn")) {
                            m_ServiceRow.Cells[2].Value = Acceptableicon;
                        } else {
                            m_ServiceRow.Cells[2].Value = Defaulticon;
                        }
                    }
                    m_ServiceRow.DataGridView.Update();
            	} catch {
            	}
            };
            DataGridView dgv = m_ServiceRow.DataGridView;
            // A row already removed from its grid has no DataGridView, so the update is skipped.
            if (dgv != null) {
                if (dgv.InvokeRequired)
                    dgv.Invoke(updater, m, s);
                else
                    updater(m, s);
            }
        }
    }
}
