/*
 * Extension helpers that find an image by file id across rows of photos, and that total an order's
 * print cost and its delivery weight per supplier.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Model;

namespace Renrador.Mobile.Core.Helpers
{
    public static class PhotoRowCollectionHelper
    {
        public static CheckableImage FindCheckableImage(this MvxObservableCollection<PhotoRow> mvxObservableCollection, string fileId)
        {
            var row = mvxObservableCollection.FindRow(fileId);
            // Null when no row holds the file id.
            return row?.Find(fileId);
        }

        public static PhotoRow FindRow(this MvxObservableCollection<PhotoRow> mvxObservableCollection, string fileId)
        {
            // Null slots and the shared CheckableImage.Empty placeholder are skipped before
            // FileInfo is read; the first matching row wins.
            return mvxObservableCollection.FirstOrDefault(r => r.Images.Any(a => !(a is null) 
                                                                                     && !ReferenceEquals(a, CheckableImage.Empty) 
                                                                                     && a.FileInfo.FileId == fileId));
        }

        public static double GetTotalPrintCost(this IEnumerable<OrderItemModel> photoToPrint)
        {
            // Each item costs Count × product price plus its option prices, which are counted
            // once: Count 3, price 10 and one option priced 2 give 32. Single throws if an option
            // id is absent or repeated.
            return photoToPrint.Select(select => select.Count * select.Product.Price +
                                       select.FileOptions.Sum(sum => select.Product.Options.Single(single => single.Id == sum.ProductOptionId).Price)).Sum();
        }
        
        public static List<DeliveryWeightBySupplier> GetDeliveryWeightBySupplier(this IEnumerable<OrderItemModel> photoToPrint)
        {
            var result = new List<DeliveryWeightBySupplier>();

            // Makes one entry per distinct supplier id, in first-seen order, summing each item's
            // size weight times its Count.
            foreach (var supplierId in photoToPrint.Select(s => s.Product.Supplier.Id).Distinct().ToList())
            {
                var weight =
                    photoToPrint.Where(w => w.Product.Supplier.Id == supplierId)
                        .Select(s => s.Product.SizeType.GetWeight() * s.Count)
                        .Sum();

                result.Add(new DeliveryWeightBySupplier {SupplierId = supplierId, Weight = weight});
            }

            return result;
        }
    }
}
