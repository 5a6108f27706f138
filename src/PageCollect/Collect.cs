using Unity.UIWidgets.widgets;

namespace PageCollect
{
    /// <summary>
    /// The favourites page pushed from the mine menu: saved albums and songs in two tabs, built by
    /// StateCollect.
    /// </summary>
    public class Collect : StatefulWidget
    {
        public override State createState()
        {
            return new StateCollect();
        }
    }
}
