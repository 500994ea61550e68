using System;
using System.Collections.Generic;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using GalaSoft.MvvmLight;
using Geode.Core.ViewModel;
using Geode.Core.ViewModel.Profiles;
using Geode.Droid.Fragments;
using Geode.Droid.Fragments.Dialogs;
using Geode.Droid.Fragments.Dialogs.LocationSaveFragment;
using Microsoft.Maui.ApplicationModel;
using Mvvm.Core;
using Mvvm.Core.ViewModel;
using Mvvm.Core.ViewModel.FormOverlay;

namespace Geode.Droid
{
    /// <summary>
    /// Mvvm.Core's view host on Android: each screen's view model maps to its fragment or dialog
    /// fragment. A page replaces the fragment container's content on the back stack; a dialog is
    /// shown over it; hiding a screen pops it or dismisses it.
    /// </summary>
    public class ViewNavigation : ViewHost
    {
        public ViewNavigation(IViewModelLocator locator, ILog logger)
            : base(new Factory(), new Presenter(), locator, logger)
        {
        }

        /// <summary>
        /// The fragment of each screen's view model.
        /// </summary>
        private static readonly Dictionary<Type, Type> Fragments = new Dictionary<Type, Type>
        {
            { typeof(AppSettingsViewModel), typeof(AppSettingsFragment) },
            { typeof(ConfigureReceiverViewModel), typeof(ConfigurationFragment) },
            { typeof(ConfigureTcpServerViewModel), typeof(ConfigureTcpServerFragment) },
            { typeof(CapturedInputDataViewModel), typeof(CapturedInputDataFragment) },
            { typeof(DeviceConnectionViewModel), typeof(DeviceConnectionFragment) },
            { typeof(ExportWaypointsViewModel), typeof(ExportWaypointDialogFragment) },
            { typeof(FormOverlayViewModel), typeof(FormOverlayDialogFragment) },
            { typeof(ManageProfilesViewModel), typeof(ManageProfilesFragment) },
            { typeof(NtripInfoViewModel), typeof(NtripInfoFragment) },
            { typeof(ProgressViewModel), typeof(ProgressDialogFragment) }
        };

        /// <summary>
        /// A screen's fragment, before the presenter pairs it with its request.
        /// </summary>
        private sealed class FragmentView : IView
        {
            public FragmentView(IDroidViewControl control)
            {
                Control = control;
            }

            public IDroidViewControl Control { get; }

            public object DataContext { get; set; }
        }

        private sealed class Factory : IViewFactory
        {
            public IView GetView<TOut>() where TOut : IView => GetView(typeof(TOut));

            /// <summary>
            /// The view host's notification overlay, which has no fragment, gets a view without one: on
            /// Android, user notifications are the dialogs DroidNotificationCenter shows.
            /// </summary>
            public IView GetView(Type viewType) =>
                new FragmentView(viewType == null ? null : (IDroidViewControl)Activator.CreateInstance(viewType));

            public IView GetView(ICleanup viewModel) => GetView(GetViewType(viewModel));

            public IView GetViewForViewModel<TViewModel>() where TViewModel : ICleanup =>
                GetView(Fragments.GetValueOrDefault(typeof(TViewModel)));

            public void Register<TViewModel, TView>() where TViewModel : ICleanup where TView : IView =>
                Fragments[typeof(TViewModel)] = typeof(TView);

            public Type GetViewType(ICleanup viewModel) => Fragments.GetValueOrDefault(viewModel.GetType());
        }

        private sealed class Presenter : IViewPresenter
        {
            public object Content { get; private set; }

            public object DialogContent { get; private set; }

            public object NotificationContent { get; set; }

            public IList<string> ViewAssemblies => null;

            private static FragmentManager Fragments => ((AppCompatActivity)App.CurrentActivity).SupportFragmentManager;

            /// <summary>
            /// A dialog fragment stays a dialog when its screen is a page. A page shown again once the page above it
            /// hides is already loaded and shown: hiding that page popped the back stack to it.
            /// </summary>
            public void ShowView(object nativeView, ScreenRequest request)
            {
                if (request.IsReshow)
                {
                    Content = new DroidView(request, ((FragmentView)nativeView).Control);
                    return;
                }

                var control = Load(nativeView, request);
                Content = new DroidView(request, control);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (control is DialogFragment dialog)
                    {
                        dialog.Show(Fragments, request.Message.GetType().Name);
                    }
                    else
                    {
                        Fragments.BeginTransaction()
                            .Replace(Resource.Id.fragmentContainer, (Fragment)control)
                            .AddToBackStack(null)
                            .Commit();
                    }
                });
            }

            public void ShowDialog(object nativeView, ScreenRequest request)
            {
                var control = Load(nativeView, request);
                DialogContent = new DroidView(request, control);
                MainThread.BeginInvokeOnMainThread(() =>
                    ((DialogFragment)control).Show(Fragments, request.Message.GetType().Name));
            }

            public void HideView(ScreenRequest request)
            {
                var control = ((FragmentView)request.Message.View).Control;
                Content = null;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (control is DialogFragment dialog)
                    {
                        dialog.Dismiss();
                    }
                    else
                    {
                        Fragments.PopBackStack();
                    }
                });
            }

            public void HideDialog(ScreenRequest request)
            {
                var dialog = (DialogFragment)((FragmentView)request.Message.View).Control;
                DialogContent = null;
                MainThread.BeginInvokeOnMainThread(dialog.Dismiss);
            }

            private static IDroidViewControl Load(object nativeView, ScreenRequest request)
            {
                var control = ((FragmentView)nativeView).Control;
                control.LoadViewModel(request.Message);
                return control;
            }
        }
    }
}
