/*
 * Holds the album list for one chapter and passes it unchanged to the StateAudioListPage that the
 * widget creates as its state.
 */
using System.Collections.Generic;
using Bean;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.widgets;

namespace AudioPage
{
    public class AudioListPage : StatefulWidget
    {
        private List<Album> albums;//某一章节下的故事列表
        public AudioListPage(List<Album> datas) : base()
        {
            albums = datas;
        }

        public override State createState()
        {
            return new StateAudioListPage(albums);
        }
    }
}
