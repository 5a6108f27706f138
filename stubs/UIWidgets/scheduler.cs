// Stand-in for Unity.UIWidgets.scheduler: what hands out tickers. Animations here finish at once,
// so nothing ticks.
namespace Unity.UIWidgets.scheduler
{
    public partial interface TickerProvider
    {
    }
}
