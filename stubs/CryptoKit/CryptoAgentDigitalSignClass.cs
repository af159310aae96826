// Stand-in for the CA USB key's CryptoKitDigitalSignLib (not the real library): selects the software key's certificate
// (the PKCS#12 file named by env var ZBTOOLS_CA_PFX).
using System;
using System.Security.Cryptography.X509Certificates;
using CryptoKitLib;

namespace CryptoKitDigitalSignLib
{
    /// <summary>
    /// 数字签名证书代理（软件CA锁）
    /// </summary>
    public class CryptoAgentDigitalSignClass
    {
        private X509Certificate2 m_Cert;

        /// <summary>
        /// 选择锁中的证书，成功返回0，无锁返回-1
        /// </summary>
        /// <param name="certType">证书类型（软件锁中签名与加密共用一张证书）</param>
        public int SelectCert(int certType)
        {
            m_Cert = SoftKey.Load();
            return m_Cert == null ? -1 : 0;
        }

        /// <summary>
        /// 所选证书的内容（Base64 DER），未选中时为空
        /// </summary>
        public string GetCertConext()
        {
            return m_Cert == null ? "" : Convert.ToBase64String(m_Cert.RawData);
        }
    }
}
