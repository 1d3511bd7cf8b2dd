using System;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Cryptography.Entities
{
    /// <summary>Result of reading a SAT certificate (.cer) with its private key (.key). State: 0 ok, 1 wrong password,
    /// 4 key and certificate do not match, 6 the PEM could not be written, 7 the PFX could not be written.</summary>
    public class CertificateInfo
    {
        public int State { get; set; }
        public string SerialNumber { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        /// <summary>The certificate (DER) in base 64.</summary>
        public string Data { get; set; }
        public bool Active { get; set; }
        /// <summary>Paths of the private key written as PEM encrypted with the key's password and of the PFX (key and certificate, same password).</summary>
        public string ResultKeyFile { get; set; }
        public string PfxFile { get; set; }
        public int PrivateKeyLength { get; set; }
    }
}

namespace Cryptography.Components
{
    using Cryptography.Entities;

    /// <summary>SAT CSD/FIEL files: the PKCS#8 encrypted .key and the X.509 .cer.</summary>
    public class FirebirdCryptography
    {
        /// <summary>Decrypts the key, checks it belongs to the certificate and writes it, encrypted with the same password, as PEM and PFX beside the key file.</summary>
        public CertificateInfo ExtractAndEncryptPrivateKeyEx(string KeyFile, string Password, string CertificateFile, DateTime? ControlDate)
        {
            AsymmetricKeyParameter key;
            try { key = PrivateKeyFactory.DecryptKey(Password.ToCharArray(), File.ReadAllBytes(KeyFile)); }
            catch (Exception) { return new CertificateInfo { State = 1 }; }
            X509Certificate cert = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(CertificateFile));
            var priv = key as RsaPrivateCrtKeyParameters;
            var pub = cert.GetPublicKey() as RsaKeyParameters;
            if (priv == null || pub == null || !priv.Modulus.Equals(pub.Modulus)) return new CertificateInfo { State = 4 };
            DateTime control = ControlDate ?? DateTime.Today;
            var info = new CertificateInfo
            {
                SerialNumber = System.Text.Encoding.ASCII.GetString(cert.SerialNumber.ToByteArray()),
                ValidFrom = cert.NotBefore.ToLocalTime(), ValidTo = cert.NotAfter.ToLocalTime(),
                Data = Convert.ToBase64String(cert.GetEncoded()), PrivateKeyLength = priv.Modulus.BitLength,
            };
            info.Active = control >= info.ValidFrom.Date && control <= info.ValidTo;
            try
            {
                info.ResultKeyFile = KeyFile + ".pem";
                using (var w = new StreamWriter(info.ResultKeyFile)) new PemWriter(w).WriteObject(key, "AES-256-CBC", Password.ToCharArray(), new SecureRandom());
            }
            catch (Exception) { return new CertificateInfo { State = 6 }; }
            try
            {
                var store = new Pkcs12StoreBuilder().Build();
                store.SetKeyEntry(info.SerialNumber, new AsymmetricKeyEntry(key), new[] { new X509CertificateEntry(cert) });
                info.PfxFile = Path.ChangeExtension(KeyFile, ".pfx");
                using (var s = File.Create(info.PfxFile)) store.Save(s, Password.ToCharArray(), new SecureRandom());
            }
            catch (Exception) { return new CertificateInfo { State = 7 }; }
            return info;
        }
    }
}
