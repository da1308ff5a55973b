/*
 * Checks the license support code against files under the temporary root that Setup assigns to
 * SOLNOTECFile.Root. It covers flag files that switch the Platform's console logging on and off,
 * and the control system version read through CrestronConsole. It also covers the key built from
 * an MD5 of driver name and MAC, how entry names are built and parsed, and reading the version and
 * license flag from an assembly's embedded source. Several tests replace process-wide state
 * (Console.Out, ControlSystemCommandHandler, onException) and put it back, which only holds
 * because Setup turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using Crestron.DeviceDrivers.SDK;
using Crestron.SimplSharp;

using SOLNOTEC.License;
using SOLNOTEC.SDK.Enttec.Platform;
using SOLNOTEC.Support;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// Polls the condition up to 40 times, 100 ms apart (about four seconds), then evaluates it
        /// once more so the result reflects the state after the last wait. The platform's reaction
        /// to a flag file is awaited this way rather than expected at once.
        /// </summary>
        private static bool within(Func<bool> condition)
        {
            for (int i = 0; i < 40 && !condition(); i++)
                Thread.Sleep(100);

            return condition();
        }

        [Fact]
        public void FlagFilesTurnThePlatformsDebuggingOnAndOff()
        {
            // Console output goes to a StringWriter so the log lines can be searched after the
            // platform is disposed; the finally block restores the real writer even when an assert
            // throws.
            var console = new StringWriter();
            var standard = Console.Out;
            Console.SetOut(console);

            try
            {
                using (var platform = new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources()))
                {
                    // With no force flag present, onConsole is null, meaning logging starts off.
                    Assert.Null(platform.onConsole);

                    // Both the driver assembly's own name and the cAll name must work as force
                    // flags, each switching logging on when written and off when deleted.
                    foreach (var flag in new[] { typeof(Platform).Assembly.GetName().Name, SOLNOTECLicensePaths.cAll })
                    {
                        SOLNOTECLicenseFiles.writeFlag(SOLNOTECLicensePaths.cForce, flag);
                        Assert.True(within(() => platform.onConsole != null));
                        // The delegate taken while logging was on is kept so it can be called
                        // after the flag is removed.
                        var log = platform.onConsole;

                        SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cForce, flag);
                        Assert.True(within(() => platform.onConsole == null));
                        // Calling the kept delegate after the switch off must not write anything;
                        // the final DoesNotContain checks this text never reached the console.
                        log("written while off");
                    }
                }
            }
            finally
            {
                Console.SetOut(standard);
            }

            Assert.Contains(Header.moduleName + "; INVALID: On", console.ToString());
            Assert.Contains(Header.moduleName + "; SOLNOTECDmx setConsole", console.ToString());
            Assert.Contains(Header.moduleName + "; INVALID: Off", console.ToString());
            Assert.DoesNotContain("written while off", console.ToString());
        }

        [Fact]
        public void VersionIsReadFromTheConsoleAndKept()
        {
            int asked = 0;
            // The first command returns an answer with no version in it and every later one
            // returns a full version line, so the count in asked shows how often the console was
            // queried.
            CrestronConsole.ControlSystemCommandHandler = command => ++asked == 1 ? "no answer" : "Master : CP4-R cntrl v3.12.5 (Sep 1 2026)";

            // This query gets "no answer", so no version is known and the check is false.
            Assert.False(SOLNOTECHomeVersion.atLeast(1, 0, false));
            Assert.Equal("3.12.5", SOLNOTECHomeVersion.version());
            // 3.12 is at most 3.12.5 and 2.99 passes because major 3 exceeds 2, while 3.13 and 4.0
            // are newer than 3.12.5. The count of 2 afterwards shows these calls reuse the parsed
            // version instead of asking again.
            Assert.True(SOLNOTECHomeVersion.atLeast(3, 12));
            Assert.True(SOLNOTECHomeVersion.atLeast(2, 99));
            Assert.False(SOLNOTECHomeVersion.atLeast(3, 13, true));
            Assert.False(SOLNOTECHomeVersion.atLeast(4, 0, true));
            Assert.Equal(2, asked);

            // The handler is static, so it is cleared to keep it from answering other tests.
            CrestronConsole.ControlSystemCommandHandler = null;
        }

        [Fact]
        public void KeyIsTheDigestOfDriverAndMacInSetsOfFour()
        {
            var mac = SOLNOTECLicenseKey.MAC();
            Assert.Matches("^([0-9A-F]{2}:){5}[0-9A-F]{2}$", mac);

            // Expected key: MD5 of the UTF-16LE bytes of "DRIVER.DLL+" plus the MAC, as 32
            // lowercase hex digits. Only the first 28 are used, in seven dash-joined groups of
            // four, e.g. "0123-4567-…". getKey is given lowercase name and MAC, so it must
            // uppercase both to match.
            var hex = Convert.ToHexString(MD5.HashData(Encoding.Unicode.GetBytes("DRIVER.DLL+" + mac))).ToLowerInvariant();
            var expected = string.Join("-", Enumerable.Range(0, 7).Select(i => hex.Substring(i * 4, 4)));
            Assert.Equal(expected, SOLNOTECLicenseKey.getKey("driver.dll", mac.ToLowerInvariant()));

            Exception failure = null;
            // A null driver name makes getKey return an empty string and pass the exception to
            // onException, which is then cleared again.
            SOLNOTECLicenseKey.onException = (m, e) => failure = e;
            Assert.Equal(string.Empty, SOLNOTECLicenseKey.getKey(null, mac));
            Assert.NotNull(failure);
            SOLNOTECLicenseKey.onException = null;
        }

        [Fact]
        public void EntryNamesParseBackIntoTheirParts()
        {
            // Parsing the built name shows the key trimmed and uppercased, the id stripped of
            // spaces and punctuation ("id 42!" to "id42") and the leading "v" dropped from the
            // version.
            var sk = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("SOLNOTEC.SOLNOTEC.Enttec", " ab-12 ", "id 42!", "v1.2.3", "GigaSTRXM"));
            Assert.Equal(("AB-12", "SOLNOTEC.SOLNOTEC.Enttec", "id42", "1.2.3", "GigaSTRXM", true), (sk.key, sk.sku, sk.id, sk.version, sk.bundle, sk.isEntry));

            // In these expected names the key becomes "KO" for "XYZ" and for a 65-character key.
            // Trailing empty parts are omitted, but an empty id stays as an empty field when a
            // version follows it.
            Assert.Equal("KO~sku~id", SOLNOTECLicenseFiles.entryName("sku", "XYZ", "id", "", "Other"));
            Assert.Equal("KO~sku", SOLNOTECLicenseFiles.entryName("sku", new string('A', 65)));
            Assert.Equal("AB~sku~~1.0", SOLNOTECLicenseFiles.entryName("sku", "AB", "", "1.0"));

            // Names from freeName count as free and site names do not; siteName uppercases its
            // key.
            Assert.True(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.freeName("sku", "id"))));
            Assert.False(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.siteName("AB"))));
            Assert.Equal("AB~SOLNOTEC.SOLNOTEC.Site", SOLNOTECLicenseFiles.siteName("ab"));

            // A bundle entry's sku maps back to its bundle name, and an unknown bundle has an
            // empty sku.
            var bundle = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.bundleName("GigaSTRXM", "AB"));
            Assert.Equal("GigaSTRXM", SOLNOTECLicenseFiles.bundleOfSku(bundle.sku));
            Assert.Equal(string.Empty, SOLNOTECLicenseFiles.bundleSku("Other"));

            // A name without "~", or with six parts, is not an entry: the whole name becomes the
            // sku with an empty key.
            foreach (var name in new[] { "plain", "a~b~c~d~e~f" })
            {
                var other = SOLNOTECLicenseFiles.parse(name);
                Assert.Equal((name, string.Empty, false), (other.sku, other.key, other.isEntry));
            }
        }

        [Fact]
        public void FlagsAreWrittenListedAndCleared()
        {
            var folder = SOLNOTECLicensePaths.cExtensions;

            // Folder paths start with '/' and are mapped under SOLNOTECFile.Root once the leading
            // slash is trimmed.
            SOLNOTECLicenseFiles.ensureDirs();
            Assert.True(Directory.Exists(Path.Combine(SOLNOTECFile.Root, folder.TrimStart('/'))));

            // A file already holding "kept" is not overwritten when the same flag is written
            // again.
            SOLNOTECFile.WriteAtomic(folder, "AB~sku~id", "kept");
            SOLNOTECLicenseFiles.writeFlag(folder, "AB~sku~id");
            SOLNOTECLicenseFiles.writeFlag(folder, "FREE~other");
            Assert.Equal("kept", File.ReadAllText(Path.Combine(SOLNOTECFile.Root, folder.TrimStart('/'), "AB~sku~id")));
            // list parses each file name, so only the sku part of each name is compared here.
            Assert.Equal(new[] { "sku", "other" }, SOLNOTECLicenseFiles.list(folder).Select(s => s.sku));

            Assert.True(SOLNOTECLicenseFiles.flagExists(folder, "AB~sku~id"));
            Assert.False(SOLNOTECLicenseFiles.flagExists(folder, "x"));
            // A cAll flag in the folder makes flagExists true for any name, including one never
            // written.
            SOLNOTECLicenseFiles.writeFlag(folder, SOLNOTECLicensePaths.cAll);
            Assert.True(SOLNOTECLicenseFiles.flagExists(folder, "x"));

            // Development mode depends only on the cDevelopment flag in the cDebug folder; it is
            // deleted again so later tests see it off.
            Assert.False(SOLNOTECLicenseFiles.isDevelopment());
            SOLNOTECLicenseFiles.writeFlag(SOLNOTECLicensePaths.cDebug, SOLNOTECLicensePaths.cDevelopment);
            Assert.True(SOLNOTECLicenseFiles.isDevelopment());
            SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cDebug, SOLNOTECLicensePaths.cDevelopment);

            SOLNOTECLicenseFiles.clearFolder(folder);
            Assert.Empty(SOLNOTECLicenseFiles.list(folder));
        }

        [Fact]
        public void DriverVersionAndLicenseFlagComeFromTheEmbeddedSource()
        {
            var tests = typeof(LicenseTests).Assembly;
            // The test assembly's embedded source is expected to give version 1.4.2 and a required
            // license, while the driver assembly yields an empty version and null.
            Assert.Equal(("1.4.2", true), (SOLNOTECLicenseFiles.driverVersion(tests), SOLNOTECLicenseFiles.licenseRequired(tests)));

            var driver = typeof(Platform).Assembly;
            Assert.Equal((string.Empty, null), (SOLNOTECLicenseFiles.driverVersion(driver), SOLNOTECLicenseFiles.licenseRequired(driver)));
        }
    }
}
