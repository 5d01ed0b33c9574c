// Stands in for Prism 8.1 (Prism.Mvvm.BindableBase): the project uses it only as a base class.
using System.ComponentModel;

namespace Prism.Mvvm;

public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
}
