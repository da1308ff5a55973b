using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Linq;

using SOLNOTEC.Support;

namespace SOLNOTEC.License
{
  /// <summary>
  /// The control system's file system, and one device's license for it.
  /// </summary>
  public static class SOLNOTECLicenseFiles
  {
        public static Action<string> onConsole;
        public static Action<string, Exception> onException;

        /// <summary>
        /// Creates the directories the license system expects to find, if it has
        /// not already.
        /// </summary>
        public static void ensureDirs()
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles/ensureDirs()");
            
            try
            {
                SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cRoot);
        SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cExtensions);
        SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cForce);
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTECLicenseFiles/ensureDirs()", e);
            }
        }

        /// <summary>
        /// Removes every file found in a folder of the control system's file
        /// system.
        /// </summary>
        /// <param name="folder">The directory, relative to the SD card.</param>
        public static void clearFolder(string folder)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles/clearFolder() - " + folder);

            try
            {
                foreach (string name in SOLNOTECFile.List(folder, "*"))
                {
                    delete(folder, name);
                }
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTECLicenseFiles/clearFolder().Catch", e);
            }
        }

    /// <summary>The entry name for a key, SKU and optional identity, version and bundle.</summary>
    /// <param name="sku">The driver's SKU.</param>
    /// <param name="key">The driver's key.</param>
    /// <param name="id">The device's identity.</param>
    /// <param name="version">The driver's version, as digits.</param>
    /// <param name="bundle">The bundle's name.</param>
    public static string entryName(string sku, string key, string id = "", string version = "", string bundle = "")
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/entryName() - " + sku + "; " + id + "; " + version + "; " + bundle);

      string sSKU = fileKey(key) + '~' + sku;

      string     sID = fileId(id);
      string sVersion = fileVersion(version);

      // Only a known bundle is written into the name.
      string sBundle = isBundle(bundle) ? bundle : string.Empty;

      return
        sBundle == string.Empty
          ? sVersion == string.Empty
            ? sID == string.Empty
              ? sSKU
              : sSKU + '~' + sID
            : sSKU + '~' + sID + '~' + sVersion
          : sSKU + '~' + sID + '~' + sVersion + '~' + sBundle
    ;
    }

        /// <summary>The driver's version, for its entry name.</summary>
        /// <param name="version">The version as it is written.</param>
        /// <returns>The version as it is recorded, or nothing.</returns>
        public static string fileVersion(string version)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles/fileVersion()");

            string name = string.Empty;

            string s = (version ?? string.Empty).Trim();

            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];

                if (name.Length == 16)
                {
                    break;
                }

                if (c == '.' || (c >= '0' && c <= '9'))
                {
                    name += c.ToString();
                }
            }

            return name;
        }

        /// <summary>
        /// The device's identity, for its entry name.
        /// </summary>
        /// <param name="id">The identity as it is written.</param>
        /// <returns>The identity as the file system allows it, or nothing.</returns>
        public static string fileId(string id)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles/fileId()");

            string name = string.Empty;

            string s = (id ?? string.Empty).Trim();

            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];

                if (name.Length == 32)
                {
                    break;
                }

                // Only letters and digits are kept, up to 32 of them.
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                {
                    name += c.ToString();
                }
            }

            return name;
        }

    /// <summary>
    /// The key, upper-cased, where it is at most 64 characters of
    /// hexadecimal digits and hyphens.
    /// </summary>
    /// <param name="key">The key as it is given.</param>
    /// <returns>The key as it is recorded, or the bad-key marker.</returns>
    public static string fileKey(string key)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/fileKey()");

      string sKey = (key ?? string.Empty).Trim().ToUpper();

      if (sKey.Length > 64)
      {
        return "KO";
      }

      foreach (char c in sKey)
      {
        if (c != '-' && (c < '0' || '9' < c) && (c < 'A' || 'F' < c))
        {
          // The key is only written in hexadecimal and hyphens.
          return "KO";
        }
      }

      return sKey;
    }

    /// <summary>The entry name for a driver still on the trial clock.</summary>
    /// <param name="sku">The driver's SKU.</param>
    /// <param name="id">The device's identity.</param>
    /// <param name="version">The driver's version, as digits.</param>
    public static string freeName(string sku, string id = "", string version = "")
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/freeName() - " + sku + "; " + id + "; " + version);

      return "FREE" + entryName(sku, string.Empty, id, version);
    }

    /// <summary>Whether an entry is the one a driver writes when it is on the trial clock.</summary>
    public static bool isFree(SkuKey sk)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/isFree() - " + sk.sku);

      return sk.isEntry && string.Equals(sk.key, "FREE", StringComparison.Ordinal);
    }

    /// <summary>
    /// The entry name for the site license.
    /// </summary>
    /// <param name="key">The key.</param>
    public static string siteName(string key)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/siteName()");

      return entryName(SOLNOTECLicensePaths.cSiteSku, key);
    }

    /// <summary>
    /// Whether a name is one of the bundles a license is granted for.
    /// </summary>
    /// <param name="bundle">The bundle's name.</param>
    public static bool isBundle(string bundle)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/isBundle() - " + bundle);

      return !string.IsNullOrEmpty(bundle) && Array.IndexOf(SOLNOTECLicensePaths.cBundles, bundle) >= 0;
    }

    /// <summary>
    /// The SKU a bundle's entry is written against.
    /// </summary>
    /// <param name="bundle">The bundle's name.</param>
    public static string bundleSku(string bundle)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/bundleSku() - " + bundle);

      return isBundle(bundle) ? SOLNOTECLicensePaths.cBundlePrefix + bundle : string.Empty;
    }

    /// <summary>
    /// The bundle a SKU belongs to, or nothing where it belongs to none.
    /// </summary>
    /// <param name="sku">The SKU to be looked up.</param>
    public static string bundleOfSku(string sku)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/bundleOfSku() - " + sku);

      foreach (string bundle in SOLNOTECLicensePaths.cBundles)
      {
        if (string.Equals(sku, SOLNOTECLicensePaths.cBundlePrefix + bundle, StringComparison.Ordinal))
        {
          return bundle;
        }
      }

      return string.Empty;
    }

    /// <summary>The entry name for one bundle, against its key.</summary>
    /// <param name="bundle">The bundle's name.</param>
    /// <param name="key">The key.</param>
    public static string bundleName(string bundle, string key)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/bundleName() - " + bundle);

      return entryName(bundleSku(bundle), key);
    }

    /// <summary>
    /// Writes one file in a folder of the control system's file system, where
    /// there is not one already.
    /// </summary>
    /// <param name="folder">The directory, relative to the SD card.</param>
    /// <param name="name">The file's name.</param>
    public static void writeFlag(string folder, string name)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/writeFile() - " + folder + "; " + name);

      atWriteFile(folder, name);
    }

    // An existing file is left exactly as it is.
    private static void atWriteFile(string folder, string name)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/atWriteFile() - " + folder + "; " + name);

      try
      {
        if (SOLNOTECFile.Exists(folder, name))
        {
          return;
        }

        SOLNOTECFile.WriteAtomic(folder, name, string.Empty);
      }
      catch (Exception e)
      {
        onException?.Invoke("SOLNOTECLicenseFiles/atWrite().Catch", e);
      }
    }

    /// <summary>
    /// Removes one file from a folder of the control system's file system,
    /// where there is one.
    /// </summary>
    /// <param name="folder">The directory, relative to the SD card.</param>
    /// <param name="name">The file's name.</param>
    public static void delete(string folder, string name)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/delete() - " + folder + "; " + name);
      
      try
      {
        SOLNOTECFile.Delete(folder, name);
      }
      catch (Exception e)
      {
        onException?.Invoke("SOLNOTECLicenseFiles/delete().Catch", e);
      }
    }

    /// <summary>
    /// Breaks an entry name back into its parts.
    /// </summary>
    /// <param name="name">The entry's name.</param>
    /// <returns>
    /// The key, SKU, identity, version and bundle it was built out of; a
    /// name that is not an entry is returned whole as the SKU.
    /// </returns>
    public static SkuKey parse(string name)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/parse() - " + name);

      string[] names = (name ?? string.Empty).Split(SOLNOTECLicensePaths.cSep);

      bool isEntry = 2 <= names.Length && names.Length <= 5;

      return new SkuKey {
        sku     = isEntry ? names[1] : name ?? string.Empty,
        key     = isEntry ? names[0] : string.Empty,
        id      = isEntry && 3 <= names.Length ? names[2] : string.Empty,
        version = isEntry && 4 <= names.Length ? names[3] : string.Empty,
        bundle  = isEntry && 5 == names.Length ? names[4] : string.Empty,
        isEntry = isEntry
      };
    }

    /// <summary>The SKUs and keys written to a folder of the file system.</summary>
    /// <param name="folder">The directory, relative to the SD card.</param>
    public static List<SkuKey> list(string folder)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/list() - " + folder);

      List<SkuKey> list = new List<SkuKey>();

      try
      {
        foreach (string name in SOLNOTECFile.List(folder, "*"))
        {
          list.Add(parse(name));
        }
      }
      catch (Exception e)
      {
        onException?.Invoke("SOLNOTECLicenseFiles/list().Catch", e);
      }

      return list;
    }

    /// <summary>
    /// The driver's version, as its own source file records it, or nothing
    /// where the source file is not with it.
    /// </summary>
    /// <param name="assembly">The driver's assembly.</param>
    public static string driverVersion(Assembly assembly)
    {
      onConsole?.Invoke("SOLNOTECLicenseFiles/driverVersion()");

      Match match = Regex.Match(atSourceFile(assembly), @"cDriver(?:NAME|_NAME)\s*=\s*""([^""]*)""");

      return match.Success ? match.Groups[1].Value : string.Empty;
    }

        /// <summary>
        /// Whether the driver's own source file says a license is required, or
        /// null where it does not say.
        /// </summary>
        /// <param name="assembly">The driver's assembly.</param>
        public static bool? licenseRequired(Assembly assembly)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles/licenseRequired()");

            Match match = Regex.Match(atSourceFile(assembly), @"method\.Add\(cMethod[A-Z]*,\s*cDefault\s*=\s*(cTrue|cFalse)", RegexOptions.IgnoreCase);

            return match.Success ? string.Equals(match.Groups[1].Value, "cTrue", StringComparison.OrdinalIgnoreCase) : default(bool?);
        }

        private static string atSourceFile(Assembly assembly)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles/atSourceFile()");

            try
            {
                string match = assembly.GetName().Name + ".cs";

                foreach (string name in assembly.GetManifestResourceNames())
                {
                    if (name.EndsWith(match, StringComparison.OrdinalIgnoreCase))
                    {
                        using (Stream s = assembly.GetManifestResourceStream(name))
                        using (StreamReader reader = new StreamReader(s))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTECLicenseFiles/atSourceFile()", e);
            }

            return string.Empty;
        }

        /// <summary>
        /// Whether the development flag is on.
        /// </summary>
        /// <returns>True where the flag file is present.</returns>
        public static bool isDevelopment()
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles/isDevelopment()");

            try
            {
                return SOLNOTECFile.Exists(SOLNOTECLicensePaths.cDebug, SOLNOTECLicensePaths.cDevelopment);
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTECLicenseFiles/isDevelopment()", e);
            }

            return false;
        }

        /// <summary>
        /// Whether a driver's own flag, or the flag for all drivers, is found
        /// in a folder.
        /// </summary>
        /// <param name="folder">The directory, relative to the SD card.</param>
        /// <param name="sku">The driver's SKU.</param>
        public static bool flagExists(string folder, string sku)
        {
            onConsole?.Invoke("SOLNOTECLicenseFiles/fileExists() - " + folder + "; " + sku);

            try
            {
                // The driver's own flag first, then the one for all drivers.
                if (SOLNOTECFile.Exists(folder, sku))
                {
                    return true;
                }

                if (SOLNOTECFile.Exists(folder, SOLNOTECLicensePaths.cAll))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTECLicenseFiles/fileExists().Catch", e);
            }

            return false;
        }
    }
}
