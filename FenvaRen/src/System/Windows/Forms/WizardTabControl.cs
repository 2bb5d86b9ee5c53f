using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows.Forms
{
    /// <summary>
    /// Tab control that keeps its pages in AllPages and shows at most one at a time, so a wizard
    /// can step through them by index.
    /// </summary>
    public class WizardTabControl : TabControl
    {
        public List<TabPage> AllPages;

        // Turn off the Tab header display
        protected override void WndProc( ref Message m )
        {
            // Outside design mode this message gets a zero result instead of default handling,
            // which hides the tab header strip; the designer still shows tabs so pages can be
            // edited.
            if ( m.Msg == 0x1328 && !this.DesignMode )
            {
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc( ref m );
            }
        }
        // Store away the ordered list of Tab pages, and clear the control
        // - we will display only one at a time
        public void InitPages()
        {
            // Runs only once: a second call would find TabPages already cleared and would
            // overwrite AllPages with an empty list.
            if ( AllPages == null )
            {
                AllPages = new List<TabPage>();
                foreach ( TabPage p in TabPages )
                {
                    AllPages.Add( p );
                }
                TabPages.Clear();
            }
        }
        // Replace the displayed page with another
        public void ShowPage( int PageIndex )
        {
            // Requires InitPages first; AllPages is null until then, and an out-of-range index
            // throws after the control has already been cleared.
            TabPages.Clear();
            TabPages.Add( AllPages[PageIndex] );
        }
    }
}
