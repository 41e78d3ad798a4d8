/*
 * Base for bindable objects: SetProperty stores a new value and raises PropertyChanged with the
 * calling property's name, filled in by CallerMemberName, only when the value differs.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GALRALIX.Helper
{
    public class CNotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var eve = this.PropertyChanged;
            if (eve != null)
            {
                eve(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool SetProperty<T>(ref T target, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals also handles null on either side. When nothing changed, the method
            // returns false and raises no event.
            if (object.Equals(target, value))
            {
                return false;
            }

            target = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }
}
