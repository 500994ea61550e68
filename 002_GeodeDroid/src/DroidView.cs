/*
 * Pairs a screen request with its Android screen, which is held weakly so this wrapper does not
 * keep the screen alive. The data context is the request's view model.
 */
using Mvvm.Core;
using System;

namespace Geode.Droid
{
    public class DroidView : IView
    {
        public DroidView(ScreenRequest request, IDroidViewControl screen)
        {
            Request = request;
            Screen = new WeakReference<IDroidViewControl>(screen);
        }
        public object DataContext { get => Request.ViewModel; set => Request.ViewModel = (GalaSoft.MvvmLight.ViewModelBase)value; }

        public ScreenRequest Request { get; }

        public WeakReference<IDroidViewControl> Screen { get; }
    }
}
