/*
 * Plain data holder for one extra weather sensor: id, name, kind, whether it is present, and its
 * temperature, humidity, value and wet readings, with a bracketed text form for logging.
 */
using System;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECWeatherSensor {
        private String                idValue = String.Empty;

        private String                nameValue = String.Empty;

        private SOLNOTECWeatherSensorKind kindValue;

        private Boolean               isPresentValue = false;

        private Double                temperatureValue = 0.0;

        private Double                sensorValue = 0.0;

        private Boolean               isWetValue = false;

        /// <summary>
        /// Humidity starts at -1 rather than 0 and ToString prints it as is, so an unset sensor
        /// shows Humidity -1.
        /// </summary>
        private Int64                 humidityValue = -1L;

        public    SOLNOTECWeatherSensor() {
        }

        public string id { get { return idValue; } set { idValue = value; } }
        public string name { get { return nameValue; } set { nameValue = value; } }
        public SOLNOTECWeatherSensorKind kind { get { return kindValue; } set { kindValue = value; } }
        public bool isPresent { get { return isPresentValue; } set { isPresentValue = value; } }
        public double temperature { get { return temperatureValue; } set { temperatureValue = value; } }
        public long humidity { get { return humidityValue; } set { humidityValue = value; } }
        /// <summary>
        /// Inside this setter value is the setter parameter, not this property, so the assignment
        /// stores the incoming number in sensorValue.
        /// </summary>
        public double value { get { return sensorValue; } set { sensorValue = value; } }
        public bool isWet { get { return isWetValue; } set { isWetValue = value; } }

        /// <summary>
        /// Prints Missing in place of an empty field when isPresent is false.
        /// </summary>
        public override string ToString() {
            return string.Format("[Sensor {0} {1} {2} {3} Temperature {4} Humidity {5} Value {6} Wet {7}]",
                id, name, kind, isPresent ? string.Empty : "Missing", temperature, humidity, value, isWet);
        }
    }
}
