using System;
using System.Windows;
using System.Windows.Controls;

namespace WPF_MA10
{
    /// <summary>
    /// Interaction logic for wpfSettings.xaml
    /// </summary>
    public partial class wpfSettings : Window
    {
        /// <summary>
        /// Constructor 1.  Takes the initial settings.
        /// </summary>
        public wpfSettings(Boolean axisIsEnabled, Boolean displayPositionReq, Boolean displaySystemStatusReq, Boolean displayMotorOnReq, int maxScanLimit)
        {
            InitializeComponent();
            AxisIsEnabled = axisIsEnabled;

            DisplayPositionReq = displayPositionReq;
            DisplaySystemStatusReq = displaySystemStatusReq;
            DisplayMotorOnReq = displayMotorOnReq;
            cbDisplayPR.IsChecked = DisplayPositionReq;
            cbDisplaySSR.IsChecked = DisplaySystemStatusReq;
            cbDisplayMO.IsChecked = DisplayMotorOnReq;
            // Setting this to true raises the Checked handler, which enables the scan limit combo.
            // False raises nothing, because the box starts unchecked, so the combo stays disabled
            // as declared in XAML.
            cbUnlockAxisSelect.IsChecked = axisIsEnabled;
            // The combo lists limits 1 to 8, so a limit of 3 selects index 2. A limit of 0 gives
            // index -1, which leaves nothing selected.
            cbMaxScanLimit.SelectedIndex = maxScanLimit - 1;
        }

        /// <summary>
        /// Constructor 2.
        /// </summary> 
        public wpfSettings()
        {
            // All flags stay false and no scan limit is selected.
            InitializeComponent();
        }

        // Some bools to expose internal variables
        private Boolean _AxisIsEnabled;
        private Boolean _DisplaySystemStatusReq;
        private Boolean _DisplayPositionReq;
        private Boolean _DisplayMotorOnReq;
        public Boolean DisplaySystemStatusReq
        {
            get
            {
                return _DisplaySystemStatusReq;
            }
            set
            {
                _DisplaySystemStatusReq = value;
            }
        }
        public Boolean DisplayPositionReq
        {
            get
            {
                return _DisplayPositionReq;
            }
            set
            {
                _DisplayPositionReq = value;
            }
        }
        public Boolean DisplayMotorOnReq
        {
            get
            {
                return _DisplayMotorOnReq;
            }
            set
            {
                _DisplayMotorOnReq = value;
            }
        }
        public Boolean AxisIsEnabled
        {
            get
            {
                return _AxisIsEnabled;
            }
            set
            {
                _AxisIsEnabled = value;
            }
        }
        /// <summary>
        /// Enables the settings for selecting the axis on the motion controller.
        /// </summary>
        private void cbUnlockAxisSelect_Checked(object sender, RoutedEventArgs e)
        {
            // A toggle leaves the saved setting alone. Only Accept writes the checkbox's final
            // state, so Cancel or closing the window keeps the setting the dialog opened with.
            AxisIsEnabled = true;
            cbMaxScanLimit.IsEnabled = true;
        }
        /// <summary>
        /// Disables the settings for selecting the axis on the motion controller.
        /// </summary>
        private void cbUnlockAxisSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            AxisIsEnabled = false;
            cbMaxScanLimit.IsEnabled = false;
        }

        /// <summary>
        /// Save the settings and close the window.
        /// </summary>
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog, but the rest of this
            // method still runs.
            DialogResult = true;

            // IsChecked is a nullable bool, so an indeterminate state counts as unchecked here.
            if (cbUnlockAxisSelect.IsChecked == true)
            {
                WPF_MA10.Properties.Settings.Default.DisplayAxisInTerminal = true;
            }
            else
            {
                WPF_MA10.Properties.Settings.Default.DisplayAxisInTerminal = false;
            }


        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel writes no setting, so a toggled checkbox is discarded.
            DialogResult = false;
        }
 
    }
}
