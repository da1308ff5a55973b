/*
 * Plain data holder for one weather alert: identifier, event name, headline, severity and a start
 * and end time, with a bracketed text form for logging.
 */
using System;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECWeatherAlert {
        private String    idValue = String.Empty;

        private String    eventNameValue = String.Empty;

        private String    headlineValue = String.Empty;

        private String    severityValue = String.Empty;

        /// <summary>
        /// Start and end begin at DateTime.MinValue, so an alert given no times prints that value
        /// in ToString.
        /// </summary>
        private DateTime  startValue = DateTime.MinValue;

        private DateTime  endValue = DateTime.MinValue;

        public    SOLNOTECWeatherAlert() {
        }

        public string id { get { return idValue; } set { idValue = value; } }
        public string eventName { get { return eventNameValue; } set { eventNameValue = value; } }
        public string headline { get { return headlineValue; } set { headlineValue = value; } }
        public string severity { get { return severityValue; } set { severityValue = value; } }
        public DateTime start { get { return startValue; } set { startValue = value; } }
        public DateTime end { get { return endValue; } set { endValue = value; } }

        /// <summary>
        /// Only event name, severity and the two times appear; id and headline are left out.
        /// </summary>
        public override string ToString() {
            return string.Format("[{0} {1} : {2} {3}]", eventName, severity, start, end);
        }
    }
}
