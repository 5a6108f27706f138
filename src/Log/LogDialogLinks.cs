using Unity.UIWidgets.gestures;

namespace Log
{
    public partial class LogDialog
    {
        partial class _StateLog
        {
            /// <summary>
            /// The recognizers of the two underlined links under the sign-in icons.
            /// </summary>
            private TapGestureRecognizer getUserAgreement()
            {
                return new TapGestureRecognizer { onTap = onTapUserAgreement };
            }

            private TapGestureRecognizer getPrivatePolicy()
            {
                return new TapGestureRecognizer { onTap = onTapPrivatePolicy };
            }
        }
    }
}
