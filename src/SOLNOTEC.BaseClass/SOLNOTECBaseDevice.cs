/*
 * Base record for a device: identity and descriptive strings, two state flags and two callback
 * fields, with ToString for log lines.
 */
using System;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECBaseDevice {
        public Action<string> onConsole;

        public Action<string, Exception> onException;

        /// <summary>
        /// Every string field starts empty rather than null, so ToString and comparisons on a fresh
        /// device meet null only if a setter stores it.
        /// </summary>
        private String    idValue = String.Empty;

        private String    nameValue = String.Empty;

        private String    urlValue = String.Empty;

        private String    manufacturerValue = String.Empty;

        private String    modelValue = String.Empty;

        private Boolean   isAvailableValue = false;

        private Boolean   isInitializedValue = false;

        public    SOLNOTECBaseDevice() {
        }

        public string ID { get { return idValue; } set { idValue = value; } }
        public string Name { get { return nameValue; } set { nameValue = value; } }
        public string URL { get { return urlValue; } set { urlValue = value; } }
        public string Manufacturer { get { return manufacturerValue; } set { manufacturerValue = value; } }
        public string Model { get { return modelValue; } set { modelValue = value; } }
        public bool isAvailable { get { return isAvailableValue; } set { isAvailableValue = value; } }
        public bool isInitialized { get { return isInitializedValue; } set { isInitializedValue = value; } }

        public override string ToString() {
            // GetType() returns the runtime type, so a subclass prints its own name, for example
            // "[SOLNOTECLightDevice ID 3 Name Kitchen]".
            return "[" + GetType().Name + " ID " + ID + " Name " + Name + "]";
        }
    }
}
