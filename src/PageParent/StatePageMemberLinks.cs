using Unity.UIWidgets.gestures;

namespace PageParent {
    partial class StatePageMember {
        /// <summary>
        /// The recognizer of the underlined terms span in the auto-renewal note.
        /// </summary>
        private TapGestureRecognizer getTermsService() {
            return new TapGestureRecognizer { onTap = onTapTermsService };
        }
    }
}
