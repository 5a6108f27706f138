// Stand-in for Unity.UIWidgets.gestures: tap callbacks and the tap recognizer that text spans carry.
namespace Unity.UIWidgets.gestures
{
    public delegate void GestureTapCallback();

    public enum DragStartBehavior { down, start }

    public abstract partial class GestureRecognizer
    {
    }

    public partial class TapGestureRecognizer : GestureRecognizer
    {
        public GestureTapCallback onTap;
    }
}
