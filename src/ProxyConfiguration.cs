/*
 * Holds the proxy settings that clsProxy.GetWebProxy reads. An empty user name, password or host,
 * or a port of 0, makes GetWebProxy fall back to the default proxy, and all four start out that
 * way.
 */
namespace AllaNex.DRABETRO
{
    public class ProxyConfiguration
    {
        private string username=string.Empty;
        private string password=string.Empty;
        private string host=string.Empty;
        private int port=0;
        /// <summary>
        /// When true, PassWord holds the string form made by Encryption.Encrypt, and GetWebProxy
        /// decrypts it before use.
        /// </summary>
        private bool encryption;
        
        public string UserName 
        {
            get {return username;}
            set {username = value;}
        }
        
        public string PassWord
        {
            get {return password;}
            set {password = value;}
        }
        
        public string Host
        {
            get {return host;}
            set {host = value;}
        }
        
        public int Port
        {
            get {return port;}
            set {port = value;}
        }

        public bool Encryption
        {
            get { return encryption; }
            set { encryption = value; }
        }
    }
}
