/*
 * Caches a RelayCommand for the action in the caller's storage field, creating it only on first
 * request.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Mvvm.Core
{
    public static class ViewModelBaseExtensions
    {
        public static ICommand LazyCommand(this ViewModelBase viewModel, Action action, ref ICommand storage)
        {
            return storage ?? (storage = new RelayCommand(action, false));
        }
    }
}
