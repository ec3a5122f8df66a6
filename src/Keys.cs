/*
 * Holds one RSA key, stored as UTF-8 bytes of the RSAKeyValue XML that
 * RSACryptoServiceProvider.FromXmlString reads, and hands it back as a string through RSA.
 * Encryption reads RSA for both encrypting and decrypting, so this single key string serves both
 * directions.
 */
using System;
using System.Text;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// The key bytes are encoded once when the type is initialized; each read of RSA decodes them
    /// into a new string.
    /// </summary>
    public class Keys
    {
        //rsa key
        private static readonly Byte[] rsakey = new UTF8Encoding().GetBytes("<RSAKeyValue><Modulus>9oaiFzD0ioOtj3yOYn0l2kW6SP9XsiqDd7QaKdLKPJsrZfRDkyQS4lYWWyCwwgvS4sxyE1tlouLP+fDWKcx/5zDs0MYBguKy870B/qSpFh3iB+R5MoIvHQlPMjO1pRxi10Cj/BZsauGkML7euswFYitceyS37TC2TZ1uU1U2WqPL9aMkuQXtiVIFWwvnE2nV85F33g9fV6UYcZKnNmr1razotlygaXVKY+DjWiVfPtT3wp9U0sQfoMQLvCv9x9aWfvW+1CXf9nEY2bANyaBABRUhV8EcMEvU028y1krPEbXznsHo9rUX5lqZsCwnXNmqUspaZUsJGI6KGBgnLAEDpw==</Modulus><Exponent>AQAB</Exponent><P>/PCHdYIt4X+7rlUUpEWhrIYnuveolYKJmdH7cyi+ZElryvCjn4fLpci6AOCvNDGAgoi/j/TIweyEqB3iB3kZXY5bFBdsf1xIHE/aGEC/IixHcytGNzpD/yUWbJ71KnxiZZTDE4IzSzyo0zD8Q+IDQwKVCq494EyyY/zQWqgd150=</P><Q>+YI864zM1EoqJV2CGnJShYPjWGwKtE+IRyhCyjEUTK1D1FDOs19Txi3OICmr19aZGKLq+MjT0WY6FIRe07AmPdmXLEsju/2TpOn0NcQ5EmN6i8ykuqOeJdg1wV6anLtwI4burk5YPwK2qmwXY+wUZQ9uki93+ZGF63qBRPMGHxM=</Q><DP>YU06HtcsRTH5BfBO13692ftlr0P0Q0eLHXQssbk7vKKN5+y4VPdNPQJBo3LLk11znUNzxbIZxJfy1CVivRM10cqgeNMl9ryONO327RuDK2czOTetdDNi0vT2cmSX1Xcx9vfKL2gHyWqVW2DdulNog8+rfAdZYD7A5Tvs/uLrT/U=</DP><DQ>kqDZEExUa0WScxb6yHP6zv/s8R+9Qq2ilr6wUYZ6OX1xaSp77qnM36A3jGsw080Hd5T2pXHQGTUMWNZZq+nO73YaAyu9OlMRG09p9tbz+zx+3f1LqWtSG0duf88K6aS1iAtZ5RGhhpYfpxOSw2QPsDxbbIl85iuBGhuKMGzpYgU=</DQ><InverseQ>VTlh82A7bAEgzUNAnupyl1aGLeEu1744tN/Q15Wt40MuuKP2BsDXwcwV4oxyEcqecLmhuvG8fxBwMBDkUHx5K5kbNc9m0ziMDNStE9rFSm+nF13DLg8VqOtXhNYk5OK6PiUxnaHeoUxu+crg4HXC7XxIybkRLg4A+hzD2PZqkD8=</InverseQ><D>Sj8+LjHmVJlX+nEPCQacEeMSOc39gYFgWvr5LkN3+UzagzhP6c7hiR1YWlW8JpUdDIV6je3m7GnXLXWlaq1WkDCiAjbAWcUhFFuGcETzT9/sJWhgQCAJRHt7SKleOb4U3rNvMAso1//hTXUO679ql6hrkAL9Cgizvyh9A8gUOLOo9GNXFq2OOq7BPfUbFICXv0tkk52MNdCi0eOwhmmtuFcMepPeiDSIavJig1lyOnevaR+NH4nrrcvXiPzSTmU2djXtLRReoXIxE8wPz5C08r75CVgdIvkFpj6hxQx/TtY5TAPfZpT5PqM+T1n/gOVZfFze1CjQMoep3KYuSijpMQ==</D></RSAKeyValue>");

        public static string RSA
        {
            get
            {
                return ConvertToXml(rsakey);
            }
        }
       
        /// <summary>
        /// Decodes the bytes as UTF-8; if decoding throws, the exception is dropped and the empty
        /// string is returned.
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
