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
    /// Widget for the audio tab; it keeps one state instance and forwards edit-mode toggles to it.
    /// </summary>
    public class PageItemAudio: StatefulWidget
    {
         bool isEditMode=false;
         public override State createState()
         {
             // The state is created once and reused, so later calls return the same object that
             // updateEditState talks to.
             if(pageAudio==null)
             {
                 pageAudio = new StatePageItemAudio();
             }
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
