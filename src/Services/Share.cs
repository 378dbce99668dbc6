/*
 * Thin wrappers over Xamarin.Essentials: one puts text on the system clipboard, the other passes a
 * text request to the platform share UI.
 */
using System.Threading.Tasks;
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services
{
    public class Share : IShare
    {
        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }

        public Task ShareRequestAsync(ShareTextRequest shareTextRequest)
        {
            return DataTransfer.RequestAsync(shareTextRequest);
        }
    }
}
