/*
 * A keyless stateful widget whose state and build logic live in StatePageMember.
 */
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.widgets;

namespace PageParent
{
    public class PageMember : StatefulWidget
    {
        public PageMember() : base(null)
        {
        }

        /// <summary>
        /// Returns a new StatePageMember instance on each call.
        /// </summary>
        public override State createState()
        {
            return new StatePageMember();
        }
    }
}
