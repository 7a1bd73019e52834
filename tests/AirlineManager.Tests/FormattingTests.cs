// The number and date rules that every screen shows its values with (AMTools).
using System;
using Xunit;

namespace AirlineManager.Tests
{
    public class FormattingTests
    {
        [Fact]
        public void NumbersAreGroupedByThreeRoundedAndShortened()
        {
            // Digits are grouped by three with a space, and there is no decimal part.
            Assert.Equal("1 234 567", 1234567.FormatNumberWithSpace());
            // -1234567.6 rounds to the nearest whole number, giving -1234568, and the sign is kept
            // in front.
            Assert.Equal("-1 234 568", (-1234567.6).FormatNumberWithSpace());
            Assert.Equal("999", 999L.FormatNumberWithSpace());
            // With the arguments (false, true), 1500000000 is shortened to "1.5 B".
            Assert.Equal("1.5 B", 1500000000L.FormatNumberWithSpace(false, true));
            // Three decimals are kept: 1234.5678 rounds to 1234.568, and only the integer part is
            // grouped.
            Assert.Equal("1 234.568", AMTools.FormatNumberWithSpaceAndDecimal(1234.5678));
        }

        [Fact]
        public void SeparatorFollowsTheLanguageAndColourTheSign()
        {
            // The language is set first because the assertions below expect the comma grouping
            // that comes with English.
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            Assert.Equal("1,234,567 :dollars:", 1234567L.AddCurrencyAndFormat());
            // The third argument prefixes a colour tag, and the tag for negatives differs from the
            // one for positives; case is ignored.
            Assert.StartsWith("[FE070F]", (-5).FormatNumberWithSeparator(false, false, true), StringComparison.OrdinalIgnoreCase);
            Assert.StartsWith("[66FF00]", 5.FormatNumberWithSeparator(false, false, true), StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void ServerDatesAndDurationsAreRead()
        {
            // The six-digit zero fraction adds no ticks.
            Assert.Equal(new DateTime(2019, 5, 3, 12, 34, 56), AMTools.GetDateTime("2019-05-03 12:34:56.000000"));
            // A start of 29700 s is 08:15, and adding 12600 s gives 11:45.
            Assert.Equal("08:15 - 11:45", AMTools.GetFlightDuration(8 * 3600 + 15 * 60, 3 * 3600 + 30 * 60));
        }
    }
}
