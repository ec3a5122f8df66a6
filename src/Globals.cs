/*
 * Holds application-wide state as static fields: references to the program's forms, a shared data
 * table, the OLE DB connection string, and flags and counters shared between forms. Every member
 * is reached through the type name, so values last for the whole process and a change made by one
 * form is seen by all others.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web.UI;
using System.Resources;

namespace AllaNex.DRABETRO
{
    public class Globals
    {
      
        public static frmImportFile AddCategory;
        public static frmProxy ProxyForm;
        public static frmRegistration RegistrationForm;
        public static frmChangePassword changePasswordForm;
        public static frmLogin LoginForm;
        public static frmforgotPwd ForgotPassword;
        public static frmStartup startUpForm;
        public static int selIndex;
        public static AboutBox aboutForm;
        public static frmSendBulkSMS SendBulkSMS;
        public static DRABETROMain MainForm;
        public static DataTable dttbl;
        public static FormSettings SettingsForm;

        public static string[] ExcelSheetNames;

        /// <summary>
        /// Private constructor keeps the type from being instantiated, leaving only its static
        /// members.
        /// </summary>
        private Globals()
        {
        }

        /// <summary>
        /// Built once during static initialization from the executable's startup folder, so the
        /// database file must sit beside the executable.
        /// </summary>
        public static string conStr = "Provider=Microsoft.Jet.OLEDB.4.0;data source=" + Application.StartupPath + "\\ALLANEX.MDB;Jet OLEDB:database Password=<DB_PASSWORD>;";
        public static string strFolder = "";
        public static string domainName = "http://www.bulkmessaging.example/";
        /// <summary>
        /// Volatile so writes on one thread are seen by readers on others; it does not make a
        /// read-modify-write such as ++ atomic.
        /// </summary>
        public static volatile int SendMsgProgress = 0;
        public static volatile string OutboxSendMobile = "";
        public static int catID = 0;
        public static Boolean isNEW = true;
        public static long totCatFiles = 0;
        public static string UnicodeMsg = "";
        public static short MaxSMSCount = 100;
        public static Boolean ShouldRefreshOutBox = false;
        public static Boolean ShouldRefreshSentItems = false;
        /// <summary>
        /// Non-generic, so keys and values come back as object and need casts.
        /// </summary>
        public static Hashtable fileDataHashTableTemp = new Hashtable();
        public static string UserDomain = "";
        public static bool smsEngineON = false;
        public static string mobileColumn = "";
        public static string selectedSheetName = "";
    }

}
