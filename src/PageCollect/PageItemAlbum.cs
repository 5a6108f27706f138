using Unity.UIWidgets.widgets;
using Unity.UIWidgets.painting;
using UnityEngine;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.animation;
using Common;
using Unity.UIWidgets;
using Unity.UIWidgets.gestures;
using UnityEngine.Playables;
using UnityEngine.AddressableAssets;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine.Timeline;

namespace PageCollect
{
    /// <summary>
    /// The latest State instance is kept, letting updateEditState reach the live state; a new one
    /// is made each time the tab view mounts the page again after disposing it.
    /// </summary>
    public class PageItemAlbum : StatefulWidget
    {
        private bool isEditMode=false;
        private StatePageItemAlbum pageAlbum;

        public override State createState()
        {   
            pageAlbum=new StatePageItemAlbum();
            return pageAlbum;
        }

        public bool GetIsEditMode()
        {
            return this.isEditMode;
        }
        /// <summary>
        /// Requires createState to have run first; before that pageAlbum is null and the call
        /// throws.
        /// </summary>
        public void updateEditState()
        {
            // Toggles the widget's flag, then pushes the new value to the state so both agree.
            this.isEditMode=!this.isEditMode;
            pageAlbum.updateEditState(isEditMode);
        }
        
        
        
    }

}
