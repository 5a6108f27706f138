/*
 * Holds a cache size text and a bool callback for the state object that createState returns; the
 * "0B" default is always replaced by the constructor's size argument.
 */
using System;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.material;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.foundation;
using Common;
namespace PageParent
{
    public class CacheClearTip : StatefulWidget
    {
        public ValueChanged<Boolean> valueChanged;
        public String  _CacheSize = "0B";

        public CacheClearTip(string size, ValueChanged<Boolean> callback) : base()
        {
            _CacheSize = size;
            valueChanged = callback;
        }

        public override State createState()
        {
            return new _StateCacheClearTip();
        }
    }
}
