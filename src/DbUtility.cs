/*
 * Reads and writes the messaging tables through OLE DB, and turns workbook sheets, CSV files and
 * CSV text into DataTables. Most database methods create a fresh connection from Globals.conStr,
 * build one SQL statement, run it and close the connection in a finally block. The methods with an
 * errorMsg out parameter return 0 and an empty message when the statement succeeds, and 1 with the
 * exception text when their try block fails. The readers swallow query errors and return whatever
 * DataSet or DataTable got filled. Text values are quoted through EscapeSql or an inline Replace,
 * while id lists and counts are rebuilt from parsed integers by ToNumberList. The CSV entry points
 * share two private builders driven by a TextFieldParser.
 */
namespace AllaNex.DRABETRO
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.IO;
    using Microsoft.VisualBasic.FileIO;
    using System.Globalization;
    using System.Web;

    /// <summary>
    /// Holds only static members and no instance state; the shared inputs it reads are
    /// Globals.conStr for the messaging database and Globals.selectedSheetName for sheet imports.
    /// </summary>
    public sealed class DbUtility
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// O'Brien becomes O''Brien; a null value becomes an empty literal instead of throwing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, parses each trimmed item as a long with the invariant culture and
        /// joins the results again. For example " 12, +7,007" becomes "12,7,7". An empty item, such
        /// as the one after a trailing comma, throws FormatException, a value beyond the long range
        /// throws OverflowException, and null throws. Callers run this inside their try block, so
        /// any of these becomes a return value of 1 and no statement is sent.
        /// </summary>
        private static string ToNumberList(string values)
        {
            string[] parts = values.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                // The round trip through long means only digits and an optional minus sign from
                // each item reach the SQL text.
                parts[i] = long.Parse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(",", parts);
        }

        /// <summary>
        /// Replaces every sender ID of the user: all old rows are deleted first, then one row is
        /// inserted per comma-separated item; an item without all three parts is skipped. Returns 0
        /// on success, 1 if opening, the delete or an insert fails.
        /// </summary>
        public static int insertSenderID(string senderIDs, string userid)
        {
            OleDbConnection conn = null;
            int result = 0;
            try
            {
                conn = new OleDbConnection(Globals.conStr);
                conn.Open();
                // This delete and the inserts below are separate statements with no transaction
                // around them, so each one takes effect as soon as it runs.
                string strSQL = "delete * from  SMS15_SENDERID where userid = '" + EscapeSql(userid) + "'";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                // A comma is not a regex metacharacter, so this behaves like a plain split. An
                // empty senderIDs gives one empty item, which then fails field parsing and is
                // skipped. A null senderIDs throws into the outer catch after the delete has
                // already run.
                string[] senderids = Regex.Split(senderIDs, ",");
                for (int i = 0; i < senderids.Length; i++)
                {
                    string defaultFlag = "";
                    string isApproved = "";
                    string senderid = "";
                    try
                    {
                        // Each item has the form flag:approved:id. For example "1:0: ABCDEFGH"
                        // gives defaultFlag "1", isApproved "0" and senderid "ABCDEF", because
                        // only the id is trimmed and cut to six characters. Fields after the third
                        // are ignored.
                        string[] fields = Regex.Split(senderids[i], ":");
                        defaultFlag = fields[0];
                        isApproved = fields[1];
                        if (fields[2].Trim().Length <= 6)
                        {
                            senderid = fields[2].Trim();
                        }
                        else {
                            senderid = fields[2].Trim().Substring(0, 6);
                        }
                    }
                    catch
                    {
                        // An item with fewer than three colon-separated parts throws on the index
                        // and is skipped without changing result.
                        continue;
                    }

                    try
                    {
                        // OLE DB binds ? placeholders by position, not by the names given to
                        // AddWithValue, so the four parameters must stay in the same order as the
                        // column list.
                        strSQL = "Insert into SMS15_SENDERID(userid,senderid,isapproved,defaultflg) values(?,?,?,?)";
                        cmd = new OleDbCommand(strSQL, conn);
                        cmd.Parameters.AddWithValue("@userid", userid ?? "");
                        cmd.Parameters.AddWithValue("@senderid", senderid ?? "");
                        cmd.Parameters.AddWithValue("@isapproved", isApproved ?? "");
                        cmd.Parameters.AddWithValue("@defaultflg", defaultFlag ?? "");
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        // A failed insert marks the whole call as failed, but the loop still goes
                        // on to the remaining items.
                        result = 1;
                    }
                }
                return result;
            }
            catch (Exception)
            {
                return 1;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Fills a DataSet table named SMS15_SENDERID with the senderid and defaultflg of every row
        /// for the user. Open runs outside the try, so a connection failure reaches the caller. A
        /// query failure is swallowed, and the DataSet comes back without rows from this query.
        /// </summary>
        public static DataSet getSenderID(string userid)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            DataSet ds = new DataSet();
            try
            {
                OleDbCommand cmd = new OleDbCommand("select senderid,defaultflg from SMS15_SENDERID where userid='" + EscapeSql(userid) + "'", conn);
                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "SMS15_SENDERID");
            }
            catch (Exception)
            {
            }
            finally
            {
                conn.Close();
            }

            return ds;
        }


        /// <summary>
        /// This method will fetch the sheetname from excel file
        /// </summary>
        /// <param name="conStr">Connection string</param>
        /// <returns>Sheet name</returns>
        public static string getDataSheetName(string conStr)
        {
            string sheetName = "";
            using (OleDbConnection conn = new OleDbConnection(conStr))
            {
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = conn;
                    conn.Open();
                    DataTable dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    sheetName = dt.Rows[0]["TABLE_NAME"].ToString();
                    conn.Close();
                }
            }
            return sheetName;
        }

        /// <summary>
        /// Collects the TABLE_NAME of every schema row, in provider order. The array starts with
        /// one slot, so a source with no tables returns a one-element array holding null.
        /// </summary>
        public static string[] getDataSheetNames(string conStr)
        {
            string[] sheetNames = new string[1];
            using (OleDbConnection conn = new OleDbConnection(conStr))
            {
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = conn;
                    conn.Open();
                    DataTable dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            sheetNames[i] = dt.Rows[i]["TABLE_NAME"].ToString();
                        }
                        else {
                            // For row i the array grows to i + 1 elements, so its last slot is
                            // index i. The assignment after the if/else writes the same name into
                            // that same slot.
                            Array.Resize<string>(ref sheetNames, i + 1);
                            sheetNames[sheetNames.Length - 1] = dt.Rows[i]["TABLE_NAME"].ToString();
                        }
                        sheetNames[i] = dt.Rows[i]["TABLE_NAME"].ToString();
                    }
                    conn.Close();
                }
            }
            return sheetNames;
        }

        /// <summary>
        /// This method will fetch the records from the specified excel sheet
        /// </summary>
        /// <param name="conStr">Connection string</param>
        /// <returns>DataTable</returns>
        public static DataTable getDataTable(string conStr)
        {
            DataTable dt = new DataTable();
            try
            {
                string sheetName = "";
                if (Globals.selectedSheetName != "")
                {
                    sheetName = Globals.selectedSheetName;
                }
                else {
                    sheetName = getDataSheetName(conStr);
                }

                using (OleDbConnection conn = new OleDbConnection(conStr))
                {
                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        using (OleDbDataAdapter da = new OleDbDataAdapter())
                        {
                            // The sheet name is wrapped in square brackets so that names
                            // containing spaces or symbols still read as one table reference.
                            cmd.CommandText = "SELECT * From [" + sheetName + "]";
                            cmd.Connection = conn;
                            conn.Open();
                            da.SelectCommand = cmd;
                            da.Fill(dt);
                            conn.Close();
                        }
                    }
                }

            }
            catch
            {
            }
            return dt;
        }

        /// <summary>
        /// Selects every row of the table named by filename through the given connection string.
        /// The connection is never opened here, because DataAdapter.Fill opens and closes a closed
        /// connection itself. Any failure, including a bad name or connection string, returns a new
        /// empty DataTable.
        /// </summary>
        public static DataTable getDataTableFromCsv(string conStr, string filename)
        {


            try
            {
                string sql_select;


                sql_select = @"SELECT * FROM [" + filename + "]";

                using (OleDbConnection conn = new OleDbConnection(conStr))
                using (OleDbCommand cmd = new OleDbCommand(sql_select, conn))
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(cmd))
                {
                    DataTable table = new DataTable();
                    // Sets the table locale to the current culture, so culture-sensitive
                    // comparisons and sorting on the result follow the user's settings.
                    table.Locale = CultureInfo.CurrentCulture;

                    adapter.Fill(table);

                    return table;
                }
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        /// <summary>
        /// Returns the routeURL of the user's route flagged as default. When several rows carry
        /// defaultflg=1, the loop keeps the last one read. No row, or an empty value, gives the
        /// fixed fallback address below, the same one that insertDefaultURIs stores as the default.
        /// </summary>
        public static string getDomainDefaultURI(string userid)
        {
            string uri = "";
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            DataSet ds = new DataSet();
            try
            {
                OleDbCommand cmd = new OleDbCommand("select routeURL from SMS25_SMSROUTS where userid='" + EscapeSql(userid) + "' and defaultflg=1", conn);
                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "SMS25_SMSROUTS");
            }
            catch (Exception)
            {
            }
            finally
            {
                conn.Close();
            }

            // This loop sits outside the try, so if the query failed and no table was added,
            // Tables[0] throws to the caller.
            for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
            {
                uri = ds.Tables[0].Rows[i][0].ToString();
            }
            if (uri == "")
            {
                uri = "http://www.route-one.example/";
            }
            return uri;
        }

        /// <summary>
        /// Returns every route of the user with its defaultflg in a table named SMS25_SMSROUTS, so
        /// callers can list the routes and see which one is the default. Query errors are
        /// swallowed.
        /// </summary>
        public static DataSet getAllDomainDefaultURI(string userid)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            DataSet ds = new DataSet();
            try
            {
                OleDbCommand cmd = new OleDbCommand("select routeURL,defaultflg from SMS25_SMSROUTS where userid='" + EscapeSql(userid) + "'", conn);
                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "SMS25_SMSROUTS");
            }
            catch (Exception)
            {
            }
            finally
            {
                conn.Close();
            }
            return ds;
        }

        /// <summary>
        /// Returns the user's bulk message count, defaulting to 100. If several rows exist, the
        /// last one read wins. A missing table is caught around the loop and keeps 100. A DBNull
        /// value turns into an empty string and also becomes 100. The Int16 conversion runs outside
        /// any try, so a stored value such as 40000 or a non-numeric text throws to the caller; a
        /// stored 250 returns 250.
        /// </summary>
        public static short getDefaultBulkMsgCount(string userid)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            string msgcount = "100";
            DataSet ds = new DataSet();
            try
            {
                OleDbCommand cmd = new OleDbCommand("select msgcount from SMS30_BULKMSGCOUNT where userid='" + EscapeSql(userid) + "'", conn);
                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "SMS30_BULKMSGCOUNT");
            }
            catch (Exception)
            {
            }
            finally
            {
                conn.Close();
            }

            try
            {
                for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                {
                    msgcount = ds.Tables[0].Rows[i][0].ToString();
                }
            }
            catch
            { }

            if (msgcount == "")
            {
                msgcount = "100";
            }

            return Convert.ToInt16(msgcount);

        }



        /// <summary>
        /// This method deletes the records from the sent items table.
        /// </summary>
        /// <param name="userid">User's userid.</param>
        public static int deleteSentItemsAll(string userid, out string errorMsg)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(Globals.conStr);
                conn.Open();
                string strSQL = "delete * from  SMS05_SENTMSGS where userid='" + userid.Replace("'", "''") + "'";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// Removes every queued row of the user whatever its MsgStatus, including failed ones. It
        /// reports failures the same way as deleteSentItemsAll.
        /// </summary>
        public static int deleteOutBOXAll(string userid, out string errorMsg)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(Globals.conStr);
                conn.Open();
                string strSQL = "delete * from  SMS10_QUEDMSGS where userid='" + userid.Replace("'", "''") + "'";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// This method inserts records into uri and bulkmsg count table.
        /// </summary>
        /// <param name="uid">User's userid.</param>
        public static int insertDefaultURIs(string uid, out string errorMsg)
        {

            try
            {
                OleDbConnection conn = new OleDbConnection(Globals.conStr);
                conn.Open();
                string strSQL = "";
                try
                {
                    strSQL = "Insert into SMS25_SMSROUTS(userid,routeURL,defaultflg) values('";
                    strSQL = strSQL + uid.Replace("'", "''") + "','http://www.route-one.example/',1)";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                { }
                try
                {
                    strSQL = "Insert into SMS25_SMSROUTS(userid,routeURL,defaultflg) values('";
                    strSQL = strSQL + uid.Replace("'", "''") + "','http://www.route-two.example/',0)";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                { }
                try
                {
                    strSQL = "Insert into SMS25_SMSROUTS(userid,routeURL,defaultflg) values('";
                    strSQL = strSQL + uid.Replace("'", "''") + "','http://www.route-three.example/',0)";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                { }
                try
                {
                    strSQL = "Insert into SMS25_SMSROUTS(userid,routeURL,defaultflg) values('";
                    strSQL = strSQL + uid.Replace("'", "''") + "','http://www.route-four.example/',0)";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                { }
                try
                {
                    strSQL = "Insert into SMS25_SMSROUTS(userid,routeURL,defaultflg) values('";
                    strSQL = strSQL + uid.Replace("'", "''") + "','http://www.route-five.example/',0)";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                { }
                try
                {
                    strSQL = "Insert into SMS25_SMSROUTS(userid,routeURL,defaultflg) values('";
                    strSQL = strSQL + uid.Replace("'", "''") + "','http://www.route-six.example/',0)";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                { }
                try
                {
                    strSQL = "Insert into SMS25_SMSROUTS(userid,routeURL,defaultflg) values('";
                    strSQL = strSQL + uid.Replace("'", "''") + "','http://www.route-seven.example/',0)";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                { }

                try
                {
                    // The stored count of 100 matches the fallback used by getDefaultBulkMsgCount
                    // when no row exists.
                    strSQL = "Insert into SMS30_BULKMSGCOUNT(userid,MSGCOUNT) values('";
                    strSQL = strSQL + uid.Replace("'", "''") + "',100)";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                { }


                conn.Close();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
        }

        /// <summary>
        /// This method inserts records into outbox table.
        /// </summary>
        /// <param name="smsType">SMS Type-Unicode,Text,Flash.</param>
        /// <param name="Msg">Message.</param>
        /// <param name="strMob">Mobile numbers, comma seperated.</param>
        /// <param name="uid">User Id</param>
        /// <param name="pwd">Password</param>
        /// <param name="sched">Whether it is scheduled or not. True/False</param>
        /// <param name="scheddt">Scheduled Date.</param>
        /// <param name="schedtime">Scheduled Time.</param>
        /// <param name="msgCnt">Message Count</param>
        public static int insertOutbox(string smsType, string Msg, string strMob, string sid, string uid, string pwd,
            string sched, string scheddt, string schedtime, long msgCnt, out string errorMsg)
        {
            // Queues one message row per call, with strMob kept as the caller's comma-separated
            // text in msgto. A null uid, sid, strMob or Msg throws inside the try and returns 1,
            // while null sched, scheddt, schedtime or smsType are stored as empty strings by
            // EscapeSql. msgCnt is appended unquoted as a number.
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(Globals.conStr);
                conn.Open();
                string strSQL = "Insert into SMS10_QUEDMSGS(userid,msgfrom,msgto,msgtosend,SCHEDSMS,scheddt,schedtime,msgtype,MSGCOUNT) values('" + uid.Replace("'", "''") + "','" + sid.Replace("'", "''") + "','" + strMob.Replace("'", "''") + "','" + Msg.Replace("'", "''") + "','" + EscapeSql(sched) + "','" + EscapeSql(scheddt) + "','" + EscapeSql(schedtime) + "','" + EscapeSql(smsType) + "'," + msgCnt + ")";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Selects the user's queued rows whose status is R, P or S, the same set that
        /// getOutBoxMsgCnt totals. Rows with status F are left out here and are counted by
        /// getOutBoxErrMsgCnt.
        /// </summary>
        public static DataSet getOutBoxMessages(string userid)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            DataSet ds = new DataSet();
            try
            {
                OleDbCommand cmd = new OleDbCommand("select MSGID,userid,MSGFROM,MSGTO,MSGTOSEND,MSGQUEDON,SCHEDSMS,SCHEDDT,SCHEDTIME,MSGTYPE from SMS10_QUEDMSGS where userid='" + EscapeSql(userid) + "' and MsgStatus in ('R' , 'P' , 'S')", conn);

                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "SMS10_QUEDMSGS");
            }
            catch (Exception)
            {
            }
            finally
            {
                conn.Close();
            }
            return ds;
        }




        /// <summary>
        /// Sums MsgCount over the user's R, P and S rows; for example, rows with counts 1, 2 and 3
        /// give 6. With no matching rows, SUM yields a null value, the Int64 conversion of DBNull
        /// throws, and the inner catch leaves cnt at 0.
        /// </summary>
        public static long getOutBoxMsgCnt(string userid)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            long cnt = 0;
            DataSet ds = new DataSet();
            try
            {

                OleDbCommand cmd = new OleDbCommand("select sum(MsgCount) as cnt from SMS10_QUEDMSGS  where userid='" + EscapeSql(userid) + "'  and MsgStatus in ('R' , 'P' , 'S')", conn);

                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "SMS10_QUEDMSGS");
                try
                {
                    cnt = Convert.ToInt64(ds.Tables[0].Rows[0][0]);
                }
                catch
                { }
            }
            catch (Exception)
            {
            }
            finally
            {
                conn.Close();
            }
            return cnt;


        }

        /// <summary>
        /// Sums MsgCount over the user's rows with status F, returning 0 when there are none or
        /// when the query fails, in the same way as getOutBoxMsgCnt.
        /// </summary>
        public static long getOutBoxErrMsgCnt(string userid)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            long cnt = 0;
            DataSet ds = new DataSet();
            try
            {
                OleDbCommand cmd = new OleDbCommand("select sum(MsgCount) as cnt from SMS10_QUEDMSGS  where userid='" + EscapeSql(userid) + "'  and MsgStatus ='F'", conn);
                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "SMS10_QUEDMSGS");
                try
                {
                    cnt = Convert.ToInt64(ds.Tables[0].Rows[0][0]);
                }
                catch
                { }
            }
            catch (Exception)
            {
            }
            finally
            {
                conn.Close();
            }
            return cnt;


        }

        /// <summary>
        /// Sums MsgCount over all of the user's sent rows. No rows, a null sum or a failed query
        /// all return 0.
        /// </summary>
        public static long getSentItemsCnt(string userid)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            long cnt = 0;
            DataSet ds = new DataSet();
            try
            {
                OleDbCommand cmd = new OleDbCommand("select sum(MsgCount) as cnt from SMS05_SENTMSGS  where userid='" + EscapeSql(userid) + "'", conn);
                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "SMS05_SENTMSGS");

                try
                {
                    cnt = Convert.ToInt64(ds.Tables[0].Rows[0][0]);
                }
                catch
                { }
            }
            catch (Exception)
            {
            }
            finally
            {
                conn.Close();
            }
            return cnt;

        }

        /// <summary>
        /// Builds the outbox grid for every queued row of the user, newest MSGID first, and
        /// includes failed rows. The SWITCH calls turn codes into labels. For SCHEDSMS and msgtype,
        /// a code with no matching pair yields null. MSGStatus has a final true branch, so any
        /// other code shows as INVALID.
        /// </summary>
        public static DataTable getOutBoxDataTable(string userid)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(Globals.conStr))
                {
                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        using (OleDbDataAdapter da = new OleDbDataAdapter())
                        {
                            cmd.CommandText = "select MSGID as [MessageID],MSGFROM as [Sender],MSGTO as [MessageTo],MSGTOSEND as [Message], MSGCOUNT as MessageCount,MSGQUEDON AS [QUEUED ON],SWITCH(SCHEDSMS='0','No',SCHEDSMS='1','Yes') as [ScheduledSMS],scheddt as [ScheduledDate],schedtime as [ScheduledTime], SWITCH  (msgtype='0','Text' , msgtype='1', 'Flash', msgtype='2' , 'Unicode' ) as [MessageType] ,SWITCH (MSGStatus='R','READY',MSGStatus='F','FAILED',MSGStatus='S','RESUBMITTED',MSGStatus='P','PRIORITY SMS',true,'INVALID') AS [Message Status], ErrorDetails as [Error Details]  from SMS10_QUEDMSGS where userid ='" + EscapeSql(userid) + "' order by MSGID desc";
                            cmd.Connection = conn;
                            conn.Open();
                            da.SelectCommand = cmd;

                            da.Fill(dt);
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return dt;
        }

        /// <summary>
        /// This method inserts an entry into sent message table
        /// </summary>
        /// <param name="smsType">SMS Type-Text,Unicode,Flash</param>
        /// <param name="Msg">Message</param>
        /// <param name="strMob">Mobile nos seperated by comma</param>
        /// <param name="senderid">Senderid</param>
        /// <param name="uid">User Id</param>
        /// <param name="pwd">Password</param>
        /// <param name="sched">Whether it is scheduled or not. True/False</param>
        /// <param name="scheddt">Scheduled Date.</param>
        /// <param name="schedtime">Scheduled Time.</param>
        /// <param name="MsgStatus">Message Status</param>
        /// <param name="deliveryreportIds">Delivery report ids</param>
        /// <param name="deliverystatus">Delivery status</param>
        public static int insertSentItems(string smsType, string Msg, string strMob, string sid, string uid, string pwd, string sched,
            string scheddt, string schedtime, string MsgStatus, string deliverystatus, string deliveryreportIds, out string errorMsg)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                string strSQL = "Insert into SMS05_SENTMSGS(userid,msgfrom,msgto,msgtosend,SCHEDSMS,scheddt,schedtime,msgtype,MSGSTATUS,DELIVERYSTATUS,MsgReportIds) values('" + uid.Replace("'", "''") + "','" + sid.Replace("'", "''") + "','" + strMob.Replace("'", "''") + "','" + Msg.Replace("'", "''") + "','" + EscapeSql(sched) + "','" + EscapeSql(scheddt) + "','" + EscapeSql(schedtime) + "','" + EscapeSql(smsType) + "','" + EscapeSql(MsgStatus) + "','" + deliverystatus.Replace("'", "''") + "','" + EscapeSql(deliveryreportIds) + "')";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Expects a single id. A comma list would be rewritten into an invalid comparison, so the
        /// statement fails and 1 is returned.
        /// </summary>
        public static int deleteQueuedMsg(string Msgid, out string errorMsg)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                string strSQL = "delete * from SMS10_QUEDMSGS where MSGID =" + ToNumberList(Msgid);
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Deletes the queued rows whose ids are in the list; for example "4, 9" becomes in (4,9).
        /// An empty string or any non-integer item throws in ToNumberList, so nothing is deleted
        /// and 1 is returned.
        /// </summary>
        public static int DeleteOutBoxMsgs(string Msgids, out string errorMsg)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                string strSQL = "delete * from SMS10_QUEDMSGS where MSGID in (" + ToNumberList(Msgids) + ")";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Works like DeleteOutBoxMsgs but on the sent-message table, with the same list rules and
        /// failure result.
        /// </summary>
        public static int DeleteSentMsgs(string Msgids, out string errorMsg)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                string strSQL = "delete * from SMS05_SENTMSGS where MSGID in (" + ToNumberList(Msgids) + ")";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                conn.Close();
            }
        }


        /// <summary>
        /// Sets the status and error text of one queued row. A null errorMessage throws and returns
        /// 1. A null statuscode stores an empty status, which getOutBoxDataTable then shows as
        /// INVALID and which none of the outbox counters include.
        /// </summary>
        public static int intUpdateQueuedMsg(string Msgid, string statuscode, string errorMessage, out string errorMsg)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                string strSQL = "update SMS10_QUEDMSGS set MSGStatus='" + EscapeSql(statuscode) + "',ErrorDetails='" + errorMessage.Replace("'", "''") + "' where MSGID=" + ToNumberList(Msgid);
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Sets the same status on every listed queued row in one statement; for example "3,5" with
        /// "S" marks both rows S, so they count as pending again in getOutBoxMsgCnt.
        /// </summary>
        public static int updateMsgStatus(string Msgids, string statuscode, out string errorMsg)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                string strSQL = "update SMS10_QUEDMSGS set MSGStatus='" + EscapeSql(statuscode) + "' where MSGID in (" + ToNumberList(Msgids) + ")";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Builds the sent-items grid, newest MSGSENTON first. It shows the raw status code next to
        /// the delivery status, and maps the schedule and type codes with SWITCH, so unmatched
        /// codes give null.
        /// </summary>
        public static DataTable getSentItemDataTable(string userid)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(Globals.conStr))
                {
                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        using (OleDbDataAdapter da = new OleDbDataAdapter())
                        {
                            cmd.CommandText = "select MSGID as [MessageID],msgfrom as [Sender],msgto as [MessageTo],msgtosend as [Message], MSGCOUNT as MessageCount, SWITCH(SCHEDSMS='0','No',SCHEDSMS='1','Yes') as [ScheduledSMS],scheddt as [ScheduledDate],schedtime as [ScheduledTime], SWITCH  (msgtype='0','Text' , msgtype='1', 'Flash', msgtype='2' , 'Unicode' ) as [MessageType]  ,MSGSTATUS as [StatusCode],DELIVERYSTATUS as [Status],MsgReportIds as [ReportID] from SMS05_SENTMSGS where userid='" + EscapeSql(userid) + "' ORDER BY MSGSENTON DESC";
                            cmd.Connection = conn;
                            conn.Open();
                            da.SelectCommand = cmd;

                            da.Fill(dt);
                            conn.Close();
                        }
                    }

                }
            }
            catch (Exception)
            {
            }
            return dt;
        }

        /// <summary>
        /// Changes only an existing row, so a user without one is left unchanged and still gets 0.
        /// msgCount must be one integer, for example " 250" is stored as 250. A value above 32767
        /// can be saved but later makes the Int16 conversion in getDefaultBulkMsgCount throw.
        /// </summary>
        public static int UpdateMaxBulkMsgCount(string userid, string msgCount, out string errorMsg)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                string strSQL = "update SMS30_BULKMSGCOUNT set msgcount=" + ToNumberList(msgCount) + " where userid='" + EscapeSql(userid) + "'";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Makes one route the user's default in two steps: the matching route first gets flag 1,
        /// then every other route gets flag 0. If uri matches none of the user's routes, every
        /// route ends with 0, and getDomainDefaultURI returns its fixed fallback.
        /// </summary>
        public static int UpdateDefaultURI(string userid, string uri, out string errorMsg)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                string strSQL = "update SMS25_SMSROUTS set defaultflg=1 where userid='" + EscapeSql(userid) + "' and routeURL='" + EscapeSql(uri) + "'";
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();

                strSQL = "update SMS25_SMSROUTS set defaultflg=0 where userid='" + EscapeSql(userid) + "' and routeURL <> '" + EscapeSql(uri) + "'";
                cmd = new OleDbCommand(strSQL, conn);
                cmd.ExecuteNonQuery();
                errorMsg = "";
                return 0;
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                return 1;
            }
            finally
            {
                conn.Close();
            }
        }


        #region      CSV functions

        /// <summary>
        /// Create a DataTable from a CSV file.
        /// </summary>
        /// <param name="filePath">The path to the CSV file.</param>
        /// <param name="isHeadings">Whether the first row holds the column names.</param>
        /// <returns>A DataTable.</returns>
        public static DataTable GetDataTabletFromCSVFile(string filePath, bool isHeadings)
        {
            DataTable csvData = null;
            try
            {
                using (TextFieldParser csvReader = new TextFieldParser(filePath))
                {
                    if (isHeadings == true)
                    {
                        csvData = GetDataTableFromTextFieldParser(csvReader);
                    }
                    else {
                        csvData = GetDataTableFromTextFieldParserNoHeadings(csvReader);
                    }
                }
            }
            catch (Exception)
            {
                csvData = new DataTable();
            }

            return csvData;
        }

        /// <summary>
        /// Create a DataTable from CSV text.
        /// </summary>
        /// <param name="csvBody">The contents of the CSV as a string.</param>
        /// <param name="isHeadings">Whether the first row holds the column names.</param>
        /// <returns>A DataTable.</returns>
        public static DataTable GetDataTableFromCsvString(string csvBody, bool isHeadings)
        {
            DataTable csvData = null;
            try
            {
                MemoryStream csvStream = new MemoryStream();
                StreamWriter csvStreamWriter = new StreamWriter(csvStream);
                csvStreamWriter.Write(csvBody);
                csvStreamWriter.Flush();
                csvStream.Position = 0;
                using (TextFieldParser csvReader = new TextFieldParser(csvStream))
                {
                    if (isHeadings == true)
                    {
                        csvData = GetDataTableFromTextFieldParser(csvReader);
                    }
                    else {
                        csvData = GetDataTableFromTextFieldParserNoHeadings(csvReader);
                    }
                }
            }
            catch (Exception)
            {
                csvData = new DataTable();
            }

            return csvData;
        }

        /// <summary>
        /// Create a DataTable from a TextFieldParser.
        /// </summary>
        /// <param name="textFieldParser">The TextFieldParser object.</param>
        /// <returns>A DataTable.</returns>
        private static DataTable GetDataTableFromTextFieldParser(TextFieldParser textFieldParser)
        {
            DataTable csvData = null;
            try
            {
                textFieldParser.SetDelimiters(new string[] { "," });

                //csvData holds our final DataTable
                textFieldParser.HasFieldsEnclosedInQuotes = true;
                string[] colFields = textFieldParser.ReadFields();
                //Build DataColumn objects for our csvData DataTable
                //Then add the DataColumn objects to the DataTable
                csvData = new DataTable();
                foreach (string column in colFields)
                {
                    DataColumn datacolumn = new DataColumn(column);
                    datacolumn.AllowDBNull = true;
                    csvData.Columns.Add(datacolumn);
                }

                //The while loop reads the file using the readfields property
                //on textfieldparser and assigns all the values into an array.
                //csvData.Rows.Add is used to move the array values into a row in the DataTable.
                while (!textFieldParser.EndOfData)
                {
                    string[] fieldData = textFieldParser.ReadFields();
                    //Making empty value as null
                    for (int i = 0; i < fieldData.Length; i++)
                    {
                        if (fieldData[i] == "")
                        {
                            fieldData[i] = null;
                        }
                    }
                    //Add each line of the CSV file in a row of the data table.
                    csvData.Rows.Add(fieldData);
                }
            }
            catch (Exception)
            {
                csvData = new DataTable();
            }

            return csvData;
        }

        /// <summary>
        /// The first record sets the column count and the names "Column 0", "Column 1" and so on,
        /// and it is also added as a data row. A later record with more fields than that first one
        /// throws, and the whole result becomes an empty table.
        /// </summary>
        private static DataTable GetDataTableFromTextFieldParserNoHeadings(TextFieldParser textFieldParser)
        {

            DataTable csvData = null;
            try
            {
                textFieldParser.SetDelimiters(new string[] { "," });

                //csvData holds our final DataTable
                textFieldParser.HasFieldsEnclosedInQuotes = true;
                bool isFirstRow = true;
                csvData = new DataTable();
                //The while loop reads the file using the readfields property
                //on textfieldparser and assigns all the values into an array.
                //csvData.Rows.Add is used to move the array values into a row in the DataTable.
                while (!textFieldParser.EndOfData)
                {
                    string[] fieldData = textFieldParser.ReadFields();
                    if (isFirstRow == true)
                    {
                        for (int i = 0; i < fieldData.Length; i++)
                        {
                            DataColumn datacolumn = new DataColumn("Column " + i);
                            datacolumn.AllowDBNull = true;
                            csvData.Columns.Add(datacolumn);
                        }
                        isFirstRow = false;
                    }
                    //Making empty value as null
                    for (int i = 0; i < fieldData.Length; i++)
                    {
                        if (fieldData[i] == "")
                        {
                            fieldData[i] = null;
                        }
                    }
                    //Add each line of the CSV file in a row of the data table.
                    csvData.Rows.Add(fieldData);
                }
            }
            catch (Exception)
            {
                csvData = new DataTable();
            }

            return csvData;

        }
        #endregion

        /// <summary>
        /// This method executes the queries and returns true if successfull and false if fails
        /// </summary>
        /// <param name="sql">Database queries</param>
        /// <returns>True/False</returns>
        public static bool executeNonQuery(string sql)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            try
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                conn.Close();
            }
            return true;
        }
        /// <summary>
        /// This method returns true if the record exists, otherwise false
        /// </summary>
        /// <param name="sql">Database queries</param>
        /// <returns>True/False</returns>
        public static bool chkRecordExist(string sql)
        {
            OleDbConnection conn = new OleDbConnection(Globals.conStr);
            conn.Open();
            DataSet ds = new DataSet();
            try
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                adapter.Fill(ds, "tbl_temp");

                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        return true;
                    }
                }
                ds.Clear();
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                conn.Close();
            }

            return false;
        }
    }

}
