/*
 * Converters that turn null and DBNull into "", 0 or false so callers can compare data cells as
 * plain strings and numbers without null checks, plus a reader that turns gzip bytes into UTF-8
 * text.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Torvoza.Core
{
    /// <summary>
    /// 数据类型转换
    /// </summary>
    public static class ConvertService
    {
        /// <summary>
        /// 转为字符串，空值为 ""
        /// </summary>
        public static string ConvertToString(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            return value.ToString();
        }

        /// <summary>
        /// 转为整数，空值或无法转换为 0
        /// </summary>
        public static int ConvertToInt(object value)
        {
            // The decimal is cast, so fractions truncate toward zero: 2.9 gives 2 and -2.9 gives
            // -2.
            return (int)ConvertToDecimal(value);
        }

        /// <summary>
        /// 转为数值，空值或无法转换为 0
        /// </summary>
        public static decimal ConvertToDecimal(object value)
        {
            if (value == null || value == DBNull.Value) return 0;
            decimal result;
            // Strings are trimmed and parsed with the invariant culture and any number style, so
            // "1,234.5" gives 1234.5 and "abc" gives 0.
            if (value is string) return decimal.TryParse(((string)value).Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0;
            try
            {
                // Other types go through Convert, and a type it cannot convert, such as a
                // DateTime, falls back to 0.
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 转为布尔值，"1" 与 "true" 为真
        /// </summary>
        public static bool ConvertToBool(object value)
        {
            string text = ConvertToString(value).Trim();
            // Only "1" or "true" in any letter case count as true; "0", "yes" and "" are false.
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// 压缩服务
    /// </summary>
    public static class ZipService
    {
        /// <summary>
        /// 解压 gzip 数据为 UTF-8 文本
        /// </summary>
        public static string Decompress2String(byte[] data)
        {
            // Disposing the reader and the gzip stream also closes the MemoryStream underneath
            // them.
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
