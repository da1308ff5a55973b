/*
 * Holds callback fields a caller can assign, plus get/set state for an address and two flags.
 * Nothing here invokes the callbacks, and any that are left unassigned stay null.
 */
using System;

namespace SOLNOTEC.BaseClass {
    public class   SOLNOTECBaseActions : IDisposable {
        public Action onBegin;

        public Action onEnd;

        public Action<SOLNOTECBaseDevice> onAdd;

        public Action<SOLNOTECBaseDevice> onUpdate;

        public Action<string> onError;

        public Action onInvalidIP;

        public Action<string, Exception> onException;

        public Action<string> onConsole;

        /// <summary>
        /// Starts empty rather than null, so Address returns null only if a caller stores null.
        /// </summary>
        private String    addressValue = String.Empty;

        private Boolean   isLinkedValue = false;

        private Boolean   isOnlineValue = false;

        public    SOLNOTECBaseActions() {
        }

        public string Address { get { return addressValue; } set { addressValue = value; } }
        public bool isLinked { get { return isLinkedValue; } set { isLinkedValue = value; } }
        public bool isOnline { get { return isOnlineValue; } set { isOnlineValue = value; } }

        /// <summary>
        /// Does nothing here. It is virtual so a subclass can release its own resources, which a
        /// using block reaches through IDisposable.
        /// </summary>
        public virtual void Dispose() { }
    }
}
