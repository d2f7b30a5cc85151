/*
 * Calls EetUtil and StringExtensions directly, with no database or processes. The tests pin the
 * formats that the PKP text and stored values rely on: amounts rounded to even at two decimals,
 * period-decimal text under a comma culture, dates to the second with their zone, text joins and
 * blank tests.
 */
using System;
using System.Globalization;
using System.Threading;
using EETCli.Library;
using Xunit;

namespace EETCli.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: amounts, dates and texts as EetUtil and StringExtensions
    /// write them.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void MoneyHasTwoDecimalsRoundedToEvenAndAPeriodInThePkpText()
        {
            // Rounding is to even: 2.345 becomes 2.34 because 4 is even, 2.355 becomes 2.36, and 5
            // keeps two decimals and prints as 5.00.
            Assert.Equal("5.00", EetUtil.FormatMoney(5m).ToString(CultureInfo.InvariantCulture));
            Assert.Equal(2.34m, EetUtil.FormatMoney(2.345m));
            Assert.Equal(2.36m, EetUtil.FormatMoney(2.355m));

            // cs-CZ writes a decimal comma, so GetMoneyAsText follows the culture while the En
            // form keeps the period. The old culture is restored in finally so later code on this
            // thread is unaffected.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("cs-CZ");
            try
            {
                Assert.Equal("1234,50", EetUtil.GetMoneyAsText(1234.5m));
                Assert.Equal("1234.50", EetUtil.GetMoneyAsTextInEnFormat(1234.5m));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DatesLoseTheirFractionAndCarryTheirZone()
        {
            DateTime utc = new DateTime(2016, 8, 5, 0, 30, 12, 345, DateTimeKind.Utc);
            // The 345 ms are dropped: a Utc value ends in Z, an Unspecified one has no suffix, and
            // a Local one ends in its offset.
            Assert.Equal("2016-08-05T00:30:12Z", EetUtil.GetDateAsText(utc));
            Assert.Equal("2016-08-05T00:30:12", EetUtil.GetDateAsText(DateTime.SpecifyKind(utc, DateTimeKind.Unspecified)));
            Assert.Matches(@"^2016-08-05T00:30:12[+-]\d\d:\d\d$", EetUtil.GetDateAsText(DateTime.SpecifyKind(utc, DateTimeKind.Local)));

            // FormatDate turns the value into local time and drops the milliseconds, so converted
            // back to UTC it reads 00:30:12.000.
            DateTime local = EetUtil.FormatDate(utc);
            Assert.Equal(DateTimeKind.Local, local.Kind);
            Assert.Equal(utc.AddMilliseconds(-345), local.ToUniversalTime());
        }

        [Fact]
        public void TextsAreJoinedWithTheSeparator()
        {
            // Null gives null, an empty array gives an empty string, and the default separator is
            // empty.
            Assert.Null(EetUtil.ConcatText(null));
            Assert.Equal("", EetUtil.ConcatText(new string[0]));
            Assert.Equal("ab", EetUtil.ConcatText(new[] { "a", "b" }));
            Assert.Equal("a, b", EetUtil.ConcatText(new[] { "a", "b" }, ", "));
        }

        [Fact]
        public void StringExtensionsTreatBlanksAsEmptyAndStripDiacritics()
        {
            Assert.True(((string)null).IsNullOrEmptyOrWhiteSpace());
            Assert.True("".IsNullOrEmptyOrWhiteSpace());
            Assert.True(" \t ".IsNullOrEmptyOrWhiteSpace());
            Assert.False(" x ".IsNullOrEmptyOrWhiteSpace());
            Assert.Equal("Prilis zlutoucky kun upel dabelske ody", "Příliš žluťoučký kůň úpěl ďábelské ódy".RemoveDiacritics());
        }
    }
}
