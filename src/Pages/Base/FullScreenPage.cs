/*
 * Abstract page that adds nothing to the back-button and toolbar handling it inherits.
 */
namespace Renrador.Mobile.Core.Pages.Base
{
    public abstract class FullScreenPage : BackButtonBasePage
    {

    }
}
