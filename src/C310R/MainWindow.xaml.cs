/*
 * Builds a menu with one button per module, showing its icon and name, and shows the chosen module
 * in a content grid. Each button keeps its module instance, and the shared click handler activates
 * that module and swaps it into the grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace C310R
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The modules share no interface, so their public calls are made through dynamic.
            foreach (dynamic module in new object[] { new C310RDX.Module_C310RDX(), new DHC3.Module_DHC3() })
            {
                var stk_entry = new StackPanel { Orientation = Orientation.Horizontal };
                stk_entry.Children.Add(new Image { Source = module.GetImage(), Width = 32, Height = 32 });
                stk_entry.Children.Add(new TextBlock { Text = module.GetName(), Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });

                // Tag holds the module instance so the shared click handler knows which module was
                // pressed.
                var btn_module = new Button { Content = stk_entry, Tag = module, Margin = new Thickness(0, 0, 0, 5) };
                btn_module.Click += btn_module_Click;
                stk_modules.Children.Add(btn_module);
            }
        }

        private void btn_module_Click(object sender, RoutedEventArgs e)
        {
            dynamic module = ((Button)sender).Tag;
            module.ActivateModule();

            // Clearing first leaves only the chosen module shown. Add takes the module object
            // itself, so it must be a UI element at run time.
            grd_module.Children.Clear();
            grd_module.Children.Add(module);
        }
    }
}
