/*
 * Base of every view model: raises PropertyChanged for a named property, and Set stores a new
 * value only when it differs, telling the caller whether it changed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FlightHelper.App.ViewModels;

public abstract class ObservableObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>Meldet, dass sich die genannte Eigenschaft geändert hat.</summary>
    protected void Raise(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    /// <summary>Setzt das Feld und meldet die Änderung; false, wenn der Wert schon so war.</summary>
    protected bool Set<T>(ref T feld, T wert, [CallerMemberName] string? name = null)
    {
        if (EqualityComparer<T>.Default.Equals(feld, wert)) return false;
        feld = wert;
        Raise(name!);
        return true;
    }
}
