/*
 * Sends one email, with subject and body, to several recipients.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IEmailSender
    {
        Task SendEmailAsync(string subject, string body, List<string> recipients);
    }
}
