/*
 * Sends one text message to a single recipient.
 */
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface ISmsSender
    {
        Task SendSmsAsync(string messageText, string recipient);
    }
}
