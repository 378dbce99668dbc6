/*
 * Describes one order line: a product, a count, its files and option values per file, plus a
 * deleted flag and an optional order id. The constructor starts both lists empty, so a new item
 * never has null lists.
 */
using Renrador.Mobile.Core.Swagger;
using System.Collections.Generic;
using System.Linq;

namespace Renrador.Mobile.Core.Model
{
    public class OrderItemModel
    {
        public OrderItemModel()
        {
            Files = new List<TransformedFileInfo>();
            FileOptions = new List<FileOptionViewModel>();
        }

        public List<TransformedFileInfo> Files { get; set; }
        public ProductViewModel Product { get; set; }
        public int Count { get; set; }
        public List<FileOptionViewModel> FileOptions { get; set; }
        public bool Deleted { get; set; }
        public int? OrderId { get; set; }

        /// <summary>
        /// Builds new option objects with FileId replaced by the matching file's CompositeId, and
        /// leaves FileOptions unchanged. A deleted item yields an empty list. Each option's FileId
        /// must match exactly one entry in Files, or Single throws InvalidOperationException.
        /// </summary>
        public List<FileOptionViewModel> GetFileOptionsWithCompositeId()
        {
            if (Deleted)
                return new List<FileOptionViewModel>();

            return FileOptions
                .Select(s => new FileOptionViewModel
                {
                    FileId = Files.Single(ss => ss.FileInfo.FileId == s.FileId).CompositeId,
                    ProductOptionId = s.ProductOptionId,
                    Value = s.Value
                })
                .ToList();
        }
    }
}
