/*
 * Lets a dialog choose between two register modes kept in the shared SetupConfig singleton. On
 * load, the stored value preselects the matching flag. On confirm, the chosen flag is written back
 * and saved, and the window closes with a true dialog result. If neither flag is set, an error is
 * shown and the dialog stays open.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Furion.Localization;
using Infrastructure.Shared.Configs;
using System;
using System.Threading.Tasks;
using System.Windows;
using static WinWpf.Shared.ViewModels.Base.ViewModelBaseExtend;

namespace ObdaNo.Shared.ViewModels.Common
{
    public partial class SetupRegisterModeViewModel : Base.ViewModelBase
    {
        public SetupRegisterModeViewModel()
        {
        }

        /// <summary>
        /// These flags act as radio-button state. OkAsync checks OldRegisterMode first, so it wins
        /// if both are true.
        /// </summary>
        [ObservableProperty] private bool oldRegisterMode;
        [ObservableProperty] private bool newRegisterMode;

        public override Task Loaded(object sender, RoutedEventArgs e)
        {
            // A null stored mode leaves both flags false, so OK fails until the user picks one.
            if(SetupConfig.Instance.NewReaderRegisterMode is not null)
            {
                switch(SetupConfig.Instance.NewReaderRegisterMode.Value)
                {
                    case NewReaderRegisterMode.OldRegisterMode:
                        OldRegisterMode = true;
                        break;
                    case NewReaderRegisterMode.NewRegisterMode:
                        NewRegisterMode = true;
                        break;
                    default:
                        break;
                }
            }
            return base.Loaded(sender, e);
        }

        [RelayCommand]
        private async Task OkAsync()
        {
            if (OldRegisterMode)
            {
                SetupConfig.Instance.NewReaderRegisterMode = NewReaderRegisterMode.OldRegisterMode;
                SetupConfig.Instance.Save();
            }
            else if (NewRegisterMode)
            {
                SetupConfig.Instance.NewReaderRegisterMode = NewReaderRegisterMode.NewRegisterMode;
                SetupConfig.Instance.Save();
            }
            else
            {
                // Returning here skips setting DialogResult, so the window stays open for another
                // choice.
                await this.ShowError(L.Text["请选择发卡器注册模式"], "Error");
                return;
            }
            ((Window)View).DialogResult = true;
        }
    }
}
