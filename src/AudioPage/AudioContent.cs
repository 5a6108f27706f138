/*
 * A stateful UIWidgets widget that holds one Album and leaves building its state to
 * StateAudioContent.
 */
using Bean;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.widgets;

namespace AudioPage
{
    public class AudioContent : StatefulWidget
    {
        public Album album;

        public AudioContent(Album album) : base()
        {
            this.album = album;

        }

        public override State createState()
        {
            return new StateAudioContent();
        }
    }




}
