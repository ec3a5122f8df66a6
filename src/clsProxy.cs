/*
 * Helpers for web access and for storing settings from server replies. GetWebResource fetches a
 * URI as trimmed text through the proxy that GetWebProxy builds from a ProxyConfiguration,
 * decrypting the password with Encryption when the flag is set. savesettings and
 * savesettingsValidity take reply text whose first two characters are a status code, and they save
 * user settings for the success codes. OpenPage hands a URL to the system.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace AllaNex.DRABETRO
{
    static class clsProxy
    {
        /// <summary>
        /// Returns the system-wide default proxy, which GetWebProxy falls back to.
        /// </summary>
        public static IWebProxy GetEmptyWebProxy()
        {
            return WebRequest.DefaultWebProxy;
        }

        public static IWebProxy GetWebProxy(ProxyConfiguration proxy)
        {
            IWebProxy webproxy = GetEmptyWebProxy();
            try
            {
                // Any field that equals string.Empty, or a port of 0, keeps the default proxy; a
                // null field is not equal to string.Empty and passes this check.
                if (string.Empty == proxy.UserName ||
                    string.Empty == proxy.PassWord ||
                    string.Empty == proxy.Host ||
                    proxy.Port == 0)
                {
                    return webproxy;
                }

                string password = proxy.PassWord;

                if (proxy.Encryption)
                {
                    // Uses Decrypt's defaults, the dash-separated string form and RSA; a failed
                    // decryption yields null here.
                    password =
                        (string)Encryption.Decrypt(password, typeof(string));
                }

                NetworkCredential creds =
                    new NetworkCredential(proxy.UserName, password);

                // If WebProxy rejects the host and throws, the catch below leaves the default
                // proxy in place.
                webproxy = new WebProxy(proxy.Host, proxy.Port);
                webproxy.Credentials = creds;
            }
            catch (Exception)
            {
            }
            return webproxy;
        }

        /// <summary>
        /// On code 01, ValidUpto gets everything from index 4 on, skipping the code and the two
        /// characters after it, so 01: abc stores abc; that path needs at least four characters.
        /// Any other code copies the whole reply into errMsg. A reply shorter than two characters
        /// makes Substring throw to the caller.
        /// </summary>
        public static bool savesettingsValidity(string responsemsg, ref string errMsg)
        {
            if (responsemsg.Substring(0, 2) == "01")
            {
                Properties.Settings.Default.ValidUpto = responsemsg.Substring(4);
                Properties.Settings.Default.Save();
                return true;
            }
            else
            {
                errMsg = responsemsg;
                return false;
            }
        }
        /// <summary>
        /// Codes 01, 02 and 03 store the code as LoginType and the text from index 4 on as
        /// LoginTypeString, then save. Codes 04, 99 and 88 only set errnum and leave errMsg
        /// untouched. Any other reply goes whole into errMsg, with errnum untouched. Replies too
        /// short for Substring throw, as in savesettingsValidity.
        /// </summary>
        public static bool savesettings(string responsemsg, ref string errMsg, ref string errnum)
        {

            if (responsemsg.Substring(0, 2) == "01")
            {
                Properties.Settings.Default.LoginType = "01";
                Properties.Settings.Default.LoginTypeString = responsemsg.Substring(4);
                Properties.Settings.Default.Save();
                return true;
            }
            else if (responsemsg.Substring(0, 2) == "02")
            {
                Properties.Settings.Default.LoginType = "02";
                Properties.Settings.Default.LoginTypeString = responsemsg.Substring(4);
                Properties.Settings.Default.Save();
                return true;
            }
            else if (responsemsg.Substring(0, 2) == "03")
            {
                Properties.Settings.Default.LoginType = "03";
                Properties.Settings.Default.LoginTypeString = responsemsg.Substring(4);
                Properties.Settings.Default.Save();
                return true;
            }
            else if (responsemsg.Substring(0, 2) == "04")
            {
                errnum = "04";
                return false;
            }
            else if (responsemsg.Substring(0, 2) == "99")
            {
                errnum = "99";
                return false;
            }
            else if (responsemsg.Substring(0, 2) == "88")
            {
                errnum = "88";
                return false;
            }
            else
            {
                errMsg = responsemsg;
                return false;
            }
        }

        /// <summary>
        /// Starts the URL with Process.Start, which on .NET Framework hands it to the handler the
        /// system registers for it; any failure is ignored.
        /// </summary>
        public static void OpenPage(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the trimmed body, or the exception's message when the request fails, so the
        /// caller gets text either way.
        /// </summary>
        public static string GetWebResource(Uri uri, ProxyConfiguration proxy)
        {
            string responseBody = "";
            // Created outside the try, so a URI that doesn't produce an HttpWebRequest makes the
            // cast throw to the caller.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.UserAgent = "AllaNex";
            httpWebRequest.Proxy = clsProxy.GetWebProxy(proxy);
            HttpWebResponse httpWebResponse = null;
            try
            {
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                // The gateway's replies are UTF-8.
                using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
                {
                    // Trim strips whitespace around the reply, so any status code sits at its
                    // first characters.
                    responseBody = streamReader.ReadToEnd().Trim();
                }
            }
            catch (Exception exp)
            {
                responseBody = exp.Message;
                // A failing request may still carry a response, which holds its connection too.
                WebException webException = exp as WebException;
                if (webException != null && webException.Response != null)
                {
                    webException.Response.Close();
                }
            }
            finally
            {
                // The response is closed on every path so that its connection is free for the next
                // request.
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
            }
            return responseBody;
        }
    }
}
