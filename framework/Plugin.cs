/*
 * Creates a plugin object from an appSettings entry Plugin.<interface> whose value is an assembly
 * file and a full type name separated by '|'.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace PluginManager
{
    /// <summary>
    /// 插件管理：设置 "Plugin.接口名" = "程序集.dll|类型全名" 注册接口的实现
    /// </summary>
    public class PluginManager
    {
        /// <summary>
        /// 取接口注册的插件对象，未注册为 null
        /// </summary>
        public object GetPluginFunction(string interfaceName)
        {
            string setting = ConfigurationManager.AppSettings["Plugin." + interfaceName];
            if (string.IsNullOrWhiteSpace(setting)) return null;
            string[] parts = setting.Split('|');
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, parts[0].Trim()));
            // The assembly path is relative to the application base directory; a missing type
            // throws, and the type needs a public parameterless constructor.
            return Activator.CreateInstance(assembly.GetType(parts[1].Trim(), true));
        }
    }
}
