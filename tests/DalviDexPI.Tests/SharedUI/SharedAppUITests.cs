using System.Threading.Tasks;
using SharedCore.Response;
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
            using var alerts = new AlertRecorder();
            bool? batteryAnswer = null;
            bool? versionAnswer = null;
            var duplicateAnswered = false;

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

            var first = alerts.Next();
            Assert.Equal("Battery", first.Title);
            Assert.Null(alerts.Next(300));
            first.SetResult(true);

            var second = alerts.Next();
            Assert.Equal("Version", second.Title);
            Assert.True(batteryAnswer);
            Assert.False(versionSent.IsCompleted);
            second.SetResult(false);

            await versionSent.WaitAsync(System.TimeSpan.FromSeconds(5));
            Assert.False(versionAnswer);
            Assert.Null(alerts.Next(300));
            Assert.False(duplicateAnswered);
        }

        [Fact]
        public async Task APlainMessageAnsweredNoReportsNothing()
        {
            var app = TestApp.Start();
            using var alerts = new AlertRecorder();
            var answered = false;

            var sent = app.TestCore.SendSystemMessage(new SystemMessage { Type = SystemMessageType.PlannedWorkshiftChanged, Title = "Workshift", IsBlockingMessage = true, OnAgreement = answer => answered = true });
            alerts.Next().SetResult(false);
            await sent.WaitAsync(System.TimeSpan.FromSeconds(5));

            Assert.False(answered);
        }
    }
}
