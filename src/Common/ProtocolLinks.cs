using Unity.UIWidgets.gestures;

namespace Common
{
    public partial class Protocol
    {
        /// <summary>
        /// Each link span gets a recognizer of its own that hands the tap to the matching handler.
        /// </summary>
        private TapGestureRecognizer _getTermsService()
        {
            return new TapGestureRecognizer { onTap = _actionTermsService };
        }

        private TapGestureRecognizer _getPrivatePolicy()
        {
            return new TapGestureRecognizer { onTap = _actionPrivatePolicy };
        }
    }
}
