/*
 * Holds one translation row: a key and two language values, each a CommunityToolkit observable
 * property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObdaNo.Application.Contracts.Dtos.Others
{
    /// <summary>
    /// 多语言项
    /// </summary>
    public partial class LangItem : ObservableObject
    {
        [ObservableProperty]
        private string lanKey;

        [ObservableProperty]
        private string lanValue1;
        [ObservableProperty]
        private string lanValue2;
    }
}
