// Stand-in for the licence server, the WCF service behind P2ADataLinq.LicenseSvc.LicSvcClient (none is
// reachable here). It ALWAYS refuses: it opens the encrypted session the client asks for (the server's
// side of ClientEncryption), then answers every licence call with a refusal, reading no request:
// activation InvalidLicenseKey; validation, deactivation and trial start LicenseNotFound; trial end
// date DateTime.MinValue (no trial). It listens at the program's configured endpoint
// (WelmeDor/App.config, 127.0.0.1). Run: mono LicenseServer.exe
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;
using P2ADataLinq.LicenseSvc;

namespace LicenseServer
{
    // The operations of the client's ILicSvc that the licence calls use (same contract name and namespace).
    [ServiceContract(Name = "ILicSvc")]
    public interface IRefusingLicSvc
    {
        [OperationContract] string GetEncryptKey(Guid guid);
        [OperationContract] bool InitiateSession(Guid guid, byte[] Key);
        [OperationContract] byte[] UserValidateLicense(Guid guid, byte[] EncryptedLicValidator);
        [OperationContract] byte[] UserActivateLicenseKey(Guid guid, byte[] EncryptedLicValidator);
        [OperationContract] byte[] UserDeactivateLicenseKey(Guid guid, byte[] EncryptedLicValidator);
        [OperationContract] byte[] UserStartTrial(Guid guid, byte[] EncryptedLicValidator);
        [OperationContract] byte[] UserGetTrialEndDate(Guid guid, byte[] EncryptedLicValidator);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RefusingLicenseServer : IRefusingLicSvc
    {
        readonly Dictionary<Guid, RSACryptoServiceProvider> rsaKeys = new Dictionary<Guid, RSACryptoServiceProvider>();
        readonly Dictionary<Guid, byte[]> sessionKeys = new Dictionary<Guid, byte[]>();

        /// <summary>Opens the stand-in at the endpoint address of the config in use.</summary>
        public static ServiceHost Start()
        {
            Uri address;
            using (var client = new LicSvcClient())
                address = client.Endpoint.Address.Uri;
            var host = new ServiceHost(new RefusingLicenseServer());
            host.AddServiceEndpoint(typeof(IRefusingLicSvc), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }

        static void Main()
        {
            using (var host = Start())
            {
                Console.WriteLine("Licence server stand-in (always refuses) at " + host.Description.Endpoints[0].Address + "; Enter stops it.");
                Console.ReadLine();
            }
        }

        public string GetEncryptKey(Guid guid)
        {
            var rsa = new RSACryptoServiceProvider(2048);
            lock (rsaKeys)
                rsaKeys[guid] = rsa;
            return rsa.ToXmlString(false);
        }

        public bool InitiateSession(Guid guid, byte[] Key)
        {
            lock (rsaKeys)
                sessionKeys[guid] = rsaKeys[guid].Decrypt(Key, true);
            return true;
        }

        public byte[] UserValidateLicense(Guid guid, byte[] EncryptedLicValidator) => Reply(guid, RegistrationStatus.LicenseNotFound);
        public byte[] UserActivateLicenseKey(Guid guid, byte[] EncryptedLicValidator) => Reply(guid, RegistrationStatus.InvalidLicenseKey);
        public byte[] UserDeactivateLicenseKey(Guid guid, byte[] EncryptedLicValidator) => Reply(guid, RegistrationStatus.LicenseNotFound);
        public byte[] UserStartTrial(Guid guid, byte[] EncryptedLicValidator) => Reply(guid, RegistrationStatus.LicenseNotFound);
        public byte[] UserGetTrialEndDate(Guid guid, byte[] EncryptedLicValidator) => Reply(guid, DateTime.MinValue);

        // The answer's data contract XML, AES-encrypted with the session key, the IV first.
        byte[] Reply(Guid guid, object answer)
        {
            var xml = new MemoryStream();
            new DataContractSerializer(answer.GetType()).WriteObject(xml, answer);
            using (var aes = Aes.Create())
            {
                lock (rsaKeys)
                    aes.Key = sessionKeys[guid];
                var plain = xml.ToArray();
                return aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray();
            }
        }
    }
}
