/*
 * Builds this button-list device around an interlocking UI list and exposes that list's current
 * value and mode switch, both reached by casting the shared _list field.
 */
using Crestron.SimplSharp;
using SOLNOTEC.EntityModel.Common;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Device
{
    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        #region Constructors

        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number) { }
        #endregion

        #region Methods & Helpers
        /// <summary>
        /// Overridden so the list this device creates is the interlock type that the members below
        /// cast _list to.
        /// </summary>
        protected override Extension.CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            onConsole?.Invoke(string.Format(@"{0} - CPLLCSDKDeviceListInterlock.newList - {1} - {2}", Name, item, number));
            return new Extension.CPLLCSDKExtensionUIListInterlock(ExtensionAddress, buttonList.coverType, 100, item, number);
        }
        #endregion

        #region Public Properties
        public string Current
        {
            // Empty string, not null, when _list is not an interlock list or its Current is null.
            get { return (_list as Extension.CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty; }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Only logs if _list is not an interlock list.
        /// </summary>
        public void setMode(string mode)
        {
            onConsole?.Invoke(@"CPLLCSDKDeviceListInterlock " + Name + @" setMode - " + mode);
            (_list as Extension.CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
        #endregion
    }

}
