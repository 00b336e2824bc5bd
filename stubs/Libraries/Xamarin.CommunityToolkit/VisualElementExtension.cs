// Stands in for Xamarin.CommunityToolkit's VisualElementExtension (Xamarin.CommunityToolkit.Extensions):
// DisplayToastAsync shows a short message over the element for a while. This machine has no
// screen, so the toast goes to the console, and the task ends when its time is up, as on the phone.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtension
    {
        public static async Task DisplayToastAsync(this VisualElement visualElement, string message, int durationMilliseconds = 3000)
        {
            Console.WriteLine($"[toast] {message}");
            await Task.Delay(durationMilliseconds);
        }
    }
}
