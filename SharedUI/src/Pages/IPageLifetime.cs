/*
 * Pairs an asynchronous page initialization with a synchronous cleanup step.
 */
using System.Threading.Tasks;

namespace SharedUI.Pages
{
    public interface IPageLifetime
    {
        Task InitializePage();

        void CleanUpPage();
    }
}
