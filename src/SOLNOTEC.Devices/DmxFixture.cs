using System;
using System.Linq;

namespace SOLNOTEC.Devices
{
  /// <summary>
  /// The DMX light fixtures this driver knows.
  /// </summary>
  /// <remarks>
  /// A fixture is a run of channels: an RGB fixture is three channels and an
  /// RGBW fixture is four.
  /// </remarks>
  public class DmxFixture
  {
    /// <summary>A fixture of three channels, red, green, blue.</summary>
    public static readonly DmxFixture RGB = new DmxFixture("RGB", 3, true, false);

    /// <summary>
    /// A fixture of four channels, red, green, blue and white.
    /// </summary>
    public static readonly DmxFixture RGBW = new DmxFixture("RGBW", 4, true, true);

    /// <summary>The fixtures the driver knows, RGB first.</summary>
    public static readonly DmxFixture[] all = new DmxFixture[] {RGB, RGBW};
  #region "Declarations"

    private string modelName;
    private int channelCount;
    private bool colored;
    private bool white;
  #endregion

  #region "Constructors"

    // Only the fixtures above are made.
    private DmxFixture(string name, int channels, bool isColor, bool hasWhite)
    {
      Name = name;
      Channels = channels;
      this.isColor = isColor;
      this.hasWhite = hasWhite;
    }

  #endregion

  #region "Properties"

    /// <summary>The model's name.</summary>
    public string Name { get { return modelName; } private set { modelName = value; } }

    /// <summary>
    /// How many channels one fixture of this model occupies, starting where
    /// its address points.
    /// </summary>
    public int Channels { get { return channelCount; } private set { channelCount = value; } }

    /// <summary>
    /// Whether the model is one that takes a colour.
    /// </summary>
    public bool isColor { get { return colored; } private set { colored = value; } }

    /// <summary>
    /// Whether the model has a white channel.
    /// </summary>
    public bool hasWhite { get { return white; } private set { white = value; } }

  #endregion

  #region "Methods"

    /// <summary>The model's name.</summary>
    public override string ToString()
    {
      return Name;
    }

    // The names of the known fixtures, in the order of the list above.
    public static string[] names()
    {
      return all.Select(m => m.ToString()).ToArray();
    }

    /// <summary>
    /// Looks a fixture up by its name or by its channel count.
    /// </summary>
    /// <param name="text">The name or the channel count.</param>
    public static DmxFixture find(string text)
    {
      text = (text ?? string.Empty).Trim();

      int channels;
      if (Int32.TryParse(text, out channels))
      {
        return all.FirstOrDefault(m => m.Channels == channels);
      }

      return all.FirstOrDefault(m => string.Equals(m.Name, text, StringComparison.OrdinalIgnoreCase));
    }

  #endregion
  }
}
