using System.Collections.Generic;
using System.Linq;

using SOLNOTEC.EntityModel.Common;

namespace SOLNOTEC.SDK.Device.Extension
{
    /// <summary>
    /// Up to a number of a device's buttons, each on or off, on its extension screen.
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList
    {
        #region Declarations
        private readonly Dictionary<string, bool> states = new Dictionary<string, bool>();
        private readonly List<string> names = new List<string>();
        private readonly int number;
        #endregion

        #region Constructors

        /// <param name="address">Where the extension screen is.</param>
        /// <param name="coverType">How the screen covers the device.</param>
        /// <param name="first">The number of the first button.</param>
        /// <param name="item">The list's name on the screen.</param>
        /// <param name="number">How many buttons it shows at most.</param>
        public CPLLCSDKExtensionUIButtonList(string address, CoverType coverType, int first, string item, int number)
        {
            this.number = number;
        }
        #endregion

        #region Public Properties
        /// <summary>The names of the buttons shown, in order.</summary>
        public List<string> Buttons
        {
            get { return names; }
        }
        #endregion

        #region Public Methods
        public void setButtons(IEnumerable<string> buttons)
        {
            names.Clear();
            names.AddRange(buttons.Take(number));
        }

        public bool isOn(string button)
        {
            bool on;

            return states.TryGetValue(button, out on) && on;
        }

        protected void setOn(string button, bool on)
        {
            states[button] = on;
        }
        #endregion
    }

    /// <summary>
    /// A button list of which at most one button is on.
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        #region Constructors

        public CPLLCSDKExtensionUIListInterlock(string address, CoverType coverType, int first, string item, int number) : base(address, coverType, first, item, number) { }
        #endregion

        #region Public Properties
        /// <summary>The button that is on, or nothing.</summary>
        public string Current
        {
            get { return Buttons.FirstOrDefault(isOn); }
        }
        #endregion

        #region Public Methods
        /// <summary>Turns the mode's button on and the others off.</summary>
        public void setMode(string mode)
        {
            foreach (var button in Buttons)
                setOn(button, button == mode);
        }
        #endregion
    }
}
