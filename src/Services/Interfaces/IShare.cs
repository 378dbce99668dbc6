/*
 * Shares a text request through the share sheet, or copies text to the clipboard.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IShare
    {
        Task ShareRequestAsync(ShareTextRequest shareTextRequest);

        void SetClipboardText(string text);
    }
}
