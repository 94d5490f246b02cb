/*
 * Code-behind derived from ViewBase whose constructor loads its XAML-defined content.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.ExpressCheckIns;

public partial class ConsumeOrderTimesView : ViewBase
{
    public ConsumeOrderTimesView()
    {
        InitializeComponent();
    }
}
