/*
 * Adds optional temperature and humidity readings to the base device. Each reading pairs with a
 * has flag, because a value of 0.0 alone cannot tell a missing reading from a real zero.
 */
using System;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECSensorDevice : SOLNOTECBaseDevice {
        /// <summary>
        /// Both flags start false, so a fresh sensor reports neither reading.
        /// </summary>
        private Boolean   hasTemperatureValue = false;

        private Double    temperatureValue = 0.0;

        private Boolean   hasHumidityValue = false;

        private Double    humidityValue = 0.0;

        public    SOLNOTECSensorDevice() {
        }

        public bool hasTemperature { get { return hasTemperatureValue; } set { hasTemperatureValue = value; } }
        public double temperature { get { return temperatureValue; } set { temperatureValue = value; } }
        public bool hasHumidity { get { return hasHumidityValue; } set { hasHumidityValue = value; } }
        public double humidity { get { return humidityValue; } set { humidityValue = value; } }
    }
}
