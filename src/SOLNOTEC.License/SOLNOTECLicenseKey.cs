using System;
using System.Security.Cryptography;
using System.Text;
using Crestron.SimplSharp;

namespace SOLNOTEC.License
{
  /// <summary>
  /// The MAC of the device a driver is running on, and the key generated for
  /// a driver there.
  /// </summary>
  public static class SOLNOTECLicenseKey
  {
    public static Action<string> onConsole;
    public static Action<string, Exception> onException;
    /// <summary>
    /// The MAC of the device the driver is running on.
    /// </summary>
    /// <returns>The MAC, or an empty string.</returns>
    public static string MAC()
    {
      onConsole?.Invoke("SOLNOTECLicenseKey/MAC()");

      try
      {
        return CrestronEthernetHelper.GetEthernetParameter(CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET.GET_MAC_ADDRESS, 0).ToUpperInvariant();
      }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTECLicenseKey/MAC()", e);
            }

            return string.Empty;
    }

    /// <summary>
    /// The key of a driver for a device.
    /// </summary>
    /// <param name="dll">A driver's assembly filename.</param>
    /// <param name="mac">The devices' MAC.</param>
    public static string getKey(string dll, string mac)
    {
      onConsole?.Invoke("SOLNOTECLicenseKey/getKey() - " + dll);

      try
      {
        return atFormat(atKey(dll, mac));
      }
      catch (Exception e)
      {
        onException?.Invoke("SOLNOTECLicenseKey/getKey().Catch", e);
      }

      return string.Empty;
    }

        // The key is built out of the filename and the MAC, both upper-cased.
        private static string atKey(string dll, string mac)
        {
            onConsole?.Invoke("SOLNOTECLicenseKey/atKey() - " + dll);

            string key = dll.ToUpperInvariant() + "+" + mac.ToUpperInvariant();

            Encoder e = System.Text.Encoding.Unicode.GetEncoder();

            byte[] bytes = new byte[key.Length * 2];

            e.GetBytes(key.ToCharArray(), 0, key.Length, bytes, 0, true);

            using (MD5CryptoServiceProvider csp = new MD5CryptoServiceProvider())
            {
                // MD5 is a 128-bit message digest function, and so the message
                // digest is 32 hexadecimal characters long.
                byte[] hash = csp.ComputeHash(bytes);

                StringBuilder sb = new StringBuilder();

                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }

                return sb.ToString();
            }
        }

        // The first 28 characters of the digest, in sets of four.
        private static string atFormat(string key)
        {
            onConsole?.Invoke("SOLNOTECLicenseKey/atFormat()");

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < 28; i += 4)
            {
                int j = 0;

                for (j = i; j < 4 + i; j++)
                {
                    sb.Append(key[j]);
                }

                // A set is followed by a hyphen, but there is none after the last one.
                if (j == 28)
                {
                    break;
                }
                
                sb.Append('-');
            }

            return sb.ToString();
        }
    }
}
