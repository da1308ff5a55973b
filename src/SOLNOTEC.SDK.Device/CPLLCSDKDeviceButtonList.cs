/*
 * Wraps a buttons device so its buttons show as a list on its extension screen: the constructor
 * keeps the device, builds the list through the overridable newList, then fills it with the
 * device's buttons.
 */
using System;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// A device whose buttons are shown as a list on its extension screen.
    /// </summary>
    public class CPLLCSDKDeviceButtonList
    {
        public Action<string> onConsole;

        #region Declarations
        protected SOLNOTECListButtonsDevice buttonList;
        protected Extension.CPLLCSDKExtensionUIButtonList _list;
        #endregion

        #region Constructors

        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number)
        {
            buttonList = device;

            // buttonList must already be set here, because newList reads the device's ID and cover
            // type; a subclass that overrides newList is called at this same point.
            _list = newList(item, number);
            _list.setButtons(device.buttons);
        }
        #endregion

        #region Public Properties
        public string Name
        {
            get { return buttonList.Name; }
        }

        /// <summary>Where the device's extension screen is.</summary>
        public string ExtensionAddress
        {
            get { return buttonList.ID; }
        }
        #endregion

        #region Methods & Helpers
        protected virtual Extension.CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            // Buttons are numbered from 1, and number caps how many of the device's buttons the
            // list keeps.
            return new Extension.CPLLCSDKExtensionUIButtonList(ExtensionAddress, buttonList.coverType, 1, item, number);
        }
        #endregion
    }
}
