/*
 * Adds a cover type and a list of button names to the base device, and declares the CoverType
 * enum. The enum has no members, so a CoverType field holds only its default value 0.
 */
using System;
using System.Collections.Generic;

using SOLNOTEC.EntityModel.Common;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECListButtonsDevice : SOLNOTECBaseDevice {
        private CoverType coverTypeValue;

        private List<String> buttonsValue = new List<String>();

        public    SOLNOTECListButtonsDevice() {
        }

        public CoverType coverType { get { return coverTypeValue; } set { coverTypeValue = value; } }
        public List<string> buttons { get { return buttonsValue; } set { buttonsValue = value; } }
    }
}

namespace SOLNOTEC.EntityModel.Common {
    /// <summary>How an extension screen covers the device it shows.</summary>
    public enum    CoverType {
    }
}
