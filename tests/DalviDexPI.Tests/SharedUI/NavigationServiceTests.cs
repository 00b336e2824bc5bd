/*
 * Drives the NavigationService of a TestApp to check its page and popup stacks. The tests cover
 * pushing and popping pages, a new root page that empties both stacks and cleans up what leaves,
 * popups that are pushed, popped, removed and awaited until they finish, a progress popup shared
 * by several callers, and actionsheets that close and answer when a segment is tapped. Each test
 * starts its own app with TestApp.Start, and Wait.Until polls for results that arrive
 * asynchronously.
 */
using System.Linq;
using System.Threading.Tasks;
using SharedUI.Controls.InformationSegments;
using SharedUI.Popup;
using SharedUI.PopUp;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.UI
{
    [Collection("SharedUI app")]
    public class NavigationServiceTests
    {
        [Fact]
        public async Task PushPopAndNewRootPageKeepTheStackAndCleanUpLeavingPages()
        {
            var app = TestApp.Start();
            var navigation = app.NavigationService;
            // The app starts with a TestPage as its only page.
            var root = (TestPage)navigation.CurrentPage;

            var second = new TestPage("second");
            await navigation.PushAsync(second);
            Assert.Equal(new Page[] { root, second }, navigation.NavigationStack);
            Assert.Same(second, navigation.CurrentRenritoPage);

            // Popping removes the page from the stack and sets its CleanedUp flag.
            await navigation.PopPage(second);
            Assert.Equal(new Page[] { root }, navigation.NavigationStack);
            Assert.True(second.CleanedUp);

            var popup = new TestPopup();
            // A popup is left open before the root changes, so the test also shows that
            // SetRootPage empties the popup stack.
            await navigation.PushPopupAsync(popup);
            var newRoot = new TestPage("new root");
            // Returns once the new root has appeared, well before its 5 s wait runs out.
            await navigation.SetRootPage(newRoot).WaitAsync(System.TimeSpan.FromSeconds(4));

            Assert.Equal(new Page[] { newRoot }, navigation.NavigationStack);
            Assert.True(root.CleanedUp);
            Assert.Empty(navigation.PopupStack);
            Assert.True(popup.CleanedUp);
        }

        [Fact]
        public async Task PopupStackFollowsPushPopAndRemove()
        {
            var navigation = TestApp.Start().NavigationService;
            var first = new TestPopup();
            var second = new TestPopup();

            await navigation.PushPopupAsync(first);
            await navigation.PushPopupAsync(second);
            Assert.Equal(new[] { first, second }, navigation.PopupStack);

            // Pops the top popup, which is the one pushed last.
            await navigation.PopPopupAsync();
            Assert.Equal(new[] { first }, navigation.PopupStack);
            Assert.True(second.CleanedUp);

            // Removes a given popup by reference instead of taking the top one.
            await navigation.RemovePopupPageAsync(first);
            Assert.Empty(navigation.PopupStack);
            // Popping an empty stack does nothing.
            await navigation.PopPopupAsync();

            var waited = new TestPopup();
            // Not awaited: the task completes only once the popup leaves the stack, so it is still
            // pending after the push shows up.
            var waiting = navigation.PushPopupAndWaitForFinish(waited);
            await Wait.Until(() => navigation.PopupStack.Contains(waited));
            Assert.False(waiting.IsCompleted);
            await navigation.PopPopupAsync();
            // Popping the awaited popup lets the waiting task finish; the bounded wait fails the
            // test instead of hanging.
            await waiting.WaitAsync(System.TimeSpan.FromSeconds(5));
        }

        [Fact]
        public async Task ProgressStaysUntilEveryCallerHasHiddenIt()
        {
            var navigation = TestApp.Start().NavigationService;

            // Progress is tracked per caller, so the second call with another caller adds no
            // second popup.
            await navigation.ShowProgress("Loading", caller: "first");
            await navigation.ShowProgress("Still loading", caller: "second");
            Assert.Single(navigation.PopupStack.OfType<LoadingProgressPopupPage>());

            // The popup stays while the first caller has not hidden it yet.
            await navigation.HideProgress(caller: "second");
            Assert.Single(navigation.PopupStack.OfType<LoadingProgressPopupPage>());

            await navigation.HideProgress(caller: "first");
            Assert.Empty(navigation.PopupStack);
            // After the last caller hides it, the popup is closed and no caller is left.
            Assert.Empty(navigation.ProgressCallers);
        }
    
        [Fact]
        public async Task ActionsheetsCloseOnATapAndAnswerWithTheTappedSegment()
        {
            var navigation = TestApp.Start().NavigationService;
            object chosen = null;
            var sheet = new ActionsheetPopupPage("Videos");
            // The handler stores the parameter it receives, and the test expects this
            // CommandParameter to arrive.
            var video = new ActionsheetSegment("How to use", parameter => Task.FromResult(chosen = parameter)) { CommandParameter = "ruD8KNUcYso" };
            sheet.AddSegment(video);
            await navigation.PushActionsheetAsync(sheet);

            video.TapObject();
            // Both the closing and the handler happen after the tap returns, so the test polls for
            // them.
            await Wait.Until(() => navigation.PopupStack.Count == 0 && chosen != null);
            Assert.Equal("ruD8KNUcYso", chosen);

            var question = new ActionsheetQuestionPopupPage("Retry?");
            var retry = new ActionsheetWithResultSegment<bool>("Retry", () => Task.FromResult(true));
            question.AddSegment(retry);
            question.AddSegment(new ActionsheetWithResultSegment<bool>("No", () => Task.FromResult(false)));
            // Not awaited: the task answers with the result of whichever segment is tapped.
            var answer = navigation.PushActionsheetAsync(question);
            await Wait.Until(() => navigation.PopupStack.Contains(question));

            retry.TapObject();
            Assert.True(await answer.WaitAsync(System.TimeSpan.FromSeconds(5)));
            // The sheet may leave the stack after the answer arrives, so this is polled
            // separately.
            await Wait.Until(() => navigation.PopupStack.Count == 0);
        }
    }
}
