/*
 * Keeps order items, where an optional order id narrows the query or clear. Callers can add,
 * remove, match-remove or clear items, and can find the selected files and current item for a
 * product. This state is saved and loaded asynchronously.
 */
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IOrderManager
    {
        List<OrderItemModel> GetOrderItems(int? orderId = null);

        bool AnyOrderItems(int? orderId = null);

        void AddOrderItem(OrderItemModel orderItemModel);

        void RemoveOrderItem(OrderItemModel orderItemModel);

        void RemoveOrderItems(Predicate<OrderItemModel> match);

        void ClearOrderItems(int? orderId = null);

        void SetOrderId(int orderId);

        List<IFileInfo> GetSelectedFilesForProduct(ProductViewModel productViewModel);

        OrderItemModel GetCurrentOrderItem(ProductViewModel productViewModel, IFileInfo fileInfo);

        Task SaveOrderManagerStateAsync();

        Task LoadOrderManagerStateAsync();
    }
}
