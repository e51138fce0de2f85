/*
 * Base class that gives derived types a protected helper for raising PropertyChanged with a given
 * property name.
 */
using System.ComponentModel;

namespace Sitecore.ExpressMigration.Common
{
  public abstract class PropertyChangedNotifier : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
