/*
 * Dialog window that collects an IP address string: the connect button sets the dialog result to
 * true, copies the text box contents into the public ip field, and closes the window.
 */
using System;
using System.Windows;
using LiveCharts;
using LiveCharts.Configurations;

namespace WPF_MA10
{
    /// <summary>
    /// Plain data pair of an elapsed amount and a measured value.
    /// </summary>
    public class MeasureModel
    {
        public double Elapsed { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// IP_Config.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class IP_Config : Window
    {
        public string ip = null;

        public IP_Config()
        {
            InitializeComponent();
            this.Focus();
        }

        private void IP_Connect_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            ip = IP_Input.Text;
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ip = null;
        }
    }
}
