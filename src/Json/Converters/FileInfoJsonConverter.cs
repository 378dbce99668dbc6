/*
 * Lets Json.NET store an IFileInfo by delegating to the IPhotoEnumerator. Writing emits the object
 * that SerializeFileInfo returns, and reading passes the token's text to DeserializeFileInfo. The
 * services are resolved from the MvvmCross container in the constructor, so they must be
 * registered before Json.NET creates the converter.
 */
using System;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;

namespace Renrador.Mobile.Core.Json.Converters
{
    public class FileInfoJsonConverter : JsonConverter
    {
        private readonly IPhotoEnumerator _photoEnumerator;
        private readonly IDeviceInfo _deviceInfo;
        private readonly IMvxTrace _mvxTrace;

        public FileInfoJsonConverter()
        {
            _photoEnumerator = Mvx.Resolve<IPhotoEnumerator>();
            _deviceInfo = Mvx.Resolve<IDeviceInfo>();
            _mvxTrace = Mvx.Resolve<IMvxTrace>();
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts any type, so it converts whatever property it is attached to.
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
             return _photoEnumerator.DeserializeFileInfo(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var item = value as IFileInfo;

            var jsonModel = _photoEnumerator.SerializeFileInfo(item);
            JToken.FromObject(jsonModel)
                .WriteTo(writer);
        }
    }
}
