/*
 * A command that runs one action; it can always execute.
 */
using System.Windows.Input;

namespace FlightHelper.App.ViewModels;

public sealed class RelayCommand(Action ausfuehren) : ICommand
{
    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter) => ausfuehren();
}
