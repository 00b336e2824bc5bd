using System;
using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// Label that raises Clicked when it is tapped.
    /// </summary>
    public class RenritoClickableLabel : Label
    {
        public event Action Clicked;

        public RenritoClickableLabel(string text)
        {
            Text = text;

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += (sender, e) => Clicked?.Invoke();
            GestureRecognizers.Add(tapRecognizer);
        }
    }
}
