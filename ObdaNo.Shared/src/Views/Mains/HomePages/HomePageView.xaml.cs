/*
 * Home page code-behind that, when an ImageX loads with ShowContextMenu set, moves the view's own
 * context-menu items into the image's menu under a separator.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.Controls;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.HomePages;

public partial class HomePageView : UserControlViewBase
{
    public HomePageView()
    {
        InitializeComponent();
    }

    private void ImageX_OnLoaded(object sender, RoutedEventArgs e)
    {
        var imageX = (ImageX)sender;
        if (imageX.ShowContextMenu is false)
        {
            return;
        }
        // 添加横线
        if (ContextMenu != null && imageX.ContextMenu != null)
        {
            // Items are moved, not copied: index 0 is taken each pass because removal shifts the
            // rest down. With 3 view items and 2 image items, the image ends with 6 entries and
            // the view's menu empties, so a later load returns at the zero check without another
            // separator.
            var itemsCount = ContextMenu!.Items.Count;
            if (itemsCount == 0)
            {
                return;
            }
            imageX.ContextMenu.Items.Add(new Separator());
            for (var i = 0; i < itemsCount; i++)
            {
                var menuItem = ContextMenu.Items[0];
                ContextMenu.Items.Remove(menuItem);
                imageX.ContextMenu.Items.Add(menuItem);
            }
        }
    }
}
