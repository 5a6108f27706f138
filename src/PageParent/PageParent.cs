/*
 * Declares a stateful UIWidgets widget whose mutable state lives in StatePageParent.
 */
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.service;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace PageParent
{
    public class PageParent : StatefulWidget{
        public override State createState()
        {
            // Each call builds a new state instance, never a shared one.
            return new StatePageParent();
        }
    }
}
