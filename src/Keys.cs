using System;
using System.Text;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Holds the RSA key XML that both EncryptRSA and DecryptRSA load.
    /// </summary>
    public class Keys
    {
        //rsa key
        private static readonly Byte[] rsakey = new UTF8Encoding().GetBytes("<RSAKeyValue>RSA_KEY_PLACEHOLDER</RSAKeyValue>");

        public static string RSA
        {
            get
            {
                return ConvertToXml(rsakey);
            }
        }
       
        /// <summary>
        /// Turns the stored UTF-8 bytes back into the XML string; a decoding failure gives an empty
        /// string.
        /// </summary>
        private static string ConvertToXml(byte[] key)
        {
            string ret = string.Empty;
            try
            {
                ret = new UTF8Encoding().GetString(key);
            }
            catch (Exception)
            {
                ret = string.Empty;
            }
            return ret;
        }         
    }
}
