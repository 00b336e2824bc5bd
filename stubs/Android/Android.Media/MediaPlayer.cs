// Stands in for the Android API (Mono.Android): Android.Media.MediaPlayer. This machine plays no
// sound: a prepared player starts and completes at once, each event on a pool thread.
using System;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        global::Android.Net.Uri source;
        bool prepared;
        bool released;

        public bool Looping { get; set; }

        public event EventHandler Prepared;

        public event EventHandler Completion;

        public Task SetDataSourceAsync(Context context, global::Android.Net.Uri uri)
        {
            source = uri;
            return Task.CompletedTask;
        }

        public void PrepareAsync()
        {
            if (source == null || released)
            {
                throw new InvalidOperationException("PrepareAsync called in state " + (released ? "End" : "Idle"));
            }
            Task.Run(() =>
            {
                prepared = true;
                Prepared?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Ignores both volumes in this stub, where Android's player sets its left and right
        /// volume.
        /// </summary>
        public void SetVolume(float leftVolume, float rightVolume)
        {
        }

        public void Start()
        {
            if (!prepared || released)
            {
                throw new InvalidOperationException("start called in an unprepared state");
            }
            if (!Looping)
            {
                Task.Run(() => Completion?.Invoke(this, EventArgs.Empty));
            }
        }

        public void Stop()
        {
            prepared = false;
        }

        public void Release()
        {
            released = true;
        }
    }
}
