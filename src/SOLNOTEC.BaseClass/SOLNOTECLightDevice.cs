using System;

namespace SOLNOTEC.BaseClass {
    /// <summary>
    /// The enum has a single member, which is also the default Mode.
    /// </summary>
    public enum    SOLNOTECLightMode {
        hsv,
    }

    public class   SOLNOTECLightDevice : SOLNOTECBaseDevice {
        private Int32     numberValue = 0;

        private Int32     indexValue = 0;

        private Boolean   isOnValue = false;

        private Boolean   isDimmableValue = false;

        private Boolean   isColorValue = false;

        private SOLNOTECLightMode modeValue = SOLNOTECLightMode.hsv;

        private Double    iValue = 0.0;

        private Double    hValue = 0.0;

        private Double    sValue = 0.0;

        private Int16     rValue = 0;

        private Int16     gValue = 0;

        private Int16     bValue = 0;

        private Int16     wValue = 0;

        public    SOLNOTECLightDevice() {
        }

        public int Number { get { return numberValue; } set { numberValue = value; } }
        public int Index { get { return indexValue; } set { indexValue = value; } }
        public bool isOn { get { return isOnValue; } set { isOnValue = value; } }
        public bool isDimmable { get { return isDimmableValue; } set { isDimmableValue = value; } }
        public bool isColor { get { return isColorValue; } set { isColorValue = value; } }
        public SOLNOTECLightMode Mode { get { return modeValue; } set { modeValue = value; } }
        /// <summary>The intensity, 0 to 1.</summary>
        public double I { get { return iValue; } set { iValue = value; } }
        /// <summary>The hue, in degrees.</summary>
        public double H { get { return hValue; } set { hValue = value; } }
        /// <summary>The saturation, 0 to 1.</summary>
        public double S { get { return sValue; } set { sValue = value; } }
        public short R { get { return rValue; } set { rValue = value; } }
        public short G { get { return gValue; } set { gValue = value; } }
        public short B { get { return bValue; } set { bValue = value; } }
        public short W { get { return wValue; } set { wValue = value; } }

        public virtual void setOn() { }
        public virtual void setOff() { }
        public virtual void setI() { }
        public virtual void setH() { }
        public virtual void setS() { }
        public virtual void setHSV() { }
        public virtual void setRGB() { }

        /// <summary>Sets R, G and B, 0 to 255, from H, S and I.</summary>
        public static void HSVtoRGB(SOLNOTECLightDevice light) {
            // Wraps any hue into [0, 360), negative ones included. For example, -30 % 360 is -30,
            // adding 360 gives 330, and % 360 leaves 330; a hue of 720 becomes 0.
            double h = ((light.H % 360.0) + 360.0) % 360.0;
            // Saturation and intensity are clamped to 0..1, so out-of-range input is capped before
            // the later short casts.
            double s = Math.Max(0.0, Math.Min(1.0, light.S));
            double v = Math.Max(0.0, Math.Min(1.0, light.I));

            // c is the chroma, x is the second-largest component, and m is the amount added to
            // every channel to reach the value v.
            double c = v * s;
            double x = c * (1.0 - Math.Abs((h / 60.0) % 2.0 - 1.0));
            double m = v - c;

            double r, g, b;

            // Picks the 60° sector. Since h is below 360, the cast gives 0 to 5, and 5 falls to
            // default. Example: H 200, S 0.5, I 0.8 gives c 0.4 and sector 3, then x =
            // 0.4·(1−|3.333 % 2 − 1|) ≈ 0.267 and m 0.4, so R 102, G 170, B 204.
            switch ((int)(h / 60.0)) {
                case 0:  r = c; g = x; b = 0; break;
                case 1:  r = x; g = c; b = 0; break;
                case 2:  r = 0; g = c; b = x; break;
                case 3:  r = 0; g = x; b = c; break;
                case 4:  r = x; g = 0; b = c; break;
                default: r = c; g = 0; b = x; break;
            }

            // Math.Round rounds an exact .5 to the even integer by default, and every result stays
            // within 0..255.
            light.R = (short)Math.Round((r + m) * 255.0);
            light.G = (short)Math.Round((g + m) * 255.0);
            light.B = (short)Math.Round((b + m) * 255.0);
        }

        /// <summary>Sets H, S and I from R, G and B, 0 to 255.</summary>
        public static void RGBtoHSV(SOLNOTECLightDevice light) {
            // Each channel is clamped to 0..255 before it is scaled to 0..1, so a negative or
            // oversized short cannot push the result out of range.
            double r = Math.Max(0, Math.Min(255, (int)light.R)) / 255.0;
            double g = Math.Max(0, Math.Min(255, (int)light.G)) / 255.0;
            double b = Math.Max(0, Math.Min(255, (int)light.B)) / 255.0;

            double max = Math.Max(r, Math.Max(g, b));
            double delta = max - Math.Min(r, Math.Min(g, b));

            double h = 0.0;

            // When delta is 0 (any grey, including black), hue stays 0 and the sector branches are
            // skipped, which avoids dividing by zero.
            if (delta > 0.0) {
                // The % 6 keeps the red sector's hue within (-360, 360). A negative result is
                // moved into range below: R 255, G 0, B 128 gives about -30.1°, which becomes
                // 329.9°.
                if (max == r)      h = 60.0 * (((g - b) / delta) % 6.0);
                else if (max == g) h = 60.0 * ((b - r) / delta + 2.0);
                else               h = 60.0 * ((r - g) / delta + 4.0);
            }

            light.H = h < 0.0 ? h + 360.0 : h;
            light.S = max > 0.0 ? delta / max : 0.0;
            light.I = max;
        }
    }
}
