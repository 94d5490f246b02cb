/*
 * Declares an empty view model for the hint dialog that reports a finished card read; it adds
 * nothing to ViewModelBase.
 */
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.SysManagement;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace ObdaNo.Shared.ViewModels.SysManagement.AuthorizationCards
{
    public class ReadAuthCardOKHintViewModel : ViewModelBase           
    {
        public ReadAuthCardOKHintViewModel()
        {

        }
    }
}
