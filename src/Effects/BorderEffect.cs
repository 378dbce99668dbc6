/*
 * Routing effect that resolves the platform effect registered as RenradorEffects.BorderEffect.
 */
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Effects
{
    public class BorderEffect : RoutingEffect
    {
        public BorderEffect() : base("RenradorEffects.BorderEffect")
        {
        }
    }
}
