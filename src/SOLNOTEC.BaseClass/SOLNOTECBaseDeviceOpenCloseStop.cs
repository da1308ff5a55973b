/*
 * Declares an empty device subclass, an empty class and an enum with no members.
 */
namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECBaseDeviceOpenCloseStop : SOLNOTECBaseDevice {
        public    SOLNOTECBaseDeviceOpenCloseStop() {
        }
    }

    public class   SOLNOTECScale {
        public    SOLNOTECScale() {
        }
    }

    public enum    SOLNOTECWeatherSensorKind {
    }
}
