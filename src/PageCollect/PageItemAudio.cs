using Bean;
using Common;
using Newtonsoft.Json;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Color = Unity.UIWidgets.ui.Color;
using Image = Unity.UIWidgets.widgets.Image;

namespace PageCollect
{
    /// <summary>
    /// Widget for the audio tab; it keeps its latest state instance and forwards edit-mode toggles
    /// to it.
    /// </summary>
    public class PageItemAudio: StatefulWidget
    {
         bool isEditMode=false;
         public override State createState()
         {
             // A new state each time the tab view mounts the page again (it disposes a page swiped
             // away); the latest one is kept for updateEditState to talk to.
             pageAudio = new StatePageItemAudio();
             return pageAudio;
         }
         
         
         StatePageItemAudio pageAudio;

         public bool GetIsEditMode()
         {
             return isEditMode;
         }
         /// <summary>
         /// Flips the flag and pushes it to the state; this needs createState to have run first, or
         /// pageAudio is still null.
         /// </summary>
         public void updateEditState()
         {
             isEditMode = !isEditMode;
             pageAudio.updateEditState(isEditMode);
         }

    }
}
