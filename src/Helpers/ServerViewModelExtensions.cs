/*
 * Pricing and comparison helpers over server view models. A package's weight is the larger of its
 * actual and volumetric weight. Delivery and packing prices come from the first rate, in ascending
 * Weight order, whose Weight minus PackingWeight covers that weight, and the per-supplier prices
 * add up these single-weight lookups. Other helpers find the lowest positive rate, test
 * free-delivery thresholds, compare option dictionaries and convert option strings by type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Helpers
{
    public static class ServerViewModelExtensions
    {
        /// <summary>
        /// Divides the volume by 4000, so 20 × 30 × 40 = 24000 gives 6.
        /// </summary>
        public static double GetVolumetricWeight(double w, double h, double l)
        {
            return (w * h * l) / 4000;
        }

        public static double GetWeight(this SizeTypeViewModel sizeType)
        {
            return Math.Max(GetVolumetricWeight(sizeType.Width, sizeType.Height, sizeType.Length), sizeType.Weight);
        }

        public static bool IsRateAvailable(this DeliveryTypeViewModel deliveryType, double weight)
        {
            // Example: rates with Weight 1 and 2 and PackingWeight 0.1 and 0.2 leave usable
            // capacities of 0.9 and 1.8, so a weight of 1.5 selects the second rate; a matching
            // rate whose Price is null counts as unavailable, and no match at all gives false.
            foreach (var rate in deliveryType.Rates.OrderBy(o => o.Weight))
            {
                if ((rate.Weight - rate.PackingWeight) >= weight)
                {
                    return rate.Price != null;
                }
            }

            return false;
        }

        public static double GetDeliveryPrice(this DeliveryTypeViewModel deliveryType, double weight)
        {
            foreach (var rate in deliveryType.Rates.OrderBy(o => o.Weight))
            {
                if ((rate.Weight - rate.PackingWeight) >= weight)
                {
                    // A null price reads as 0 here, while a weight that no rate covers gives -1,
                    // so callers must tell those two cases apart.
                    return rate.Price == null ? 0 : rate.Price.Value;
                }
            }

            return -1;
        }

        public static double GetPackingPrice(this DeliveryTypeViewModel deliveryType, double weight)
        {
            foreach (var rate in deliveryType.Rates.OrderBy(o => o.Weight))
            {
                if ((rate.Weight - rate.PackingWeight) >= weight)
                {
                    return rate.PackingPrice;
                }
            }

            return -1;
        }

        public static double GetDeliveryPrice(this DeliveryTypeViewModel deliveryType, List<DeliveryWeightBySupplier> weights)
        {
            double result = 0;

            foreach (var supplierWeight in weights)
            {
                // A supplier weight that no rate covers adds -1 to the sum instead of stopping it.
                result += deliveryType.GetDeliveryPrice(supplierWeight.Weight);
            }

            return result;
        }

        public static double GetPackingPrice(this DeliveryTypeViewModel deliveryType, List<DeliveryWeightBySupplier> weights)
        {
            double result = 0;

            foreach (var supplierWeight in weights)
            {
                result += deliveryType.GetPackingPrice(supplierWeight.Weight);
            }

            return result;
        }

        public static double GetBaseRate(this DeliveryTypeViewModel deliveryType)
        {
            // Null and non-positive prices are skipped; when none are left, DefaultIfEmpty makes
            // the result 0 instead of letting Min throw.
            return deliveryType.Rates.Where(w => w.Price != null && w.Price > 0).Select(ss => ss.Price.Value).DefaultIfEmpty().Min();
        }

        public static bool ProductOptionsListEquals(this Dictionary<ProductOptionViewModel, string> sourceOptions,
            Dictionary<ProductOptionViewModel, string> targetOptions)
        {
            if (sourceOptions.Count == 0 && targetOptions.Count == 0)
            {
                return true;
            }

            if (sourceOptions.Count != targetOptions.Count)
            {
                return false;
            }

            // Keys are matched by their Id, not by reference, together with the string value.
            return sourceOptions.All(all => targetOptions.Any(any => any.Key.Id == all.Key.Id && any.Value == all.Value));
        }

        public static bool IsFreeDelivery(this DeliveryTypeViewModel deliveryType, double orderTotalCost)
        {
            // A null threshold means delivery is never free; reaching the threshold exactly counts
            // as free.
            return deliveryType.FreeDeliveryMinCostThreshold != null && orderTotalCost >= deliveryType.FreeDeliveryMinCostThreshold;
        }
		
		public static object ConvertOptionValue(this ProductOptionViewModel productOptionViewModel, string value)
        {
            if (value == null)
            {
                return null;
            }

            switch (productOptionViewModel.Type)
            {
                case ProductOptionViewModelType.Boolean:
                    // Convert.ToBoolean and Convert.ToInt32 throw a FormatException on text they
                    // cannot parse; option types other than these three give null.
                    return Convert.ToBoolean(value);
                case ProductOptionViewModelType.String:
                    return value;
                case ProductOptionViewModelType.Integer:
                    return Convert.ToInt32(value);
                default:
                    return null;
            }
        }
    }
}
