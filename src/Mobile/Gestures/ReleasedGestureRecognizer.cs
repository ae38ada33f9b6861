namespace Mobile.Gestures
{
    using System.ComponentModel;
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// Holds a command and its parameter for a release. This class only stores them.
    /// </summary>
    public class ReleasedGestureRecognizer : Element, IGestureRecognizer, INotifyPropertyChanged
    {
        public static readonly BindableProperty CommandProperty =
             BindableProperty.Create(propertyName: "Command",
                                     returnType: typeof(ICommand),
                                     declaringType: typeof(ReleasedGestureRecognizer),
                                     defaultValue: default(ICommand));

        /// <summary>
        /// Uses the default OneWay binding, so values set here are not pushed back to the source.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
             BindableProperty.Create(propertyName: "CommandParameter",
                                     returnType: typeof(object),
                                     declaringType: typeof(ReleasedGestureRecognizer),
                                     defaultValue: default(object));

        /// <summary>
        /// The Command property to be invoked when this ReleasedGestureRecognizer is executed.
        /// </summary>
        public ICommand Command
        {
            // The cast holds because the property is registered with ICommand as its type. It
            // returns null when unset.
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
