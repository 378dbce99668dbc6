/*
 * Opens the store page where users leave a review.
 */
namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IStoreReview
    {
        void OpenStoreReviewPage();
    }
}
