/*
 * Turns a view model's PropertyChanged event into an Rx observable. Each subscription attaches its
 * own handler and removes it when the subscription is disposed. Every change arrives as an
 * EventPattern carrying the sender and the arguments.
 */
namespace Geode.Droid.ViewModels;

using GalaSoft.MvvmLight;
using System;
using System.ComponentModel;
using System.Reactive.Linq;

public static class ViewModelExtensions
{
    public static IObservable<System.Reactive.EventPattern<PropertyChangedEventArgs>> WhenPropertyChanged(
        this ViewModelBase notifyPropertyChanged)
    {
        // The first lambda adapts Rx's handler delegate to the PropertyChangedEventHandler type
        // that the event requires.
        return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
            handler => new PropertyChangedEventHandler(handler),
            ev => notifyPropertyChanged.PropertyChanged += ev,
            ev => notifyPropertyChanged.PropertyChanged -= ev);
    }
}
