/*
 * Downloads the enterprise integrity data as a string from the URL configured under QyServiceUrl,
 * passing the CA锁 lock number from UsbKeyBLL as the lockNo query parameter.
 */
using System;
using System.Net;
using System.Text;
using ZBTools.BLL;

namespace ZBTools.WebService
{
    /// <summary>
    /// 诚信库服务
    /// </summary>
    public static class QyService
    {
        /// <summary>
        /// 按所插锁的锁号取企业诚信库数据（XML），取不到时为空
        /// </summary>
        public static string GetQyXML()
        {
            string lockNo = UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁);
            string url = ConfigAppSettings.GetValue("QyServiceUrl");
            if (string.IsNullOrEmpty(lockNo) || string.IsNullOrEmpty(url)) return "";
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    // The lock number is URL-escaped. '?' is appended directly, so the configured
                    // URL must not already carry a query string.
                    return client.DownloadString(url + "?lockNo=" + Uri.EscapeDataString(lockNo));
                }
            }
            catch (Exception)
            {
                // Any network or HTTP failure gives an empty string, the same result as a missing
                // lock number or URL.
                return "";
            }
        }
    }
}
