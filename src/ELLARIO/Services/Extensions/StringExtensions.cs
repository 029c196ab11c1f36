/*
 * Formatting, masking, hashing and encoding helpers for text that ends up in web pages. Most are
 * independent one-step transforms. Several return HTML or JavaScript fragments meant to be written
 * straight into a page. The MD5 helper GetMD5Code feeds EncodeShortString, which splits the
 * 32-character hex digest into four 8-character slices and turns each slice into a short code over
 * a 62-character alphabet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace ELLARIO.Services.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// 转化为页面显示内容.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToSafeBR(this string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                // \r\n is replaced first, so a Windows line break becomes one <br> instead of two.
                return str.Replace("\r\n", "<br>").Replace("\r", "<br>").Replace("\n", "<br>");
            }
            return str; 
        }
        /// <summary>
        /// 获取上级编号.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetDepartmentFatherID(this string str)
        {
            if (!string.IsNullOrEmpty(str) && str.Length > 2)
            {
                // Drops the last three characters, one level of a code made of three-character
                // segments. For example, "001002" becomes "001", and "001" becomes an empty
                // string; strings of two characters or fewer come back unchanged.
                str = str.Substring(0, str.Length - 3);
            }
            return str;
        }
        /// <summary>
        /// 截取字符串.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string Substr(this string source, int len)
        {
            return source.Substr(len, "...");
        }
        /// <summary>
        /// 截取字符串.
        /// </summary>
        /// <param name="source">源字符串</param>
        /// <param name="len">最大长度（汉字，如果为英文，则是指定的长度的2倍）</param>
        /// <param name="att">添加字符串（...）</param>
        /// <returns></returns>
        public static string Substr(this string source, int len, string att)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            // A null suffix is treated as none, so truncation adds nothing.
            att = att ?? string.Empty;
            // The Chinese check passes if any one character is in the CJK range, while the
            // alphanumeric check needs the whole string to match.
            var regChinese = new Regex("[\u4e00-\u9fa5]");
            var regAbc = new Regex("^[A-Za-z0-9]+$");
            if (regChinese.IsMatch(source))
            {
                if (source.Length <= len)
                {
                    return source;
                }

                return source.Substring(0, len) + att;
            }

            // Strings of only letters and digits are allowed twice the limit. For example, with
            // len 2, "abcdef" is cut to four characters and becomes abcd...
            if (regAbc.IsMatch(source))
            {
                if (source.Length <= len * 2)
                {
                    return source;
                }

                return source.Substring(0, len * 2) + att;
            }

            // Mixed text, such as text containing spaces or punctuation, is cut at len characters.
            if (source.Length <= len)
            {
                return source;
            }

            return source.Substring(0, len) + att;
        }
        /// <summary>
        /// 部分隐藏字符串.
        /// </summary>
        /// <param name="source">需隐藏的字符串</param>
        /// <returns></returns>
        public static string InputStr(this string source)
        {
            if (!string.IsNullOrEmpty(source))
            {
                var regChinese = new Regex("[\u4e00-\u9fa5]");
                var regAbc = new Regex("^[A-Za-z0-9]+$");
                // Chinese text keeps its first character, and from three characters on also its
                // last. One or two characters give the first character plus **, three give
                // first*last, and longer text gives first**last.
                if (regChinese.IsMatch(source))
                {
                    if (source.Length < 3)
                    {
                        return string.Format("{0}**", source[0]);
                    }             
                    if (source.Length == 3)
                    {
                        return string.Format("{0}*{1}", source[0], source[source.Length - 1]); 
                    }                    
                    if (source.Length > 3)
                    {
                        return string.Format("{0}**{1}", source[0], source[source.Length - 1]);
                    }
                }
                else
                {
                    if (!regAbc.IsMatch(source))
                    {
                        return string.Format("{0}**", source.Substring(0, Math.Min(2, source.Length)));
                    }
                    // Pure alphanumeric strings of six or more characters keep two characters at
                    // each end, so "abcdef12" becomes ab****12. Shorter strings, and strings
                    // containing other characters, keep only their first two characters followed
                    // by **.
                    if (source.Length < 6)
                    {
                        return string.Format("{0}**", source.Substring(0, Math.Min(2, source.Length)));
                    }
                    return string.Format("{0}****{1}", source.Substring(0, 2), source.Substring(source.Length - 2, 2));
                }
            }
            // Null or empty input gives an empty string.
            return string.Empty;
        }

        /// <summary>
        /// 去除HTML标记.
        /// </summary>
        /// <param name="strHtml">源字符串</param>
        /// <returns></returns>
        public static string RemoveHtml(this string strHtml)
        {
            // The lazy .+? stops at the first >, so each tag is removed on its own rather than
            // everything between the first < and the last >. Because . does not match a newline, a
            // tag split across lines is left in place.
            var objRegExp = new Regex("<.+?>", RegexOptions.IgnoreCase);
            strHtml = objRegExp.Replace(strHtml, "");
            // Only the &nbsp; entity is removed; other entities stay encoded.
            strHtml = strHtml.Replace("&nbsp;", "");
            return strHtml;
        }
        /// <summary>
        /// 随机数字字符串
        /// </summary>
        /// <param name="VcodeNum"></param>
        /// <returns></returns>
        public static string RndNum(int VcodeNum)
        {
            // StringBuilder throws on a negative capacity, so Math.Max keeps it at zero or more. A
            // count of zero or less returns an empty string because the loop never runs.
            StringBuilder sb = new StringBuilder(Math.Max(VcodeNum, 0));
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 1; i < VcodeNum + 1; i++)
                {
                    rng.GetBytes(buffer);
                    // Each digit comes from four fresh cryptographic random bytes, read as an
                    // unsigned integer and taken modulo 10.
                    int t = (int)(BitConverter.ToUInt32(buffer, 0) % 10);
                    sb.AppendFormat("{0}", t);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// 部分敏感字段×设置.
        /// </summary>
        /// <param name="items">参数列表</param>
        /// <param name="mask">是否开启***</param>
        /// <returns></returns>
        public static string MaskStar(Dictionary<string, string> items, bool mask)
        {
            StringBuilder jsStr = new StringBuilder();
            if (mask)
            {
                foreach (var item in items)
                {
                    // With masking on, each listed field's name attribute gets "mask" appended, so
                    // a form post no longer sends it under its own name. Every element with the
                    // class maskstar is then disabled and shows ***.
                    jsStr.Append("$('#" + item.Key + "').attr('name', '" + item.Key + "mask');");
                }
                jsStr.Append("$('.maskstar').attr('disabled', true);");
                jsStr.Append("$('.maskstar').val('***');");
            }
            else
            {
                foreach (var item in items)
                {
                    jsStr.Append("$('#" + item.Key + "').attr('name', '" + item.Key + "');");
                    // Unmasking restores each field's name and real value. Values pass through
                    // JavaScriptStringEncode so their quotes and line breaks stay inside the
                    // single-quoted literal; keys are inserted unencoded and must be plain element
                    // ids.
                    jsStr.Append("$('#" + item.Key + "').val('" + HttpUtility.JavaScriptStringEncode(item.Value) + "');");
                }
                jsStr.Append("$('.maskstar').attr('disabled', false);");
            }
            return jsStr.ToString();
        }
        /// <summary>
        /// 两个字符串均不为空时以逗号拼接.
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        public static string ToAutoComplate(this string str1,string str2)
        {
            // If either side is null or empty, the result is an empty string, not the other value.
            if (!string.IsNullOrEmpty(str1) && !string.IsNullOrEmpty(str2))
            {
                return str1 + "," + str2;
            }
            return "";
        }
        /// <summary>
        /// 红色显示.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToRedColor(this int value)
        {
            // Zero is returned as plain text; any other value, including a negative one, is
            // wrapped in a red font tag.
            if (value != 0)
            {
                return "<font color='red'>" + value.ToString() + "</font>";
            }
            return value.ToString();
        }
        public static string ToSafeString(this object value)
        {
            if (value == null)
            {
                return "";
            }
            return value.ToString();
        }
        /// <summary>
        /// GB2312字节码转为%十六进制字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GB2Unicode(this string str)
        {
            string outStr = "";
            Encoding gb = Encoding.GetEncoding("GB2312");
            byte[] gb_bytes = gb.GetBytes(str);//转换前的gb2312的字节码数组
            for (int i = 0; i < gb_bytes.Length; i++)
            {
                // Each GB2312 byte becomes % followed by two lowercase hex digits. For example,
                // ASCII A gives %41, and a Chinese character, which is two bytes in GB2312, gives
                // two such groups.
                string bStr = "%" + gb_bytes[i].ToString("x2");

                outStr += bStr;
            }
            return outStr;
        }
        /// <summary>
        /// 获取MD5加密.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToMD5(this string str)
        {
            var md5 = new MD5CryptoServiceProvider();
            // On .NET Framework, Encoding.Default is the system ANSI code page, so the same
            // non-ASCII text can hash differently on machines with different code pages.
            byte[] pwd = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(str));
            var s = new StringBuilder();
            foreach (byte b in pwd)
            {
                s.Append(b.ToString("x2"));
            }
            // Returns 32 uppercase hex characters. Users.AddUser hashes this result a second time,
            // so the stored password is the MD5 of this uppercase hex string.
            return s.ToString().ToUpper();
        }
        /// <summary>
        /// 字节大小转换成字符串
        /// </summary>
        /// <param name="KSize"></param>
        /// <returns>返回带字节单位的字符串</returns>
        public static string ByteSizeToString(this long KSize)
        {
            if (KSize > 0)
            {
                var S = new string[] { "B", "KB", "MB", "GB", "TB" };
                double M = 0;
                int i = S.Length - 1;
                // Tries units from TB downward and stops at the first one whose rounded quotient
                // is at least 1. For example, 1536 gives 0 for TB, GB and MB, then 1.5 for KB, so
                // the result is 1.5KB. Any positive size reaches at least 1 by i = 0, so the index
                // never goes below zero.
                while (i >= 0 && (M = Math.Round(KSize / Math.Pow(1024, i), 2)) < 1)
                {
                    i--;
                }
                return string.Format("{0}{1}", M, S[i]);
            }
            // Zero and negative sizes give an empty string.
            return string.Empty;

        }
        /// <summary>
        ///  图片格式转换为Base64格式.
        /// </summary>
        /// <param name="img"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string GetImgBase64String(this byte[] img, System.Drawing.Imaging.ImageFormat format)
        {
            // The image subtype is format.ToString(); for a built-in format this is its name as
            // written, such as Png.
            return string.Format("data:image/{0};base64,{1}", format.ToString(), Convert.ToBase64String(img));
        }
        /// <summary>
        /// 获取MD5码.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string GetMD5Code(this string str)
        {
            // Builds the lowercase hex of the MD5 digest, always 32 characters. EncodeShortString
            // relies on that length when it slices the result into four 8-character pieces.
            var sb = new StringBuilder();
            using (var provider = new MD5CryptoServiceProvider())
            {
                var temp = provider.ComputeHash(Encoding.Default.GetBytes(str));
                foreach (var b in temp)
                {
                    sb.Append(b.ToString("x2"));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 生成短字符串.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string[] EncodeShortString(this string str, Enums.ShortStringVersion version)
        {
            const string convertStr = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string md5Str = GetMD5Code(str);
            var list = new string[4];
            // The minimum output length comes from the MaxLength attribute on the chosen
            // ShortStringVersion member. A member without that attribute leaves attrs empty, and
            // attrs[0] then throws.
            var enumMemberInfo = typeof(Enums.ShortStringVersion).GetField(version.ToString());
            var attrs = (System.ComponentModel.DataAnnotations.MaxLengthAttribute[])enumMemberInfo.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.MaxLengthAttribute), false);
            var oneBitLength = attrs[0].Length;
            for (int i = 0; i < 4 && convertStr.Length > 0; i++)
            {
                // With base 16, Convert.ToInt32 accepts the 0x prefix and reads the eight hex
                // digits as a 32-bit pattern, which may come out negative. Masking with 0x3FFFFFFF
                // keeps only the low 30 bits, so val is never negative.
                var val = 0x3FFFFFFF & Convert.ToInt32("0x" + md5Str.Substring(i * 8, 8), 16);
                string onceResult = string.Empty;
                // Masking with 0x3D keeps the index between 0 and 61, inside the 62-character
                // table.
                int tmp = 0x0000003D & val;
                while (val > 0)
                {
                    onceResult += convertStr[tmp];
                    // Each step shifts val right by the numeric value of version, so that value
                    // must be nonzero for val to reach zero; a larger shift produces fewer
                    // characters.
                    val = val >> (int)version;
                    tmp = 0x0000003D & val;
                }

                while (onceResult.Length < oneBitLength)
                {
                    // Short results are padded with the table character at the slice index: slice
                    // 0 pads with a, slice 1 with b, and so on. A slice whose val is zero consists
                    // of padding only.
                    onceResult += convertStr[i];
                }

                list[i] = onceResult;
            }
            return list;
        }
        /// <summary>
        /// 生成短字符串.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string[] EncodeShortString(this string str)
        {
            // Version_1 supplies the default shift and padding length.
            return EncodeShortString(str, Enums.ShortStringVersion.Version_1);
        }
        
    }
}
