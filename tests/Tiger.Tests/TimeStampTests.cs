/*
 * Verifies that subtracting seconds from a timestamp borrows across midnight into the previous
 * year.
 */
using DRCommDispatcherTiger;
using Xunit;

namespace Tiger.Tests
{
    public class TimeStampTests
    {
        [Fact]
        public void SubtractCrossesMidnightAndYear()
        {
            var t = new TimeStamp { Year = 2020, Month = 1, Day = 1, Hour = 0, Minutes = 0, Seconds = 1.5m };
            // 1.5 seconds minus 2.25 leaves 0.75 before midnight, giving 23:59:59.25.
            t.subtract(2.25m);
            Assert.Equal("31/12/2019,23:59:59.250000\r\n", t.ToString());
        }
    }
}
