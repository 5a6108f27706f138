/*
 * Defines a stateful UIWidgets page whose mutable state and build logic live in StateParentPage.
 */
namespace PageParent {
    using Unity.UIWidgets.foundation;
    using Unity.UIWidgets.painting;
    using Unity.UIWidgets.rendering;
    using Unity.UIWidgets.ui;
    using Unity.UIWidgets.widgets;
    using UnityEngine;
    using Color = Unity.UIWidgets.ui.Color;

    public class ParentPage : StatefulWidget {
        /// <summary>
        /// Each call returns a new StateParentPage, which holds this page's state.
        /// </summary>
        public override State createState() {
            return new StateParentPage();
        }
    }
}
