/*
 * Checks helper code on its own: the retry wrapper's handling of API status codes, currency
 * formatting by currency code, and the delivery address validation with phone normalization. xUnit
 * runs the constructor before each test, and it registers an IMvxTrace that writes through a
 * Serilog logger with no sinks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;
using Serilog;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    public class HelpersTests
    {
        public HelpersTests()
        {
            Mvx.RegisterSingleton<IMvxTrace>(new MvxSerilogTrace(new LoggerConfiguration().CreateLogger()));
        }

        /// <summary>
        /// A SwaggerException that carries only a status code, which is all the retry checks need.
        /// </summary>
        private static SwaggerException Status(int code) => new SwaggerException("", code, "", null, null);

        [Fact]
        public async Task RetryPolicy_NotFoundGivesNull_GatewayErrorsAreRetried_OtherErrorsThrow()
        {
            // A 404 gives null instead of throwing; a 503 is retried and the second call's "ok" is
            // returned after two calls; a 500 is thrown at once after a single call.
            Func<Task<string>> notFound = () => throw Status(404);
            Assert.Null(await notFound.OperationWithBasicRetryAsync());

            var calls = 0;
            Func<Task<string>> flaky = () => ++calls == 1 ? throw Status(503) : Task.FromResult("ok");
            Assert.Equal("ok", await flaky.OperationWithBasicRetryAsync());
            Assert.Equal(2, calls);

            calls = 0;
            Func<Task> serverError = () => { calls++; throw Status(500); };
            await Assert.ThrowsAsync<SwaggerException>(() => serverError.OperationWithBasicRetryAsync());
            Assert.Equal(1, calls);
        }

        [Fact]
        public void FormatCurrency_UsesTheCountrysFormat_AndTheCodeForAnUnknownCurrency()
        {
            // Codes work in any case: a known code gets its own symbol and sign placement, e.g. -5
            // in "usd" gives "-$5.00", and an unknown one gets the upper-case code as a prefix.
            Assert.Equal("-$5.00", (-5.0).FormatCurrency("usd"));
            Assert.Equal("£1,234.50", 1234.5.FormatCurrency("GBP"));
            Assert.Equal("XYZ12.50", 12.5.FormatCurrency("xyz"));
        }

        [Fact]
        public async Task DeliveryAddress_ListsTheFirstMissingField_AndChecksEmailAndPhone()
        {
            var address = new DeliveryAddressModel();
            // Even after TryInitNulledFieldsAsync a new address is incomplete, and the first error
            // key names the empty email.
            await address.TryInitNulledFieldsAsync();
            Assert.False(address.IsSubmitEnabled);
            Assert.Equal("DeliveryAddress_EmailIsEmpty", address.ErrorsList.First());

            address.Email = "not-an-email";
            // "+38 (050)" holds only five digits, so the six-digit rule fails; normalizing keeps
            // the digits only, e.g. "+38 (050) 123-45-67" gives "380501234567".
            address.Phone = "+38 (050)";
            Assert.Contains("DeliveryAddress_EmailIncorrectFormat", address.ErrorsList);
            Assert.Contains("DeliveryAddress_PhoneMin6NumberRequired", address.ErrorsList);
            Assert.Equal("380501234567", PhoneNumberHelper.GetNormalizedNumber("+38 (050) 123-45-67"));

            // Once every field is filled and the email and phone are valid, submit is enabled.
            address.Email = "anna@example.com";
            address.Phone = "+38 (050) 123-45-67";
            address.FirstName = "Anna";
            address.LastName = "Koval";
            address.City = "Lviv";
            address.ZipCode = "79000";
            address.AddressLine1 = "Shevchenka 1";
            address.PreferedCommunicationChannel = UpdateUserViewModelPreferedCommunicationChannel.Viber;
            Assert.True(address.IsSubmitEnabled);
        }
    }
}
