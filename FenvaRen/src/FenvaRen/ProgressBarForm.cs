using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// Runs a piece of work on a worker thread while showing its title, a status line and a
    /// progress bar, and closes itself when the work is done. A WaitCallback gets this form as its
    /// argument, so it can read Status as input and set Status and Percent; a DoWorkEventHandler
    /// runs in a BackgroundWorker whose ReportProgress(percent, text) sets them. ShowDialog throws
    /// the exception the work ended with.
    /// </summary>
    public partial class ProgressBarForm : Form
    {
        private WaitCallback m_WaitCallback;
        private BackgroundWorker m_Worker;
        private object m_Status;
        private int m_nPercent;
        private Exception m_WorkException;

        private ProgressBarForm(string strTitle)
        {
            InitializeComponent();
            Text = strTitle;
            labelStatus.Text = "";
        }

        public ProgressBarForm(string strTitle, WaitCallback work)
            : this(strTitle)
        {
            m_WaitCallback = work;
        }

        public ProgressBarForm(string strTitle, DoWorkEventHandler work)
            : this(strTitle)
        {
            m_Worker = new BackgroundWorker();
            m_Worker.WorkerReportsProgress = true;
            m_Worker.DoWork += work;
            m_Worker.ProgressChanged += Worker_ProgressChanged;
            m_Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        /// <summary>
        /// Any object; the status line shows its text.
        /// </summary>
        public object Status
        {
            get { return m_Status; }
            set
            {
                m_Status = value;
                RunOnFormThread(() => labelStatus.Text = value == null ? "" : value.ToString());
            }
        }

        /// <summary>
        /// 0 to 100 fills the bar; any other value shows it as running without an end.
        /// </summary>
        public int Percent
        {
            get { return m_nPercent; }
            set
            {
                m_nPercent = value;
                RunOnFormThread(() =>
                {
                    if (value >= progressBar.Minimum && value <= progressBar.Maximum)
                    {
                        progressBar.Style = ProgressBarStyle.Continuous;
                        progressBar.Value = value;
                    }
                    else
                        progressBar.Style = ProgressBarStyle.Marquee;
                });
            }
        }

        public new DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        public new DialogResult ShowDialog(IWin32Window owner)
        {
            DialogResult result = base.ShowDialog(owner);
            if (m_WorkException != null)
                ExceptionDispatchInfo.Capture(m_WorkException).Throw();
            return result;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_Worker != null)
                m_Worker.RunWorkerAsync();
            else
                ThreadPool.QueueUserWorkItem(RunWork);
        }

        private void RunWork(object state)
        {
            try
            {
                m_WaitCallback(this);
            }
            catch (Exception e)
            {
                m_WorkException = e;
            }
            RunOnFormThread(WorkDone);
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
                Status = e.UserState;
            Percent = e.ProgressPercentage;
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_WorkException = e.Error;
            WorkDone();
        }

        private void WorkDone()
        {
            if (IsDisposed || !Visible)
                return;
            DialogResult = m_WorkException == null ? DialogResult.OK : DialogResult.Abort;
            Close();
        }

        /// <summary>
        /// Runs an update on the form's thread; a form already closed takes no updates.
        /// </summary>
        private void RunOnFormThread(MethodInvoker update)
        {
            if (IsDisposed)
                return;
            if (!InvokeRequired)
            {
                update();
                return;
            }
            try
            {
                BeginInvoke(update);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
