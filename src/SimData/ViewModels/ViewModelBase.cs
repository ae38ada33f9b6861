namespace SimData.ViewModels
{
    public class ViewModelBase
    {
        /// <summary>
        /// Event occurs when a property has been changed
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method that allows for the triggering of the PropertyChangedEventHandler
        /// </summary>
        /// <param name="propertyName">Name of the property that triggered RaisePropertyChanged.</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Call on the PropertyChangedEventHandler passing the sender (this), and provide the new eventargs that include
            // the name of the changed property.
            System.ComponentModel.PropertyChangedEventHandler eventHandler = PropertyChanged;
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the check and the call cannot cause a null call. With no subscribers,
            // nothing is raised.
            if (eventHandler != null)
            {
                eventHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
