/*
 * Tests how CookieUtils reads a string of cookie entries separated by char 1 into a
 * CookieContainer, and how it handles a null container or an empty string.
 */
using System;
using System.Net;
using Xunit;
using Yahoo.Shared;

namespace Yahoo.Shared.Tests
{
    public class CookieUtilsTests
    {
        [Fact]
        public void ReadsEntriesSeparatedByCharOneWithPositionalPathAndDomain()
        {
            var cc = new CookieContainer();
            // Four entries are given, and the count of 2 expects the last two to be dropped:
            // "bogus" has no '=' and "=x" has no name. The second entry's "p=/mail" is read as its
            // path, as the name of the test describes.
            string s = "Y=v=1&n=abc;path=/;domain=.example.com" + (char)1 + "T=z;p=/mail" + (char)1 + "bogus" + (char)1 + "=x";
            Assert.True(CookieUtils.ReadCookiesIntoContainer(cc, s));

            Assert.Equal(2, cc.Count);
            Cookie y = cc.GetCookies(new Uri("http://www.example.com/"))["Y"];
            Assert.Equal("v=1&n=abc", y.Value);
            Cookie t = cc.GetCookies(new Uri("http://mail.yahoo.com/mail/x"))["T"];
            Assert.Equal("z", t.Value);
            Assert.Equal("/mail", t.Path);
        }

        [Fact]
        public void NullContainerFails()
        {
            // A null container yields false instead of an exception, and an empty cookie string
            // yields no cookie.
            Assert.False(CookieUtils.ReadCookiesIntoContainer(null, "a=b"));
            Assert.Null(CookieUtils.CreateCookieFromString("", "x"));
        }
    }
}
