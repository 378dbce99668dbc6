/*
 * Keeps only the digit characters of a phone number, so "+38 (050)" becomes "38050".
 */
using System.Linq;

namespace Renrador.Mobile.Core.Helpers
{
    public static class PhoneNumberHelper
    {
        public static string GetNormalizedNumber(string phoneNumber)
        {
            return new string(phoneNumber.Where(char.IsDigit).ToArray());
        }
    }
}
