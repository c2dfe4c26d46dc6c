/*
 * Builds a hardware fingerprint key from WMI processor properties and checks a supplied key
 * against the current machine's hardware. GetCurrentHardwareId joins the WMI values, hashes them
 * with GetMd5Sum and splits the hex digest with FormatKey into five dash-separated blocks.
 * MatchCurrentHardwareId strips the dashes from a key and decodes it. It then reads 16-bit fields
 * in a fixed order and compares them with 16-bit hashes of processor, BIOS or baseboard, and disk
 * serial values from ComputeKeyHash. GetHardwareInformation is the shared WMI reader behind these
 * checks.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Management;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Security;
using System.IO;

namespace P2ADataLinq.Licensing
{
    // Provides generation of license key string and validation.
    public class KeyHelper
    {
        /// <summary>
        /// Each WMI query runs in its own try block, so a failing query adds nothing; if every
        /// query fails, the hash is taken of an empty string.
        /// </summary>
        public static String GetCurrentHardwareId()
        {
            StringBuilder sb = new StringBuilder();

            // CPU
            try
            {
                // Values from all processor instances are appended in WMI enumeration order, so
                // the fingerprint depends on that order.
                foreach (string sHardwareInfo in GetHardwareInformation("Select * from Win32_processor", "UniqueId").ToList())
                {
                    sb.Append(sHardwareInfo);
                }
            }
            catch (Exception ignoreEx) { }

            try
            {
                foreach (string sHardwareInfo in GetHardwareInformation("Select * from Win32_processor", "ProcessorId").ToList())
                {
                    sb.Append(sHardwareInfo);
                }
            }
            catch (Exception ignoreEx) { }

            try
            {
                foreach (string sHardwareInfo in GetHardwareInformation("Select * from Win32_processor", "ProcessorID").ToList())
                {
                    sb.Append(sHardwareInfo);
                }
            }
            catch (Exception ignoreEx) { }

            try
            {
                // An MD5 digest has 32 hex digits and a SHA-256 digest has 64; FormatKey uses only
                // the first 25. The null return below is reached only if this step throws, since
                // GetMd5Sum and FormatKey catch their own exceptions and return empty strings.
                return FormatKey(GetMd5Sum(sb.ToString())).Trim();
            }
            catch (Exception ignoreEx) { }

            return null;
        }



        // Formats the product string to XXXXX-XXXXX-XXXXX-XXXXX-XXXXX
        public static String FormatKey(String productIdentifier)
        {
            // Input shorter than 30 characters makes Substring throw, and the catch returns an
            // empty string. The loop copies five characters per block and adds a dash while i is
            // below 25: j runs 0, 5, 10, 15, 20, and i reaching 25 breaks. For a 32-digit digest,
            // characters 0 to 24 give XXXXX-XXXXX-XXXXX-XXXXX-XXXXX and the last seven are
            // dropped.
            try
            {
                productIdentifier = productIdentifier.Substring(0, 30).ToUpper();
                char[] productIdentifierArray = productIdentifier.ToCharArray();
                StringBuilder sbFormatKey = new StringBuilder();
                int i = 0;
                for (int j = 0; j <= 24; j = i)
                {
                    for (i = j; i <= j + 5 - 1; i++)
                    {
                        sbFormatKey.Append(productIdentifierArray[i]);
                    }
                    if (i == 25)
                        break;
                    sbFormatKey.Append("-");
                }
                return sbFormatKey.ToString();
            }
            catch (Exception ignoreEx) { }
            return "";
        }


        public static String GetMd5Sum(String productIdentifier)
        {
            try
            {
                // Encoding.Unicode writes two bytes per char, so the buffer is sized Length * 2;
                // an overflow there throws, and the catch returns an empty string.
                Encoder enc = Encoding.Unicode.GetEncoder();
                byte[] unicodeText = new byte[checked(productIdentifier.Length * 2)];
                enc.GetBytes(productIdentifier.ToCharArray(), 0, productIdentifier.Length, unicodeText, 0, true);
                byte[] result = null;
                // On machines that enforce FIPS-only algorithms, SHA-256 replaces MD5, so the same
                // input gives a different digest and therefore a different hardware id.
                if (CryptoConfig.AllowOnlyFipsAlgorithms)
                {
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        result = sha256.ComputeHash(unicodeText);
                    }
                }
                else
                {
                    using (MD5 md5 = new MD5CryptoServiceProvider())
                    {
                        result = md5.ComputeHash(unicodeText);
                    }
                }
                StringBuilder sb = new StringBuilder();
                int i = 0;
                int num = checked(result.Length - 1);
                for (; i <= num; i++)
                {
                    // x2 writes each byte as two lowercase hex digits (10 becomes 0a); FormatKey
                    // upper-cases them later.
                    sb.Append(result[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ignoreEx) { }

            return "";
        }

        /// <summary>
        /// The UTF-8 bytes of key must be 16, 24 or 32 bytes long, or setting aes.Key throws. The
        /// ciphertext is returned as Base64.
        /// </summary>
        static string EncryptIt( string key, string plainText )
        {
            byte[] iv = new byte[16];
            byte[] array;

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream((System.IO.Stream)memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter((System.IO.Stream)cryptoStream))
                        {
                            streamWriter.Write(plainText);
                        }

                        // The array is read after the StreamWriter is disposed, which also
                        // disposes the CryptoStream and writes the final padded block into
                        // memoryStream; reading it earlier would miss that block.
                        array = memoryStream.ToArray();
                    }
                }
            }
            
            return Convert.ToBase64String(array);
        }

        public static bool MatchCurrentHardwareId(String hwid)
        {
            // checkSum is the hash of four zero bytes. It is the expected value of the first
            // field, and in the BIOS and disk checks a field equal to it never counts as a match.
            ushort checkSum = ComputeChecksum(0);
            // Removes the dash after each block: after each removal the next dash is five
            // characters on, at 5, 10, 15 and 20, leaving 25 characters. A shorter string throws.
            for (int i = 0, j = 5; i < 4; i++, j += 5)
            {
                hwid = hwid.Remove(j, 1);
            }

            byte[] UserHKey = new byte[4];

            byte[] bytes = Base32ConvertSolution.FromBase32StringtoUK(hwid, 0, 25);

            LicenseHardwareId ctx = new LicenseHardwareId();
            ctx.Initialize(bytes, 125);
            int num = ctx.DecryptData(UserHKey, 3);
            ushort checksum;
            int checkBytes;
            // If the first decrypted byte has any of its top three bits set, the key is rejected
            // with an exception rather than a false result.
            if ((UserHKey[0] & 0xE0) != 0)
                throw new Exception("Checksum evaluation error");
            // Each pGetBits call reads the next field, so the calls must stay in this order:
            // checksum, then the processor pair, the BIOS or baseboard pair, and the disk pair.
            checkBytes = ctx.pGetBits(out checksum);
            // Any other checksum is accepted only if it equals the hash of the summed MAC values
            // divided by 1024 * 1024; when no MAC address is found, the mismatch is let through.
            if (checksum != checkSum)
            {
                ulong mb = 0;
                string[] macAddresses = GetHardwareInformation("Select * from Win32_NetworkAdapterConfiguration", "MACAddress");
                if (macAddresses.Length > 0)
                {
                    foreach (string macA in macAddresses)
                        mb += ulong.Parse(macA);
                    mb = mb / (1024 * 1024);
                    if (checksum != checkSum)
                    {
                        if (checksum != ComputeChecksum((int)mb))
                        {
                            return false;
                        }
                    }
                }
            }

            ushort hAddress;
            ushort hD;
            checkBytes = ctx.pGetBits(out hAddress);
            num = ctx.pGetBits(out hD);
            // added to check more entries from the cpu id
            var cpuid = GetHardwareInformation("Select * from Win32_processor", "UniqueId");
            ushort[] uHash2 = ComputeKeyHash(cpuid);
            // Each of the first two processor UniqueId hashes must equal one of the two fields.
            // With no UniqueId values, the processor check passes.
            if (uHash2.Length > 0)
            {
                if (uHash2[0] != hAddress && uHash2[0] != hD)
                {
                    return false;
                }
            }

            if (uHash2.Length > 1)
            {
                if (uHash2[1] != hAddress && uHash2[1] != hD)
                {
                    return false;
                }
            }

            checkBytes = ctx.pGetBits(out hAddress);
            num = ctx.pGetBits(out hD);
            uHash2 = ComputeKeyHash(GetHardwareInformation("Select * from Win32_BIOS", "SerialNumber"));
            // we allow to have atleast one of them i.e. BIOS or main board serial number to be same.
            if (uHash2.Length <= 0)
            {
                uHash2 = ComputeKeyHash(GetHardwareInformation("Select * from Win32_BaseBoard", "SerialNumber"));
            }
            // A match on either of the first two serial hashes returns true at once and skips the
            // disk check.
            if (uHash2.Length > 0 && (
                (hAddress != checkSum && uHash2[0] == hAddress) || ( hD != checkSum && uHash2[0] == hD)
                ))
            {
                return true;
            }

            if (uHash2.Length > 1 && (
                (hAddress != checkSum && uHash2[1] == hAddress) || (hD != checkSum && uHash2[1] == hD)
                ))
            {
                return true;                
            }
            
            // Otherwise the disk volume serials decide: a match on either of the first two hashes
            // succeeds, and anything else returns false.
            checkBytes = ctx.pGetBits(out hAddress);
            num = ctx.pGetBits(out hD);
            uHash2 = ComputeKeyHash(GetHardwareInformation("Select * from Win32_LogicalDisk", "VolumeSerialNumber"));
            if (uHash2.Length > 0 && ( ( hAddress != checkSum && uHash2[0] == hAddress ) || ( hD != checkSum && uHash2[0] == hD ) ))
            {
                return true;
            }
            if (uHash2.Length > 1 && (( hAddress != checkSum && uHash2[1] == hAddress )||( hD != checkSum && uHash2[1] == hD) ))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Collects the named property from each result as trimmed text, skipping nulls, blanks and
        /// objects whose property read throws. An error raised while running the query itself
        /// reaches the caller.
        /// </summary>
        private static string[] GetHardwareInformation(string query, string propertyName)
        {
            ArrayList arrayList = new ArrayList();
            var wmi = new ManagementObjectSearcher(query);
            foreach (var x in wmi.Get())
            {
                try
                {
                    if (x[propertyName] != null)
                    {
                        string value = x[propertyName].ToString();
                        if (!string.IsNullOrEmpty(value))
                            if (!string.IsNullOrEmpty(value.Trim()))
                                arrayList.Add(value.Trim());
                    }
                }
                catch (Exception ignoreEx) { }
            }
            return ((string[])arrayList.ToArray(typeof(string)));
        }

        /// <summary>
        /// Each string's UTF-8 bytes go to a new KeyHashAlgorithm, and the first two digest bytes
        /// are kept as a big-endian 16-bit value (0x12 and 0x34 give 0x1234). Output order follows
        /// input order.
        /// </summary>
        private static ushort[] ComputeKeyHash(string[] computedString)
        {
            ArrayList arrayList = new ArrayList();
            foreach (string x in computedString)
            {
                var hash = new KeyHashAlgorithm();
                hash.Initialize();
                var abc = hash.ComputeHash(Encoding.UTF8.GetBytes(x));
                arrayList.Add((ushort)(hash.Hash[0] << 8 | hash.Hash[1]));
            }
            return ((ushort[])arrayList.ToArray(typeof(ushort)));
        }

        /// <summary>
        /// Writes mb as four big-endian bytes, so 5 becomes 00 00 00 05, and hashes them the same
        /// way as ComputeKeyHash.
        /// </summary>
        private static ushort ComputeChecksum(int mb)
        {
            byte[] bytes = new byte[]
            {
                (byte)( mb >> 24 & 0xff),
                (byte)( mb >> 16 & 0xff),
                (byte)( mb >> 8 & 0xff),
                (byte)( mb & 0xff)
            };
            KeyHashAlgorithm hash = new KeyHashAlgorithm();
            hash.Initialize();
            hash.ComputeHash(bytes);
            return (ushort)(hash.Hash[0] << 8 | hash.Hash[1]);
        }

        public static bool DetectClockManipulation(DateTime thresholdTime)
        {
            // Moves the threshold to 23:59:59 on the same day, so anything written during that day
            // still counts as on or before it.
            var tTime = new DateTime(thresholdTime.Year, thresholdTime.Month, thresholdTime.Day, 23, 59, 59);
            if (GetHardwareInformation("SELECT * FROM MSAcpi_ThermalZone where CurrentTemperature < " + ManagementDateTimeConverter.ToDmtfDateTime(tTime) + " and CurrentTemperature > 2340", "root\\WMI").Length > 0)
            {
                return true;
            }

            // Any temp-folder file matching the pattern that was last written after the end of the
            // threshold day is reported as clock tampering.
            foreach (string f in Directory.GetFiles(Path.GetTempPath(), "6A854C1E06*.tmp", SearchOption.TopDirectoryOnly))
            {
                var fileModifiedTime = File.GetLastWriteTime(f);
                if (fileModifiedTime > tTime)
                    return true;
            }

            return false;
        }
    }
}
