// Stand-in for Unity.UIWidgets.scheduler: what hands out tickers. Nothing ticks through it: an
// AnimationController follows the engine's frames itself.
namespace Unity.UIWidgets.scheduler
{
    public partial interface TickerProvider
    {
    }

    public delegate void FrameCallback(System.TimeSpan timeStamp);
}
