using Rg.Plugins.Popup.Pages;
using SharedUI.Pages;
using SharedUI.PopUp;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SharedUI.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// Occurs when a progress, which can be canceled, gets canceled.
        /// </summary>
        event ProgressCanceledDelegate ProgressCanceled;

        /// <summary>
        /// Handlers return a Task, so the service can await cancel handling.
        /// </summary>
        delegate Task ProgressCanceledDelegate();


        INavigation Navigation { get; set; }

        /// <summary>
        /// The current navigation stack.
        /// </summary>
        IReadOnlyList<Page> NavigationStack { get; }

        /// <summary>
        /// The current modal navigation stack
        /// </summary>
        IReadOnlyList<Page> ModalStack { get; }

        /// <summary>
        /// The current state of the popup navigation 
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>
        /// A stack with the current progress callers.
        /// </summary>
        Stack<string> ProgressCallers { get; }

        /// <summary>
        /// The current visible page on the stack.
        /// </summary>
        Page CurrentPage { get; }

        /// <summary>
        /// The current visible RenritoPage on the stack.
        /// </summary>
        AbstractRenritoPage CurrentRenritoPage { get; }

        /// <summary>
        /// Exchanges a Tab Page.
        /// </summary>
        /// <param name="oldPage">The old page.</param>
        /// <param name="newPage">The new page.</param>
        Task ExchangeTabPage(AbstractRenritoPage oldPage, AbstractRenritoPage newPage);

        /// <summary>
        /// Exchanges a Tab Page.
        /// </summary>
        /// <param name="oldPageIndex">The old page index.</param>
        /// <param name="newPage">The new page.</param>
        Task ExchangeTabPage(int oldPageIndex, AbstractRenritoPage newPage);

        /// <summary>
        /// Gets the current navigation stack.
        /// </summary>
        string[] CollectNavigationStack();

        /// <summary>
        /// Pushs the new page.
        /// </summary>
        /// <param name="page">The page.</param>
        Task PushAsync(Page page);

        /// <summary>
        /// Removes all pages until the root page.
        /// </summary>
        Task PopToRootAsync();

        /// <summary>
        /// Removes the specified page.
        /// </summary>
        /// <param name="pageToRemove">The page to remove.</param>
        Task PopPage(AbstractRenritoPage pageToRemove);

        /// <summary>
        /// Swaps another page on the stack. This function exists only for iOS purposes and
        /// swaps the page uppon the visible page.
        /// </summary>
        /// <param name="newPage">The new page.</param>
        /// <param name="oldPage">The old page.</param>
        Task ReplacePage(AbstractRenritoPage newPage, Page oldPage);

        /// <summary>
        /// Removes all pages until the specified one.
        /// </summary>
        /// <param name="pageToPopTo">The page which should be the last page in the navigation stack after removing all pages above this page.</param>
        Task PopToPage(AbstractRenritoPage pageToPopTo);

        /// <summary>
        /// Inserts a page after another one.
        /// </summary>
        /// <param name="pageToInsert">The page to insert.</param>
        /// <param name="targetPage">The page after which the page has to be inserted.</param>
        Task InsertPageAfter(AbstractRenritoPage pageToInsert, Page targetPage);

        /// <summary>
        /// Pushes a page on the modal stack.
        /// </summary>
        /// <param name="page">The modal page.</param>
        Task PushModalAsync(Page page);

        /// <summary>
        /// Pushes a page on the modal stack.
        /// </summary>
        /// <param name="page">The modal page.</param>
        /// <param name="animated">if set to <c>true</c>, the push gets animated.</param>
        Task PushModalAsync(Page page, bool animated);

        /// <summary>
        /// Removes the highest modal page from the stack.
        /// </summary>
        Task<Page> PopModalAsync();

        /// <summary>
        /// Pushes a popup page on the stack.
        /// </summary>
        /// <param name="page">The popup page.</param>
        /// <param name="animate">if set to <c>true</c>, the push action gets animated.</param>
        Task PushPopupAsync(AbstractPopupPage page, bool animate = true);


        /// <summary>
        /// The plain action sheet returns no result; the question overload below returns the chosen
        /// answer as a bool.
        /// </summary>
        Task PushActionsheetAsync(ActionsheetPopupPage page, bool animate = true);

        Task<bool> PushActionsheetAsync(ActionsheetQuestionPopupPage page, bool animate = true);

        /// <summary>
        /// Removes the highest popup page.
        /// </summary>
        /// <param name="animate">if set to <c>true</c>, the pop action gets animated.</param>
        Task PopPopupAsync(bool animate = true);

        /// <summary>
        /// Removes all popup pages.
        /// </summary>
        /// <param name="animate">if set to <c>true</c>, the pop action gets animated.</param>
        Task PopAllPopupAsync(bool animate = true);

        /// <summary>
        /// Removes the popup page.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="animate">if set to <c>true</c>, the pop action gets animated.</param>
        Task RemovePopupPageAsync(AbstractPopupPage page, bool animate = true);



        /// <summary>
        /// Pushes a popup page to the stack and waits until it is removed from the stack
        /// again.
        /// </summary>
        /// <param name="abstractPopupPage">The popup page which should be pushed to the stack.</param>
        /// <param name="waitTime">The waiting time in milliseconds. If -1 is set, no automatically pop will occure.</param>
        Task PushPopupAndWaitForFinish(AbstractPopupPage abstractPopupPage, int waitTime = -1);

        /// <summary>
        /// A function to display and update a progress with a message.
        /// </summary>
        /// <param name="progressMessage">The message, that will be displayed.</param>
        /// <param name="showCancel">A flag indiciating whether the cancel button will be shown or not.</param>
        /// <param name="updateWithCoreStatus">A flag indicating whether to update the progress with the core progress status or not.</param>
        /// <param name="caller">The caller of this function.</param>
        Task ShowProgress(string progressMessage, bool showCancel = false, bool updateWithCoreStatus = true,
            [CallerMemberName] string caller = "unknown");

        /// <summary>
        /// A function to hide a progress that was shown earlier.
        /// </summary>
        Task HideProgress(bool showSuccess = false, [CallerMemberName] string caller = "unknown");

        /// <summary>
        /// Pauses the progress animation.
        /// </summary>
        void PauseProgress();

        /// <summary>
        /// Resumes the progress animation.
        /// </summary>
        void ResumeProgress();

        /// <summary>
        /// Sets a new message and an optional progress for the bottom popup.
        /// </summary>
        /// <param name="newMessage">The new message which</param>
        /// <param name="showCancel">A flag indicating whether the cancel button should be shown or not.</param>
        /// <param name="progress">The new progress, if -1 no progress is shown.</param>
        void SetProgressMessage(string newMessage, bool showCancel = false, int progress = -1);

        /// <summary>
        /// Sets a new Root Page.
        /// </summary>
        /// <param name="newRootPage">The new root page.</param>
        Task SetRootPage(AbstractRenritoPage newRootPage);

        /// <summary>
        /// Sets a new Root Page.
        /// </summary>
        /// <param name="newRootPage">The new root page.</param>
        Task SetRootPage(RenritoCustomTabbedPage newRootPage);

        /// <summary>
        /// A function to display a Toast Message at the bottom of the Page.
        /// </summary>
        /// <param name="toastMessage">The toast message to display.</param>
        Task ShowToast(string toastMessage);

        /// <summary>
        /// A function to display an Alert Box.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="message">The message of the alert.</param>
        /// <param name="customTitle">The custom title to use or null, if default "Information."</param>
        /// <param name="customButton">The custom to use or null, if default "Ok".</param>
        Task ShowAlert(Page page, string message, string customTitle = null, string customButton = null);

        /// <summary>
        /// A function to display an Alert Box.
        /// </summary>
        /// <param name="message">The message of the alert.</param>
        /// <param name="customTitle">The custom title to use or null, if default "Information."</param>
        /// <param name="customButton">The custom to use or null, if default "Ok".</param>
        Task ShowAlert(string message, string customTitle = null, string customButton = null);

        /// <summary>
        /// A function to display an Alert Box for some errors.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="message">The message of the alert.</param>
        /// <param name="customTitle">The custom title to use or null, if default "Error."</param>
        Task ShowErrorAlert(Page page, string message, string customTitle = null);

        /// <summary>
        /// A function to display an Alert Box for some errors.
        /// </summary>
        /// <param name="message">The message of the alert.</param>
        /// <param name="customTitle">The custom title to use or null, if default "Error."</param>
        Task ShowErrorAlert(string message, string customTitle = null);

        /// <summary>
        /// A function to display an Alert Box for some errors.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="exception">The thrown exception.</param>
        /// <param name="customTitle">The custom title to use or null, if default "Error."</param>
        Task ShowErrorAlert(Page page, Exception exception, string customTitle = null);

        /// <summary>
        /// A function to display an Alert Box for some errors.
        /// </summary>
        /// <param name="exception">The thrown exception.</param>
        /// <param name="customTitle">The custom title to use or null, if default "Error."</param>
        Task ShowErrorAlert(Exception exception, string customTitle = null);

        /// <summary>
        /// Asks the question.
        /// </summary>
        /// <returns>True if yes and false if no</returns>
        /// <param name="title">Title.</param>
        /// <param name="page">The page.</param>
        /// <param name="question">Question.</param>
        /// <param name="yes">Yes.</param>
        /// <param name="no">No.</param>
        Task<bool> AskQuestion(Page page, string title, string question, string yes, string no);

        /// <summary>
        /// Gets the user input.
        /// </summary>
        /// <returns>The user input.</returns>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="placeholder">Placeholder.</param>
        /// <param name="yes">Yes.</param>
        /// <param name="no">No.</param>
        /// <param name="isCancelable">If set to <c>true</c> is cancelable.</param>
        /// <param name="isPassword">If set to <c>true</c> is password.</param>
        Task<string> GetUserInput(string title, string message, string placeholder, string yes, string no, bool isCancelable = true, bool isPassword = false);
    }
}
