// Stand-in for the shop's REST server (not served here): its catalogue, read from seed.json, and the
// users, uploaded files and orders it keeps in memory, with order totals computed by the rules the
// app itself shows (PhotoRowCollectionHelper, ServerViewModelExtensions, DeliveryAddressViewModel,
// BasePaymentModule and CODPaymentModule of src/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.ShopServer
{
    /// <summary>
    /// The content of seed.json.
    /// </summary>
    public class ShopSeed
    {
        public List<CategoryViewModel> Categories { get; set; }
        public List<PrintTypeViewModel> PrintTypes { get; set; }
        public List<SupplierViewModel> Suppliers { get; set; }
        public List<ProductViewModel> Products { get; set; }
        public List<SeedCountry> Countries { get; set; }
        public List<PickupPoint> PickupPoints { get; set; }
        public VersionInfoViewModel Version { get; set; }
    }

    /// <summary>
    /// A country with its currency, delivery types and payment types.
    /// </summary>
    public class SeedCountry
    {
        public CountryViewModel Country { get; set; }
        public string Currency { get; set; }
        public List<DeliveryTypeViewModel> DeliveryTypes { get; set; }
        public List<PaymentTypeViewModel> PaymentTypes { get; set; }
    }

    /// <summary>
    /// A place where a delivery type hands parcels over.
    /// </summary>
    public class PickupPoint
    {
        public int DeliveryTypeId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// A file a user uploaded.
    /// </summary>
    public class StoredFile
    {
        public string Name { get; set; }
        public string ParentId { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// An order as the server keeps it.
    /// </summary>
    public class StoredOrder
    {
        public OrderViewModel Request { get; set; }
        public OrderResultViewModel Result { get; set; }
        public string Currency { get; set; }
        public UpdateOrderStatusViewModelOrderStatus Status { get; set; }
        public string PaymentReference { get; set; }
    }

    /// <summary>
    /// An answer other than success: the status code and the JSON body to send.
    /// </summary>
    public class ShopException : Exception
    {
        public ShopException(int statusCode, object body)
            : base(JsonConvert.SerializeObject(body))
        {
            StatusCode = statusCode;
            Body = body;
        }

        public int StatusCode { get; }

        public object Body { get; }
    }

    /// <summary>
    /// The catalogue and the in-memory users, files and orders; safe to use from several requests.
    /// </summary>
    public class ShopStore
    {
        private readonly ShopSeed _seed;
        private readonly object _lock = new object();
        private readonly Dictionary<string, UpdateUserViewModel> _users = new Dictionary<string, UpdateUserViewModel>();
        private readonly Dictionary<(string UserId, string FileId), StoredFile> _files = new Dictionary<(string, string), StoredFile>();
        private readonly Dictionary<int, StoredOrder> _orders = new Dictionary<int, StoredOrder>();
        private int _lastOrderId;

        public ShopStore(string seedPath)
        {
            _seed = JsonConvert.DeserializeObject<ShopSeed>(File.ReadAllText(seedPath));
        }

        public List<CategoryViewModel> Categories => _seed.Categories;

        public List<CountryViewModel> Countries => _seed.Countries.Select(s => s.Country).ToList();

        /// <summary>
        /// The country's products with the categories, countries, print types and suppliers they
        /// refer to; null for an unknown country.
        /// </summary>
        public NormalizedProductsViewModel ProductsOf(string countryCode)
        {
            var country = FindCountry(countryCode);
            if (country == null)
            {
                return null;
            }

            var products = _seed.Products.Where(w => w.CountryId == country.Country.Id).ToList();
            return new NormalizedProductsViewModel
            {
                Products = products,
                Categories = _seed.Categories.Where(w => products.Any(a => a.CategoryIds.Contains(w.Id))).ToList(),
                Countries = new List<CountryViewModel> { country.Country },
                PrintTypes = _seed.PrintTypes.Where(w => products.Any(a => a.PrintTypeId == w.Id)).ToList(),
                Suppliers = _seed.Suppliers.Where(w => products.Any(a => a.SupplierId == w.Id)).ToList()
            };
        }

        public ProductViewModel Product(int id) => _seed.Products.FirstOrDefault(f => f.Id == id);

        public List<DeliveryTypeViewModel> DeliveriesOf(string countryCode) => FindCountry(countryCode)?.DeliveryTypes;

        public DeliveryTypeViewModel Delivery(int id) => _seed.Countries.SelectMany(s => s.DeliveryTypes).FirstOrDefault(f => f.Id == id);

        /// <summary>
        /// The delivery types with a pickup point within radiusKm of the place (great-circle distance).
        /// </summary>
        public List<DeliveryTypeViewModel> DeliveriesNear(double latitude, double longitude, double radiusKm)
        {
            var ids = _seed.PickupPoints
                .Where(w => DistanceKm(latitude, longitude, w.Latitude, w.Longitude) <= radiusKm)
                .Select(s => s.DeliveryTypeId)
                .ToList();
            return _seed.Countries.SelectMany(s => s.DeliveryTypes).Where(w => ids.Contains(w.Id)).ToList();
        }

        public List<PaymentTypeViewModel> PaymentTypesOf(string countryCode) => FindCountry(countryCode)?.PaymentTypes;

        /// <summary>
        /// The version answer, supported as the seed says; the only host is the server's own base URL.
        /// </summary>
        public VersionInfoViewModel Version(string baseUrl)
        {
            var version = _seed.Version;
            return new VersionInfoViewModel
            {
                IsSupported = version.IsSupported,
                AndroidGooglePlayUrl = version.AndroidGooglePlayUrl,
                IosAppStoreUrl = version.IosAppStoreUrl,
                IosAppStoreCountyUrl = version.IosAppStoreCountyUrl,
                WindowsStoreUrl = version.WindowsStoreUrl,
                HostList = new List<HostViewModel> { new HostViewModel { Host = baseUrl, Priority = 1 } }
            };
        }

        public void SaveUser(UpdateUserViewModel user)
        {
            if (string.IsNullOrEmpty(user?.Id))
            {
                throw new ShopException(400, new { error = "The user has no id." });
            }

            lock (_lock)
            {
                _users[user.Id] = user;
            }
        }

        /// <summary>
        /// Keeps a file under (userId, id); an unknown user answers isNoUserException.
        /// </summary>
        public void SaveFile(string userId, string id, StoredFile file)
        {
            lock (_lock)
            {
                if (userId == null || !_users.ContainsKey(userId))
                {
                    throw new ShopException(400, new UploadFileExceptionResponseViewModel { IsNoUserException = true });
                }

                _files[(userId, id)] = file;
            }
        }

        public bool DeleteFile(string userId, string id)
        {
            lock (_lock)
            {
                return _files.Remove((userId, id));
            }
        }

        /// <summary>
        /// Creates the order with the next id and its costs; answers shortfallFileIds when files of
        /// the order were not uploaded by the user.
        /// </summary>
        public OrderResultViewModel CreateOrder(OrderViewModel order)
        {
            lock (_lock)
            {
                var shortfall = Shortfall(order);
                if (shortfall.Any())
                {
                    throw new ShopException(400, new OrderExceptionResultViewModel { ShortfallFileIds = shortfall });
                }

                var country = _seed.Countries.FirstOrDefault(f => f.Country.Id == order.DeliveryCountryId)
                    ?? throw new ShopException(400, new { error = $"Unknown country {order.DeliveryCountryId}." });
                var result = Compute(order, order.PaymentTypeId, country);
                result.OrderId = ++_lastOrderId;
                _orders[result.OrderId] = new StoredOrder
                {
                    Request = order,
                    Result = result,
                    Currency = country.Currency,
                    Status = UpdateOrderStatusViewModelOrderStatus.New
                };
                return result;
            }
        }

        /// <summary>
        /// The user's order, or null.
        /// </summary>
        public StoredOrder FindOrder(int orderId, string userId)
        {
            lock (_lock)
            {
                return _orders.TryGetValue(orderId, out var order) && order.Request.UserId == userId ? order : null;
            }
        }

        /// <summary>
        /// Changes the payment type and computes the costs again.
        /// </summary>
        public OrderResultViewModel UpdatePaymentType(UpdatePaymentTypeViewModel update)
        {
            lock (_lock)
            {
                var order = GetOrder(update.OrderId, update.UserId);
                var country = _seed.Countries.First(f => f.Country.Id == order.Request.DeliveryCountryId);
                var result = Compute(order.Request, update.PaymentTypeId, country);
                result.OrderId = update.OrderId;
                order.Request.PaymentTypeId = update.PaymentTypeId;
                order.Result = result;
                return result;
            }
        }

        /// <summary>
        /// Stores the status unless the order was cancelled or, for the statuses that say the files
        /// are there, a file is missing.
        /// </summary>
        public UpdateOrderStatusResultViewModel UpdateStatus(UpdateOrderStatusViewModel update)
        {
            lock (_lock)
            {
                var order = GetOrder(update.OrderId, update.UserId);
                if (order.Status == UpdateOrderStatusViewModelOrderStatus.Canceled)
                {
                    return new UpdateOrderStatusResultViewModel { IsOk = false, ErrorType = UpdateOrderStatusResultViewModelErrorType.OrderCancelled };
                }

                if (update.OrderStatus == UpdateOrderStatusViewModelOrderStatus.WaitingForFiles
                    || update.OrderStatus == UpdateOrderStatusViewModelOrderStatus.OrderHasAllFiles
                    || update.OrderStatus == UpdateOrderStatusViewModelOrderStatus.PhotoUploaded)
                {
                    var shortfall = Shortfall(order.Request);
                    if (shortfall.Any())
                    {
                        return new UpdateOrderStatusResultViewModel
                        {
                            IsOk = false,
                            ErrorType = UpdateOrderStatusResultViewModelErrorType.FilesShortfall,
                            FilesIdShortfall = shortfall
                        };
                    }
                }

                order.Status = update.OrderStatus;
                return new UpdateOrderStatusResultViewModel { IsOk = true };
            }
        }

        public void UpdatePaymentReference(UpdatePaymentReferenceViewModel update)
        {
            lock (_lock)
            {
                GetOrder(update.OrderId, update.UserId).PaymentReference = update.PaymentReference;
            }
        }

        private StoredOrder GetOrder(int orderId, string userId)
        {
            return FindOrder(orderId, userId) ?? throw new ShopException(404, new { error = $"No order {orderId} of user {userId}." });
        }

        private List<string> Shortfall(OrderViewModel order)
        {
            return (order.Details ?? new List<OrderDetailsViewModel>())
                .SelectMany(s => s.UploadedFiles ?? new List<UploadedFileViewModel>())
                .Select(s => s.FileId)
                .Where(w => !_files.ContainsKey((order.UserId, w)))
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Print cost: per line Count x product price plus the price of each chosen file option.
        /// Delivery and packing: nothing over the free threshold; else, when the client pays delivery,
        /// the rate price and packing price for each supplier's weight (size-type weight x count);
        /// when the supplier pays, only the packing the supplier side charges. Extra fee: the payment
        /// type's percentage of print cost (plus delivery when the client pays it) with its base fee
        /// as a floor; cash on delivery adds the delivery type's COD rate per supplier.
        /// </summary>
        private OrderResultViewModel Compute(OrderViewModel order, int paymentTypeId, SeedCountry country)
        {
            var deliveryType = country.DeliveryTypes.FirstOrDefault(f => f.Id == order.DeliveryTypeId)
                ?? throw new ShopException(400, new { error = $"No delivery type {order.DeliveryTypeId} in {country.Country.Code}." });
            var paymentType = country.PaymentTypes.FirstOrDefault(f => f.Id == paymentTypeId)
                ?? throw new ShopException(400, new { error = $"No payment type {paymentTypeId} in {country.Country.Code}." });
            if (order.Details == null || !order.Details.Any())
            {
                throw new ShopException(400, new { error = "The order has no details." });
            }

            double printCost = 0;
            var lines = new List<(ProductViewModel Product, SupplierViewModel Supplier, int Count)>();
            foreach (var detail in order.Details)
            {
                var product = Product(detail.ProductId);
                if (product == null || product.CountryId != country.Country.Id)
                {
                    throw new ShopException(400, new { error = $"No product {detail.ProductId} in {country.Country.Code}." });
                }

                if (detail.Count < product.MinCount || detail.Count % Math.Max(1, product.MinCount) != 0)
                {
                    throw new ShopException(400, new { error = $"Product {product.Id} is sold in multiples of {product.MinCount}." });
                }

                var supplier = _seed.Suppliers.First(f => f.Id == product.SupplierId);
                if (supplier.SupportedDeliveryTypeIds.Any() && !supplier.SupportedDeliveryTypeIds.Contains(deliveryType.Id))
                {
                    throw new ShopException(400, new { error = $"Product {product.Id} cannot be sent by {deliveryType.Name}." });
                }

                printCost += detail.Count * product.Price;
                foreach (var fileOption in detail.FileOptions ?? new List<FileOptionViewModel>())
                {
                    var option = product.Options.FirstOrDefault(f => f.Id == fileOption.ProductOptionId)
                        ?? throw new ShopException(400, new { error = $"Product {product.Id} has no option {fileOption.ProductOptionId}." });
                    printCost += option.Price;
                }

                lines.Add((product, supplier, detail.Count));
            }

            double deliveryCost = 0;
            double packingCost = 0;
            if (!deliveryType.IsFreeDelivery(printCost))
            {
                var isClient = deliveryType.PaymentSide == DeliveryTypeViewModelPaymentSide.Client;
                var packed = isClient || deliveryType.PackingPaymentSide == DeliveryTypeViewModelPackingPaymentSide.Supplier
                    ? lines
                    : lines.Where(w => w.Supplier.PackingPaymentSide == SupplierViewModelPackingPaymentSide.Supplier).ToList();
                foreach (var weight in packed.GroupBy(g => g.Supplier.Id).Select(s => s.Sum(sum => sum.Product.SizeType.GetWeight() * sum.Count)))
                {
                    if (!deliveryType.IsRateAvailable(weight))
                    {
                        throw new ShopException(400, new { error = FormattableString.Invariant($"{deliveryType.Name} does not take {weight:0.###} kg.") });
                    }

                    deliveryCost += isClient ? deliveryType.GetDeliveryPrice(weight) : 0;
                    packingCost += deliveryType.GetPackingPrice(weight);
                }
            }

            if (printCost < (paymentType.MinCostThreshold ?? double.MinValue) || printCost > (paymentType.MaxCostThreshold ?? double.MaxValue))
            {
                throw new ShopException(400, new { error = FormattableString.Invariant($"{paymentType.Name} is not available for {printCost:0.##} {country.Currency}.") });
            }

            var feeBase = printCost + (deliveryType.PaymentSide == DeliveryTypeViewModelPaymentSide.Client ? deliveryCost + packingCost : 0);
            var extraFee = Math.Max(feeBase * (paymentType.ExtraFeePercentage ?? 0) / 100.0, paymentType.BaseExtraFee ?? 0);
            if (paymentType.ImplementationType == "CODPaymentModule")
            {
                if (deliveryType.BaseCODRate == null || deliveryType.CodRatePercentage == null)
                {
                    throw new ShopException(400, new { error = $"{deliveryType.Name} does not take cash on delivery." });
                }

                var suppliers = lines.Select(s => s.Supplier.Id).Distinct().Count();
                var codBase = (printCost + extraFee) / suppliers;
                extraFee = Math.Max(codBase * deliveryType.CodRatePercentage.Value / 100.0, deliveryType.BaseCODRate.Value) * suppliers;
            }

            return new OrderResultViewModel
            {
                DeliveryCost = Math.Round(deliveryCost, 2),
                PackingCost = Math.Round(packingCost, 2),
                ExtraFeeCost = Math.Round(extraFee, 2),
                TotalCost = Math.Round(printCost + deliveryCost + packingCost + extraFee, 2)
            };
        }

        private SeedCountry FindCountry(string countryCode)
        {
            return _seed.Countries.FirstOrDefault(f => string.Equals(f.Country.Code, countryCode, StringComparison.OrdinalIgnoreCase));
        }

        private static double DistanceKm(double lat1, double lon1, double lat2, double lon2)
        {
            const double toRad = Math.PI / 180;
            var a = Math.Pow(Math.Sin((lat2 - lat1) * toRad / 2), 2)
                + Math.Cos(lat1 * toRad) * Math.Cos(lat2 * toRad) * Math.Pow(Math.Sin((lon2 - lon1) * toRad / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(a));
        }
    }
}
