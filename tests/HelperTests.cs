/*
 * Covers the string, enum, model-mapping, time and cookie helpers with fixed inputs and expected
 * outputs, so any change in a helper shows as a concrete mismatch. The cookie test spans two
 * requests from Support, writing cookies in the first and reading them in the second.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ELLARIO.Domain.Entities;
using ELLARIO.Services.Enums;
using ELLARIO.Services.Extensions;
using ELLARIO.Services.Tool;
using Xunit;

namespace ELLARIO.Tests
{
    public class HelperTests
    {
        [Fact]
        public void StringExtensions()
        {
            // CRLF, LF and CR each become one <br>, and null stays null.
            Assert.Equal("a<br>b<br>c<br>d", "a\r\nb\nc\rd".ToSafeBR());
            Assert.Null(((string)null).ToSafeBR());
            // GetDepartmentFatherID cuts "001002" to "001" and leaves "01" unchanged.
            Assert.Equal(("001", "01"), ("001002".GetDepartmentFatherID(), "01".GetDepartmentFatherID()));
            // Substr(2) keeps "中文" but "abcd" from "abcdef", so its limit is not a plain character
            // count. Input that fits comes back without "...", and null gives "".
            Assert.Equal(new[] { "中文...", "abcd...", "ab", "a-b...", "" }, new[] { "中文字符串".Substr(2), "abcdef".Substr(2), "ab".Substr(2), "a-b-c-d".Substr(3), ((string)null).Substr(2) });
            // InputStr keeps leading characters and masks the rest with stars. "张三" becomes "张**"
            // and "abcdefgh" becomes "ab****gh", while empty input stays empty.
            Assert.Equal(new[] { "张**", "张*丰", "欧**娜", "ab****gh", "ab**", "a-**", "" }, new[] { "张三", "张三丰", "欧阳娜娜", "abcdefgh", "abc", "a-b", "" }.Select(s => s.InputStr()));
            Assert.Equal("xy", "<b>x</b>&nbsp;y".RemoveHtml());
            Assert.Matches("^[0-9]{6}$", ELLARIO.Services.Extensions.StringExtensions.RndNum(6));
            var items = new Dictionary<string, string> { { "a", "1" } };
            // MaskStar emits jQuery statements. When masking, each field's name gets a "mask"
            // suffix and .maskstar inputs are disabled and set to ***. Otherwise the real name and
            // value are restored.
            Assert.Equal("$('#a').attr('name', 'amask');$('.maskstar').attr('disabled', true);$('.maskstar').val('***');", ELLARIO.Services.Extensions.StringExtensions.MaskStar(items, true));
            Assert.Equal("$('#a').attr('name', 'a');$('#a').val('1');$('.maskstar').attr('disabled', false);", ELLARIO.Services.Extensions.StringExtensions.MaskStar(items, false));
            items["a"] = "it's";
            Assert.Contains("$('#a').val('it\\u0027s');", ELLARIO.Services.Extensions.StringExtensions.MaskStar(items, false));
            Assert.Equal(("a,b", ""), ("a".ToAutoComplate("b"), "a".ToAutoComplate("")));
            Assert.Equal(("<font color='red'>3</font>", "0"), (3.ToRedColor(), 0.ToRedColor()));
            Assert.Equal(("", "5"), (((object)null).ToSafeString(), ((object)5).ToSafeString()));
            Assert.Equal("%d6%d0", "中".GB2Unicode());
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", "abc".ToMD5());
            // Sizes use 1024 steps, so 1536 bytes is "1.5KB". Zero gives an empty string.
            Assert.Equal(("1.5KB", "2MB", ""), (1536L.ByteSizeToString(), (2L * 1024 * 1024).ByteSizeToString(), 0L.ByteSizeToString()));
            Assert.Equal("data:image/Png;base64,AQI=", new byte[] { 1, 2 }.GetImgBase64String(System.Drawing.Imaging.ImageFormat.Png));
            // The default version returns four codes of six or more characters, the same as
            // Version_1. A different input gives different codes, and Version_5 codes are at least
            // 30 characters long.
            var shortCodes = "http://example/1".EncodeShortString();
            Assert.Equal(4, shortCodes.Length);
            Assert.All(shortCodes, c => Assert.True(c.Length >= 6));
            Assert.Equal(shortCodes, "http://example/1".EncodeShortString(ShortStringVersion.Version_1));
            Assert.NotEqual(shortCodes, "http://example/2".EncodeShortString());
            Assert.All("x".EncodeShortString(ShortStringVersion.Version_5), c => Assert.True(c.Length >= 30));
        }

        public class Target
        {
            public int A { get; set; }
            public string B { get; set; }
            public int Fixed { get { return 7; } }
        }

        [Fact]
        public void EnumModelAndTimeHelpers()
        {
            int seen = 0;
            ((IEnumerable<int>)null).ForEach(i => seen += i);
            new[] { 1, 2 }.ForEach(i => seen += i);
            Assert.Equal(3, seen);
            Assert.True(new int[0].IsNullOrEmpty());
            // With a type and a number, GetEnumDesc returns "" for a value the enum does not
            // describe, here 150.
            Assert.Equal(("取消", "hint", "QA", ""), (OrderStatus.Cancel.GetEnumDesc(), CustomExceptionType.hint.GetEnumDesc(), typeof(StationType).GetEnumDesc(300), typeof(StationType).GetEnumDesc(150)));
            // GetEnumListItem yields two LoginInfoType items, read here as value:description
            // pairs.
            Assert.Equal(new[] { "2:管理人员", "4:用户" }, typeof(LoginInfoType).GetEnumListItem().Select(e => e.Value + ":" + e.Description));

            // ToModel copies properties by matching name, ignores Extra, and cannot overwrite the
            // read-only Fixed, which stays 7.
            var target = new { A = 1, B = "x", Fixed = 3, Extra = 4 }.ToModel<Target>();
            Assert.Equal((1, "x", 7), (target.A, target.B, target.Fixed));
            Assert.Null(((object)null).ToModel<Target>());
            // Naming "A" limits UpdateFrom to that property, so B stays "x". A null source returns
            // the same instance.
            target.UpdateFrom(new { A = 5, B = "y" }, "A");
            Assert.Equal((5, "x"), (target.A, target.B));
            Assert.Same(target, target.UpdateFrom(null));

            // Property names come back backtick-quoted and comma-joined.
            Assert.Equal("`ProjectID`,`ProjectName`", ModelHelper.GetModelPropertyName<TBL_Project>());
            var table = new DataTable();
            table.Columns.Add("A", typeof(int));
            table.Columns.Add("B", typeof(string));
            table.Rows.Add(1, null);
            // TableToRow turns each cell into a string, and a null cell becomes "".
            var row = ModelHelper.TableToRow(table).Single();
            Assert.Equal(("1", ""), (row["A"], row["B"]));

            Assert.Equal(new DateTime(2026, 1, 2), "2026-01-02".ToDateTime());
            // Text that cannot be parsed gives null.
            Assert.Null("soon".ToDateTime());
            var epoch = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // A ten-digit value is read as seconds and a thirteen-digit one as milliseconds, both
            // counted from the local-time epoch, so the two values give the same instant.
            Assert.Equal((epoch.AddSeconds(1767225600), epoch.AddSeconds(1767225600)), ("1767225600".ToDateTime(), "1767225600000".ToDateTime()));
            // ToInt falls back to 0 when the text is not a number.
            Assert.Equal((12, 0), ("12".ToInt(), "x".ToInt()));
        }

        [Fact]
        public void CookiesOfTheRequest()
        {
            // A cookie written without minutes gets no expiry. With 5 minutes, its expiry falls
            // between four and six minutes from now.
            var first = Support.Request(newSession: true);
            CookieExtensions.WriteCookie("a", "1");
            CookieExtensions.WriteCookie("b", "2", 5);
            Assert.Equal(DateTime.MinValue, first.Response.Cookies["a"].Expires);
            Assert.InRange(first.Response.Cookies["b"].Expires, DateTime.Now.AddMinutes(4), DateTime.Now.AddMinutes(6));
            // The second request sees the cookies written earlier, and a missing cookie reads as
            // "".
            Support.Request();
            Assert.Equal(("1", "2", ""), (CookieExtensions.GetCookie("a"), CookieExtensions.GetCookie("b"), CookieExtensions.GetCookie("c")));
            Assert.True(CookieExtensions.CheckCookie("a"));
            // RemoveCookie makes CheckCookie false, yet the response still lists "a" with an
            // expiry in the past.
            CookieExtensions.RemoveCookie("a");
            Assert.False(CookieExtensions.CheckCookie("a"));
            Assert.Contains("a", System.Web.HttpContext.Current.Response.Cookies.AllKeys);
            Assert.True(System.Web.HttpContext.Current.Response.Cookies["a"].Expires < DateTime.Now);
        }
    }
}
