/*
 * Tests the support helpers: the HSV and RGB conversions on SOLNOTECLightDevice as a round trip,
 * the file helpers that work under SOLNOTECFile.Root, and SOLNOTECTimer's single and repeating
 * runs, with exceptions passed to onException.
 */
using System;
using System.IO;
using System.Threading;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class SupportTests
    {
        /// <summary>
        /// Hue is in degrees, saturation and intensity in 0-1, and channels in 0-255. For example,
        /// hue 30, saturation 0.5 and intensity 1 give 255, 191, 128; hue -60 gives the same
        /// magenta as 300; saturation 0 gives white.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 1, 255, 0, 0)]
        [InlineData(120, 1, 1, 0, 255, 0)]
        [InlineData(240, 1, 0.5, 0, 0, 128)]
        [InlineData(30, 0.5, 1, 255, 191, 128)]
        [InlineData(300, 1, 1, 255, 0, 255)]
        [InlineData(-60, 1, 1, 255, 0, 255)]
        [InlineData(0, 0, 1, 255, 255, 255)]
        public void HsvToRgbAndBack(double h, double s, double i, short r, short g, short b)
        {
            var light = new SOLNOTECLightDevice { H = h, S = s, I = i };

            SOLNOTECLightDevice.HSVtoRGB(light);
            Assert.Equal((r, g, b), (light.R, light.G, light.B));

            SOLNOTECLightDevice.RGBtoHSV(light);
            // Hue is compared after wrapping into 0-360, so -60 is expected back as 300; hue is
            // checked to whole degrees, saturation and intensity to two decimals.
            Assert.Equal((h + 360) % 360, light.H, 0);
            Assert.Equal(s, light.S, 2);
            Assert.Equal(i, light.I, 2);
        }

        [Fact]
        public void FilesLiveUnderTheRoot()
        {
            // Writing a.flag twice leaves only the last text. List returns names in order, gives
            // nothing for a missing folder, and a second Delete of the same file must not throw.
            SOLNOTECFile.WriteAtomic("/user/Data/files", "b.flag", "text");
            SOLNOTECFile.WriteAtomic("/user/Data/files", "a.flag", "new");
            SOLNOTECFile.WriteAtomic("/user/Data/files", "a.flag", "newer");

            Assert.Equal("newer", File.ReadAllText(Path.Combine(SOLNOTECFile.Root, "user/Data/files/a.flag")));
            Assert.Equal(new[] { "a.flag", "b.flag" }, SOLNOTECFile.List("/user/Data/files", "*"));
            Assert.Empty(SOLNOTECFile.List("/user/Data/none", "*"));

            SOLNOTECFile.Delete("/user/Data/files", "a.flag");
            SOLNOTECFile.Delete("/user/Data/files", "a.flag");
            Assert.False(SOLNOTECFile.Exists("/user/Data/files", "a.flag"));
            Assert.True(SOLNOTECFile.Exists("/user/Data/files", "b.flag"));
        }

        [Fact]
        public void TimerRepeatsOnlyWhereAsked()
        {
            int once = 0, repeated = 0;
            var errors = 0;

            // The repeating timer throws on every run, so errors must equal repeated, showing that
            // each exception goes to onException and the repeats keep going. After disposal the
            // count must stay the same over 200 ms.
            using (new SOLNOTECTimer(() => once++, 0.05, false))
            using (new SOLNOTECTimer(() => { repeated++; throw new InvalidOperationException(); }, 0.05, true) { onException = (m, e) => errors++ })
                SpinWait.SpinUntil(() => repeated >= 3, 5000);

            var stopped = repeated;
            Thread.Sleep(200);

            Assert.Equal(1, once);
            Assert.True(repeated >= 3);
            Assert.Equal(repeated, errors);
            Assert.Equal(stopped, repeated);
        }
    }
}
