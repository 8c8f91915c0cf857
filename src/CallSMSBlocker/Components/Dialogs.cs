using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CallSMSBlocker.Components
{
    /// <summary>
    /// Dialog box helpers for the Compact Framework.
    /// </summary>
    public class Dialogs
    {
        [DllImport("coredll.dll")]
        static extern IntPtr GetCapture();

        [DllImport("coredll.dll")]
        static extern bool SetForegroundWindow(IntPtr hwnd);

        private static Form m_top;

        /// <summary>
        /// Private constructor to prevent instantiation.
        /// </summary>
        private Dialogs()
        {
        }

        /// <summary>
        /// Activates the specified form and brings it to the foreground.
        /// </summary>
        /// <param name="form">Form to activate.</param>
        private static void Activate(Form form)
        {
            // Briefly capturing the mouse is how the native window handle is obtained here.
            form.Capture = true;
            IntPtr hwnd = GetCapture();
            form.Capture = false;

            SetForegroundWindow(hwnd);
        }

        /// <summary>
        /// Displays the specified form as a modal dialog box with respect to
        /// the parent form.
        /// </summary>
        /// <param name="dialog">The form to display.</param>
        /// <param name="parent">The parent form.</param>
        /// <returns><see cref="DialogResult"/></returns>
        public static DialogResult ShowDialog(Form dialog, Control parent)
        {
            // When showing a form modal, the Compact Framework may take
            // the title of the parent form.
            // To prevent this, the dialog is displayed with the parent's title
            // while the parent's title is cleared.

            Control top = parent.TopLevelControl;
            string title = top.Text;
            dialog.Text = title;
            top.Text = "";

            // While the dialog is up, any other form that activates hands the foreground back to
            // the dialog.
            dialog.Activated += new EventHandler(form_Activated);
            dialog.Closed += new EventHandler(form_Closed);

            // m_top tracks which form should stay in front; it is static, so only one dialog at a
            // time is supported.
            m_top = dialog;
            DialogResult result = dialog.ShowDialog();
            // After the dialog closes the owner becomes the form to keep in front; this assumes
            // the top-level control is a Form.
            m_top = (Form)top;

            dialog.Activated -= new EventHandler(form_Activated);
            dialog.Closed -= new EventHandler(form_Closed);

            // Restored only after ShowDialog returns, so the owner shows no title while the dialog
            // is open.
            top.Text = title;

            // Puts the owner back in the foreground once the dialog is gone.
            Activate((Form)top);

            return result;
        }

        private static void form_Activated(object sender, EventArgs e)
        {
            if (m_top != null && sender != m_top)
            {
                Activate(m_top);
            }
        }

        private static void form_Closed(object sender, EventArgs e)
        {
            // Clearing m_top stops form_Activated from redirecting focus during close.
            m_top = null;
        }
    }
}
