namespace SOLNOTEC.License
{
  /// <summary>
  /// The parts of one license entry's name.
  /// </summary>
  /// <seealso cref="SOLNOTECLicenseFiles.parse(string)" />
  public class SkuKey
  {
    #region "Declarations"

    private string skuText = string.Empty;
    private string keyText = string.Empty;
    private string idText = string.Empty;
    private string versionText = string.Empty;
    private string bundleText = string.Empty;
    private bool entry;
    #endregion

    #region "Properties"

    /// <summary>The driver's SKU.</summary>
    public string sku { get { return skuText; } set { skuText = value; } }

    /// <summary>The key.</summary>
    public string key { get { return keyText; } set { keyText = value; } }

    /// <summary>The device's identity.</summary>
    public string id { get { return idText; } set { idText = value; } }

    /// <summary>The driver's version.</summary>
    public string version { get { return versionText; } set { versionText = value; } }

    /// <summary>The bundle's name.</summary>
    public string bundle { get { return bundleText; } set { bundleText = value; } }

    /// <summary>Whether the name was an entry's.</summary>
    public bool isEntry { get { return entry; } set { entry = value; } }
    #endregion
  }
}
