namespace SOLNOTEC.License
{
  /// <summary>
  /// The paths and names of the license files a driver keeps on its device.
  /// </summary>
  /// <seealso cref="SOLNOTECLicenseFiles" />
  /// <remarks>
  /// Every file of the license system lives under one directory on the SD
  /// card of the control system.
  /// </remarks>
  public static class SOLNOTECLicensePaths
  {
    #region "License constants"

    /// <summary>The prefix of a bundle's SKU.</summary>
    public const string cBundlePrefix = "SOLNOTEC.SOLNOTEC.";

    /// <summary>The toolkit's name.</summary>
    public const string cToolkit = "Toolkit";

    /// <summary>The root directory on the SD memory card of a control system.</summary>
    public const string cRoot = "/user/Data/ThirdParty/SOLNOTEC";

    /// <summary>
    /// The folder under <see cref="cRoot"/> which holds the license entries.
    /// </summary>
    public const string cExtensions = cRoot + "/extensions";

        /// <summary>The folder under <see cref="cRoot"/> holding per-driver debug flags.</summary>
        public const string cForce = cRoot + "/force";

    /// <summary>
    /// The debug folder under <see cref="cRoot"/>.
    /// </summary>
    public const string cDebug = cRoot + "/debug";

        /// <summary>The development flag's file name.</summary>
        public const string cDevelopment = "SOLNOTEC.Development.flag";

        /// <summary>The SKU of the site-wide license.</summary>
        public const string cSiteSku = "SOLNOTEC.SOLNOTEC.Site";

        /// <summary>The flag that matches every driver on the device.</summary>
        public const string cAll = "ALL";

        /// <summary>The separator between the parts of an entry name.</summary>
        public const char cSep = '~';

        /// <summary>The marker for an invalid key.</summary>
        public const string cBadKey = "INVALID";

        /// <summary>The key an entry is written with until a license is entered.</summary>
        public const string cFreeKey = "FREE";

    /// <summary>
    /// The bundles a driver may be licensed under as well as its own SKU.
    /// </summary>
    public static readonly string[] cBundles = {"GigaSTRXM"};
    #endregion
  }
}
