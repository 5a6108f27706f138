using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.foundation;

namespace PageDL
{
    public class DLPBItem : StatefulWidget
    {
        StateDLPBItem pageDL;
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
            if (pageDL != null)
            {
                pageDL.updateEditState(isEditMode);
            }
            
        }

        public override State createState()
        {
            // The first state object is cached and returned on every later call, so the edit flag
            // is always pushed to that same object.
            if (pageDL == null)
            {
                pageDL = new StateDLPBItem();
            }
            

            return pageDL;
        }
    }
}
