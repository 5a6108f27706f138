using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.foundation;

namespace PageDL
{
    public class DLPBItem : StatefulWidget
    {
        StateDLPBItem state;
        bool isEditMode;
        public bool GetIsEditMode()
        {
            return isEditMode;
        }

        /// <summary>
        /// Flips the flag even before any state exists, and forwards it to the state only once
        /// createState has produced one.
        /// </summary>
        public void updateEditState()
        {
            isEditMode = !isEditMode;
            if (state != null)
            {
                state.updateEditState(isEditMode);
            }
            
        }

        public override State createState()
        {
            // A new state object each time the tab view mounts the page again (it disposes a page
            // it switched away from); the latest one is kept, so the edit flag is pushed to it.
            state = new StateDLPBItem();
            

            return state;
        }
    }
}
