/*
 * Reads and writes entries in the appSettings section of the running program's own configuration
 * file. Each call opens the file through OpenExeConfiguration rather than using the cached
 * ConfigurationManager.AppSettings, so a value saved by SetValue is seen by the next GetValue.
 */
using System.Configuration;

namespace ZBTools
{
    /// <summary>
    /// 程序配置文件(App.config)的appSettings读写
    /// </summary>
    public static class ConfigAppSettings
    {
        /// <summary>
        /// 读取配置项，不存在时返回空串
        /// </summary>
        /// <param name="key">配置项名称</param>
        /// <returns></returns>
        public static string GetValue(string key)
        {
            KeyValueConfigurationElement setting = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key];
            // A missing key and a null value both come back as an empty string, so callers cannot
            // tell an absent entry from an empty one.
            return setting == null ? "" : setting.Value ?? "";
        }

        /// <summary>
        /// 写入配置项，不存在时添加，并保存配置文件
        /// </summary>
        /// <param name="key">配置项名称</param>
        /// <param name="value">配置项的值</param>
        public static void SetValue(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;

            // Modified mode writes only the changed settings; without Save, the change stays in
            // this in-memory Configuration object and is lost.
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
