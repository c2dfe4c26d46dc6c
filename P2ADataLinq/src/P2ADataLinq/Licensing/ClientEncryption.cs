using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace P2ADataLinq.Licensing
{
    /// <summary>
    /// Encryption of the licence service session. The server hands out an RSA public key (XML) for
    /// the session; Init makes a random AES key and keeps it RSA-encrypted in SessionKey, which the
    /// client sends the server so both ends share it. Payloads both ways are the object's data
    /// contract XML, AES-encrypted, the IV first. Before Init, encrypting and decrypting throw.
    /// </summary>
    public static class ClientEncryption
    {
        static byte[] aesKey;

        /// <summary>The session ID and the AES key encrypted with the server's public key.</summary>
        public static KeyValuePair<Guid, byte[]> SessionKey { get; private set; }

        public static void Init(Guid sessionId, string serverPublicKeyXml)
        {
            var key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(serverPublicKeyXml);
                SessionKey = new KeyValuePair<Guid, byte[]>(sessionId, rsa.Encrypt(key, true));
            }
            aesKey = key;
        }

        public static byte[] EncryptObject(object obj)
        {
            var xml = new MemoryStream();
            new DataContractSerializer(obj.GetType()).WriteObject(xml, obj);
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                var plain = xml.ToArray();
                return aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray();
            }
        }

        public static T DecryptObjectBytes<T>(byte[] bytes)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.IV = bytes.Take(16).ToArray();
                var plain = aes.CreateDecryptor().TransformFinalBlock(bytes, 16, bytes.Length - 16);
                return (T)new DataContractSerializer(typeof(T)).ReadObject(new MemoryStream(plain));
            }
        }
    }
}
