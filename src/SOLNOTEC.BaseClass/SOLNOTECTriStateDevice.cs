/*
 * Holds position and tilt state for a device that also opens, closes and stops, on top of
 * SOLNOTECBaseDeviceOpenCloseStop. Each reading has a has-flag beside it, all false by default,
 * and nothing here ties a flag to its value. The set methods are empty virtual hooks, so on this
 * class they neither move anything nor change position or tilt.
 */
using System;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECTriStateDevice : SOLNOTECBaseDeviceOpenCloseStop {
        private Double   positionValue = 0.0;

        /// <summary>
        /// Each device gets its own scale instance; the setter replaces it by reference.
        /// </summary>
        private SOLNOTECScale positionScaleValue = new SOLNOTECScale();

        private Boolean  hasPositionValue = false;

        private Boolean  hasTiltValue = false;

        private Double   tiltValue = 0.0;

        private Boolean  hasOpenTiltValue = false;

        private Boolean  hasCloseTiltValue = false;

        public    SOLNOTECTriStateDevice() {
        }

        public double position { get { return positionValue; } set { positionValue = value; } }
        public SOLNOTECScale positionScale { get { return positionScaleValue; } set { positionScaleValue = value; } }
        public bool hasPosition { get { return hasPositionValue; } set { hasPositionValue = value; } }
        public bool hasTilt { get { return hasTiltValue; } set { hasTiltValue = value; } }
        public double tilt { get { return tiltValue; } set { tiltValue = value; } }
        public bool hasOpenTilt { get { return hasOpenTiltValue; } set { hasOpenTiltValue = value; } }
        public bool hasCloseTilt { get { return hasCloseTiltValue; } set { hasCloseTiltValue = value; } }

        public virtual void setOpen() { }
        public virtual void setClose() { }
        public virtual void setStop() { }
        public virtual void setPosition(Double value) { }

        public virtual void setTiltOpen() { }
        public virtual void setTiltClose() { }
        public virtual void setTiltPosition(Double value) { }
    }
}
