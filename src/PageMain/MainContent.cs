/*
 * Stateful main-page widget whose state and layout live in _StateContent.
 */
using Unity.UIWidgets.widgets;

namespace PageMain
{
    public class MainContent : StatefulWidget
    {
        public override State createState()
        {
            return  new _StateContent();
        }
    }
}
