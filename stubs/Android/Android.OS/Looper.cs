// Stands in for the Android API (Mono.Android): Android.OS.Looper, Handler, Message and
// HandlerThread. A looper is one thread that runs the work posted to it in order; the main
// looper's thread is also Forms' main thread.
using System;
using Xamarin.Forms.Platform.Android;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Lazy<Looper> mainLooper = new Lazy<Looper>(() => new Looper("main"));

        internal Looper(string name)
        {
            Dispatcher = new MainThreadDispatcher(name);
        }

        public static Looper MainLooper => mainLooper.Value;

        internal MainThreadDispatcher Dispatcher { get; }
    }

    public class Handler : Java.Lang.Object
    {
        public interface ICallback
        {
            bool HandleMessage(Message msg);
        }

        readonly Looper looper;
        readonly ICallback callback;

        public Handler(Looper looper) : this(looper, null)
        {
        }

        public Handler(Looper looper, ICallback callback)
        {
            this.looper = looper ?? throw new ArgumentNullException(nameof(looper));
            this.callback = callback;
        }

        public bool Post(Action action)
        {
            looper.Dispatcher.Post(action);
            // Always true in this stub, while Android's gives false when the looper is quitting.
            return true;
        }

        public Message ObtainMessage(int what, Java.Lang.Object obj)
        {
            return new Message(this, what, obj);
        }

        internal void Send(Message message)
        {
            // Only the callback gets the message here, and its result is ignored; Android's
            // handler also calls its own HandleMessage when there is no callback or it returns
            // false.
            looper.Dispatcher.Post(() => callback?.HandleMessage(message));
        }
    }

    public sealed class Message : Java.Lang.Object
    {
        readonly Handler target;

        internal Message(Handler target, int what, Java.Lang.Object obj)
        {
            this.target = target;
            What = what;
            Obj = obj;
        }

        public int What { get; set; }

        public Java.Lang.Object Obj { get; set; }

        public void SendToTarget()
        {
            target.Send(this);
        }

        public override string ToString()
        {
            return $"{{ what={What} obj={Obj} target={target.GetType().FullName} }}";
        }
    }

    public class HandlerThread : Java.Lang.Object
    {
        readonly string name;

        public HandlerThread(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Null until Start.
        /// </summary>
        public Looper Looper { get; private set; }

        public void Start()
        {
            if (Looper != null)
            {
                throw new InvalidOperationException("Thread already started");
            }
            Looper = new Looper(name);
        }
    }
}
