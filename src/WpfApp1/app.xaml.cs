using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfApp1
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Handler for a Border inside a ComboBoxItem template, so clicking the item's border
        /// selects the item.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Get the instance of ComboBoxItem
            if (sender is Border b && b.TemplatedParent is ComboBoxItem comboBox)
            {
                // Does nothing when the Border is not templated by a ComboBoxItem.
                comboBox.IsSelected = true;
            }
        }
    }
}
