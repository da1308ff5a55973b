namespace SOLNOTEC.SDK.Enttec.Platform
{
    /// <summary>
    /// The strings the platform uses: names, item ids, labels, descriptions
    /// and console lines.
    /// </summary>
    public static class Header
    {
        public const string block0001 = "Enttec DMX";
        public const string block0002 = "https://www.solnotec.com";
        public const string block0003 = "SOLNOTEC.SDK.EnttecPlatform";
        public const string block0004 = "SOLNOTEC.SOLNOTEC.EnttecPlatform";
        public const string block0005 = "Platform/Platform().Catch";
        public const string block0006 = "Platform/Dispose()";
        public const string block0007 = "Platform/handleDebug()";
        public const string block0008 = "Platform/establishIO()";
        public const string block0009 = "Dmx";
        public const string block0010 = "Universe";
        public const string block0011 = "Universe";
        public const string block0012 = "The sACN universe the lights are sent in (1-63999)";
        public const string block0013 = "Lights";
        public const string block0014 = "Lights";
        public const string block0015 = "How many lights the universe holds (1-170)";
        public const string block0016 = "Platform/establishDmx()";
        public const string block0017 = "{0}/ApplyConfigurationItems() - action({1}); step({2})";
        public const string block0018 = "LM";
        public const string block0019 = "Platform/ApplyConfigurationItems().Catch";
        public const string block0020 = "Platform/updateChain()";
        public const string block0021 = "Address";
        public const string block0022 = "Port";
        public const string block0023 = "{0}/updateChain() - found({1}): {2}";
        public const string block0024 = ", ";
        public const string block0025 = "No Art-Net node was found: enter the node's address";
        public const string block0027 = "{0} Art-Net nodes were found ({1}): enter the node's address";
        public const string block0028 = "Platform/addDevice() - ID(";
        public const string block0029 = "); Name: ";
        public const string block0030 = "Platform/addDevice().Catch";
        public const string block0031 = "Platform/establishPairing() - ";
        public const string block0032 = "Start";
        public const string block0033 = "DMX address";
        public const string block0034 = "The light's first channel (1-512)";
        public const string block0035 = "Fixture";
        public const string block0036 = "Fixture";
        public const string block0037 = "The light's fixture: RGB or RGBW";
        public const string block0038 = "Platform/applyPairing() - ";
        public const string block0039 = "{0}/applyPairing() - ID({1}); start({2}); fixture({3}); error({4})";
        public const string block0040 = "Platform/applyPairing().Catch";
        public const string block0041 = "{0}:{1}/{2}/{3}";
        public const string block0042 = "";
    }
}
