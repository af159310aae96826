// Stand-in for the CA USB key's CryptoKit library (CryptoKitLib; not the real library): a software key,
// the PKCS#12 file named by env var ZBTOOLS_CA_PFX (password in ZBTOOLS_CA_PASSWORD), used with .NET cryptography.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace CryptoKitLib
{
    /// <summary>
    /// 证书代理接口（CA锁组件）：通过接口调用的成员
    /// </summary>
    public interface CryptoAgent
    {
        /// <summary>
        /// 签名证书内容（Base64 DER），无锁时为空
        /// </summary>
        string GetSignCertContent();

        /// <summary>
        /// 对文件的SHA-1摘要做RSA签名，返回Base64，无锁时为空
        /// </summary>
        string SignFile(string filePath);
    }

    /// <summary>
    /// 证书代理（软件CA锁）
    /// </summary>
    public class CryptoAgentClass : CryptoAgent
    {
        /// <summary>
        /// 签名证书序列号（锁号），无锁时为空
        /// </summary>
        public string GetCertSerialNumber()
        {
            X509Certificate2 cert = SoftKey.Load();
            return cert == null ? "" : cert.SerialNumber;
        }

        /// <summary>
        /// 签名证书内容（Base64 DER），无锁时为空
        /// </summary>
        public string GetSignCertContent()
        {
            X509Certificate2 cert = SoftKey.Load();
            return cert == null ? "" : Convert.ToBase64String(cert.RawData);
        }

        /// <summary>
        /// 对文件的SHA-1摘要做RSA签名，返回Base64，无锁时为空
        /// </summary>
        public string SignFile(string filePath)
        {
            X509Certificate2 cert = SoftKey.Load();
            if (cert == null) return "";
            byte[] hash;
            using (SHA1 sha1 = SHA1.Create())
            using (FileStream fs = File.OpenRead(filePath))
            {
                hash = sha1.ComputeHash(fs);
            }
            RSA rsa = cert.GetRSAPrivateKey();
            return Convert.ToBase64String(rsa.SignHash(hash, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
        }

        /// <summary>
        /// 数字信封：AES-256 加密文件，密文写入 文件名.enc；AES密钥和IV用证书公钥RSA(OAEP)加密后以Base64返回
        /// </summary>
        public string EnvelopeEncryptFile(string filePath, string certFile)
        {
            RSA rsa;
            try
            {
                rsa = SoftKey.ReadCertFile(certFile).GetRSAPublicKey();
            }
            catch (Exception ex) when (ex is CryptographicException || ex is ArgumentException || ex is FormatException)
            {
                throw new CryptographicException("招标人公钥证书无效，无法加密投标文件。", ex);
            }
            if (rsa == null) throw new CryptographicException("招标人公钥证书无效，无法加密投标文件。");
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.GenerateKey();
                aes.GenerateIV();
                using (FileStream input = File.OpenRead(filePath))
                using (FileStream output = File.Create(filePath + ".enc"))
                using (CryptoStream cs = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    input.CopyTo(cs);
                }
                byte[] keyIv = new byte[aes.Key.Length + aes.IV.Length];
                Buffer.BlockCopy(aes.Key, 0, keyIv, 0, aes.Key.Length);
                Buffer.BlockCopy(aes.IV, 0, keyIv, aes.Key.Length, aes.IV.Length);
                return Convert.ToBase64String(rsa.Encrypt(keyIv, RSAEncryptionPadding.OaepSHA1));
            }
        }
    }

    /// <summary>
    /// 软件CA锁：环境变量 ZBTOOLS_CA_PFX 指向的 PKCS#12 文件存在即视为已插锁
    /// </summary>
    internal static class SoftKey
    {
        /// <summary>
        /// 读取锁中的证书（含私钥），无锁时返回null
        /// </summary>
        internal static X509Certificate2 Load()
        {
            string pfx = Environment.GetEnvironmentVariable("ZBTOOLS_CA_PFX");
            if (string.IsNullOrEmpty(pfx) || !File.Exists(pfx)) return null;
            string password = Environment.GetEnvironmentVariable("ZBTOOLS_CA_PASSWORD") ?? "";
            return new X509Certificate2(File.ReadAllBytes(pfx), password, X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// 读取 PEM 证书文件（调用方写入的是 PEM）
        /// </summary>
        internal static X509Certificate2 ReadCertFile(string certFile)
        {
            string b64 = File.ReadAllText(certFile).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
            return new X509Certificate2(Convert.FromBase64String(b64.Trim()));
        }
    }
}
