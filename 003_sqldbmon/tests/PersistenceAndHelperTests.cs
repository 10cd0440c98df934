using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace sqldbmon.Tests
{
    public class PersistenceAndHelperTests : MonitorTestEnvironment
    {
        [Fact]
        public void SettingsRoundTripAndAMissingFileLoadsNothing()
        {
            var settings = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("Top", 12),
                new KeyValuePair<string, object>("Path", "a=b"),
                new KeyValuePair<string, object>("Flag", true)
            };
            UIPersistence.SaveSettings(settings, "test.smn");
            var loaded = new List<KeyValuePair<string, object>>();
            UIPersistence.LoadSettings(loaded, "test.smn");
            Assert.Equal(new[] { "Top=12", "Path=a=b", "Flag=True" }, loaded.ConvertAll(pair => pair.Key + "=" + pair.Value));

            var none = new List<KeyValuePair<string, object>>();
            UIPersistence.LoadSettings(none, "missing.smn");
            Assert.Empty(none);
            Assert.Null(UIPersistence.OpenPersistenceStreamForReading("missing.smn"));
        }

        [Fact]
        public unsafe void ParsersWriteZeroForTextTheyCannotRead()
        {
            int value;
            global::Module1.ParseBoolean(" TRUE ", &value);
            Assert.Equal(1, value);
            global::Module1.ParseBoolean("yes", &value);
            Assert.Equal(0, value);
            global::Module1.ParseInteger("3000000000", &value);
            Assert.Equal(0, value);
            global::Module1.ParseInteger("-42", &value);
            Assert.Equal(-42, value);
            double number;
            global::Module1.ParseDouble("1,5", &number);
            Assert.Equal(1.5, number);
            global::Module1.ParseDouble(null, &number);
            Assert.Equal(0.0, number);
            global::Module1.ParseDouble("1,234.5", &number);
            Assert.Equal(0.0, number);
        }

        [Fact]
        public void UnixTimeTakesTheOffsetOfItsOwnDate()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // 2024-07-01 16:00 UTC falls in summer time (UTC-4), not the epoch's UTC-5.
                Assert.Equal(new DateTime(2024, 7, 1, 12, 0, 0), global::Module1.UnixTimeToLocalDateTime(1719849600));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void SessionsCompareByLoginTime()
        {
            var earlier = new OracleServerSession(1, 1, 1, "u", "m", "a", "p", "o", new DateTime(2026, 1, 1), true);
            var later = new OracleServerSession(2, 2, 2, "u", "m", "a", "p", "o", new DateTime(2026, 1, 2), true);
            Assert.Equal(1, global::Module1.CompareByLoginTimeDescending(earlier, later));
            Assert.Equal(-1, global::Module1.CompareByLoginTimeDescending(later, earlier));
            Assert.Equal(0, global::Module1.CompareByLoginTimeDescending(later, later));
            Assert.Equal(-1, Module1.CompareSessionLoginTimes(earlier, later));
        }
    }
}
