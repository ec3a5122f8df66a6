/*
 * Turns an object into RSA-encrypted data in one of several shapes and back again. Encrypt
 * serializes the value with BinaryFormatter into a MemoryStream, and EncryptRSA encrypts it block
 * by block with the key from Keys.RSA. The result can be a stream, a dash-separated decimal
 * string, an XmlDocument wrapping that string, its root node, or an XmlWriter. Decrypt walks the
 * same chain in reverse: from the given shape to the string, then to bytes, a decrypted stream and
 * finally an object checked against the expected type. The public Encrypt and Decrypt catch every
 * exception and return null in its place.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace AllaNex.DRABETRO
{
    public class Encryption
    {
        /// <summary>
        /// Used by every overload that leaves these out: the dash-separated string form and RSA.
        /// </summary>
        private static readonly EncryptionType DefaultEncryptionType = EncryptionType.String;
        private static readonly CryptoProvider DefaultCryptoProvider = CryptoProvider.RSA;

        /// <summary>
        /// Shape of the encrypted value; Encrypt has no case for XmlReader and Decrypt none for
        /// XmlWriter, so both fall to the string branch of their switch.
        /// </summary>
        public enum EncryptionType
        {
            Stream,
            String,
            XmlDocument,
            XmlNode,
            XmlReader,
            XmlWriter
        }
        public enum CryptoProvider
        {
            RSA
        }

        /// <summary>
        /// Limits BinaryFormatter during decryption to the one type the caller names.
        /// </summary>
        private sealed class ExpectedTypeBinder : SerializationBinder
        {
            private readonly Type expected;

            public ExpectedTypeBinder(Type expected)
            {
                this.expected = expected;
            }

            /// <summary>
            /// The formatter calls this with a type name from the stream. Only a full name equal to
            /// the expected type's passes, and the assembly name is not compared; with
            /// typeof(string), only System.String is accepted. Any other name, or any name when
            /// expected is null, throws SerializationException, which DecryptFromStream turns into
            /// null.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (expected != null && expected.FullName == typeName)
                {
                    return expected;
                }
                throw new SerializationException("Unexpected type: " + typeName);
            }
        }

        /// <summary>
        /// These overloads fill in DefaultEncryptionType, usexml false and DefaultCryptoProvider
        /// for whatever they leave out, then call the four-argument Encrypt.
        /// </summary>
        public static object Encrypt(object value)
        {
            return Encrypt(value, DefaultEncryptionType, false, DefaultCryptoProvider);
        }
        public static object Encrypt(object value, EncryptionType enctype)
        {
            return Encrypt(value, enctype, false, DefaultCryptoProvider);
        }
        public static object Encrypt(object value, CryptoProvider provider)
        {
            return Encrypt(value, DefaultEncryptionType, false, provider);
        }
        public static object Encrypt(object value, EncryptionType enctype, CryptoProvider provider)
        {
            return Encrypt(value, enctype, false, provider);
        }
        public static object Encrypt(object value, bool usexml)
        {
            return Encrypt(value, DefaultEncryptionType, usexml, DefaultCryptoProvider);
        }
        public static object Encrypt(object value, EncryptionType enctype, bool usexml)
        {
            return Encrypt(value, enctype, usexml, DefaultCryptoProvider);
        }
        public static object Encrypt(object value, bool usexml, CryptoProvider provider)
        {
            return Encrypt(value, DefaultEncryptionType, usexml, provider);
        }
        /// <summary>
        /// Picks the builder for enctype. The caller casts the result to Stream, XmlDocument,
        /// XmlNode or XmlWriter to match enctype, or to string for String and XmlReader. The result
        /// is null when any step fails.
        /// </summary>
        public static object Encrypt(object value, EncryptionType enctype, bool usexml, CryptoProvider provider)
        {
            object ret = null;
            try
            {
                if (CanEncrypt(value, usexml))
                {
                    switch (enctype)
                    {
                        case EncryptionType.Stream:
                            ret = EncryptToStream(value, usexml, provider);
                            break;
                        case EncryptionType.XmlDocument:
                            ret = EncryptToXmlDocument(value, usexml, provider);
                            break;
                        case EncryptionType.XmlNode:
                            ret = EncryptToXmlNode(value, usexml, provider);
                            break;
                        case EncryptionType.XmlWriter:
                            ret = EncryptToXmlWriter(value, usexml, provider);
                            break;
                        default:
                            ret = EncryptToString(value, usexml, provider);
                            break;
                    }
                }
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Overloads taking a string default to the String shape; those taking an object name
        /// enctype themselves. All of them end in the five-argument Decrypt.
        /// </summary>
        public static object Decrypt(string value, Type valuetype)
        {
            return Decrypt(value, valuetype, DefaultEncryptionType, false, DefaultCryptoProvider);
        }
        public static object Decrypt(object value, Type valuetype, EncryptionType enctype)
        {
            return Decrypt(value, valuetype, enctype, false, DefaultCryptoProvider);
        }
        public static object Decrypt(string value, Type valuetype, CryptoProvider provider)
        {
            return Decrypt(value, valuetype, DefaultEncryptionType, false, provider);
        }
        public static object Decrypt(object value, Type valuetype, EncryptionType enctype, CryptoProvider provider)
        {
            return Decrypt(value, valuetype, enctype, false, provider);
        }
        public static object Decrypt(string value, Type valuetype, bool usexml)
        {
            return Decrypt(value, valuetype, DefaultEncryptionType, usexml, DefaultCryptoProvider);
        }
        public static object Decrypt(object value, Type valuetype, EncryptionType enctype, bool usexml)
        {
            return Decrypt(value, valuetype, enctype, usexml, DefaultCryptoProvider);
        }
        public static object Decrypt(string value, Type valuetype, bool usexml, CryptoProvider provider)
        {
            return Decrypt(value, valuetype, DefaultEncryptionType, usexml, provider);
        }
        /// <summary>
        /// Inverse of Encrypt. value must have the shape named by enctype and valuetype must be the
        /// type that was encrypted, or null comes back; a null value throws inside a branch and
        /// also ends as null.
        /// </summary>
        public static object Decrypt(object value, Type valuetype, EncryptionType enctype, bool usexml, CryptoProvider provider)
        {
            object ret = null;
            try
            {
                if (CanDecrypt(value, valuetype, usexml))
                {
                    switch (enctype)
                    {
                        case EncryptionType.Stream:
                            ret = DecryptFromStream(value, valuetype, usexml, provider);
                            break;
                        case EncryptionType.XmlDocument:
                            ret = DecryptFromXmlDocument(value, valuetype, usexml, provider);
                            break;
                        case EncryptionType.XmlNode:
                            ret = DecryptFromXmlNode(value, valuetype, usexml, provider);
                            break;
                        case EncryptionType.XmlReader:
                            ret = DecryptFromXmlReader(value, valuetype, usexml, provider);
                            break;
                        // String and XmlWriter both land here; DecryptFromString returns null for
                        // anything that isn't a string.
                        default:
                            ret = DecryptFromString(value, valuetype, usexml, provider);
                            break;
                    }
                }
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        private static bool CanEncrypt(object value, bool usexml)
        {
            return true;
        }
        private static bool CanDecrypt(object value, Type valuetype, bool usexml)
        {
            return true;
        }
        /// <summary>
        /// Serializes value into a new MemoryStream and returns the RSA-encrypted copy, positioned
        /// at its end, or null if serializing or encrypting fails.
        /// </summary>
        private static Stream EncryptToStream(object value, bool usexml, CryptoProvider provider)
        {
            Stream stream = new MemoryStream();
            try
            {
                if (!usexml)
                {
                    BinaryFormatter serfmt = new BinaryFormatter();
                    serfmt.Serialize(stream, value);
                }
                switch (provider)
                {
                    case CryptoProvider.RSA:
                        // Serialize leaves the position after the last byte, and EncryptRSA reads
                        // from the current position; without this rewind it would encrypt a
                        // zero-filled buffer instead of the data.
                        stream.Position = 0;
                        // The local now refers to the encrypted stream, or to null if EncryptRSA
                        // failed.
                        stream = EncryptRSA(stream);
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                stream = null;
            }
            return stream;
        }
        /// <summary>
        /// Writes the encrypted bytes as decimal numbers joined by dashes; for example, the bytes
        /// 7, 200 and 0 become 7-200-0. Returns null when the stream could not be built.
        /// </summary>
        private static string EncryptToString(object value, bool usexml, CryptoProvider provider)
        {
            string ret = string.Empty;
            try
            {
                Stream stream = EncryptToStream(value, usexml, provider);
                if (stream != null)
                {
                    Byte[] data = new Byte[stream.Length];
                    // The stream comes back positioned at its end, so it is rewound before
                    // reading.
                    stream.Position = 0;
                    stream.Read(data, 0, data.Length);
                    string[] byteTexts = new string[stream.Length];
                    for (int i = 0; i < stream.Length; i++)
                    {
                        byteTexts[i] = data[i].ToString();
                    }
                    ret = String.Join("-", byteTexts);
                }
                else
                {
                    ret = null;
                }
            }
            catch
            {
                ret = null;
            }
            return ret;
        }
        /// <summary>
        /// Puts the string form as the text of a root element named encryptedData. Returns null
        /// when the string form is null.
        /// </summary>
        private static XmlDocument EncryptToXmlDocument(object value, bool usexml, CryptoProvider provider)
        {
            XmlDocument xdoc = new XmlDocument();
            XmlNode xnod = xdoc.CreateElement("encryptedData");
            xdoc.AppendChild(xnod);
            try
            {
                string encvalue = EncryptToString(value, usexml, provider);
                if (encvalue != null)
                {
                    xnod.InnerText = encvalue;
                }
                else
                {
                    xdoc = null;
                }
            }
            catch
            {
                xdoc = null;
            }
            return xdoc;
        }
        /// <summary>
        /// Returns the root element of that document; the node still belongs to the document, and
        /// DecryptFromXmlNode accepts it because XmlElement derives from XmlNode.
        /// </summary>
        private static XmlNode EncryptToXmlNode(object value, bool usexml, CryptoProvider provider)
        {
            XmlNode xnode = null;
            try
            {
                XmlDocument xdoc = EncryptToXmlDocument(value, usexml, provider);
                if (xdoc != null)
                {
                    xnode = xdoc.DocumentElement;
                }
                else
                {
                    xnode = null;
                }
            }
            catch
            {
                xnode = null;
            }
            return xnode;
        }
        /// <summary>
        /// Writes the document into an XmlTextWriter over a new UTF-8 MemoryStream and hands back
        /// the writer itself.
        /// </summary>
        private static XmlWriter EncryptToXmlWriter(object value, bool usexml, CryptoProvider provider)
        {
            XmlWriter xwriter = new XmlTextWriter(new MemoryStream(), System.Text.Encoding.UTF8);
            try
            {
                XmlDocument xdoc = EncryptToXmlDocument(value, usexml, provider);
                if (xdoc != null)
                {
                    xdoc.WriteTo(xwriter);
                }
                else
                {
                    xwriter = null;
                }
            }
            catch
            {
                xwriter = null;
            }
            return xwriter;
        }

        /// <summary>
        /// Decrypts the stream from its start and deserializes the plain bytes with a binder that
        /// admits only valuetype. Returns null when value isn't a stream, when DecryptRSA fails or
        /// when deserialization throws.
        /// </summary>
        private static object DecryptFromStream(object value, Type valuetype, bool usexml, CryptoProvider provider)
        {
            // Any concrete stream such as MemoryStream passes, since all of them derive from
            // Stream.
            if (!value.GetType().IsSubclassOf(typeof(Stream)))
            {
                return null;
            }
            object ret = null;
            try
            {
                // Encrypt hands its stream back positioned at the end, and DecryptRSA reads from
                // the current position.
                ((Stream)value).Position = 0;
                switch (provider)
                {
                    case CryptoProvider.RSA:
                        value = DecryptRSA((Stream)value);
                        break;
                    default:
                        break;
                }
                // DecryptRSA returns null on failure, which skips deserialization and leaves ret
                // null.
                if (value != null)
                {
                    ((Stream)value).Position = 0;
                    if (usexml)
                    {
                        ret = null;
                    }
                    else
                    {
                        BinaryFormatter deserfmt = new BinaryFormatter();
                        deserfmt.Binder = new ExpectedTypeBinder(valuetype);
                        ret = deserfmt.Deserialize(((Stream)value));
                    }
                }
            }
            catch
            {
                ret = null;
            }
            return ret;
        }
        /// <summary>
        /// Parses the dash-separated decimal text back into bytes and decrypts them through
        /// DecryptFromStream; value must be exactly a string.
        /// </summary>
        private static object DecryptFromString(object value, Type valuetype, bool usexml, CryptoProvider provider)
        {
            if (typeof(string) != value.GetType())
            {
                return null;
            }
            object ret = null;
            try
            {
                Stream stream = new MemoryStream();
                string[] byteTexts = ((string)value).Split(new char[] { '-' });
                Byte[] data = new Byte[byteTexts.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    // Each part is parsed in base 10, so 7-200-0 gives 7, 200 and 0. A part above
                    // 255 or with other characters throws, and the catch turns that into null.
                    data[i] = Convert.ToByte(byteTexts[i], 10);
                }
                stream.Write(data, 0, data.Length);
                stream.Position = 0;
                ret = DecryptFromStream(stream, valuetype, usexml, provider);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }
        /// <summary>
        /// Takes the root element's text, as written by EncryptToXmlDocument, and decodes it as the
        /// string form. The type check is exact, so a class derived from XmlDocument gives null.
        /// </summary>
        private static object DecryptFromXmlDocument(object value, Type valuetype, bool usexml, CryptoProvider provider)
        {
            if (typeof(XmlDocument) != value.GetType())
            {
                return null;
            }
            object ret = null;
            try
            {
                ret = DecryptFromString(((XmlDocument)value).DocumentElement.InnerText, valuetype, usexml, provider);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }
        /// <summary>
        /// Deep-copies the node into a new document with ImportNode and decodes its InnerText,
        /// which joins the text of all its descendants. A node from any document works, and every
        /// XmlNode subclass passes the check.
        /// </summary>
        private static object DecryptFromXmlNode(object value, Type valuetype, bool usexml, CryptoProvider provider)
        {
            if (!value.GetType().IsSubclassOf(typeof(XmlNode)))
            {
                return null;
            }
            object ret = null;
            try
            {
                XmlDocument xdoc = new XmlDocument();
                ret = DecryptFromString(xdoc.ImportNode((XmlNode)value, true).InnerText, valuetype, usexml, provider);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }
        /// <summary>
        /// Reads the node at the reader's current position, with its children, into a new document
        /// and decodes its InnerText. The reader moves past that node.
        /// </summary>
        private static object DecryptFromXmlReader(object value, Type valuetype, bool usexml, CryptoProvider provider)
        {
            if (!value.GetType().IsSubclassOf(typeof(XmlReader)))
            {
                return null;
            }
            object ret = null;
            try
            {
                XmlDocument xdoc = new XmlDocument();
                ret = DecryptFromString(xdoc.ReadNode((XmlReader)value).InnerText, valuetype, usexml, provider);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Encrypts the input with PKCS#1 v1.5 padding in blocks as long as the key allows, one
        /// cipher block each; input that fits one block gives a single cipher block.
        /// </summary>
        private static Stream EncryptRSA(Stream input)
        {
            Stream output = new MemoryStream();
            try
            {
                // A new provider is created and its key replaced by Keys.RSA; the using block
                // disposes it after all blocks are written.
                using (RSACryptoServiceProvider eProvider =
                    new RSACryptoServiceProvider())
                {
                    eProvider.FromXmlString(
                        Keys.RSA);
                    // Reads from the current position, so the caller must rewind first. With a
                    // 1024-bit key each block holds at most 117 bytes and yields 128 cipher bytes;
                    // 300 input bytes give blocks of 117, 117 and 66 and 384 output bytes.
                    Byte[] data = new Byte[input.Length];
                    input.Read(data, 0, (int)input.Length);
                    // The padding takes 11 bytes of each block.
                    TransformBlocks(data, eProvider.KeySize / 8 - 11, block => eProvider.Encrypt(block, false), output);
                }
            }
            catch
            {
                output = null;
            }
            return output;
        }
        /// <summary>
        /// Runs the data through transform in blocks of at most blockSize bytes and writes each
        /// result to output; empty data still makes one empty block.
        /// </summary>
        private static void TransformBlocks(Byte[] data, int blockSize, Func<Byte[], Byte[]> transform, Stream output)
        {
            // With 300 bytes and blockSize 117, offset runs 0, 117, 234 and then 351, which ends
            // the loop; Math.Min gives the last block the 66 bytes that remain.
            int offset = 0;
            do
            {
                Byte[] block = new Byte[Math.Min(blockSize, data.Length - offset)];
                Array.Copy(data, offset, block, 0, block.Length);
                Byte[] result = transform(block);
                output.Write(result, 0, result.Length);
                offset += blockSize;
            } while (offset < data.Length);
        }
        /// <summary>
        /// Reverses EncryptRSA: splits the cipher bytes into key-length blocks, decrypts each with
        /// PKCS#1 v1.5 padding and writes the plain blocks one after another into a new stream.
        /// Returns null on any failure.
        /// </summary>
        private static Stream DecryptRSA(Stream input)
        {
            Stream output = new MemoryStream();
            try
            {
                // Unlike the provider in EncryptRSA, this one is opened in the machine key store
                // rather than the user's store; FromXmlString then replaces its key with Keys.RSA.
                CspParameters cspp = new CspParameters();
                cspp.Flags = CspProviderFlags.UseMachineKeyStore;

                using (RSACryptoServiceProvider dProvider = new RSACryptoServiceProvider(cspp))
                {
                    dProvider.FromXmlString(
                        Keys.RSA);
                    // Reads from the current position; DecryptFromStream rewinds the stream before
                    // calling this.
                    Byte[] data = new Byte[input.Length];
                    input.Read(data, 0, (int)input.Length);
                    // Each cipher block is as long as the key. Needs the private part of the key
                    // in Keys.RSA; with only the public part this throws and null is returned.
                    TransformBlocks(data, dProvider.KeySize / 8, block => dProvider.Decrypt(block, false), output);
                }
            }
            catch
            {
                output = null;
            }
            return output;
        }
    }
}
