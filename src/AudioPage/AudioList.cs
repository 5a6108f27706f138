/*
 * Declares the stateful audio list widget, whose state comes from StateAudioList.
 */
using Unity.UIWidgets.widgets;
namespace AudioPage
{
    public class AudioList : StatefulWidget
    {
        public override State createState()
        {            
            return new StateAudioList();
        }
        public AudioList() : base()
        {
            
        }
    }
}
