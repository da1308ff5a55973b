/*
 * Extends the sensor device with station readings: wind, rain, UV, solar radiation, lightning,
 * battery, a forecast list, alerts and extra sensors. Each group has a has-flag that says whether
 * its values apply; values keep their zero or empty defaults when the flag is false, and setting
 * one does not set the other. ID, Name, temperature and humidity with their flags come from
 * SOLNOTECSensorDevice and are read by ToString. Callers fill the fields and lists directly; no
 * method here checks or converts units.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECWeatherDevice : SOLNOTECSensorDevice {
        /// <summary>
        /// Guards windSpeed, windGust, windLull and windDirection; ToString prints the wind section
        /// only when this is true.
        /// </summary>
        private Boolean   hasWindValue = false;

        private Double    windSpeedValue = 0.0;

        private Double    windGustValue = 0.0;

        private Double    windLullValue = 0.0;

        /// <summary>
        /// Direction is held as a whole number, unlike the double wind speeds.
        /// </summary>
        private Int64     windDirectionValue = 0L;

        /// <summary>
        /// Guards isRaining, rainRate and rainToday, the three rain fields below.
        /// </summary>
        private Boolean   hasRainValue = false;

        private Boolean   isRainingValue = false;

        private Double    rainRateValue = 0.0;

        private Double    rainTodayValue = 0.0;

        private Boolean   hasUVValue = false;

        private Double    uvValue = 0.0;

        private Boolean   hasSolarRadiationValue = false;

        private Int64     solarRadiationValue = 0L;

        private Boolean   hasLightningValue = false;

        private Int64     lightningDistanceValue = 0L;

        private Int64     lightningCountValue = 0L;

        /// <summary>
        /// Starts at DateTime.MinValue until a strike time is assigned.
        /// </summary>
        private DateTime  lightningTimeValue = DateTime.MinValue;

        private Boolean   hasBatteryValue = false;

        private Double    batteryVoltsValue = 0.0;

        /// <summary>
        /// Only a flag; the forecast list starts empty either way and ToString prints its count
        /// regardless.
        /// </summary>
        private Boolean   hasForecastValue = false;

        private String    conditionsValue = String.Empty;

        /// <summary>
        /// The list starts empty, not null; ToString reads forecast.Count, so a caller replacing it
        /// through the setter should pass a list.
        /// </summary>
        private List<SOLNOTECWeatherForecast> forecastValue = new List<SOLNOTECWeatherForecast>();

        private DateTime  updatedValue = DateTime.MinValue;

        /// <summary>
        /// The alerts and sensors lists, like forecast, are created empty per device and can be
        /// replaced whole through their setters.
        /// </summary>
        private Boolean   hasAlertsValue = false;

        private List<SOLNOTECWeatherAlert> alertsValue = new List<SOLNOTECWeatherAlert>();

        private Boolean   hasSensorsValue = false;

        private List<SOLNOTECWeatherSensor> sensorsValue = new List<SOLNOTECWeatherSensor>();

        /// <summary>
        /// Stored only as a flag beside the readings; nothing in this class adjusts any value by it
        /// or by elevation.
        /// </summary>
        private Boolean   isStationPressureValue = false;

        private Boolean   hasElevationValue = false;

        private Double    elevationValue = 0.0;

        public    SOLNOTECWeatherDevice() {
        }

        public bool hasWind { get { return hasWindValue; } set { hasWindValue = value; } }
        public double windSpeed { get { return windSpeedValue; } set { windSpeedValue = value; } }
        public double windGust { get { return windGustValue; } set { windGustValue = value; } }
        public double windLull { get { return windLullValue; } set { windLullValue = value; } }
        public long windDirection { get { return windDirectionValue; } set { windDirectionValue = value; } }
        public bool hasRain { get { return hasRainValue; } set { hasRainValue = value; } }
        public bool isRaining { get { return isRainingValue; } set { isRainingValue = value; } }
        public double rainRate { get { return rainRateValue; } set { rainRateValue = value; } }
        public double rainToday { get { return rainTodayValue; } set { rainTodayValue = value; } }
        public bool hasUV { get { return hasUVValue; } set { hasUVValue = value; } }
        public double uv { get { return uvValue; } set { uvValue = value; } }
        public bool hasSolarRadiation { get { return hasSolarRadiationValue; } set { hasSolarRadiationValue = value; } }
        public long solarRadiation { get { return solarRadiationValue; } set { solarRadiationValue = value; } }
        public bool hasLightning { get { return hasLightningValue; } set { hasLightningValue = value; } }
        public long lightningDistance { get { return lightningDistanceValue; } set { lightningDistanceValue = value; } }
        public long lightningCount { get { return lightningCountValue; } set { lightningCountValue = value; } }
        public DateTime lightningTime { get { return lightningTimeValue; } set { lightningTimeValue = value; } }
        public bool hasBattery { get { return hasBatteryValue; } set { hasBatteryValue = value; } }
        public double batteryVolts { get { return batteryVoltsValue; } set { batteryVoltsValue = value; } }
        public bool hasForecast { get { return hasForecastValue; } set { hasForecastValue = value; } }
        public string conditions { get { return conditionsValue; } set { conditionsValue = value; } }
        public List<SOLNOTECWeatherForecast> forecast { get { return forecastValue; } set { forecastValue = value; } }
        public DateTime updated { get { return updatedValue; } set { updatedValue = value; } }
        public bool hasAlerts { get { return hasAlertsValue; } set { hasAlertsValue = value; } }
        public List<SOLNOTECWeatherAlert> alerts { get { return alertsValue; } set { alertsValue = value; } }
        public bool hasSensors { get { return hasSensorsValue; } set { hasSensorsValue = value; } }
        public List<SOLNOTECWeatherSensor> sensors { get { return sensorsValue; } set { sensorsValue = value; } }
        public bool isStationPressure { get { return isStationPressureValue; } set { isStationPressureValue = value; } }
        public bool hasElevation { get { return hasElevationValue; } set { hasElevationValue = value; } }
        public double elevation { get { return elevationValue; } set { elevationValue = value; } }

        /// <summary>
        /// Builds a one-line summary where each flagged section shows its values, or a dash when
        /// its flag is false. For example, with hasWind false and hasRain true, isRaining false and
        /// rainToday 3, the text holds Wind - Rain Rain False Today 3. UV, solar, battery, alerts
        /// and sensors are not printed, and the forecast appears only as its count.
        /// </summary>
        public override string ToString() {
            return "[SOLNOTECWeatherDevice"
            + " ID " + ID
            + " Name " + Name
            + " Temperature " + (hasTemperature ? string.Format("{0}", temperature) : "-")
            + " Humidity " + (hasHumidity ? string.Format("{0}", humidity) : "-")
            + " Wind " + (hasWind ? string.Format("Speed {0} Gust {1} Direction {2}", windSpeed, windGust, windDirection) : "-")
            + " Rain " + (hasRain ? string.Format("Rain {0} Today {1}", isRaining, rainToday) : "-")
            + " Lightning " + (hasLightning ? string.Format("Count {0} Distance {1}", lightningCount, lightningDistance) : "-")
            + string.Format(" Forecast {0}]", forecast.Count);
        }
    }
}
