/*
 * Base for bindable objects: subclasses call OnChangedProperties with a property name to raise
 * PropertyChanged, which does nothing while no handler is attached.
 */
using System.ComponentModel;


namespace TradeClient.Utils
{
    public abstract class NotifyProperty : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnChangedProperties(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
