namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    /// <summary>
    /// Order handling service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "12.0.0.0 (NJsonSchema v9.12.2.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IOrdersSwaggerClient
    {
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrderResultViewModel> PostAsync(OrderViewModel orderViewModel);

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrderResultViewModel> PostAsync(OrderViewModel orderViewModel, System.Threading.CancellationToken cancellationToken);

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrderPreviewResultViewModel> ByOrderIdByUserIdGetAsync(int orderId, string userId);

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrderPreviewResultViewModel> ByOrderIdByUserIdGetAsync(int orderId, string userId, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Updates payment type for specified order. Applicable for 'CASH ON DELIVERY'
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrderResultViewModel> UpdatePaymentTypePutAsync(UpdatePaymentTypeViewModel updatePaymentTypeViewModel);

        /// <summary>
        /// Updates payment type for specified order. Applicable for 'CASH ON DELIVERY'
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrderResultViewModel> UpdatePaymentTypePutAsync(UpdatePaymentTypeViewModel updatePaymentTypeViewModel, System.Threading.CancellationToken cancellationToken);

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UpdateOrderStatusResultViewModel> UpdateOrderStatusPutAsync(UpdateOrderStatusViewModel updateOrderStatusViewModel);

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UpdateOrderStatusResultViewModel> UpdateOrderStatusPutAsync(UpdateOrderStatusViewModel updateOrderStatusViewModel, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Updates order's internal payment reference
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UpdatePaymentReferencePutAsync(UpdatePaymentReferenceViewModel updatePaymentRefViewModel);

        /// <summary>
        /// Updates order's internal payment reference
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UpdatePaymentReferencePutAsync(UpdatePaymentReferenceViewModel updatePaymentRefViewModel, System.Threading.CancellationToken cancellationToken);
    }
}
