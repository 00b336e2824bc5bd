/*
 * Turns a tap on the grid into a command call. The constructor attaches a tap recognizer whose
 * handler calls TapObject, and TapObject reads the bindable Command and CommandParameter at the
 * moment of the tap.
 */
using System.Windows.Input;
using SharedUI.Interfaces;
using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// Grid that runs its bindable Command with CommandParameter when it is tapped, if the command
    /// can execute and the grid is enabled.
    /// </summary>
    public class CommandGridLayout : Grid, ITappable
    {
        #region Bindable properties

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandGridLayout), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CommandGridLayout), null);

        #endregion

        #region .ctor

        public CommandGridLayout()
        {
            var tapRecognizer = new TapGestureRecognizer();
            // The lambda reads Command and CommandParameter only when a tap happens, so values
            // bound after construction still take effect.
            tapRecognizer.Tapped += (sender, e) => TapObject();
            GestureRecognizers.Add(tapRecognizer);
        }

        #endregion

        #region Properties

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        #endregion

        #region Methods

        public void TapObject()
        {
            // CanExecute gets the same parameter that Execute later gets. A null Command or a
            // disabled grid makes the tap do nothing.
            if (IsEnabled && Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        #endregion
    }
}
