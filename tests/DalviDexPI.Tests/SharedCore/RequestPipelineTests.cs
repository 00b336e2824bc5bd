/*
 * Runs GateRequest through Core.ProcessRequest and ProcessRequestAsBackgroundTask. GateRequest
 * records its steps and blocks inside ProcessRequest until its Release source completes, so each
 * test controls how long a request holds its place. The tests check five things: the order of
 * preconditions, processing and disposal; that status updates reach CoreStatusUpdate; that an
 * eleventh request waits while ten run; that a request sharing a dependency either cancels a
 * cancellable running request or is aborted; and that a background request that cancels others is
 * refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Request;
using SharedCore.Response;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    /// <summary>
    /// The core keeps its state through DependencyService, so these tests join the collection that
    /// runs one test at a time.
    /// </summary>
    [Collection("SharedCore services")]
    public class RequestPipelineTests
    {
        /// <summary>
        /// Runs until released or cancelled, and records its steps and status.
        /// </summary>
        private class GateRequest : AbstractCoreRequest<GenericResponse, ISharedCore>
        {
            public readonly List<string> Steps = new List<string>();
            /// <summary>
            /// Asynchronous continuations stop SetResult from running the awaiting test code, or
            /// the rest of the request, inline on the thread that completes the source.
            /// </summary>
            public readonly TaskCompletionSource<bool> Started = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            public readonly TaskCompletionSource<bool> Release = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            /// <summary>
            /// No dependencies by default, so requests only conflict when a test gives them shared
            /// ones.
            /// </summary>
            public RequestDependency[] Dependencies = new RequestDependency[0];
            public bool Cancellable;
            public bool CancelsOthers;

            public override RequestDependency[] GetRequestDependencies() => Dependencies;

            public override bool IsCancellable() => Cancellable;

            public override bool ShouldCancelOtherRequests() => CancelsOthers;

            /// <summary>
            /// Completes Release only when the base accepts the cancellation; without that, the
            /// cancelled request would stay blocked in ProcessRequest and its task would never
            /// finish.
            /// </summary>
            public override bool Cancel()
            {
                if (!base.Cancel())
                {
                    return false;
                }
                Release.TrySetResult(true);
                return true;
            }

            /// <summary>
            /// The base checks run first, so "preconditions" is recorded only when they pass.
            /// </summary>
            protected override async Task VerifyPreconditions()
            {
                await base.VerifyPreconditions();
                Steps.Add("preconditions");
            }

            protected override async Task<GenericResponse> ProcessRequest()
            {
                Steps.Add("process");
                // Reports progress 50 with a cancel button; the first test expects exactly this
                // one update to reach the core.
                UpdateStatus("Working", true, 50);
                // Signalled after the step and status are recorded, so a test awaiting Started
                // knows the request is running and holds its place.
                Started.TrySetResult(true);
                await Release.Task;
                return new GenericResponse();
            }

            protected override Task DisposeRequest()
            {
                Steps.Add("dispose");
                return base.DisposeRequest();
            }
        }

        private static Task<GenericResponse> Run(Core core, GateRequest request)
        {
            return core.ProcessRequest<GateRequest, GenericResponse>(request);
        }

        [Fact]
        public async Task ProcessRunsPreconditionsThenRequestAndReportsStatusToTheCore()
        {
            PipelineTestCore core = new PipelineTestCore();
            List<(string Message, bool ShowCancel, int Progress)> updates = new List<(string, bool, int)>();
            core.CoreStatusUpdate += (message, showCancel, progress) => updates.Add((message, showCancel, progress));
            GateRequest request = new GateRequest();
            // Released beforehand, so ProcessRequest returns at once and the whole pipeline
            // completes within this await.
            request.Release.SetResult(true);

            GenericResponse response = await Run(core, request);

            Assert.False(response.HasBeenCancelled);
            Assert.Equal(new[] { "preconditions", "process", "dispose" }, request.Steps);
            Assert.Equal(("Working", true, 50), Assert.Single(updates));
            // The finished request has been taken out of OngoingRequests again.
            Assert.Equal(0, core.OngoingRequests.Count);
        }

        [Fact]
        public async Task AnEleventhRequestWaitsUntilOneOfTenEnds()
        {
            PipelineTestCore core = new PipelineTestCore();
            List<GateRequest> requests = Enumerable.Range(0, 11).Select(_ => new GateRequest()).ToList();
            // Ten requests, each blocked in ProcessRequest, so every running place stays taken.
            List<Task<GenericResponse>> running = requests.Take(10).Select(r => Run(core, r)).ToList();
            await Task.WhenAll(requests.Take(10).Select(r => r.Started.Task));

            Task<GenericResponse> eleventh = Run(core, requests[10]);
            await Task.Delay(300);
            Assert.Equal(10, core.OngoingRequests.Count);
            // After the 300 ms pause the eleventh request still has not reached ProcessRequest,
            // and the count stays at ten.
            Assert.False(requests[10].Started.Task.IsCompleted);

            // Released well before the 15 s after which a waiting request goes on anyway.
            requests[0].Release.SetResult(true);
            // The bounded wait turns a hang into a failed test instead of a stuck run.
            await requests[10].Started.Task.WaitAsync(TimeSpan.FromSeconds(5));

            // TrySetResult, because the first request was already released and a second SetResult
            // would throw.
            requests.ForEach(r => r.Release.TrySetResult(true));
            await Task.WhenAll(running.Append(eleventh));
        }

        [Fact]
        public async Task ARequestSharingADependencyCancelsTheRunningOneOrAbortsIfItCannot()
        {
            PipelineTestCore core = new PipelineTestCore();
            GateRequest cancellable = new GateRequest { Dependencies = new[] { RequestDependency.Bluetooth }, Cancellable = true };
            Task<GenericResponse> cancellableTask = Run(core, cancellable);
            await cancellable.Started.Task;

            GateRequest newer = new GateRequest { Dependencies = new[] { RequestDependency.Bluetooth } };
            newer.Release.SetResult(true);
            // The newer request shares Bluetooth with a cancellable one, so it cancels that
            // request and then runs normally; the older task ends with HasBeenCancelled set.
            Assert.False((await Run(core, newer)).HasBeenCancelled);
            Assert.True((await cancellableTask).HasBeenCancelled);

            GateRequest uncancellable = new GateRequest { Dependencies = new[] { RequestDependency.NFC } };
            Task<GenericResponse> uncancellableTask = Run(core, uncancellable);
            await uncancellable.Started.Task;

            // Sharing only NFC with a request that cannot be cancelled is enough to be aborted,
            // before its preconditions run, so it records no steps.
            GateRequest refused = new GateRequest { Dependencies = new[] { RequestDependency.NFC, RequestDependency.QR } };
            SharedCoreException exception = await Assert.ThrowsAsync<SharedCoreException>(() => Run(core, refused));
            Assert.Equal(SharedCoreErrorCode.Aborted, exception.GetEnumErrorCode());
            Assert.Empty(refused.Steps);

            uncancellable.Release.SetResult(true);
            Assert.False((await uncancellableTask).HasBeenCancelled);
        }

        [Fact]
        public async Task ABackgroundRequestRunsUnlessItCancelsOthers()
        {
            PipelineTestCore core = new PipelineTestCore();
            GateRequest background = new GateRequest();
            background.Release.SetResult(true);

            // Release is already set, so the background run finishes and its steps can be checked
            // afterwards.
            await core.ProcessRequestAsBackgroundTask<GateRequest, GenericResponse>(background);

            Assert.True(background.IsProcessingInBackground);
            Assert.Contains("process", background.Steps);

            GateRequest single = new GateRequest { CancelsOthers = true };
            // Refused at once, before anything runs in the background.
            void StartInBackground() => core.ProcessRequestAsBackgroundTask<GateRequest, GenericResponse>(single);
            // Assert.Throws is synchronous, so this passes only when the call itself throws, even
            // though no other request is running.
            SharedCoreException exception = Assert.Throws<SharedCoreException>(StartInBackground);
            Assert.Equal(SharedCoreErrorCode.Aborted, exception.GetEnumErrorCode());
        }
    }
}
