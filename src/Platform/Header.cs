/*
 * Holds the platform's fixed strings as constants. Because they are const, each caller gets the
 * value compiled into its own assembly, so changing one here only reaches callers that are
 * rebuilt. Some are plain text, some are composite format strings whose numbered placeholders a
 * caller fills with string.Format, and some are fragments shaped to be joined by concatenation.
 */
namespace SOLNOTEC.SDK.Enttec.Platform
{
    /// <summary>
    /// The strings the platform uses: names, item ids, labels, descriptions
    /// and console lines.
    /// </summary>
    public static class Header
    {
        public const string deviceName = "Enttec DMX";
        public const string deviceURL = "https://www.solnotec.com";
        public const string moduleName = "SOLNOTEC.SDK.EnttecPlatform";
        public const string sku = "SOLNOTEC.SOLNOTEC.EnttecPlatform";
        public const string catchConstructor = "Platform/Platform().Catch";
        public const string consoleDispose = "Platform/Dispose()";
        public const string consoleHandleDebug = "Platform/handleDebug()";
        public const string consoleEstablishIO = "Platform/establishIO()";
        public const string dmxStep = "Dmx";
        public const string universeItem = "Universe";
        public const string universeLabel = "Universe";
        public const string universeDescription = "The sACN universe the lights are sent in (1-63999)";
        public const string lightsItem = "Lights";
        public const string lightsLabel = "Lights";
        public const string lightsDescription = "How many lights the universe holds (1-170)";
        public const string consoleEstablishDmx = "Platform/establishDmx()";
        /// <summary>
        /// A composite format with three placeholders: {0} a prefix before the method name, {1} the
        /// action and {2} the step id; string.Format throws FormatException if it is given fewer
        /// arguments.
        /// </summary>
        public const string consoleApplyConfigurationItems = "{0}/ApplyConfigurationItems() - action({1}); step({2})";
        /// <summary>
        /// CPLLCIO.addLM uses this as both the item id and the step id, which puts the license item
        /// in a step of its own.
        /// </summary>
        public const string licenseStep = "LM";
        public const string catchApplyConfigurationItems = "Platform/ApplyConfigurationItems().Catch";
        public const string consoleUpdateChain = "Platform/updateChain()";
        /// <summary>
        /// CPLLCIO.establishIP uses addressItem and portItem as item ids, and
        /// CPLLCSDKPlatform.invalidIPAddress files its error under addressItem. Renaming one of
        /// them changes both places.
        /// </summary>
        public const string addressItem = "Address";
        public const string portItem = "Port";
        public const string consoleUpdateChainFound = "{0}/updateChain() - found({1}): {2}";
        public const string listSeparator = ", ";
        public const string noNodeFound = "No Art-Net node was found: enter the node's address";
        /// <summary>
        /// Takes two arguments: {0} a count and {1} text shown in parentheses.
        /// </summary>
        public const string nodesFound = "{0} Art-Net nodes were found ({1}): enter the node's address";
        /// <summary>
        /// Ends in an open parenthesis, which the leading parenthesis of consoleAddDeviceName
        /// closes, so the two read as one line when joined with an ID between them.
        /// </summary>
        public const string consoleAddDevice = "Platform/addDevice() - ID(";
        public const string consoleAddDeviceName = "); Name: ";
        public const string catchAddDevice = "Platform/addDevice().Catch";
        public const string consoleEstablishPairing = "Platform/establishPairing() - ";
        public const string startItem = "Start";
        public const string startLabel = "DMX address";
        public const string startDescription = "The light's first channel (1-512)";
        public const string fixtureItem = "Fixture";
        public const string fixtureLabel = "Fixture";
        public const string fixtureDescription = "The light's fixture: RGB or RGBW";
        public const string consoleApplyPairing = "Platform/applyPairing() - ";
        /// <summary>
        /// Has five placeholders, {0} to {4}; string.Format throws FormatException if it is given
        /// fewer arguments.
        /// </summary>
        public const string consoleApplyPairingResult = "{0}/applyPairing() - ID({1}); start({2}); fixture({3}); error({4})";
        public const string catchApplyPairing = "Platform/applyPairing().Catch";
        /// <summary>
        /// Has four placeholders: the first two are joined by a colon, and each of the last two
        /// follows a slash.
        /// </summary>
        public const string linkFormat = "{0}:{1}/{2}/{3}";
    }
}
