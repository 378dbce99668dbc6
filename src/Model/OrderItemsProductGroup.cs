/*
 * Holds the order items grouped under one product and category, with an option flag and a group
 * cost that callers set.
 */
using System.Collections.Generic;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Model
{
    public class OrderItemsProductGroup
    {
        public ProductViewModel Product { get; set; }
        public CategoryViewModel Category { get; set; }
        public List<OrderItemModel> OrderItems { get; set; }

        public bool WithOption { get; set; }
        public double GroupCost { get; set; }
    }
}
