/*
 * Checks how the shared app shows system messages as dialogs on the headless platform. Each test
 * starts a fresh TestApp, sends messages through its test core and takes the oldest open dialog
 * with Dialogs.Next. It answers that dialog with HeadlessDialogs.Answer, then checks the
 * OnAgreement callbacks and whether the send task has completed.
 */
using System.Threading.Tasks;
using SharedCore.Response;
using SharedResources.Resources;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DalviDexPI.Tests.UI
{
    [Collection("SharedUI app")]
    public class SharedAppUITests
    {
        [Fact]
        public async Task ShowsOneDialogPerSystemMessageTypeAndWaitsForTheAnswer()
        {
            var app = TestApp.Start();
            bool? batteryAnswer = null;
            bool? versionAnswer = null;
            var duplicateAnswered = false;

            // Awaited at once: a non-blocking send completes before its dialog is answered.
            await app.TestCore.SendSystemMessage(new SystemMessage { Type = SystemMessageType.BatteryWarning, Title = "Battery", OnAgreement = answer => batteryAnswer = answer });
            // Same type while the first is still queued: dropped.
            await app.TestCore.SendSystemMessage(new SystemMessage { Type = SystemMessageType.BatteryWarning, Title = "Battery again", OnAgreement = answer => duplicateAnswered = true });
            // A blocking message keeps its sender waiting until its dialog is answered.
            var versionSent = app.TestCore.SendSystemMessage(new SystemMessage
            {
                Type = SystemMessageType.AppVersion,
                Title = "Version",
                IsYesNoQuestion = true,
                IsBlockingMessage = true,
                OnAgreement = answer => versionAnswer = answer
            });

            var first = await Dialogs.Next();
            Assert.Equal("Battery", first.Title);
            // The pause gives other dialogs time to open; a single pending entry shows the version
            // dialog waits until the battery dialog is closed.
            await Task.Delay(300);
            Assert.Single(HeadlessDialogs.Pending);
            HeadlessDialogs.Answer(first, SharedResource.ButtonOk);

            var second = await Dialogs.Next();
            Assert.Equal("Version", second.Title);
            // OK passed true to the battery callback, while the blocking version send stays open
            // until its own dialog is answered.
            Assert.True(batteryAnswer);
            Assert.False(versionSent.IsCompleted);
            HeadlessDialogs.Answer(second, SharedResource.ButtonCancel);

            // The timeout makes a send that never completes fail the test instead of hanging it.
            await versionSent.WaitAsync(System.TimeSpan.FromSeconds(5));
            Assert.False(versionAnswer);
            await Task.Delay(300);
            Assert.Empty(HeadlessDialogs.Pending);
            Assert.False(duplicateAnswered);
        }

        [Fact]
        public async Task APlainMessageAnsweredNoReportsNothing()
        {
            var app = TestApp.Start();
            var answered = false;

            var sent = app.TestCore.SendSystemMessage(new SystemMessage { Type = SystemMessageType.PlannedWorkshiftChanged, Title = "Workshift", IsBlockingMessage = true, OnAgreement = answer => answered = true });
            HeadlessDialogs.Answer(await Dialogs.Next(), SharedResource.ButtonCancel);
            await sent.WaitAsync(System.TimeSpan.FromSeconds(5));

            // Unlike the yes/no version message, where Cancel passed false, Cancel on a plain
            // message calls no callback at all.
            Assert.False(answered);
        }
    }
}
