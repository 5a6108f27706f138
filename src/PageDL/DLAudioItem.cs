using Unity.UIWidgets.widgets;
using UnityEngine;
using UnityEngine.UI;

namespace PageDL
{
    /**
     * Item
     */
    public class DLAudioItem : Unity.UIWidgets.widgets.StatefulWidget
    {
        /// <summary>
        /// The latest state instance handed out by createState, kept so edit-mode changes can reach
        /// it.
        /// </summary>
        private StateDlAudioItem state;

        private bool isEditMode;

        public bool GetIsEditMode()
        {
            return isEditMode;
        }

        /// <summary>
        /// Flips edit mode, then passes the new value on once a state exists.
        /// </summary>
        public void updateEditState()
        {
        
            isEditMode = !isEditMode;
            if (state != null)
            {
                state.updateEditState(isEditMode);
            }
        }

        /// <summary>
        /// Returns a new state object each time the tab view mounts the page again (it disposes a
        /// page it switched away from).
        /// </summary>
        public override State createState()
        {
            state = new StateDlAudioItem();
            return state;
        }
    }
}
