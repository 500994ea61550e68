/*
 * Screen-change request for a single-line text input dialog. The caller supplies the action run
 * with the entered text on OK and the predicate that decides whether OK is allowed for a given
 * text. Header, description, caption and initial text are optional init-only values that the view
 * model reads from the message after it is shown.
 */
using System;

using Mvvm.Core;
using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class InputTextDialogMessage : ScreenChangeMessage<InputTextDialogViewModel>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="InputTextDialogMessage" /> class.
        /// </summary>
        public InputTextDialogMessage(Action<string> selectOkFunc, Func<string, bool> canSelectOk) : base(ViewContext.None)
        {
            SelectOkFunc = selectOkFunc;
            CanSelectOk = canSelectOk;
            // Marks the request as a dialog instead of a full screen change.
            Type = ScreenRequestType.Dialog;
        }

        #region Public Properties

        public string Description { get; init; }

        public string Header { get; init; }
        #endregion

        public Action<string> SelectOkFunc { get; }

        /// <summary>
        /// Called with the current text each time OK availability is checked.
        /// </summary>
        public Func<string, bool> CanSelectOk { get; }

        public string InitialText { get; init; }

        public string TextCaption { get; init; }

        protected override void OnShow(IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);

            // After base.OnShow, the view model receives this message so it can fill in the
            // initial text and labels.
            ViewModel.OnLoad(this);
        }
    }
}
