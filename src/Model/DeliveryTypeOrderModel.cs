/*
 * Plain data holders. One groups a delivery type with weights per supplier, a supplier ETA and an
 * order cost. The other ties one weight to a supplier id. Neither has logic.
 */
using Renrador.Mobile.Core.Swagger;
using System.Collections.Generic;

namespace Renrador.Mobile.Core.Model
{
    public class DeliveryTypeOrderModel
    {
        public DeliveryTypeViewModel DeliveryTypeViewModel { get; set; }
        public List<DeliveryWeightBySupplier> Weights { get; set; }
        public int SupplierETA { get; set; }
        public double OrderCost { get; set; }
    }

    public class DeliveryWeightBySupplier
    {
        public int SupplierId { get; set; }
        public double Weight { get; set; }
    }
}
