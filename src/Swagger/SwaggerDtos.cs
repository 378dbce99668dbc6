/*
 * Defines the JSON shapes the REST clients send and receive, read and written by Newtonsoft.Json
 * through SwaggerClientBase. Each property maps to a camelCase key through JsonProperty.
 * Required.Default lets any key be missing, and NullValueHandling.Ignore skips JSON nulls on
 * reading and leaves null properties out on writing. Enums travel as strings through
 * StringEnumConverter using their EnumMember values. Request bodies such as OrderViewModel and
 * answers such as NormalizedProductsViewModel share these types, and several point at one another
 * by integer id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    /// <summary>
    /// A product category of the catalogue.
    /// </summary>
    public class CategoryViewModel
    {
        /// <summary>
        /// An int cannot hold null, so a missing or null "id" leaves 0, which reads the same as a
        /// real id 0.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        /// <summary>
        /// Stays null when the key is missing or null, so display code must allow a null name.
        /// </summary>
        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("description", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty("imageUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ImageUrl { get; set; }

        /// <summary>
        /// Reads 0 when missing; {"id":3,"name":"A"} gives Sorting 0 and Description null.
        /// </summary>
        [JsonProperty("sorting", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Sorting { get; set; }

        /// <summary>
        /// false whenever the key is absent, so only an explicit true sets it.
        /// </summary>
        [JsonProperty("isNeedPrintTypeSelector", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsNeedPrintTypeSelector { get; set; }
    }

    /// <summary>
    /// A delivery country.
    /// </summary>
    public class CountryViewModel
    {
        /// <summary>
        /// Matched against the integer ids that products and orders carry, e.g.
        /// ProductViewModel.CountryId and OrderViewModel.DeliveryCountryId.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        /// <summary>
        /// Stays null when missing; when this object is written back, the null key is left out.
        /// </summary>
        [JsonProperty("code", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Code { get; set; }

        /// <summary>
        /// The only name field of a country; it is null when the server omits it.
        /// </summary>
        [JsonProperty("nameInNativeLanguage", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string NameInNativeLanguage { get; set; }
    }

    /// <summary>
    /// A print type (printing technique) of the catalogue.
    /// </summary>
    public class PrintTypeViewModel
    {
        /// <summary>
        /// The value ProductViewModel.PrintTypeId refers to.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("imageUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ImageUrl { get; set; }

        /// <summary>
        /// A missing key reads 0 like every plain int here.
        /// </summary>
        [JsonProperty("sorting", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Sorting { get; set; }
    }

    /// <summary>
    /// A supplier that produces products.
    /// </summary>
    public class SupplierViewModel
    {
        /// <summary>
        /// The value ProductViewModel.SupplierId and OrderDetailsViewModel.SupplierId refer to.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        /// <summary>
        /// Missing gives null rather than an empty list; {"supportedDeliveryTypeIds":[1,4]} gives
        /// two ids to match against DeliveryTypeViewModel.Id.
        /// </summary>
        [JsonProperty("supportedDeliveryTypeIds", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<int> SupportedDeliveryTypeIds { get; set; }

        /// <summary>
        /// Whole hours; a missing key reads 0.
        /// </summary>
        [JsonProperty("productionTimeHours", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int ProductionTimeHours { get; set; }

        /// <summary>
        /// Read from the text "Client" or "Supplier"; a missing key leaves Client, the enum's 0
        /// value.
        /// </summary>
        [JsonProperty("packingPaymentSide", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public SupplierViewModelPackingPaymentSide PackingPaymentSide { get; set; }
    }

    /// <summary>
    /// Parcel size and weight of a product, and its print size.
    /// </summary>
    public class SizeTypeViewModel
    {
        /// <summary>
        /// Width, Height, Length and Weight are doubles, so fractional sizes such as 10.5 survive;
        /// a missing key reads 0.0.
        /// </summary>
        [JsonProperty("width", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double Width { get; set; }

        [JsonProperty("height", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double Height { get; set; }

        [JsonProperty("length", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double Length { get; set; }

        [JsonProperty("weight", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double Weight { get; set; }

        /// <summary>
        /// PrintWidth and PrintHeight are ints, unlike the parcel sizes above.
        /// </summary>
        [JsonProperty("printWidth", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int PrintWidth { get; set; }

        [JsonProperty("printHeight", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int PrintHeight { get; set; }
    }

    /// <summary>
    /// An option or discount that can be applied to a product.
    /// </summary>
    public class ProductOptionViewModel
    {
        /// <summary>
        /// The id carried by other types as ProductOptionId, e.g. in FileOptionViewModel.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("description", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// A double, so a missing price reads 0.0 and cannot be told apart from a free option.
        /// </summary>
        [JsonProperty("price", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double Price { get; set; }

        /// <summary>
        /// Read from "Boolean", "String" or "Integer"; a missing key leaves Boolean, the enum's 0
        /// value.
        /// </summary>
        [JsonProperty("type", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProductOptionViewModelType Type { get; set; }

        [JsonProperty("sorting", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Sorting { get; set; }

        /// <summary>
        /// false when absent, so an option is optional unless the server sends true.
        /// </summary>
        [JsonProperty("isRequired", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsRequired { get; set; }

        /// <summary>
        /// Free text handed on as is; nothing in this type reads or checks it.
        /// </summary>
        [JsonProperty("implementationType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ImplementationType { get; set; }

        /// <summary>
        /// A string, so any structure inside it is left to the code that reads it.
        /// </summary>
        [JsonProperty("implementationTypeParams", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ImplementationTypeParams { get; set; }
    }

    /// <summary>
    /// A product; Categories, PrintType, Country and Supplier are linked in by the client from the ids.
    /// </summary>
    public class ProductViewModel
    {
        /// <summary>
        /// The id OrderDetailsViewModel.ProductId refers to.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("description", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty("price", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double Price { get; set; }

        /// <summary>
        /// QuantitySet and MinCount read 0 when missing.
        /// </summary>
        [JsonProperty("quantitySet", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int QuantitySet { get; set; }

        [JsonProperty("minCount", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int MinCount { get; set; }

        [JsonProperty("sorting", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Sorting { get; set; }

        /// <summary>
        /// Ids matching CategoryViewModel.Id; null when the key is missing.
        /// </summary>
        [JsonProperty("categoryIds", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<int> CategoryIds { get; set; }

        /// <summary>
        /// PrintTypeId, CountryId and SupplierId are plain ints, so a missing key reads 0 rather
        /// than "no link".
        /// </summary>
        [JsonProperty("printTypeId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int PrintTypeId { get; set; }

        [JsonProperty("countryId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int CountryId { get; set; }

        [JsonProperty("supplierId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int SupplierId { get; set; }

        /// <summary>
        /// Null when the key is missing, not an empty list.
        /// </summary>
        [JsonProperty("imageUrls", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<string> ImageUrls { get; set; }

        [JsonProperty("implementationType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ImplementationType { get; set; }

        /// <summary>
        /// false when absent.
        /// </summary>
        [JsonProperty("isOriginalFileRequired", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsOriginalFileRequired { get; set; }

        /// <summary>
        /// A nested object; null when the key is missing.
        /// </summary>
        [JsonProperty("sizeType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public SizeTypeViewModel SizeType { get; set; }

        /// <summary>
        /// Each entry is a ProductOptionViewModel; null when missing.
        /// </summary>
        [JsonProperty("options", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<ProductOptionViewModel> Options { get; set; }

        /// <summary>
        /// Nothing here fills these four links; they stay null unless the JSON carries them or
        /// other code sets them, and null ones are left out when the product is written.
        /// </summary>
        [JsonProperty("categories", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CategoryViewModel> Categories { get; set; }

        [JsonProperty("printType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public PrintTypeViewModel PrintType { get; set; }

        [JsonProperty("country", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public CountryViewModel Country { get; set; }

        [JsonProperty("supplier", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public SupplierViewModel Supplier { get; set; }
    }

    /// <summary>
    /// The catalogue of a country; products refer to the other lists by id.
    /// </summary>
    public class NormalizedProductsViewModel
    {
        /// <summary>
        /// Products point into the lists below by id, e.g. a product with printTypeId 2 matches the
        /// PrintTypeViewModel with Id 2 in PrintTypes.
        /// </summary>
        [JsonProperty("products", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<ProductViewModel> Products { get; set; }

        /// <summary>
        /// Each of these lists is null, not empty, when its key is missing.
        /// </summary>
        [JsonProperty("categories", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CategoryViewModel> Categories { get; set; }

        [JsonProperty("countries", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CountryViewModel> Countries { get; set; }

        [JsonProperty("printTypes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<PrintTypeViewModel> PrintTypes { get; set; }

        /// <summary>
        /// Gives the supplier entries that ProductViewModel.SupplierId and
        /// OrderDetailsViewModel.SupplierId point to.
        /// </summary>
        [JsonProperty("suppliers", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<SupplierViewModel> Suppliers { get; set; }
    }

    /// <summary>
    /// The value of a product option chosen for one file.
    /// </summary>
    public class FileOptionViewModel
    {
        /// <summary>
        /// A string id, the same kind the upload uses for files and UploadedFileViewModel.FileId
        /// carries.
        /// </summary>
        [JsonProperty("fileId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string FileId { get; set; }

        /// <summary>
        /// An int, so an unset value is written as 0 rather than left out.
        /// </summary>
        [JsonProperty("productOptionId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int ProductOptionId { get; set; }

        /// <summary>
        /// Always text, whatever ProductOptionViewModelType says, e.g. "true" or "3".
        /// </summary>
        [JsonProperty("value", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }
    }

    /// <summary>
    /// A delivery method with its rates.
    /// </summary>
    public class DeliveryTypeViewModel
    {
        /// <summary>
        /// The id SupplierViewModel.SupportedDeliveryTypeIds and OrderViewModel.DeliveryTypeId
        /// refer to.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("description", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty("shortDescription", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ShortDescription { get; set; }

        [JsonProperty("logoUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string LogoUrl { get; set; }

        [JsonProperty("sorting", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Sorting { get; set; }

        /// <summary>
        /// Read from "Client" or "Supplier"; missing leaves Client.
        /// </summary>
        [JsonProperty("paymentSide", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public DeliveryTypeViewModelPaymentSide PaymentSide { get; set; }

        /// <summary>
        /// A separate enum type from SupplierViewModelPackingPaymentSide though the values are the
        /// same, so the two cannot be compared without a conversion.
        /// </summary>
        [JsonProperty("packingPaymentSide", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public DeliveryTypeViewModelPackingPaymentSide PackingPaymentSide { get; set; }

        /// <summary>
        /// Null when the key is missing.
        /// </summary>
        [JsonProperty("rates", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<DeliveryRateViewModel> Rates { get; set; }

        /// <summary>
        /// Nullable, so a missing or null key stays null and is kept apart from a real 0.0.
        /// </summary>
        [JsonProperty("freeDeliveryMinCostThreshold", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double? FreeDeliveryMinCostThreshold { get; set; }

        /// <summary>
        /// BaseCODRate and CodRatePercentage are nullable like the threshold above, so absence and
        /// zero stay distinct.
        /// </summary>
        [JsonProperty("baseCODRate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double? BaseCODRate { get; set; }

        [JsonProperty("codRatePercentage", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double? CodRatePercentage { get; set; }
    }

    /// <summary>
    /// A delivery price up to a parcel weight; a null Price means not deliverable.
    /// </summary>
    public class DeliveryRateViewModel
    {
        /// <summary>
        /// Weight, PackingWeight and PackingPrice are plain doubles and read 0.0 when missing.
        /// </summary>
        [JsonProperty("weight", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double Weight { get; set; }

        [JsonProperty("packingWeight", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double PackingWeight { get; set; }

        /// <summary>
        /// Nullable: {"weight":2} gives Price null, while {"weight":2,"price":0} gives 0.0.
        /// </summary>
        [JsonProperty("price", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double? Price { get; set; }

        /// <summary>
        /// Unlike Price, not nullable, so a missing packingPrice reads 0.0.
        /// </summary>
        [JsonProperty("packingPrice", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double PackingPrice { get; set; }
    }

    /// <summary>
    /// An address to look delivery types up for (no member is used by the app).
    /// </summary>
    public class DeliveryAddressViewModel
    {
    }

    /// <summary>
    /// A payment method; ImplementationType names the payment module.
    /// </summary>
    public class PaymentTypeViewModel
    {
        /// <summary>
        /// The id OrderViewModel.PaymentTypeId and UpdatePaymentTypeViewModel.PaymentTypeId refer
        /// to.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("description", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty("logoUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string LogoUrl { get; set; }

        [JsonProperty("sorting", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Sorting { get; set; }

        /// <summary>
        /// A string; this type does not check it against any list.
        /// </summary>
        [JsonProperty("implementationType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ImplementationType { get; set; }

        [JsonProperty("implementationTypeParams", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ImplementationTypeParams { get; set; }

        /// <summary>
        /// ExtraFeePercentage and BaseExtraFee are nullable, so a missing fee stays null instead of
        /// becoming 0.0.
        /// </summary>
        [JsonProperty("extraFeePercentage", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double? ExtraFeePercentage { get; set; }

        [JsonProperty("baseExtraFee", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double? BaseExtraFee { get; set; }

        /// <summary>
        /// MinCostThreshold and MaxCostThreshold are nullable: {"minCostThreshold":10} gives a min
        /// of 10.0 and a max of null.
        /// </summary>
        [JsonProperty("minCostThreshold", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double? MinCostThreshold { get; set; }

        [JsonProperty("maxCostThreshold", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double? MaxCostThreshold { get; set; }
    }

    /// <summary>
    /// A new order as posted to the server.
    /// </summary>
    public class OrderViewModel
    {
        /// <summary>
        /// A null UserId is left out of the posted JSON rather than sent as null; the same holds
        /// for every string below.
        /// </summary>
        [JsonProperty("userId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string UserId { get; set; }

        [JsonProperty("deliveryCity", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeliveryCity { get; set; }

        [JsonProperty("fullName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }

        [JsonProperty("deliveryAddressLine1", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeliveryAddressLine1 { get; set; }

        [JsonProperty("deliveryAddressLine2", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeliveryAddressLine2 { get; set; }

        [JsonProperty("deliveryZipCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeliveryZipCode { get; set; }

        /// <summary>
        /// DeliveryTypeId, PaymentTypeId and DeliveryCountryId are ints and are never null, so they
        /// are always written, as 0 when unset.
        /// </summary>
        [JsonProperty("deliveryTypeId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int DeliveryTypeId { get; set; }

        [JsonProperty("paymentTypeId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int PaymentTypeId { get; set; }

        [JsonProperty("deliveryCountryId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int DeliveryCountryId { get; set; }

        [JsonProperty("userCurrency", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string UserCurrency { get; set; }

        /// <summary>
        /// Left out of the posted order when null.
        /// </summary>
        [JsonProperty("additionalDetails", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string AdditionalDetails { get; set; }

        /// <summary>
        /// A null Details list is left out of the body entirely; an empty list is written as [].
        /// </summary>
        [JsonProperty("details", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<OrderDetailsViewModel> Details { get; set; }
    }

    /// <summary>
    /// One order line: a product, its count, files and file options.
    /// </summary>
    public class OrderDetailsViewModel
    {
        /// <summary>
        /// Each file by the string id it was uploaded under.
        /// </summary>
        [JsonProperty("uploadedFiles", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<UploadedFileViewModel> UploadedFiles { get; set; }

        /// <summary>
        /// Written even when 0, as every int here is.
        /// </summary>
        [JsonProperty("count", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Count { get; set; }

        [JsonProperty("productId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int ProductId { get; set; }

        [JsonProperty("supplierId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int SupplierId { get; set; }

        /// <summary>
        /// Left out when null.
        /// </summary>
        [JsonProperty("fileOptions", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<FileOptionViewModel> FileOptions { get; set; }
    }

    /// <summary>
    /// A file of an order line, by the id it was uploaded under.
    /// </summary>
    public class UploadedFileViewModel
    {
        /// <summary>
        /// The id the upload used; OrderExceptionResultViewModel.ShortfallFileIds and
        /// UpdateOrderStatusResultViewModel.FilesIdShortfall list ids of this kind.
        /// </summary>
        [JsonProperty("fileId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string FileId { get; set; }

        [JsonProperty("sorting", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Sorting { get; set; }

        /// <summary>
        /// A plain int, written as 0 when unset.
        /// </summary>
        [JsonProperty("dpi", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Dpi { get; set; }
    }

    /// <summary>
    /// The created or updated order with its costs.
    /// </summary>
    public class OrderResultViewModel
    {
        /// <summary>
        /// The id later passed to the orders GET route and to the update bodies.
        /// </summary>
        [JsonProperty("orderId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int OrderId { get; set; }

        /// <summary>
        /// TotalCost, DeliveryCost, PackingCost and ExtraFeeCost are doubles that read 0.0 when
        /// missing.
        /// </summary>
        [JsonProperty("totalCost", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double TotalCost { get; set; }

        [JsonProperty("deliveryCost", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double DeliveryCost { get; set; }

        [JsonProperty("packingCost", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double PackingCost { get; set; }

        [JsonProperty("extraFeeCost", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public double ExtraFeeCost { get; set; }
    }

    /// <summary>
    /// The error body of an order post; lists the files the server does not have.
    /// </summary>
    public class OrderExceptionResultViewModel
    {
        /// <summary>
        /// Filled when OrdersSwaggerClient.PostAsync gets a 4xx answer; a 4xx JSON object without
        /// this key still yields a result, with this list null.
        /// </summary>
        [JsonProperty("shortfallFileIds", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<string> ShortfallFileIds { get; set; }
    }

    /// <summary>
    /// The state of an order.
    /// </summary>
    public class OrderPreviewResultViewModel
    {
        /// <summary>
        /// Read from its name text by StringEnumConverter; a missing key leaves the enum's 0 value.
        /// </summary>
        [JsonProperty("status", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public OrderPreviewResultViewModelStatus Status { get; set; }
    }

    /// <summary>
    /// Changes the payment type of an order.
    /// </summary>
    public class UpdatePaymentTypeViewModel
    {
        /// <summary>
        /// OrderId is an int and PaymentTypeId refers to PaymentTypeViewModel.Id; both are always
        /// written.
        /// </summary>
        [JsonProperty("orderId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int OrderId { get; set; }

        [JsonProperty("userId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string UserId { get; set; }

        [JsonProperty("paymentTypeId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int PaymentTypeId { get; set; }
    }

    /// <summary>
    /// Changes the status of an order.
    /// </summary>
    public class UpdateOrderStatusViewModel
    {
        /// <summary>
        /// Always written, as 0 when unset.
        /// </summary>
        [JsonProperty("orderId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int OrderId { get; set; }

        /// <summary>
        /// Written as the member's text, not its number.
        /// </summary>
        [JsonProperty("orderStatus", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public UpdateOrderStatusViewModelOrderStatus OrderStatus { get; set; }

        /// <summary>
        /// Left out of the body when null.
        /// </summary>
        [JsonProperty("userId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string UserId { get; set; }
    }

    /// <summary>
    /// The outcome of a status change; FilesIdShortfall lists missing files.
    /// </summary>
    public class UpdateOrderStatusResultViewModel
    {
        /// <summary>
        /// false when absent, so a body without isOk reads as not OK.
        /// </summary>
        [JsonProperty("isOk", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsOk { get; set; }

        /// <summary>
        /// Nullable: a missing key or null stays null, while "OrderCancelled" or "FilesShortfall"
        /// map to the members below.
        /// </summary>
        [JsonProperty("errorType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public UpdateOrderStatusResultViewModelErrorType? ErrorType { get; set; }

        /// <summary>
        /// Null when missing, not an empty list.
        /// </summary>
        [JsonProperty("filesIdShortfall", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<string> FilesIdShortfall { get; set; }
    }

    /// <summary>
    /// Stores the payment reference of an order.
    /// </summary>
    public class UpdatePaymentReferenceViewModel
    {
        /// <summary>
        /// Left out of the PUT body when null.
        /// </summary>
        [JsonProperty("userId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string UserId { get; set; }

        [JsonProperty("orderId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int OrderId { get; set; }

        /// <summary>
        /// A string carried as is; null leaves it out of the body.
        /// </summary>
        [JsonProperty("paymentReference", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string PaymentReference { get; set; }
    }

    /// <summary>
    /// The (temporary) user with contact and device details.
    /// </summary>
    public class UpdateUserViewModel
    {
        /// <summary>
        /// A string id; null is left out of the posted user.
        /// </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// CountryInfo, LanguageInfo, DeviceInfo and TimeZoneOffset are free strings with no format
        /// enforced here.
        /// </summary>
        [JsonProperty("countryInfo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string CountryInfo { get; set; }

        [JsonProperty("languageInfo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string LanguageInfo { get; set; }

        [JsonProperty("deviceInfo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceInfo { get; set; }

        [JsonProperty("timeZoneOffset", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string TimeZoneOffset { get; set; }

        /// <summary>
        /// Each contact field is left out of the body when null, so only the fields that are set
        /// are sent.
        /// </summary>
        [JsonProperty("email", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty("phone", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Phone { get; set; }

        [JsonProperty("firstName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string FirstName { get; set; }

        [JsonProperty("lastName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string LastName { get; set; }

        [JsonProperty("middleName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string MiddleName { get; set; }

        /// <summary>
        /// Nullable, so an unset channel is left out rather than sent as the enum's first member.
        /// </summary>
        [JsonProperty("preferedCommunicationChannel", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public UpdateUserViewModelPreferedCommunicationChannel? PreferedCommunicationChannel { get; set; }
    }

    /// <summary>
    /// Whether this app version is supported, the store links and the API hosts.
    /// </summary>
    public class VersionInfoViewModel
    {
        /// <summary>
        /// false when the key is missing, so a body without it reads as unsupported.
        /// </summary>
        [JsonProperty("isSupported", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsSupported { get; set; }

        /// <summary>
        /// The store links are plain strings and stay null when missing.
        /// </summary>
        [JsonProperty("androidGooglePlayUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string AndroidGooglePlayUrl { get; set; }

        [JsonProperty("iosAppStoreUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string IosAppStoreUrl { get; set; }

        [JsonProperty("iosAppStoreCountyUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string IosAppStoreCountyUrl { get; set; }

        [JsonProperty("windowsStoreUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string WindowsStoreUrl { get; set; }

        /// <summary>
        /// Null when the key is missing;
        /// {"hostList":[{"host":"a","priority":2},{"host":"b","priority":1}]} holds two hosts, with
        /// "b" at the lower priority.
        /// </summary>
        [JsonProperty("hostList", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<HostViewModel> HostList { get; set; }
    }

    /// <summary>
    /// An API host; the lowest Priority is used.
    /// </summary>
    public class HostViewModel
    {
        /// <summary>
        /// A string; null when missing.
        /// </summary>
        [JsonProperty("host", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Host { get; set; }

        /// <summary>
        /// Reads 0 when missing, so such a host ranks ahead of any host with a positive priority.
        /// </summary>
        [JsonProperty("priority", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int Priority { get; set; }
    }

    /// <summary>
    /// The answer to a file upload (no member is used by the app).
    /// </summary>
    public class UploadFileResponseViewModel
    {
    }

    /// <summary>
    /// The error body of a file upload; IsNoUserException means the user is unknown.
    /// </summary>
    public class UploadFileExceptionResponseViewModel
    {
        /// <summary>
        /// Read only when FilesSwaggerClient finds the text "isNoUserException" in a failure body;
        /// a body carrying false still yields this type, with false.
        /// </summary>
        [JsonProperty("isNoUserException", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsNoUserException { get; set; }
    }

    /// <summary>
    /// The value type of a product option.
    /// </summary>
    public enum ProductOptionViewModelType
    {
        /// <summary>
        /// StringEnumConverter reads and writes the EnumMember text, here the same as the member
        /// name, so Type travels as "Boolean". Being 0, Boolean is also what a missing key gives.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "Boolean")]
        Boolean = 0,
        /// <summary>
        /// A text that matches neither an EnumMember value nor a name fails the whole
        /// deserialization.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "String")]
        String = 1,
        /// <summary>
        /// StringEnumConverter's default settings also accept a JSON number, so 2 reads as Integer.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "Integer")]
        Integer = 2,
    }

    /// <summary>
    /// Who pays for delivery.
    /// </summary>
    public enum DeliveryTypeViewModelPaymentSide
    {
        /// <summary>
        /// As the 0 value, Client is what a missing paymentSide gives.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "Client")]
        Client = 0,
        /// <summary>
        /// Read from and written as "Supplier".
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "Supplier")]
        Supplier = 1,
    }

    /// <summary>
    /// Who pays for packing with this delivery type.
    /// </summary>
    public enum DeliveryTypeViewModelPackingPaymentSide
    {
        /// <summary>
        /// Same texts as the enum above, but a different type, so values are not interchangeable
        /// without a cast.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "Client")]
        Client = 0,
        /// <summary>
        /// Read from and written as "Supplier".
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "Supplier")]
        Supplier = 1,
    }

    /// <summary>
    /// Who pays for packing of this supplier's products.
    /// </summary>
    public enum SupplierViewModelPackingPaymentSide
    {
        /// <summary>
        /// The value a supplier without packingPaymentSide reads as.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "Client")]
        Client = 0,
        /// <summary>
        /// Read from and written as "Supplier".
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "Supplier")]
        Supplier = 1,
    }

    /// <summary>
    /// Why an order status change failed.
    /// </summary>
    public enum UpdateOrderStatusResultViewModelErrorType
    {
        /// <summary>
        /// Only reached through the nullable ErrorType, so a missing key gives null rather than
        /// this 0 value.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "OrderCancelled")]
        OrderCancelled = 0,
        /// <summary>
        /// Goes with a FilesIdShortfall list in the same result.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "FilesShortfall")]
        FilesShortfall = 1,
    }
}
