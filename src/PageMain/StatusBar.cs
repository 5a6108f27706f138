using Common;
using Unity.UIWidgets.widgets;

namespace PageMain
{
    /// <summary>
    /// The strip at the screen's edge, as wide as the notch where the screen has one.
    /// </summary>
    public class StatusBar : StatelessWidget
    {
        public override Widget build(BuildContext context)
        {
            return new Container(width: NotchUtil._IsNotch() ? 30 : 0);
        }
    }
}
