/*
 * Maps each orders endpoint to a route under "orders/", with short overloads passing
 * CancellationToken.None. Posting an order uses SendAsync directly with a 4xx predicate, so a
 * client error arrives as SwaggerException carrying OrderExceptionResultViewModel. The three
 * updates are PUTs of a JSON body to fixed routes, and the order state is a GET by order and user
 * id.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger.Base;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// REST client of the orders service (api/v1.6/orders).
    /// </summary>
    public class OrdersSwaggerClient : SwaggerClientBase, IOrdersSwaggerClient
    {
        /// <summary>
        /// Takes RenradorHttpClient, so the IoC gives each client the HttpClient type registered
        /// for the REST clients.
        /// </summary>
        public OrdersSwaggerClient(IAppSettings appSettings, RenradorHttpClient httpClient)
            : base(appSettings, httpClient)
        {
        }

        /// <summary>
        /// Neither overload checks orderViewModel; null is posted as the JSON text null.
        /// </summary>
        public Task<OrderResultViewModel> PostAsync(OrderViewModel orderViewModel) => PostAsync(orderViewModel, CancellationToken.None);

        /// <summary>
        /// A 4xx answer whose body reads as OrderExceptionResultViewModel (e.g. the files the
        /// server lacks) throws SwaggerException&lt;OrderExceptionResultViewModel&gt;.
        /// </summary>
        public Task<OrderResultViewModel> PostAsync(OrderViewModel orderViewModel, CancellationToken cancellationToken) =>
            SendAsync<OrderResultViewModel, OrderExceptionResultViewModel>(HttpMethod.Post, "orders", ToJsonContent(orderViewModel),
                (status, body) => status >= 400 && status < 500, cancellationToken);

        /// <summary>
        /// Reads the current order state; the result carries only its status.
        /// </summary>
        public Task<OrderPreviewResultViewModel> ByOrderIdByUserIdGetAsync(int orderId, string userId) =>
            ByOrderIdByUserIdGetAsync(orderId, userId, CancellationToken.None);

        /// <summary>
        /// orderId 12 and userId "u 1" give "orders/12/u%201"; only the string part is escaped.
        /// </summary>
        public Task<OrderPreviewResultViewModel> ByOrderIdByUserIdGetAsync(int orderId, string userId, CancellationToken cancellationToken) =>
            HttpGetAsync<OrderPreviewResultViewModel>($"orders/{orderId}/{Segment(userId)}", cancellationToken);

        public Task<OrderResultViewModel> UpdatePaymentTypePutAsync(UpdatePaymentTypeViewModel updatePaymentTypeViewModel) =>
            UpdatePaymentTypePutAsync(updatePaymentTypeViewModel, CancellationToken.None);

        /// <summary>
        /// The answer is a full OrderResultViewModel, so the caller gets the costs recomputed for
        /// the new payment type.
        /// </summary>
        public Task<OrderResultViewModel> UpdatePaymentTypePutAsync(UpdatePaymentTypeViewModel updatePaymentTypeViewModel, CancellationToken cancellationToken) =>
            HttpPutAsync<OrderResultViewModel>("orders/updatepaymenttype", updatePaymentTypeViewModel, cancellationToken);

        public Task<UpdateOrderStatusResultViewModel> UpdateOrderStatusPutAsync(UpdateOrderStatusViewModel updateOrderStatusViewModel) =>
            UpdateOrderStatusPutAsync(updateOrderStatusViewModel, CancellationToken.None);

        /// <summary>
        /// A failed change can still come back with a success status; IsOk, ErrorType and
        /// FilesIdShortfall in the result carry the outcome, while only non-success statuses throw.
        /// </summary>
        public Task<UpdateOrderStatusResultViewModel> UpdateOrderStatusPutAsync(UpdateOrderStatusViewModel updateOrderStatusViewModel, CancellationToken cancellationToken) =>
            HttpPutAsync<UpdateOrderStatusResultViewModel>("orders/updateorderstatus", updateOrderStatusViewModel, cancellationToken);

        public Task UpdatePaymentReferencePutAsync(UpdatePaymentReferenceViewModel updatePaymentRefViewModel) =>
            UpdatePaymentReferencePutAsync(updatePaymentRefViewModel, CancellationToken.None);

        /// <summary>
        /// Any answer body is deserialized as object and dropped; callers only await completion or
        /// a SwaggerException.
        /// </summary>
        public Task UpdatePaymentReferencePutAsync(UpdatePaymentReferenceViewModel updatePaymentRefViewModel, CancellationToken cancellationToken) =>
            HttpPutAsync<object>("orders/updatepaymentreference", updatePaymentRefViewModel, cancellationToken);
    }
}
