namespace System.Windows.Forms
{
    /// <summary>
    /// MessageBox for an owner window that may belong to another thread: the box is shown on the
    /// owner's thread, so a worker can ask the user through the window it works for. It lives in
    /// this namespace, beside WizardTabControl, because callers use it without importing FenvaRen.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text)
        {
            return Show(owner, text, "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return Show(owner, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            Control control = owner as Control;
            if (control != null && control.IsHandleCreated && control.InvokeRequired)
            {
                return (DialogResult)control.Invoke(new Func<DialogResult>(
                    () => MessageBox.Show(owner, text, caption, buttons, icon, defaultButton)));
            }
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }
}
