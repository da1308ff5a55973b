/*
 * Plain data holder for one forecast day: date, conditions text, icon name, high and low, and
 * precipitation chance, with a bracketed text form for logging.
 */
using System;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECWeatherForecast {
        private DateTime  dateValue = DateTime.MinValue;

        private String    conditionsValue = String.Empty;

        private String    iconValue = String.Empty;

        private Double    highValue = 0.0;

        private Double    lowValue = 0.0;

        /// <summary>
        /// Precipitation chance is a whole number starting at 0; no range is enforced.
        /// </summary>
        private Int64     precipChanceValue = 0L;

        public    SOLNOTECWeatherForecast() {
        }

        public DateTime date { get { return dateValue; } set { dateValue = value; } }
        public string conditions { get { return conditionsValue; } set { conditionsValue = value; } }
        public string icon { get { return iconValue; } set { iconValue = value; } }
        public double high { get { return highValue; } set { highValue = value; } }
        public double low { get { return lowValue; } set { lowValue = value; } }
        public long precipChance { get { return precipChanceValue; } set { precipChanceValue = value; } }

        /// <summary>
        /// Prints every field except icon, with the date and numbers formatted by the current
        /// culture.
        /// </summary>
        public override string ToString() {
            return string.Format("[Forecast {0} {1} High {2} Low {3} Precip {4}]", date, conditions, high, low, precipChance);
        }
    }
}
