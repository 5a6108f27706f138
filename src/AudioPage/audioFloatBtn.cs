/*
 * Declares a stateful widget with no fields of its own; everything it draws and does comes from
 * the _StateAudioFloatBtn state that createState returns.
 */
using Unity.UIWidgets.widgets;
using UnityEngine;
using Unity.UIWidgets.material;
using Common;
using Unity.UIWidgets.ui;
using Color = Unity.UIWidgets.ui.Color;
using Image = Unity.UIWidgets.widgets.Image;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;

namespace AudioPage
{
    public class AudioFloatBtn : StatefulWidget
    {
        public override State createState()
        {
            return new _StateAudioFloatBtn();
        }
    }
}
