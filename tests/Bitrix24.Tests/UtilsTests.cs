/*
 * Checks the Utils helpers: Russian plural forms for counts, grouping of dates around now, adding
 * the default portal domain, and week membership counted from Monday up to a date.
 */
using System;
using OutlookContactsParser;
using Xunit;

namespace Bitrix24.Tests
{
    public class UtilsTests
    {
        [Theory]
        [InlineData(1, "1 день")]
        [InlineData(3, "3 дня")]
        [InlineData(5, "5 дней")]
        [InlineData(10, "10 дней")]
        [InlineData(12, "12 дней")]
        [InlineData(21, "21 день")]
        [InlineData(23, "23 дня")]
        public void OrdinalFormatPicksThePluralForm(int number, string expected)
        {
            // 1 and 21 take the first form, 3 and 23 the second, and 5, 10 and 12 the third; 12
            // ends in 2 yet takes the third form.
            Assert.Equal(expected, Utils.OrdinalFormat(number, "день", "дня", "дней"));
        }

        [Fact]
        public void PrettyDateNamesNearDaysAndGroupsTheRest()
        {
            // Now is read once, so every check below compares against the same moment.
            DateTime now = DateTime.Now;
            // Noon today, or now itself once noon has passed, is a time of today.
            DateTime today = now.Date.AddHours(12) > now ? now.Date.AddHours(12) : now;

            Assert.Equal(Utils.TimeGroupNames.Today, Utils.PrettyDate(today));
            Assert.Equal(Utils.TimeGroupNames.Earlier, Utils.PrettyDate(now.AddMonths(-2)));
            Assert.Equal(Utils.TimeGroupNames.Onwards, Utils.PrettyDate(now.AddMonths(2)));
            // Yesterday and tomorrow are each checked only when that day lies in the current
            // month.
            if (now.Day > 1)
                Assert.Equal(Utils.TimeGroupNames.Yesterday, Utils.PrettyDate(now.AddDays(-1)));
            if (now.AddDays(1).Month == now.Month)
                Assert.Equal(Utils.TimeGroupNames.Tomorrow, Utils.PrettyDate(now.AddDays(1)));
        }

        [Fact]
        public void PortalNameGetsTheDefaultDomainOnce()
        {
            // A bare name gets ".bitrix24.ru" appended, while a name that already has a domain is
            // left unchanged.
            Assert.Equal("demo.bitrix24.ru", Utils.refinedPortalName("demo"));
            Assert.Equal("demo.bitrix24.de", Utils.refinedPortalName("demo.bitrix24.de"));
        }

        [Fact]
        public void SameWeekRunsFromMondayToTheDate()
        {
            // 16 December 2026 is a Wednesday: two days back is Monday the 14th, in the same week,
            // and three days back is Sunday the 13th, in the week before.
            var wednesday = new DateTime(2026, 12, 16, 12, 0, 0, DateTimeKind.Local);

            Assert.True(Utils.IsSameWeek(wednesday, wednesday.AddDays(-2)));
            Assert.False(Utils.IsSameWeek(wednesday, wednesday.AddDays(-3)));
            // Last Sunday at a later hour than the Wednesday is still the week before.
            Assert.False(Utils.IsSameWeek(wednesday, wednesday.AddDays(-3).AddHours(3)));
            // The next day is outside, because the week counts only up to the date itself.
            Assert.False(Utils.IsSameWeek(wednesday, wednesday.AddDays(1)));
        }
    }
}
