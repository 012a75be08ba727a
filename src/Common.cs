/*
 * Shared helpers: fixed paths to API.config, Request.xml and Response.xml in the application's
 * base directory, a check for integer text, a lowercase hex MD5 of text encoded as GB2312, and the
 * current request's client address.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Belrelio.PowerEasy.API
{
    /// <summary>
    /// 公共方法：配置文件路径、数字判断、MD5、客户端IP
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// API配置文件（站点根目录下）
        /// </summary>
        public static readonly string ConfigAPIFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "API.config");

        /// <summary>
        /// 请求XML模版
        /// </summary>
        public static readonly string ConfigRequestFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Request.xml");

        /// <summary>
        /// 响应XML模版
        /// </summary>
        public static readonly string ConfigResponseFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Response.xml");

        /// <summary>
        /// 是否为整数
        /// </summary>
        public static bool IsNumber(string str)
        {
            // The match is whole-string: an optional leading minus, then one or more ASCII digits.
            // "-12" passes, while "", "+5" and "1.5" fail. A null argument makes Regex.IsMatch
            // throw.
            return Regex.IsMatch(str, "^-?[0-9]+$");
        }

        /// <summary>
        /// GB2312编码的MD5（32位小写）
        /// </summary>
        public static string MD5GB2312(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.GetEncoding("gb2312").GetBytes(str));
                // BitConverter gives uppercase pairs joined by dashes, such as "0A-1B-…". Dropping
                // the dashes and lowering the case leaves 32 hex characters.
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// 当前请求的客户端IP
        /// </summary>
        public static string GetIP()
        {
            // Outside a request HttpContext.Current is null, so this throws. Tests set
            // HttpContext.Current first for this reason.
            return HttpContext.Current.Request.UserHostAddress;
        }
    }
}
