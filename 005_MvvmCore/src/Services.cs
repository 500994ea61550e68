using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;

namespace Mvvm.Core
{
    /// <summary>
    /// Selects whether a request is shown as a full screen or as a modal dialog.
    /// </summary>
    public enum ScreenRequestType
    {
        Screen = 0,
        Dialog = 1
    }

    /// <summary>
    /// Auto lets the host pick the transition; None disables it.
    /// </summary>
    public enum AnimationType
    {
        Auto,
        None,
        SlideIn,
        SlideUp,
        FadeIn
    }

   /// <summary>
   /// Contravariant in the message type, so a screen that accepts a base message can load a more
   /// derived one.
   /// </summary>
   public interface IScreenViewModel<in T> : IScreenViewModel
        where T : ScreenChangeMessage
    {
        void OnLoad(T message);
    }

    public interface ICommandManager
    {
        void InvalidateRequerySuggested();
    }

    /// <summary>
    /// Logging contract; the Formatted variants take composite format strings with their arguments.
    /// </summary>
    public interface ILog
    {
        bool IsDebugEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }

        void Debug(object message);
        void Debug(object message, Exception exception);

        void DebugFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);

        void DebugFormatted(string messageFormat, params object[] messageParameters);
        void Error(object message);
        void Error(object message, Exception exception);

        void ErrorFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);

        void ErrorFormatted(string messageFormat, params object[] messageParameters);
        void Fatal(object message);
        void Fatal(object message, Exception exception);

        void FatalFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);

        void FatalFormatted(string messageFormat, params object[] messageParameters);
        void Info(object message);
        void Info(object message, Exception exception);

        void InfoFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);

        void InfoFormatted(string messageFormat, params object[] messageParameters);
        void Warn(object message);
        void Warn(object message, Exception exception);

        void WarnFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);

        void WarnFormatted(string messageFormat, params object[] messageParameters);
    }

    public interface ITitledScreenViewModel : IScreenViewModel, INotifyPropertyChanged
    {
        string Title { get; }
    }

    /// <summary>
    /// A view that exposes the data context it is bound to.
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// Settable so a host can attach the view model after creating the view.
        /// </summary>
        object DataContext { get; set; }
    }

    /// <summary>
    /// Signature for view hosts providing navigation resources.
    /// </summary>
    public interface IViewNavigation
    {
        /// <summary>
        /// Request a view to be pushed on the navigation stack
        /// </summary>
        /// <param name="request"></param>
        void ShowView(ScreenRequest request);

        /// <summary>
        /// Request the view host to pop the view off the top of the stack
        /// </summary>
        /// <param name="request"></param>
        void HideView(ScreenRequest request);

        /// <summary>
        /// Command the host exposes for going back one screen.
        /// </summary>
        ICommand NavigateBackCommand { get; }

        /// <summary>
        /// Event that will be raised when the host changes the screen.
        /// </summary>
        event EventHandler ScreenChanged;

        /// <summary>
        /// Gets the name of the current screen viewKey
        /// </summary>
        ScreenChangeMessage CurrentScreen { get; }

        /// <summary>
        /// Get the stack of view keys representing the navigation history
        /// </summary>
        IReadOnlyList<ScreenChangeMessage> Stack { get; }
    }

    /// <summary>
    /// Interface that controls that are bound to a view model and would like to
    /// provide a reference to the current view model on the view.
    /// 
    /// If you are doing this outside of the user control in the data template for
    /// the view mode, then you don't need to do what it says here.  But if you 
    /// are doing this within a user control in you need to declare a dependency property
    /// WITH THE IDENTICAL NAME TO THE METHOD BELOW TO GET THIS WORKING.
    /// </summary>
    public interface IViewNavigationControl
    {
        /// <summary>
        /// Called with the host when the control's view is hidden; OnShow passes isReshow true when
        /// an existing view comes back.
        /// </summary>
        void OnHidden(IViewNavigation viewHost);

        void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow);

        /// <summary>
        /// Present a wrapped view model to the control.
        /// </summary>
        ViewModelBase ViewModel { get; set; }

        /// <summary>
        /// Get/Set an implementation of IView for caller to retrieve the native control
        /// </summary>
        IView View { get; set; }
    }
}
