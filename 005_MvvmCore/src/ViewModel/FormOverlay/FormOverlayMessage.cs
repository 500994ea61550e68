/*
 * Asks for the form overlay to be shown as a dialog with back navigation blocked, carrying the
 * form data in and the user's result out. The static Show helpers build the message, show it and
 * return it, so the caller can read Result once the view model has set it.
 */
using System;
using System.Collections.Generic;

namespace Mvvm.Core.ViewModel.FormOverlay {
    public class FormOverlayMessage : ScreenChangeMessage<FormOverlayViewModel> {
        public FormOverlayMessage(FormOverlayData data) : base(ViewContext.CleanOnMain) {
            Data = data;
            Type = ScreenRequestType.Dialog;
            IsBackPrevented = true;
        }

        public MessageResult Result { get; set; }

        public FormOverlayData Data { get; private set; }

        protected internal override void OnShow(IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow) {
            base.OnShow(viewHost, viewModel, isReshow);
            // Runs after the base call so the view model receives this message and can later write
            // Result and hide it.
            ViewModel.OnLoad(this);
        }

        public static FormOverlayMessage Show(IFormDictionary data, string title = null) {
            var msg = new FormOverlayMessage(new FormOverlayData(data) { Title = title });
            msg.Show();
            return msg;
        }

        public static FormOverlayMessage Show(IDictionary<string, FormItem> formItems) {
            var message = new FormOverlayMessage(new FormOverlayData(formItems));
            message.Show();
            return message;
        }

        public static FormOverlayMessage Show(FormOverlayData data) {
            var message = new FormOverlayMessage(data);
            message.Show();
            return message;
        }




    }
}
