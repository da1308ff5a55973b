/*
 * Checks that devices describe themselves through ToString, and that an interlock list keeps one
 * mode current at a time, drawn only from the first buttons it was given.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void DevicesDescribeThemselvesThroughTheirBases()
        {
            // Humidity, rain and lightning are left unset, so each shows as "-" in the text, and
            // the forecast is shown by its count.
            var weather = new SOLNOTECWeatherDevice { ID = "w1", Name = "Roof", hasTemperature = true, temperature = 21, hasWind = true, windSpeed = 3, windGust = 7, windDirection = 270 };
            weather.forecast.Add(new SOLNOTECWeatherForecast { conditions = "Rain", high = 12, low = 4, precipChance = 80 });

            Assert.Equal("[SOLNOTECWeatherDevice ID w1 Name Roof Temperature 21 Humidity - Wind Speed 3 Gust 7 Direction 270 Rain - Lightning - Forecast 1]", weather.ToString());
            Assert.EndsWith("Rain High 12 Low 4 Precip 80]", weather.forecast[0].ToString());
            Assert.Equal("[SOLNOTECTriStateDevice ID s1 Name Shade]", new SOLNOTECTriStateDevice { ID = "s1", Name = "Shade" }.ToString());
        }

        [Fact]
        public void InterlockTurnsOnOneModeAtATime()
        {
            var device = new SOLNOTECListButtonsDevice { ID = "d1", Name = "Modes", buttons = { "Day", "Night", "Away" } };
            // The last argument, 2, limits the list to the first two buttons; Current is empty
            // until a mode is set.
            var list = new CPLLCSDKDeviceListInterlock(null, device, "Mode", 2);
            Assert.Equal(string.Empty, list.Current);

            list.setMode("Night");
            Assert.Equal("Night", list.Current);

            // Setting a second mode replaces the first rather than adding to it.
            list.setMode("Day");
            Assert.Equal("Day", list.Current);

            // Only the first two buttons are on the list.
            list.setMode("Away");
            // "Away" is the third button, so setting it leaves no mode current instead of keeping
            // "Day".
            Assert.Equal(string.Empty, list.Current);
        }
    }
}
