using Unity.UIWidgets.widgets;

namespace Common
{
    /// <summary>
    /// An image toggle (the favourite heart): shows activeImage or inactiveImage for its state,
    /// flips its own state on a tap and hands the new state to the callback. The callers do not
    /// update the flag they passed, so the state lives here; a different flag from the parent
    /// replaces it.
    /// </summary>
    public class TapBox : StatefulWidget
    {
        public bool active;
        public string activeImage;
        public string inactiveImage;
        public onTapBox callback;

        public TapBox(bool active, string activeImage, string inactiveImage, onTapBox callback) : base()
        {
            this.active = active;
            this.activeImage = activeImage;
            this.inactiveImage = inactiveImage;
            this.callback = callback;
        }

        public override State createState()
        {
            return new _StateTapBox();
        }
    }

    class _StateTapBox : State<TapBox>
    {
        bool _active;

        public override void initState()
        {
            base.initState();
            _active = widget.active;
        }

        public override void didUpdateWidget(StatefulWidget oldWidget)
        {
            base.didUpdateWidget(oldWidget);
            if (((TapBox) oldWidget).active != widget.active)
            {
                _active = widget.active;
            }
        }

        public override Widget build(BuildContext context)
        {
            return new GestureDetector(
                onTap: () =>
                {
                    setState(() => { _active = !_active; });
                    if (widget.callback != null)
                    {
                        widget.callback(_active);
                    }
                },
                child: Image.asset(_active ? widget.activeImage : widget.inactiveImage)
            );
        }
    }
}
