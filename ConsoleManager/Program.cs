/*
 * Starts the application as a single instance. If a window with the main title already exists, it
 * is brought to the front. Otherwise visual styles are set, a license check runs, and the main
 * form runs with a message filter installed. The filter sees the thread's messages before dispatch
 * and swallows Alt+F4 while the form reports a login. It is removed after Application.Run returns.
 */
using System;
using System.Windows.Forms;
using CMControl;

namespace ConsoleManager
{
    static class Program
    {
        private static MessageFilter m_MessageFilter = null;
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // FindWindow matches on the exact title alone because the class name is null, and it
            // returns 0 when no such window exists.
            int hWnd = ConsoleManager.FindWindow(null, "SELNONOR VTS Manager - Selnonor Technologies, Inc.");
            if (hWnd == 0)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // If the check fails, Main returns before any form or filter is created.
                if (!RalteRo.VMEvaluationDlg.CheckLicense(Application.StartupPath))
                    return;

                ConsoleManager frmConsole = new ConsoleManager();

                m_MessageFilter = new MessageFilter(frmConsole);
                System.Windows.Forms.Application.AddMessageFilter(m_MessageFilter);

                Application.Run(frmConsole);

                System.Windows.Forms.Application.RemoveMessageFilter(m_MessageFilter);

            }
            else
            {
                ConsoleManager.SetForegroundWindow(hWnd);
            }
        }
    }


    class MessageFilter : System.Windows.Forms.IMessageFilter
    {
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int VK_F4 = 0x73;

        private Object m_mainForm;

        public MessageFilter(Object mainForm)
        {
            m_mainForm = mainForm;
        }

        #region IMessageFilter 멤버

        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_SYSKEYDOWN)
            {
                // m_mainForm must be a ConsoleManager, or the cast throws InvalidCastException.
                if ((int)m.WParam == VK_F4
                && m_mainForm != null && ((ConsoleManager)m_mainForm).IsLogin())
                {
                    // Returning true drops the keystroke, so Alt+F4 does not close the form.
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
