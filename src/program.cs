/*
 * Starts the Windows Forms application: it enables visual styles, turns off compatible text
 * rendering, creates the main, login and startup forms up front, and runs the message loop on the
 * startup form. The application ends when that form closes.
 */
using System;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    static class Program
    {
        public static DRABETROMain DRABETROMainForm;

        [STAThread]
        static void Main()
        {
            // Both settings must come before any window is created;
            // SetCompatibleTextRenderingDefault throws once one exists.
            Application.EnableVisualStyles();           
            Application.SetCompatibleTextRenderingDefault(false);
            DRABETROMainForm = new DRABETROMain();
            Globals.LoginForm = new frmLogin();
            Globals.startUpForm = new frmStartup();
            Application.Run(Globals.startUpForm);            
        }
    }
}
