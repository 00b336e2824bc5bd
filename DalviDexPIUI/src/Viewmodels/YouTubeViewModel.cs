/*
 * Backs a page that plays an instruction video in an embedded player and reports how long the page
 * was open. Setting VideoCode also raises a change notification for Html, which builds the player
 * markup from it. Init restarts a stopwatch. Disposal stops it and sends an analytics event with
 * the video code, current connectivity and a time category.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedUI.ViewModels;
using TellaRen;

namespace DalviDexPIUI.Viewmodels
{
    public class YouTubeViewModel : BaseViewModel<RenritoPhoneCoreApi>
    {
        /// <summary>
        /// Starts empty, so Html has no video id until the constructor sets one.
        /// </summary>
        private string videoCode = string.Empty;
        private readonly Stopwatch stopWatch;

        public YouTubeViewModel(SharedUI.Navigation.INavigationService navigation, RenritoPhoneCoreApi core, string videoCode)
               : base(navigation, core, "")
        {
            VideoCode = videoCode;
            Title = SharedResources.Resources.SharedResource.TextInstructionVideo;

            stopWatch = new Stopwatch();
        }

        public string VideoCode
        {
            get => videoCode;
            set
            {
                // SetProperty returns true only when the value actually changes, so Html is
                // re-notified only then.
                if (SetProperty(ref videoCode, value))
                {
                    // notify that html depends on video code changes
                    OnPropertyChanged("Html");
                }
            }
        }

        /// <summary>
        /// The code appears both as the embedded video and as the playlist. With loop=1, the
        /// YouTube player repeats a single video only when a playlist is given.
        /// </summary>
        public string Html =>
            // YouTube docs:
            // https://developers.google.com/youtube/player_parameters?playerVersion=HTML5#Working_with_Player_Parameters
            @"<html><body style=""margin: 0; padding: 0"">" +
            @"<iframe width=""100%"" height=""100%"" src =""https://www.youtube-nocookie.com/embed/" + VideoCode +
            @"?autoplay=1&fs=0&controls=1&loop=1&modestbranding=1&playsinline=1&playlist=" + VideoCode +
            @""" frameborder =""0"" allow =""accelerometer; autoplay; clipboard-write; encrypted-media; gyroscope;"" allowfullscreen > </iframe>" +
            @"</body></html>";

        /// <summary>
        /// Computed on every read and never notified, so the view sees a connectivity change only
        /// when it reads the property again.
        /// </summary>
        public bool ShowEmptyState => !core.ConnectionStatus.HasInternetConnection;

        public override async Task Init()
        {
            await base.Init();
            stopWatch.Restart();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // If Init never ran, the stopwatch was never started and the reported time is based on
            // zero seconds.
            if (disposing)
            {
                stopWatch.Stop();
                double totalSeconds = stopWatch.Elapsed.TotalSeconds;
                core.Analytics.TrackEvent("Show instruction video", new Dictionary<string, string> {
                    { "Video", VideoCode },
                    { "Has internet", core.ConnectionStatus.HasInternetConnection.ToString() },
                    { "Time watched", TimeCounterHelper.GetTimeCategory(totalSeconds) }
                });
            }
        }
    }
}
