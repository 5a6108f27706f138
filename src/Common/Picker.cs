/*
 * Wraps a CupertinoPicker in a centered, 200-high container with 6-pixel padding, a white
 * background, rows 33 pixels tall and looping enabled. The Picker widget only carries the
 * children, key, scroll controller and change callback; its state reads them from widget on every
 * build and forwards each selection change to the callback.
 */
using System.Collections.Generic;
using Unity.UIWidgets.cupertino;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using material = Unity.UIWidgets.material;

namespace Common
{
    public class Picker : Unity.UIWidgets.widgets.StatefulWidget
    {
		public Picker(
			Unity.UIWidgets.foundation.Key key,
			List<Unity.UIWidgets.widgets.Widget> children,
			FixedExtentScrollController controller,
			Unity.UIWidgets.foundation.ValueChanged<int> changed
		) : base(key: null)
		{
			// The key is kept in its own field and handed to the inner CupertinoPicker, while base
			// gets null, so the Picker widget itself is built without a key.
			this.key = key;
			this.children = children;
			this._controller = controller;
			this.onChanged = changed;
		}

		public List<Unity.UIWidgets.widgets.Widget> children;

		public Unity.UIWidgets.foundation.Key key;

		/// <summary>
		/// Passed on as the picker's scrollController; the caller keeps it to set or read the
		/// selected row from outside.
		/// </summary>
		public Unity.UIWidgets.widgets.FixedExtentScrollController _controller;

		public Unity.UIWidgets.foundation.ValueChanged<int> onChanged;

		public override Unity.UIWidgets.widgets.State createState() {
			return new _StatePicker();
		}
	}

	class _StatePicker : Unity.UIWidgets.widgets.State<Picker> {
		public override Unity.UIWidgets.widgets.Widget build(Unity.UIWidgets.widgets.BuildContext context) {
            return new Unity.UIWidgets.widgets.Container(
					key: null, 
					alignment: Unity.UIWidgets.painting.Alignment.center, 
					padding: EdgeInsets.all(6.0f),
                    width: null, 
					height: 200, 
					child: new CupertinoPicker(
							itemExtent: 33.0f, 
							onSelectedItemChanged: (int index) => {
								// The callback is optional: with none given, scrolling still moves
								// the wheel but nobody is told the new index.
								if (this.widget.onChanged != null)
								{
									this.widget.onChanged(index);
								}
							}, 
							children: this.widget.children,
							key: this.widget.key, 
                            backgroundColor: material.Colors.white, 
							scrollController: this.widget._controller,
							looping: true
					)
					
			);
		}
	}
}
