using System;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
  /// <summary>
  /// One light in a DMX universe, sent out by its owner.
  /// </summary>
  public class DmxLight : SOLNOTECLightDevice
  {
    #region "Declarations"

    private SOLNOTECDmx owningDmx;
    private int startChannel;
    private DmxFixture fixtureModel;
    /// <summary>
    /// Starts at full, so a setOn before any setI lights the light at 1.0.
    /// </summary>
    private double lastIntensity = 1.0;
    #endregion

    #region "Constructors" 

    /// <summary>
    /// Number counts from one and Index from zero, so light n sits at Index n - 1.
    /// </summary>
    internal DmxLight(SOLNOTECDmx owner, int n)
    {
      Owner = owner;
      Number = n;
      Index = n - 1;

      ID = string.Format("DmxLight-{0}", n);
      Name = string.Format("Dmx Light #{0}", n);
      Manufacturer = "SOLNOTEC";

      isDimmable = true;

      H = 0;
      S = 0;

      Mode = SOLNOTECLightMode.hsv;

      isAvailable = true;
      isInitialized = true;

      // Unplaced, and an RGB fixture, until a program gives it an address.
      place(0, DmxFixture.RGB);
    }

    #endregion

    #region "Properties" 
    /// <summary>The <see cref="SOLNOTECDmx"/> this light is created by.</summary>
    public SOLNOTECDmx Owner {
      get { return owningDmx; } 
      private
      set { owningDmx = value; } 
    }

    /// <summary>
    /// Where this light's own channels begin; zero while it is not placed.
    /// </summary>
    public int Start
    {
      get { return startChannel; }
      private set { startChannel = value; }
    }

    /// <summary>
    /// The fixture this light is.
    /// </summary>
    public DmxFixture Fixture
    {
      get { return fixtureModel; }
      private set { fixtureModel = value; }
    }

    /// <summary>The number of channels this light occupies.</summary>
    /// <remarks>How many channels <see cref="Fixture"/> takes.</remarks>
    public int Channels { get { return Fixture.Channels; } }

    /// <summary>
    /// Whether this light has been given an address and is available.
    /// </summary>
    public bool isPlaced
    {
      // A start channel of zero marks the light as unplaced.
      get { return Start > 0 && isAvailable; }
    }

    /// <summary>
    /// Puts this light at a channel and of a fixture.
    /// </summary>
    /// <param name="start">Where the light's channels begin.</param>
    /// <param name="fixture">The fixture.</param>
    public string setAddress(int start, DmxFixture fixture)
    {
      onConsole?.Invoke(string.Format("DmxLight/setAddress() - ID({0}); start({1}); fixture({2})", ID, start, fixture));
      // The owner handles the placement, and the string it returns is passed back unchanged.
      return Owner.LightDmx(this, start, fixture);
    }

    // Records where the light's channels begin and what fixture it is.
    internal void place(int start, DmxFixture fixture)
    {
      Start = start;
      Fixture = fixture;
      Model = fixture.Name;
      isColor = fixture.isColor;
    }

    /// <summary>
    /// A string representation of the light, for diagnostics.
    /// </summary>
    /// <remarks>
    /// Returns the ID, Name, Start, Fixture and Available status of the
    /// light, and its driving state, as a string.
    /// </remarks>
    /// <returns>A string with the diagnostics of the light.</returns>
    public override string ToString()
    {
      return string.Format("ID({0}); NAME({1}); ADDRESS({2},{3}); {4}{5}{6}; I({7}); H({8}); S({9}); R({10}); G({11}); B({12}); W({13});",
        ID, Name, Start, Fixture,
        (isAvailable ? string.Empty : "NOT AVAILABLE"),
        (0 < Start   ? string.Empty : " NOT PLACED"),
        (isOn        ? "ON" : "OFF"),
        lastIntensity, H, S, R, G, B, W);
    }
    #endregion

    #region "Methods"

    /// <summary>
    /// Turns the light on at the intensity it last had.
    /// </summary>
    public override void setOn()
    {
      onConsole?.Invoke("DmxLight/setOn() - " + ID);

      isOn = true;
      I = lastIntensity;

      setOutput();
    }

    /// <summary>
    /// Turns the light off.
    /// </summary>
    public override void setOff()
    {
      onConsole?.Invoke("DmxLight/setOff() - " + ID);

      isOn = false;
      I = 0;

      setOutput();
    }

    /// <summary>
    /// Turns the light off when it is on, and on when it is off.
    /// </summary>
    public void setToggle()
    {
      onConsole?.Invoke("DmxLight/setToggle() - " + ID);

      if (isOn)
      {
        setOff();
      }
      else
      {
        setOn();
      }
    }

    /// <summary>
    /// Applies the intensity I to the light.
    /// </summary>
    /// <remarks>
    /// An intensity of zero or less turns the light off; any other is
    /// remembered and turns the light on.
    /// </remarks>
    public override void setI()
    {
      onConsole?.Invoke(string.Format("DmxLight/setI() - ID({0}); I({1});", ID, I));

      if (I <= 0)
      {
        setOff();
      }
      else
      {
        // Only a positive intensity is remembered, so a setOn after a setI of zero returns to the
        // last level.
        lastIntensity = I;
        isOn = true;

        setOutput();
      }
    }

    /// <summary>
    /// Applies the hue H to the light.
    /// </summary>
    public override void setH()
    {
      onConsole?.Invoke("DmxLight/setH() - " + ID);

      setValues();
    }

    /// <summary>
    /// Applies the saturation S to the light.
    /// </summary>
    public override void setS()
    {
      onConsole?.Invoke("DmxLight/setS() - " + ID);

      setValues();
    }

    /// <summary>
    /// Applies H, S and V to the light at the same time.
    /// </summary>
    public override void setHSV()
    {
      onConsole?.Invoke("DmxLight/setHSV() - " + ID);

      setValues();
    }

    /// <summary>
    /// Applies R, G and B to the light.
    /// </summary>
    /// <remarks>
    /// H and S are calculated from them; the intensity is kept.
    /// </remarks>
    public override void setRGB()
    {
      onConsole?.Invoke(string.Format("DmxLight/setRGB() - ID({0}); R({1}); G({2}); B({3});", ID, R, G, B));

      // RGBtoHSV works on this light's values, so the intensity is saved here and put back
      // afterwards. A colour change therefore keeps the brightness.
      double i = I;

      SOLNOTECLightDevice.RGBtoHSV(this);

      I = i;

      setValues();
    }

    private void setValues()
    {
      onConsole?.Invoke(string.Format("DmxLight/setValues() - ID({0}); H({1}); S({2}); I({3});", ID, H, S, I));

      if (I > 0)
      {
        lastIntensity = I;
        isOn = true;
      }

      setOutput();
    }

    private void setOutput()
    {
      onConsole?.Invoke(string.Format("DmxLight/setOutput() - ID({0}); isOn({1}); I({2});", ID, (isOn ? "ON" : "OFF"), lastIntensity));

      try
      {
        I = (isOn ? lastIntensity : 0.0);

        SOLNOTECLightDevice.HSVtoRGB(this);

        // The white channel is worked out when the channels are sent.
        W = 0;

        Mode = SOLNOTECLightMode.hsv;

        // Off is sent as black.
        Owner.StageLight(this);
      }
      catch (Exception e)
      {
        onException?.Invoke("DmxLight/setOutput().Catch - " + ID, e);
      }
    }

    /// <summary>
    /// The channels this light sends, in order from Start: red, green, blue,
    /// then white where there is one.
    /// </summary>
    internal byte[] data()
    {
      // The casts are clamped to 0..255 so that an out-of-range value is sent as the nearest limit
      // and does not wrap in the byte cast.
      int r = bounded((int)R);
      int g = bounded((int)G);
      int b = bounded((int)B);

      if (!Fixture.hasWhite)
      {
        return new byte[] {(byte)r, (byte)g, (byte)b};
      }

      // White is parted off the three colours.
      int w = Math.Min(r, Math.Min(g, b));

      // W is set only here, at send time, so it holds the white last sent. setOutput resets it to
      // zero before each staging.
      W = (short)w;

      // For example, R 200, G 150 and B 100 give w 100 and send 100, 50, 0, 100.
      return new byte[] {(byte)(r - w), (byte)(g - w), (byte)(b - w), (byte)w};
    }

    private static int bounded(int value)
    {
      return Math.Max(0, Math.Min(255, value));
    }
    #endregion
  }
}
