using System;
using CryptoKitLib;

namespace ZBTools.BLL
{
    /// <summary>
    /// CA锁操作类
    /// </summary>
    public static class UsbKeyBLL
    {
        /// <summary>
        /// 取所插锁的锁号（签名证书序列号），无锁时为空
        /// </summary>
        /// <param name="keyType">锁类型</param>
        public static string GetSelCertOperNo(CommonBLL.KeyType keyType)
        {
            return new CryptoAgentClass().GetCertSerialNumber();
        }

        /// <summary>
        /// 取签名证书代理
        /// </summary>
        /// <param name="handle">窗口句柄</param>
        public static CryptoAgent GetSignSC(long handle)
        {
            return new CryptoAgentClass();
        }

        /// <summary>
        /// 取签名证书内容（Base64 DER），无锁时为空
        /// </summary>
        public static string GetSignCertContent(CryptoAgent agent)
        {
            return agent.GetSignCertContent();
        }

        /// <summary>
        /// 文件签名（对文件SHA-1摘要的RSA签名，Base64），无锁时为空
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="agent">签名证书代理</param>
        /// <param name="cert">签名证书内容</param>
        public static string GetFileSignature(string path, CryptoAgent agent, string cert)
        {
            return agent.SignFile(path);
        }
    }
}
