/*
 * Routes F9 presses on this screen to the active inner tab's own key bindings. OnKeyDown checks
 * which outer tab of ParentTabControl is selected, picks the matching inner tab control
 * (OpenDoorCard for index 0, FunctionCard for index 1), and, when that tab's content is a
 * UserControl, runs its F9 KeyBindings whose commands can execute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    /// <summary>
    /// 制备卡界面
    /// </summary>
    public partial class MakeSpecialCardView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public MakeSpecialCardView() => InitializeComponent();

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.F9)
            {
                // Any other outer index, including -1 when nothing is selected, leaves F9
                // unhandled here.
                int index = ParentTabControl.SelectedIndex;
                switch (index)
                {
                    case 0:
                        if (OpenDoorCard.SelectedItem is TabItem tabItem && tabItem.Content is UserControl userControl)
                        {
                            FireInputBindingsCommand(userControl, e);
                        }
                        break;

                    case 1:
                        if (FunctionCard.SelectedItem is TabItem tabItem2 && tabItem2.Content is UserControl userControl2)
                        {
                            FireInputBindingsCommand(userControl2, e);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Every matching KeyBinding on the control fires, so two F9 bindings run two commands in
        /// order.
        /// </summary>
        private static void FireInputBindingsCommand(UserControl userControl, KeyEventArgs e)
        {
            foreach (var binding in userControl.InputBindings)
            {
                if (binding is KeyBinding kbd && kbd.Key == e.Key)
                {
                    // Commands are checked and run with a null parameter, so bound commands must
                    // not depend on one.
                    if (kbd.Command.CanExecute(null))
                        kbd.Command.Execute(null);
                }
            }
        }
    }
}
