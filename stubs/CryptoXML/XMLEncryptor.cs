// Stand-in for the outside CryptoXML library, which no registry serves: ReadEncryptedXML decrypts
// a file written with AES-256-CBC, keyed by SHA-256 of the key with MD5 of the password as IV
// (run.sh writes it with openssl), and reads the XML inside as a DataSet.
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CryptoXML
{
    public class XMLEncryptor
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        public XMLEncryptor(string Key, string Password)
        {
            key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(Key));
            iv = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Password));
        }

        public DataSet ReadEncryptedXML(string FilePath)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
            using (CryptoStream stream = new CryptoStream(File.OpenRead(FilePath), decryptor, CryptoStreamMode.Read))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(stream);
                return ds;
            }
        }
    }
}
