/*
 * Defines a UIWidgets stateful widget that carries one FinderItem album and returns a new
 * StateAudioContent2 as its state.
 */
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.service;
using System.Net.Sockets;
using Bean;

namespace AudioPage
{
    public class AudioContent2 : StatefulWidget
    {
        public FinderItem album;
        /// <summary>
        /// Passes a null key to the base, so the framework matches this widget by type and position
        /// alone.
        /// </summary>
        public AudioContent2(FinderItem album) : base(null)
        {
            this.album = album;
        }
        public override State createState()
        {
            return new StateAudioContent2();
        }
    }
}
