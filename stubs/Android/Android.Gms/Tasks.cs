// Stands in for Google Play services' tasks (Xamarin.GooglePlayServices.Tasks): Android.Gms.Tasks
// .Task, the result of an asynchronous Play services call, and the awaiter of
// Android.Gms.Extensions that lets C# await it.
using System.Runtime.CompilerServices;

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(global::System.Threading.Tasks.Task<Java.Lang.Object> work)
        {
            Work = work;
        }

        internal global::System.Threading.Tasks.Task<Java.Lang.Object> Work { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            return task.Work.GetAwaiter();
        }
    }
}
