/*
 * Maps a date to the name of its weekday.
 */
using System;

namespace ELLARIO.Services.Tool
{
    public static class StringHelp
    {
        /// <summary>
        /// The order follows DayOfWeek, where Sunday is 0, so a Wednesday gives index 3.
        /// </summary>
        private static readonly string[] weekNames = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };

        /// <summary>
        /// 星期几
        /// </summary>
        public static string GetWeek(DateTime date)
        {
            return weekNames[(int)date.DayOfWeek];
        }
    }
}
