/*
 * Opens the captured-data screen in the CleanOnMain context, carrying the storage locations and
 * one file name to leave out of the list; once shown, it passes itself to the view model's OnLoad.
 */
using Geode.Core.Model;
using Geode.Core.Model.Input;
using Mvvm.Core;
using GalaSoft.MvvmLight;

namespace Geode.Core.ViewModel
{
    public class CapturedInputDataMessage : ScreenChangeMessage<CapturedInputDataViewModel>
    {
        public readonly string ExcludeFileName;
        public readonly ILocations Locations;


        public CapturedInputDataMessage(ILocations locations, string excludeFileName) :
            base(ViewContext.CleanOnMain)
        {
            Locations = locations;
            ExcludeFileName = excludeFileName;
        }

        public FilesToUseForList FilesToUseForList { get; set; }

        protected override void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel.OnLoad(this);
        }
    }
}
