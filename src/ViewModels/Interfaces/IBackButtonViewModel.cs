/*
 * Declares a one-method interface whose implementations return a bool.
 */
namespace Renrador.Mobile.Core.ViewModels.Interfaces
{
	public interface IBackButtonViewModel
	{
		bool OnBackButtonPressed();
	}
}
