/*
 * A stateless page whose build returns only a Text reading "more".
 */
using Newtonsoft.Json;
using Unity.UIWidgets.widgets;

namespace PageMore
{
    public class MorePage : StatelessWidget
    {
        public override Widget build(BuildContext context)
        {
              return new Text("more");
        }
    }
}
