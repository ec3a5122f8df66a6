// Stand-in for the bulk SMS gateway, which cannot be reached here. A console program that the
// client reaches as its HTTP proxy: it listens on 127.0.0.1, asks for Basic proxy credentials and
// answers the gateway's api/*.aspx calls for any host, from the accounts in accounts.txt beside it.
// Registrations, password changes, credits and message IDs live while it runs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace AllaNex.Gateway
{
    public class GatewayServer
    {
        public const string ProxyUser = "gateway";
        public const string ProxyPassword = "gateway-pass";
        private const string InvalidLogin = "04 - Invalid login name or password";

        private class Account
        {
            public string Password;
            public string TypeCode;
            public string TypeText;
            public int Credits;
            public string Mobile;
            public List<string> SenderIDs;
        }

        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly TcpListener listener;
        private int lastMsgID;

        public static void Main(string[] args)
        {
            GatewayServer server = new GatewayServer(args.Length > 0 ? int.Parse(args[0]) : 8089, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.txt"));
            server.Start();
            Console.WriteLine("Gateway stand-in listening on 127.0.0.1:{0}; proxy user name: {1}, proxy password: {2}", server.Port, ProxyUser, ProxyPassword);
            Thread.Sleep(Timeout.Infinite);
        }

        public GatewayServer(int port, string seedFile)
        {
            foreach (string line in File.ReadAllLines(seedFile))
            {
                string[] f = line.Split(',');
                if (line.StartsWith("#") || f.Length < 7)
                {
                    continue;
                }
                accounts[f[0]] = new Account { Password = f[1], TypeCode = f[2], TypeText = f[3], Credits = int.Parse(f[4]), Mobile = f[5], SenderIDs = new List<string>(f[6].Split(';')) };
            }
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            Thread accept = new Thread(delegate ()
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (SocketException)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(delegate { Serve(client); });
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        /// <summary>
        /// A proxy request line names the whole URL. Without the proxy credentials the answer is
        /// 407 and the connection stays open a while for the retry; any other answer closes it.
        /// </summary>
        private void Serve(TcpClient client)
        {
            client.ReceiveTimeout = 2000;
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string status = "407";
                    while (status.StartsWith("407"))
                    {
                        string requestLine = reader.ReadLine();
                        if (requestLine == null)
                        {
                            return;
                        }
                        string[] request = requestLine.Split(' ');
                        string credentials = null;
                        string line;
                        while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        {
                            if (line.StartsWith("Proxy-Authorization:", StringComparison.OrdinalIgnoreCase))
                            {
                                credentials = line.Substring(20).Trim();
                            }
                        }
                        status = "200 OK\r\nConnection: close";
                        string body = "";
                        Uri uri;
                        if (credentials != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ProxyUser + ":" + ProxyPassword)))
                        {
                            status = "407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"gateway\"";
                        }
                        else if (request.Length < 2 || !Uri.TryCreate(request[1], UriKind.Absolute, out uri) || (body = Answer(uri)) == null)
                        {
                            status = "404 Not Found\r\nConnection: close";
                            body = "";
                        }
                        byte[] data = Encoding.UTF8.GetBytes(body);
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        private string Answer(Uri uri)
        {
            NameValueCollection q = HttpUtility.ParseQueryString(uri.Query);
            string page = uri.AbsolutePath.Substring(uri.AbsolutePath.LastIndexOf('/') + 1).ToLowerInvariant();
            string uid = q["uid"] ?? "";
            Account account;
            lock (accounts)
            {
                if (page == "register.aspx")
                {
                    if (accounts.ContainsKey(uid))
                    {
                        return "05 - Login name already taken";
                    }
                    accounts[uid] = new Account { Password = q["pwd"], TypeCode = "01", TypeText = "Promotional", Credits = 100, Mobile = q["mobile"], SenderIDs = new List<string> { "ALLANX" } };
                    return "01 - " + DateTime.Today.AddYears(1).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                }
                if (!accounts.TryGetValue(uid, out account))
                {
                    return InvalidLogin;
                }
                if (page == "forgotpwd.aspx")
                {
                    Console.WriteLine("SMS to {0}: your password is {1}", account.Mobile, account.Password);
                    return "01 - Password sent to your registered mobile number";
                }
                if (account.Password != q["pwd"])
                {
                    return InvalidLogin;
                }
                switch (page)
                {
                    case "login.aspx":
                        return account.TypeCode + " - " + account.TypeText;
                    case "changepwd.aspx":
                        account.Password = q["newpwd"];
                        return "01 - Password changed";
                    case "creditcheck.aspx":
                        return "01 - " + account.Credits;
                    case "getsenderids.aspx":
                        List<string> items = new List<string>();
                        foreach (string sid in account.SenderIDs)
                        {
                            items.Add((items.Count == 0 ? "01" : "00") + ":1:" + sid);
                        }
                        return string.Join(",", items);
                    case "smsapi.aspx":
                        return Submit(account, q);
                }
            }
            return null;
        }

        /// <summary>
        /// One credit a number; a Unicode message (type 2) arrives as UTF-16 big-endian hex.
        /// </summary>
        private string Submit(Account account, NameValueCollection q)
        {
            string[] numbers = (q["mobile"] ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (!account.SenderIDs.Contains(q["sid"] ?? ""))
            {
                return "102 - Invalid sender ID";
            }
            if (numbers.Length > account.Credits)
            {
                return "103 - Insufficient credits";
            }
            account.Credits -= numbers.Length;
            int msgID = ++lastMsgID;
            string text = q["msg"] ?? "";
            string type = q["type"] == "1" ? "Flash" : "Text";
            if (q["type"] == "2")
            {
                byte[] bytes = new byte[text.Length / 2];
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
                }
                text = Encoding.BigEndianUnicode.GetString(bytes);
                type = "Unicode";
            }
            foreach (string number in numbers)
            {
                Console.WriteLine("MsgID#{0} to {1} from {2} ({3}): {4}", msgID, number, q["sid"], type, text);
            }
            if (q["sched"] == "1")
            {
                return "101 - Message scheduled for " + q["dt"] + " " + q["time"] + ". MsgID#" + msgID;
            }
            return "100 - Message submitted. MsgID#" + msgID;
        }
    }
}
