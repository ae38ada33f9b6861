namespace Mobile.Gestures
{
    using System.ComponentModel;
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// Holds a command and its parameter for a press. This class only stores them and never invokes
    /// the command itself.
    /// </summary>
    public class PressedGestureRecognizer : Element, IGestureRecognizer, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to null, so anything executing it must check for an unset command first.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
             BindableProperty.Create(propertyName: "Command",
                                     returnType: typeof(ICommand),
                                     declaringType: typeof(PressedGestureRecognizer),
                                     defaultValue: default(ICommand));

        /// <summary>
        /// TwoWay by default, so a value written here flows back to the bound source, unlike the
        /// released recognizer's parameter.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
             BindableProperty.Create(propertyName: "CommandParameter",
                                     returnType: typeof(object),
                                     declaringType: typeof(PressedGestureRecognizer),
                                     defaultValue: default(object),
                                     defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The Command property to be invoked when this PressedGestureRecognizer is executed.
        /// </summary>
        public ICommand Command
        {
            // The cast holds because the property is registered with ICommand as its type.
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The paramter to be passed to the command on execution. This is a bindable property.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
