/*
 * Static helpers for a desktop SMS client. They fetch service URLs through a proxy built from
 * saved settings, normalise and split mobile numbers, queue messages in a local outbox and later
 * send queued rows to the web API. Numbers come from free text or from the grid in Globals.dttbl.
 * They pass through chkMobile and validateMobile to become 12-character strings, which
 * sendMsgToOutBox groups into batches of Globals.MaxSMSCount and stores with
 * DbUtility.insertOutbox. sendSMSfromOutBOX then reads the outbox, calls the API once per row
 * through getURI and moves or marks each row by the reply code. Progress and refresh flags are
 * shared through Globals fields, and Application.DoEvents keeps the form responsive between steps.
 */
using System;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Holds only static members and keeps no state of its own; shared values live in Globals and
    /// the application settings.
    /// </summary>
    public sealed class clsCommon
    {
        /// <summary>
        /// Downloads the body at url through clsProxy.GetWebResource, using the proxy host, port,
        /// credentials and encryption flag from the saved settings. Any exception, including a
        /// malformed url rejected by the Uri constructor, becomes a reply that begins "91 -
        /// unspecified error". Callers therefore get a string rather than an exception and must
        /// inspect its prefix.
        /// </summary>
        public static string getURI(string url)
        {
            string strContent = "";
            try
            {
                ProxyConfiguration proxyConfig = new ProxyConfiguration();
                proxyConfig.UserName = Properties.Settings.Default.proxyUsername;
                proxyConfig.PassWord = Properties.Settings.Default.proxyPassword;
                proxyConfig.Host = Properties.Settings.Default.ProxyHostname;
                proxyConfig.Port = Properties.Settings.Default.ProxyPort;
                proxyConfig.Encryption = Properties.Settings.Default.proxypwdEncrypt;
                strContent = clsProxy.GetWebResource(new Uri(url), proxyConfig);
            }
            catch(Exception exp)
            {
                // Callers read the first characters as a status. syncSenderIDs sees "91" and
                // returns false. sendSMSfromOutBOX trims "91 " to "91", takes the text from index
                // 5 and records "unspecified error. Err Msg : ..." as the failure.
                strContent = "91 - unspecified error. Err Msg : " + exp.Message;
            }
            return strContent;
        }
        /// <summary>
        /// Returns true only when the reply starts with "01" or "00" and DbUtility.insertSenderID,
        /// which parses the raw reply, stores it.
        /// </summary>
        public static bool syncSenderIDs()
        {
            try
            {
                // The query carries the saved login name and password, trimmed and URL-encoded so
                // that spaces or symbols in them cannot break the query string.
                string strRequest = Globals.domainName + "api/getsenderids.aspx?sw=smsint&uid=";
                string strUid = Properties.Settings.Default.LoginName.Trim();
                string strPwd = Properties.Settings.Default.LoginPassword.Trim();

                strRequest = strRequest + HttpUtility.UrlEncode(strUid) + "&pwd=" + HttpUtility.UrlEncode(strPwd);

                string strResp = clsCommon.getURI(strRequest);
                // A reply shorter than two characters makes Substring throw, and the catch below
                // turns that into false, the same as any other reply code.
                if (strResp.Substring(0, 2) == "01" || strResp.Substring(0, 2) == "00")
                {
                    // Success also needs insertSenderID to return 0; any other return value counts
                    // as failure.
                    return DbUtility.insertSenderID(strResp, strUid) == 0;
                }
                return false;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Asks the credit-check endpoint with the saved login and returns its raw reply unparsed.
        /// An exception while building the request gives an empty string, while network failures
        /// come back as getURI's "91" text.
        /// </summary>
        public static string getCredits()
        {
            string strResp = "";
            try
            {
                string strRequest = Globals.domainName + "api/creditcheck.aspx?sw=smsint&uid=";
                string strUid = Properties.Settings.Default.LoginName.Trim();
                string strPwd = Properties.Settings.Default.LoginPassword.Trim();

                strRequest = strRequest + HttpUtility.UrlEncode(strUid) + "&pwd=" + HttpUtility.UrlEncode(strPwd);

                strResp = clsCommon.getURI(strRequest);
            }
            catch
            {
            }
            return strResp;
        }
        /// <summary>
        /// Produces the big-endian UTF-16 hex form of strMsg, with four lowercase hex digits per
        /// UTF-16 code unit. Encoding.Unicode yields little-endian bytes, so each even-indexed byte
        /// is swapped with the next; UTF-16 output always has an even length, so i + 1 stays in
        /// range. Example: "A" gives bytes 41 00, swapped to 00 41 and returned as "0041".
        /// </summary>
        public static string ConvertToUnicode(string strMsg)
        {
            byte[] ByteArray = System.Text.Encoding.Unicode.GetBytes(strMsg);
            for (int i = 0; i <= ByteArray.Length - 1; i++)
            {
                if (i % 2 == 0)
                {
                    byte tempCode = ByteArray[i];
                    ByteArray[i] = ByteArray[i + 1];
                    ByteArray[i + 1] = tempCode;
                }
            }
            return ByteArrayToString(ByteArray);
        }
        /// <summary>
        /// Writes each byte as two lowercase hex digits in order; the builder is presized to twice
        /// the byte count, which is the exact final length.
        /// </summary>
        private static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }
            return hex.ToString();
        }
        /// <summary>
        /// Normalises one entry to "91" followed by ten digits. Line breaks are removed, the
        /// rightmost 12 characters kept, and chkMobile reduces the rest to ten digits or an empty
        /// string; an empty result is not numeric, so the method returns false. Example:
        /// "0919876543210" keeps "919876543210", chkMobile returns "9876543210", and the out value
        /// becomes "919876543210" with true.
        /// </summary>
        public static bool validateMobile(string strMobile, out string formatedMobNumber)
        {
            formatedMobNumber = strMobile.Replace(Environment.NewLine, "");
            formatedMobNumber = formatedMobNumber.Replace("\r", "");
            formatedMobNumber = formatedMobNumber.Replace("\n", "");
            // Strings.Right returns the whole string when it is shorter than 12 characters, so
            // short input passes through unchanged.
            formatedMobNumber = Strings.Right(formatedMobNumber, 12);
            formatedMobNumber = chkMobile(formatedMobNumber);
            if (Information.IsNumeric(formatedMobNumber))
            {
                if (Strings.Len(formatedMobNumber) == 12 && Strings.Left(formatedMobNumber, 2) == "91")
                {
                    return true;
                }
                else if (Strings.Len(formatedMobNumber) == 10)
                {
                    formatedMobNumber = "91" + formatedMobNumber;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns exactly ten digits or an empty string; null and empty input give an empty
        /// string.
        /// </summary>
        public static string chkMobile(string strMobile)
        {
            if (strMobile != null && strMobile != "")
            {
                // InStr is 1-based and must exceed 1, so only a comma after the first character
                // cuts the value. Everything from that comma on is dropped, so "9876543210,123"
                // becomes "9876543210".
                if ((Strings.InStr(1, strMobile, ",", CompareMethod.Text) > 1))
                {
                    strMobile = Strings.Mid(strMobile, 1, Strings.InStr(1, strMobile, ",", CompareMethod.Text) - 1);
                }
                strMobile = strMobile.Trim();
                if (Information.IsNumeric(strMobile))
                {
                    // For an all-numeric value only the last ten digits are kept, which strips any
                    // leading prefix; fewer than ten digits is rejected as empty.
                    if (Strings.Len(strMobile) > 10)
                    {
                        return Strings.Right(strMobile, 10);
                    }
                    else if ((Strings.Len(strMobile) == 10))
                    {
                        return strMobile;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    // For mixed text, spaces are removed and then each single character that
                    // IsNumeric accepts, which includes every digit, is appended in order. So "tel
                    // 98765 43210" collapses to "9876543210" before the same ten-digit rule
                    // applies.
                    strMobile = strMobile.Replace(" ", "");
                    string number = "";
                    string cn_chk_non_numeric = null;
                    for (var i = 1; i <= strMobile.Length; i++)
                    {
                        cn_chk_non_numeric = Strings.Mid(strMobile, i, 1);

                        if (Information.IsNumeric(cn_chk_non_numeric))
                        {
                            number += cn_chk_non_numeric;
                        }
                    }

                    if (Strings.Len(number) > 10)
                    {
                        return Strings.Right(number, 10);
                    }
                    else if ((Strings.Len(number) == 10))
                    {
                        return number;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Splits free text into validated numbers and returns the rejected entries. The delimiter
        /// is chosen once: a comma if one appears after the first character, else
        /// Environment.NewLine, else a lone carriage return, else a comma again, which leaves text
        /// with none of these as a single entry. Each entry goes through validateMobile. Accepted
        /// values fill strMobileToSendarr in input order, and rejected raw entries are appended to
        /// the result, each followed by ", ".
        /// </summary>
        public static string splitMobileNumbers(string strMobile, out string[] strMobileToSendarr)
        {
            string[] strMob = null;
            string strMobileExcluded = "";

            if (strMobile.IndexOf(",") > 0)
            {
                strMob = Regex.Split(strMobile, ",");
            }
            else if (strMobile.IndexOf(Environment.NewLine) > 0)
            {
                strMob = Regex.Split(strMobile, Environment.NewLine);
            }
            else if (strMobile.IndexOf("\r") > 0)
            {
                strMob = Regex.Split(strMobile, "\r");
            }
            else
            {
                strMob = Regex.Split(strMobile, ",");
            }
            // The output starts with one slot and grows by one with Array.Resize for each further
            // valid number. When no entry passes, that single slot stays null.
            strMobileToSendarr = new string[1];
            string formatedMobNumber = "";
            int validCount = 0;
            for (var i = 0; i < strMob.Length; i++)
            {
                if (validateMobile(strMob[i], out formatedMobNumber))
                {
                    if ((validCount == 0))
                    {
                        strMobileToSendarr[0] = formatedMobNumber;
                    }
                    else
                    {
                        Array.Resize(ref strMobileToSendarr, (validCount + 1));
                        strMobileToSendarr[(strMobileToSendarr.Length - 1)] = formatedMobNumber;
                    }
                    validCount++;
                }
                else
                {
                    strMobileExcluded = strMobileExcluded + strMob[i] + ", ";
                }
            }
            return strMobileExcluded;
        }
        /// <summary>
        /// Builds the send list from the mobile column of the loaded grid; invalid cells are
        /// skipped silently, so the returned excluded text is always empty.
        /// </summary>
        public static string splitMobileNumbersfromDatatable(out string[] strMobileToSendarr)
        {
            var onlymobile = extractMobileFromdatatable();

            // Splitting an empty string yields one empty element, which sendMsgToOutBox rejects as
            // an invalid number.
            strMobileToSendarr = Regex.Split(onlymobile, ",");
            return "";
        }
        /// <summary>
        /// Joins each row's cell in Globals.mobileColumn, normalised by validateMobile, into one
        /// comma-separated string, adding a comma only between values.
        /// </summary>
        private static string extractMobileFromdatatable()
        {
            var strMob = "";
            var onlymobile = "";

            string formatedMobNumber = "";
            for (var i = 0; i < Globals.dttbl.Rows.Count; i++)
            {
                strMob = Globals.dttbl.Rows[i][Globals.mobileColumn].ToString();
                if (validateMobile(strMob, out formatedMobNumber))
                {
                    if (onlymobile != "")
                        onlymobile += ",";
                    onlymobile += formatedMobNumber;
                }
            }
            return onlymobile;
        }
        /// <summary>
        /// This overload never shows progress; it forwards with displayProgressbar set to false.
        /// </summary>
        public static string sendMsgToOutBox(string[] strMobileToSendarr, string smsType, string Msg, string sid, string uid, string pwd, string sched, string scheddt, string schedtime)
        {
            return sendMsgToOutBox(strMobileToSendarr, smsType, Msg, sid, uid, pwd, sched, scheddt, schedtime, false);
        }
        /// <summary>
        /// Queues a message for every number in strMobileToSendarr. One number is stored as a
        /// single outbox row with count 1. More numbers are grouped into rows of at most
        /// Globals.MaxSMSCount comma-joined numbers, each stored with its own count. All numbers
        /// are checked for runs of consecutive values before any row is written, so that error
        /// leaves the outbox untouched.
        /// </summary>
        public static string sendMsgToOutBox(string[] strMobileToSendarr, string smsType, string Msg, string sid, string uid, string pwd, string sched, string scheddt, string schedtime, Boolean displayProgressbar)
        {
            int iSplitNumberCount = Globals.MaxSMSCount;
            bool blnError = false;
            string errormsg = "";

            // Only the first element is checked; 12 characters is the length validateMobile
            // produces.
            if (strMobileToSendarr[0] == "" || strMobileToSendarr[0].Length < 12)
            {
                return "02 - Error sending to OutBox. Error Message: Invalid Mobile Number provided";
            }
            else if (strMobileToSendarr.Length == 1)
            {
                Application.DoEvents();
                if (DbUtility.insertOutbox(smsType, Msg, strMobileToSendarr[0], sid, uid, pwd, sched, scheddt, schedtime, 1, out errormsg) == 0)
                {
                    Globals.ShouldRefreshOutBox = true;
                    return "01 - Message submitted to outbox successfully.Please start the SMS engine to Send SMS.";
                }
                else
                {
                    blnError = true;
                    return "02 - Error sending to outbox. Error Message:" + errormsg;
                }
            }
            else
            {
                bool tmpContinue = true;
                bool removeComma = false;
                string mobCommaStr = "";
                string[] strMobileToSendarrsplit = null;
                string[] strMobileToSendarritem = null;


                double intPrevMobCheck = 0;
                double intContinueCheck = 0;

                strMobileToSendarrsplit = strMobileToSendarr;

                if (displayProgressbar)
                {
                    Program.DRABETROMainForm.SetProgMaxValue(100);
                }

                // Builds one string of batches. Each full batch of iSplitNumberCount numbers is
                // comma-joined, ended with "##" and removed from the working array, and the loop
                // ends once the remainder is appended. Example with batch size 2 and numbers A, B,
                // C: the first pass gives "A,B##" and leaves [C]; the second pass appends C
                // without a comma, giving "A,B##C".
                while (tmpContinue)
                {
                    if ((strMobileToSendarrsplit.Length > iSplitNumberCount))
                    {
                        for (var i = 0; i < iSplitNumberCount; i++)
                        {
                            // After "##", the first number of the next batch must not get a
                            // leading comma; the i == 0 check ensures this here, and removeComma
                            // does so in the final pass.
                            if (mobCommaStr == "")
                            {
                                mobCommaStr = strMobileToSendarrsplit[i];
                            }
                            else if (i == 0)
                            {
                                mobCommaStr = mobCommaStr + strMobileToSendarrsplit[i];
                            }
                            else
                            {
                                mobCommaStr = mobCommaStr + "," + strMobileToSendarrsplit[i];
                            }
                            // intContinueCheck counts how many numbers in a row were exactly one
                            // greater than the one before. intPrevMobCheck carries over between
                            // batches, so a run can span a batch boundary.
                            if ((strMobileToSendarrsplit[i] != "" && strMobileToSendarrsplit[i] != null))
                            {
                                if ((intPrevMobCheck == Convert.ToDouble(strMobileToSendarrsplit[i]) - 1))
                                {
                                    intContinueCheck = intContinueCheck + 1;
                                }
                                else
                                {
                                    intContinueCheck = 0;
                                }
                            }

                            // A count above 2 means four consecutive values such as n, n+1, n+2,
                            // n+3. The message reports intPrevMobCheck, which at that point is
                            // still n+2, the third value of the run.
                            if ((intContinueCheck > 2))
                            {
                                return "02 - Continues number not permitted. Please remove the continuous numbers before sending the SMS. Mobile Number:" + intPrevMobCheck;
                            }

                            // An empty entry skips the comparison above and fails to convert here,
                            // which leaves the previous number in place.
                            try
                            {
                                intPrevMobCheck = Convert.ToDouble(strMobileToSendarrsplit[i]);
                            }
                            catch
                            {
                            }
                        }
                        mobCommaStr = mobCommaStr + "##";
                        Application.DoEvents();
                        // Skip drops the batch just joined, so the length test on the next pass
                        // sees only the numbers still to be grouped.
                        strMobileToSendarrsplit = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(strMobileToSendarrsplit, iSplitNumberCount));
                        removeComma = true;
                    }
                    else
                    {
                        for (var i = 0; i < strMobileToSendarrsplit.Length; i++)
                        {
                            if (mobCommaStr == "")
                            {
                                mobCommaStr = strMobileToSendarrsplit[i];
                            }

                            else if (removeComma)
                            {
                                mobCommaStr = mobCommaStr + strMobileToSendarrsplit[i];
                                removeComma = false;
                            }

                            else
                            {
                                mobCommaStr = mobCommaStr + "," + strMobileToSendarrsplit[i];
                            }

                            if ((strMobileToSendarrsplit[i] != "" && strMobileToSendarrsplit[i] != null))
                            {
                                if ((intPrevMobCheck == Convert.ToDouble(strMobileToSendarrsplit[i]) - 1))
                                {
                                    intContinueCheck = intContinueCheck + 1;
                                }
                                else
                                {
                                    intContinueCheck = 0;
                                }
                            }

                            if ((intContinueCheck > 2))
                            {
                                return "02 - Continues number not permitted. Please remove the continuous numbers before sending the SMS. Mobile Number:" + intPrevMobCheck;
                            }

                            try
                            {
                                intPrevMobCheck = Convert.ToDouble(strMobileToSendarrsplit[i]);
                            }
                            catch
                            {
                            }
                            removeComma = false;
                        }
                        tmpContinue = false;
                    }
                }
                // Splitting on "##" recovers one comma-joined batch per element; a list no longer
                // than the batch size gives a single element.
                strMobileToSendarritem = Regex.Split(mobCommaStr, "##");
                if (displayProgressbar)
                {
                    // The progress maximum becomes the batch count. SetProgValue receives the
                    // zero-based index before each insert, so it reaches count minus one.
                    Program.DRABETROMainForm.SetProgMaxValue(strMobileToSendarritem.Length);
                }
                for (var i = 0; i < strMobileToSendarritem.Length; i++)
                {

                    // The number of comma-separated entries in the batch is passed as the row's
                    // count.
                    string[] strMobileToSendarritemstr = Regex.Split(strMobileToSendarritem[i], ",");

                    if (displayProgressbar)
                        Program.DRABETROMainForm.SetProgValue(i);
                    Application.DoEvents();
                    // A failed batch does not stop the loop. The remaining batches are still
                    // inserted, and the failure only changes the final result to the
                    // partial-submission message.
                    if (DbUtility.insertOutbox(smsType, Msg, strMobileToSendarritem[i], sid, uid, pwd, sched, scheddt, schedtime, strMobileToSendarritemstr.Length, out errormsg) == 0)
                    {
                        Globals.ShouldRefreshOutBox = true;
                    }
                    else
                    {
                        blnError = true;
                    }
                }

                if (blnError == true)
                {
                    return "02 - Message submitted partially/No message send to outbox. You can view error messages in error Log.";
                }
                return "01 - Message submitted to outbox successfully.Please start the SMS Engine to send SMS now";
            }
        }
        /// <summary>
        /// Sends every queued outbox row for the saved login through the API and records the
        /// outcome locally, moving Globals.SendMsgProgress through 30, 50, 70 and 100 for each row.
        /// A reply of "100" or "101" is written to sent items and the queued row is deleted. Other
        /// replies mark the row "F" with the service text, and "103" also shows that text and stops
        /// the run. Clearing Globals.smsEngineON stops after the current row, and any exception
        /// ends the pass without reporting.
        /// </summary>
        public static void sendSMSfromOutBOX()
        {
            string uid = Properties.Settings.Default.LoginName.Trim();
            DataSet dsSendQueue = DbUtility.getOutBoxMessages(uid);
            string pwd = Properties.Settings.Default.LoginPassword.Trim();

            string strMsg = "";
            string sid = "";
            string MobileToSend = "";
            string type = "0";

            string sched = "0";
            string scheddt = "";
            string schedtime = "";
            string baseUrl = Globals.domainName;
            string strContent = "";
            string strMsgID = "";
            string errorMsg = "";
            string smqueueID = "";

            string sendtodbStatus = "";
            string sendtodbStatusMsg = "";
            try
            {
                // Columns are read by position: 0 is the queue id, 2 the sender id, 3 the mobile
                // list, 4 the text, 6 to 8 the schedule flag, date and time, and 9 the message
                // type.
                for (var i = 0; i <= (dsSendQueue.Tables[0].Rows.Count - 1); i++)
                {
                    strContent = "";
                    smqueueID = dsSendQueue.Tables[0].Rows[i][0].ToString();
                    sid = dsSendQueue.Tables[0].Rows[i][2].ToString();
                    MobileToSend = dsSendQueue.Tables[0].Rows[i][3].ToString();
                    strMsg = dsSendQueue.Tables[0].Rows[i][4].ToString();
                    sched = dsSendQueue.Tables[0].Rows[i][6].ToString();
                    scheddt = dsSendQueue.Tables[0].Rows[i][7].ToString();
                    schedtime = dsSendQueue.Tables[0].Rows[i][8].ToString();
                    type = dsSendQueue.Tables[0].Rows[i][9].ToString();
                    //Status Update
                    if (MobileToSend.Length > 15)
                    {
                        // Only the first 15 characters are shown.
                        Globals.OutboxSendMobile = "Sending to " + MobileToSend.Substring(0, 15) + "....";
                    }
                    else
                    {
                        Globals.OutboxSendMobile = "Sending to " + MobileToSend + "....";
                    }
                    Globals.SendMsgProgress = 30;
                    Application.DoEvents();

                    // Every field is URL-encoded; dtNow sends the local clock in 24-hour form with
                    // an AM/PM designator appended.
                    String strRequest = baseUrl + "api/smsapi.aspx?uid=" + HttpUtility.UrlEncode(uid) + "&pwd=" + HttpUtility.UrlEncode(pwd) + "&mobile=" + HttpUtility.UrlEncode(MobileToSend) + "&msg=" + HttpUtility.UrlEncode(strMsg) + "&sid=" + HttpUtility.UrlEncode(sid) + "&type=" + HttpUtility.UrlEncode(type) + "&sched=" + HttpUtility.UrlEncode(sched) + "&dt=" + HttpUtility.UrlEncode(scheddt) + "&time=" + HttpUtility.UrlEncode(schedtime) + "&dtNow=" + HttpUtility.UrlEncode(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss tt"));

                    try
                    {
                        strContent = clsCommon.getURI(strRequest);
                    }
                    catch
                    {
                    }
                    //Status Update
                    Globals.SendMsgProgress = 50;
                    Application.DoEvents();
                    if (strContent != "")
                    {
                        // The status is the first three characters, trimmed, and the service text
                        // starts at index 5. For example, "100 - Sent MsgID#42" gives status
                        // "100", text "Sent MsgID#42" and id "42". A reply shorter than three
                        // characters throws and ends the run through the outer catch.
                        String resStatus = strContent.Substring(0, 3).Trim();
                        if (resStatus == "100" || resStatus == "101")
                        {
                            var resMsg = strContent.Substring(5);
                            // Only the part after the first "MsgID#" is kept as the message id;
                            // without that marker the id is empty.
                            string[] strContentArray = Regex.Split(resMsg, "MsgID#");
                            if ((strContentArray.Length > 1))
                            {
                                strMsgID = strContentArray[1].Trim();
                            }
                            else
                            {
                                strMsgID = "";
                            }
                            //Status Update
                            Globals.SendMsgProgress = 70;
                            Application.DoEvents();
                            if (DbUtility.insertSentItems(type, strMsg, MobileToSend, sid, uid, pwd, sched,
                              scheddt, schedtime, resStatus, resMsg, strMsgID,
                              out errorMsg) == 0)
                            {

                                // A return of 1 keeps the row in the outbox, updated to status "S"
                                // with this note; any other value flags sent items for refresh.
                                if (DbUtility.deleteQueuedMsg(smqueueID, out errorMsg) == 1)
                                {
                                    Globals.ShouldRefreshOutBox = true;
                                    sendtodbStatus = "S";
                                    sendtodbStatusMsg =
                                        "Message Sent but not able to move to Sent Items. MsgStatus = " + resMsg;
                                    DbUtility.intUpdateQueuedMsg(smqueueID, sendtodbStatus, sendtodbStatusMsg,
                                                                 out errorMsg);
                                    Globals.ShouldRefreshOutBox = true;
                                }
                                else
                                {
                                    Globals.ShouldRefreshSentItems = true;
                                }
                            }
                            else
                            {
                                // If the sent-items insert fails, the row is marked "F" with the
                                // database error even though the API accepted it.
                                sendtodbStatus = "F";
                                sendtodbStatusMsg = errorMsg;
                                DbUtility.intUpdateQueuedMsg(smqueueID, sendtodbStatus, sendtodbStatusMsg,
                                                             out errorMsg);
                                Globals.ShouldRefreshOutBox = true;
                            }
                        }
                        else
                        {
                            sendtodbStatus = "F";
                            sendtodbStatusMsg = strContent.Substring(5);
                            DbUtility.intUpdateQueuedMsg(smqueueID, sendtodbStatus, sendtodbStatusMsg,
                                                         out errorMsg);
                            // Code "103" shows the service text in a dialog and stops processing
                            // further rows; other failure codes continue with the next row.
                            if (resStatus == "103")
                            {
                                Globals.ShouldRefreshOutBox = true;
                                MessageBox.Show(sendtodbStatusMsg, "AllaNex");
                                break;
                            }
                        }
                    }
                    else
                    {
                        // An empty reply is recorded as a failure with a generic message, and the
                        // loop moves on.
                        sendtodbStatus = "F";
                        sendtodbStatusMsg = "Unknown Error. No error messages available.";
                        DbUtility.intUpdateQueuedMsg(smqueueID, sendtodbStatus, sendtodbStatusMsg, out errorMsg);
                        Globals.ShouldRefreshOutBox = true;
                    }
                    Globals.SendMsgProgress = 100;
                    Application.DoEvents();


                    // This is checked after each row, so turning the engine off lets the current
                    // row finish first.
                    if (Globals.smsEngineON == false)
                    {
                        break;
                    }
                }
            }
            catch
            {
            }
        }
    }
}
