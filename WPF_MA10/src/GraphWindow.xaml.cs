using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Geared;
using LiveCharts.Wpf;
using Microsoft.Win32;

//clock polling by default should be the same rate as the encoder's polling rate (see initializeGraphTimer())

namespace WPF_MA10
{
    public partial class GraphWindow : Window
    {
        private DispatcherTimer updateGraph;
        /// <summary>
        /// Sets both the timer period and the animation duration, so each animation finishes before
        /// the next point arrives (20 points per second).
        /// </summary>
        private const int live_graph_polling = 50; //] polling (create another variable for live tracing from the controller, something slow so the other waveforms don't paste on top of one another)
        private const int keepRecords = 500;  //max number of points to track in history

        private Stopwatch stopwatch;
        private int graph_x_value = 0;

        /// <summary>
        /// Sampled on every live tick. Setting them more often than every 50 ms only keeps the
        /// latest value.
        /// </summary>
        public double PositionTheoretical;
        public double PositionEncoder;

        /// <summary>
        /// These start empty: openTrace fills them, and the trace download assigns them before
        /// iniTraceDisplay.
        /// </summary>
        public List<double> TraceTheoretical = new List<double>();
        public List<double> TraceEncoder = new List<double>();
        public List<double> TraceDAC = new List<double>();

        //for multiple traces
        public List<double> TraceTheoretical2 = new List<double>();
        public List<double> TraceEncoder2 = new List<double>();
        public List<double> TraceDAC2 = new List<double>();

        public bool TraceGraphFlag = false;   //tell which graph version is used:  live graph or trace graph

        /// <summary>
        /// Fixed seven decimals, e.g. 0.5 shows as "0.5000000".
        /// </summary>
        private Func<double, string> sevenDecimalFormat = y => string.Format("{0:0.0000000}", y);

        /// <summary>
        /// With tracing true the window shows recorded traces and no timer is created. With false
        /// it plots live positions from a 50 ms timer.
        /// </summary>
        public GraphWindow(bool tracing)
        {
            TraceGraphFlag = tracing;
            InitializeComponent();
            iniGraph();
            if (tracing)
            {
                // X values are sample indices here, so labels would only show counts.
                xaxis.ShowLabels = false;
                iniTracesSettings();
            }
            else  // Live Tracing
            {
                // Only the live mode creates updateGraph. The pause button that uses it is hidden
                // in trace mode.
                initializeGraphTimer();

                //make DAC and extra traces and buttons invisible
                DAC_Series.IsEnabled = false; DAC_Series.Visibility = Visibility.Collapsed;
                theoretical_series_trace2.IsEnabled = false; theoretical_series_trace2.Visibility = Visibility.Collapsed;
                encoder_series_trace2.IsEnabled = false; encoder_series_trace2.Visibility = Visibility.Collapsed;
                DAC_Series_trace2.IsEnabled = false; DAC_Series_trace2.Visibility = Visibility.Collapsed;
                dac.IsEnabled = false; dac.Visibility = Visibility.Collapsed;
                theoretical2.Visibility = Visibility.Collapsed; theoretical2.IsEnabled = false;
                encoder2.Visibility = Visibility.Collapsed; encoder2.IsEnabled = false;
                dac2.Visibility = Visibility.Collapsed; dac2.IsEnabled = false;
                xaxis.ShowLabels = true;
                lblOpenMode.Visibility = Visibility.Collapsed; OverlayBox.Visibility = Visibility.Collapsed;
                lblTraceHeader.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                rst.IsEnabled = false; rst.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The XAML series bind to these properties by name, so renaming one means changing the
        /// matching Values binding.
        /// </summary>
        public GearedValues<MeasureModel> GValues { get; set; }
        public GearedValues<MeasureModel> GValues2 { get; set; }
        public GearedValues<MeasureModel> GValues3 { get; set; }
        public GearedValues<MeasureModel> GValues4 { get; set; }
        public GearedValues<MeasureModel> GValues5 { get; set; }
        public GearedValues<MeasureModel> GValues6 { get; set; }
        public GearedValues<MeasureModel> GValues7 { get; set; }
        public GearedValues<MeasureModel> GValues8 { get; set; }

        private void iniGraph()
        {
            //configuring the graph
            // This registers the mapper globally for MeasureModel: Elapsed is plotted on x and
            // Value on y, for every chart in the process.
            Charting.For<MeasureModel>(Mappers.Xy<MeasureModel>()
                .X(x => x.Elapsed)
                .Y(x => x.Value));

            //create point list to graph
            GValues     = new GearedValues<MeasureModel>();
            GValues2    = new GearedValues<MeasureModel>();
            GValues3    = new GearedValues<MeasureModel>();
            GValues4    = new GearedValues<MeasureModel>();
            GValues5    = new GearedValues<MeasureModel>();
            GValues6    = new GearedValues<MeasureModel>();

            //setting geared values properties, improving perfomance
            GValues.WithQuality(Quality.Highest);    //800X600 window = 600 points to store 600 distinct lines to view, anything more would be wasteful
            GValues2.WithQuality(Quality.Highest);
            GValues3.WithQuality(Quality.Highest);
            GValues4.WithQuality(Quality.Highest);
            GValues5.WithQuality(Quality.Highest);
            GValues6.WithQuality(Quality.Highest);

            //animation
            chart.AnimationsSpeed = TimeSpan.FromMilliseconds(live_graph_polling);

            graph_x_value = 0;                      //for manual time counter, when all points are cleared, reset counter

            //add the collection list to the graph
            this.DataContext = this;
            // One separator per x unit.
            xaxis.Separator.Step = 1;

            // GValues7 and 8 are the data points for live tracing -- they will not append to the end of the graph and cannot be saved
            GValues7 = new GearedValues<MeasureModel>(); 
            GValues8 = new GearedValues<MeasureModel>();
            GValues7.WithQuality(Quality.Highest);
            GValues8.WithQuality(Quality.Highest);
        }

        /// <summary>
        /// The stopwatch supplies real seconds for the live x axis, independent of tick jitter.
        /// </summary>
        private void initializeGraphTimer()     // this is used for the live graph
        {
            //init some measurements
            stopwatch = new Stopwatch();
            stopwatch.Start();

            //init the polling rate 
            updateGraph = new DispatcherTimer();
            updateGraph.Interval = TimeSpan.FromMilliseconds(live_graph_polling);
            updateGraph.Tick += updateGraphTick;
            updateGraph.Start();
        }

        //the clock that regulates graph
        private void updateGraphTick(object sender, EventArgs e)
        {
            //now init all gearedvalues to timeeplapsed
            var elapsed = stopwatch.Elapsed.TotalSeconds;

            yaxis.LabelFormatter = sevenDecimalFormat;

            double yaxismin1 = 0;
            double yaxismax1 = 0;
            double xaxismax1 = 0;
            double xaxismin1 = 0;

            // This is a rolling window of keepRecords points. Once the count reaches 500, the
            // oldest point goes first, so the count drops to 499 and the add below always runs. At
            // 50 ms per tick, 500 points span about 25 seconds.
            if (GValues7.Count > keepRecords - 1)
                GValues7.Remove(GValues7.First());

            if (GValues7.Count < keepRecords)
            {

                GValues7.Add(new MeasureModel
                {
                    Elapsed = elapsed,
                    Value = PositionTheoretical
                });

                //autoscale the amplitude
                yaxismin1 = GValues7.Min(m => m.Value);
                yaxismax1 = GValues7.Max(m => m.Value);
                xaxismax1 = GValues7.Max(m => m.Elapsed);      //<------ use these to make the graph look continuous
                xaxismin1 = GValues7.Min(m => m.Elapsed);
            }

            double yaxismin2 = 0;
            double yaxismax2 = 0;
            double xaxismax2 = 0;
            double xaxismin2 = 0;

            if (GValues8.Count > keepRecords - 1)
                GValues8.Remove(GValues8.First());

            if (GValues8.Count < keepRecords)
            {

                GValues8.Add(new MeasureModel
                {
                    Elapsed = elapsed,
                    Value = PositionEncoder
                });

                //autoscale the amplitude
                yaxismin2 = GValues8.Min(m => m.Value);
                yaxismax2 = GValues8.Max(m => m.Value);
                xaxismax2 = GValues8.Max(m => m.Elapsed);      //<------ use these to make the graph look continuous
                xaxismin2 = GValues8.Min(m => m.Elapsed);
            }

            //look at both min and mix values of stored theoretical and encoder values, no need to loop both lists since it will always be the same bounds
            if (yaxismin1 < yaxismin2)
            {
                yaxis.MinValue = yaxismin1;
                xaxis.MinValue = xaxismin1;
            }
            else
            {
                yaxis.MinValue = yaxismin2;
                xaxis.MinValue = xaxismin2;
            }

            if (yaxismax1 > yaxismax2)
            {
                // Worked numbers: a y max of 2.0 becomes 2.1. An x max of 20 s becomes 21 s, and
                // because the padding scales with elapsed time, at 200 s the right margin is 10 s.
                yaxis.MaxValue = yaxismax1 * 1.05;   //relax view by 5%
                xaxis.MaxValue = xaxismax1 * 1.05;   //relax view by 5%
            }
            else
            {
                yaxis.MaxValue = yaxismax2 * 1.05;   //relax view by 5%
                xaxis.MaxValue = xaxismax2 * 1.05;   //relax view by 5%
            }
        }

        public void iniTraceDisplay()
        {
            // Each sample's index is its x value. TraceEncoder and TraceDAC must be at least as
            // long as TraceTheoretical, or indexing throws.
            for (int i = 0; i < TraceTheoretical.Count; i++)
            {
                GValues.Add(new MeasureModel
                {
                    Elapsed = i,   //use manual tick counter
                    Value = TraceTheoretical[i]
                });

                GValues2.Add(new MeasureModel
                {
                    Elapsed = i,   //use manual tick counter
                    Value = TraceEncoder[i]
                });

                GValues3.Add(new MeasureModel
                {
                    Elapsed = i,   //use manual tick counter
                    Value = TraceDAC[i]
                });
            }

            //load the points into the traceseries

            xaxis.MaxRange = TraceTheoretical.Count;

            // Max and Min throw on an empty list, so all three traces must hold at least one
            // value. Example: values from -0.02 to 0.1 give a diff of 0.12.
            double diff = Math.Max(Math.Max(TraceTheoretical.Max(), TraceEncoder.Max()), Math.Max(TraceDAC.Max(), TraceDAC.Max())) -
                          Math.Min(Math.Min(TraceTheoretical.Min(), TraceEncoder.Min()), Math.Min(TraceDAC.Min(), TraceDAC.Min()));
            yaxis.MaxRange = diff;
        }

        public void iniTraceDisplay2()
        {
            for (int i = 0; i < TraceTheoretical2.Count; i++)
            {
                GValues4.Add(new MeasureModel
                {
                    Elapsed = i,   //use manual tick counter
                    Value = TraceTheoretical2[i]
                });

                GValues5.Add(new MeasureModel
                {
                    Elapsed = i,   //use manual tick counter
                    Value = TraceEncoder2[i]
                });

                GValues6.Add(new MeasureModel
                {
                    Elapsed = i,   //use manual tick counter
                    Value = TraceDAC2[i]
                });
            }

            //Adding new lists and update

            theoretical_series_trace2.Visibility = Visibility.Visible;
            encoder_series_trace2.Visibility = Visibility.Visible;
            DAC_Series_trace2.Visibility = Visibility.Visible;
            // The second-trace buttons appear only once an overlay has loaded.
            theoretical2.Visibility = Visibility.Visible; theoretical2.IsEnabled = true;
            encoder2.Visibility = Visibility.Visible; encoder2.IsEnabled = true;
            dac2.Visibility = Visibility.Visible; dac2.IsEnabled = true;

            //load the points into the traceseries
            if (TraceTheoretical2.Count > xaxis.MaxRange)  //load the biggest possible range (405 vs 504 -> always store 504)
                xaxis.MaxRange = TraceTheoretical2.Count;

            //load the points into the traceseries
            double diff = Math.Max(Math.Max(TraceTheoretical2.Max(), TraceEncoder2.Max()), Math.Max(TraceDAC2.Max(), TraceDAC2.Max())) -
                          Math.Min(Math.Min(TraceTheoretical2.Min(), TraceEncoder2.Min()), Math.Min(TraceDAC2.Min(), TraceDAC2.Min()));

            if (diff > yaxis.MaxRange) //load the biggest possible range (.1 vs .01 -> always store .1)
                yaxis.MaxRange = diff;
        }

        //toggle the traces in and out of view
        private void Calculated_Click(object sender, RoutedEventArgs e)
        {
            // Both the recorded and the live theoretical series toggle together. The button colour
            // ends up following the live series, which is checked last.
            if (theoretical_series.Visibility == Visibility.Visible)
            {
                calculated.Background = new SolidColorBrush(Colors.Gray);
                theoretical_series.Visibility = Visibility.Collapsed;
            }
            else
            {
                calculated.Background = new SolidColorBrush(Colors.White);
                theoretical_series.Visibility = Visibility.Visible;
            }

            if (theoretical_series_live.Visibility == Visibility.Visible)
            {
                calculated.Background = new SolidColorBrush(Colors.Gray);
                theoretical_series_live.Visibility = Visibility.Collapsed;
            }
            else
            {
                calculated.Background = new SolidColorBrush(Colors.White);
                theoretical_series_live.Visibility = Visibility.Visible;
            }
        }
        private void Encoder_Click(object sender, RoutedEventArgs e)
        {
            // Same pairing as the theoretical toggle: recorded and live encoder series switch
            // together.
            if (encoder_series.Visibility == Visibility.Visible)
            {
                encoder.Background = new SolidColorBrush(Colors.Gray);
                encoder_series.Visibility = Visibility.Collapsed;
            }
            else
            {
                encoder.Background = new SolidColorBrush(Colors.MediumSpringGreen);
                encoder_series.Visibility = Visibility.Visible;
            }

            if (encoder_series_live.Visibility == Visibility.Visible)
            {
                encoder.Background = new SolidColorBrush(Colors.Gray);
                encoder_series_live.Visibility = Visibility.Collapsed;
            }
            else
            {
                encoder.Background = new SolidColorBrush(Colors.MediumSpringGreen);
                encoder_series_live.Visibility = Visibility.Visible;
            }
        }
        private void DAC_Click(object sender, RoutedEventArgs e)
        {
            if (DAC_Series.Visibility == Visibility.Visible)
            {
                dac.Background = new SolidColorBrush(Colors.Gray);
                DAC_Series.Visibility = Visibility.Collapsed;
            }
            else
            {
                dac.Background = new SolidColorBrush(Colors.DarkBlue);
                DAC_Series.Visibility = Visibility.Visible;
            }
        }
        private void theoretical2_Click(object sender, RoutedEventArgs e)
        {
            if (theoretical_series_trace2.Visibility == Visibility.Visible)
            {
                theoretical2.Background = new SolidColorBrush(Colors.Gray);
                theoretical_series_trace2.Visibility = Visibility.Collapsed;
            }
            else
            {
                theoretical2.Background = new SolidColorBrush(Colors.NavajoWhite);
                theoretical_series_trace2.Visibility = Visibility.Visible;
            }
        }
        private void encoder2_Click(object sender, RoutedEventArgs e)
        {
            if (encoder_series_trace2.Visibility == Visibility.Visible)
            {
                encoder2.Background = new SolidColorBrush(Colors.Gray);
                encoder_series_trace2.Visibility = Visibility.Collapsed;
            }
            else
            {
                encoder2.Background = new SolidColorBrush(Colors.LightGreen);
                encoder_series_trace2.Visibility = Visibility.Visible;
            }
        }
        private void dac2_Click(object sender, RoutedEventArgs e)
        {
            if (DAC_Series_trace2.Visibility == Visibility.Visible)
            {
                dac2.Background = new SolidColorBrush(Colors.Gray);
                DAC_Series_trace2.Visibility = Visibility.Collapsed;
            }
            else
            {
                dac2.Background = new SolidColorBrush(Colors.DodgerBlue);
                DAC_Series_trace2.Visibility = Visibility.Visible;
            }
        }

        //toggle the pause button
        private void PauseGraph_Click(object sender, RoutedEventArgs e)
        {
            // Reachable only in live mode; updateGraph is null in trace mode.
            if (updateGraph.IsEnabled)
            {
                updateGraph.Stop();
                pause.Content = "Resume";
                pause.Background = new SolidColorBrush(Colors.Green);
            }
            else
            {
                updateGraph.Start();
                pause.Content = "Pause";
                pause.Background = new SolidColorBrush(Colors.Red);
            }
        }

        //clear all values from graph
        private void ClearGraph_Click(object sender, RoutedEventArgs e)
        {
            //clear them out
            if (GValues != null)
                GValues.Clear();

            if (GValues2 != null)
                GValues2.Clear();

            if (GValues3 != null)
                GValues3.Clear();

            if (GValues4 != null)
                GValues4.Clear();

            if (GValues5 != null)
                GValues5.Clear();

            if (GValues6 != null)
                GValues6.Clear();

            if (GValues7 != null)
                GValues7.Clear();

            if (GValues8 != null)
                GValues8.Clear();
        }
        private void reset_Click(object sender, RoutedEventArgs e)
        {
            // NaN hands the axis limits back to chart auto-scaling, undoing any zoom or pan.
            chart.AxisX[0].MinValue= double.NaN;
            chart.AxisX[0].MaxValue= double.NaN;
            chart.AxisY[0].MinValue= double.NaN;
            chart.AxisY[0].MaxValue= double.NaN;
        }


        //initializations for trace graph
        private void iniTracesSettings()
        {
            // This header is replaced by the stored header when a file is opened.
            lblTraceHeader.Content = "   Trace " + DateTime.Now.ToString();
            //labeling for the x axis for traces doesnt add enough value

            xaxis.ShowLabels = false;
            // Zooming is allowed on both axes for recorded traces. Limits come from the MaxRange
            // values set when traces load.
            chart.Zoom = ZoomingOptions.Xy;
            // Trace data is static, so animations are switched off.
            chart.DisableAnimations = true;
            theoretical_series.PointGeometry = DefaultGeometries.Circle;
            encoder_series.PointGeometry = DefaultGeometries.Circle;
            DAC_Series.PointGeometry = DefaultGeometries.Square;

            theoretical_series_trace2.PointGeometry = DefaultGeometries.Circle;
            encoder_series_trace2.PointGeometry = DefaultGeometries.Circle;
            DAC_Series_trace2.PointGeometry = DefaultGeometries.Square;

            theoretical_series.PointGeometrySize = 5;      //geometry size option
            encoder_series.PointGeometrySize = 5;      //geometry size option
            DAC_Series.PointGeometrySize = 5;      //geometry size option

            theoretical_series_trace2.PointGeometrySize = 5;      //geometry size option
            encoder_series_trace2.PointGeometrySize = 5;      //geometry size option
            DAC_Series_trace2.PointGeometrySize = 5;      //geometry size option

            pause.IsEnabled = false;
            pause.Visibility = Visibility.Collapsed;
            // Defaults to "New Trace" so the first open replaces rather than overlays.
            OverlayBox.SelectedIndex = 0;
            DAC_Series.IsEnabled = true;
            DAC_Series.Visibility = Visibility.Visible;
            theoretical2.Visibility = Visibility.Collapsed; theoretical2.IsEnabled = false;   //update this when loading 2 graphs in
            encoder2.Visibility = Visibility.Collapsed; encoder2.IsEnabled = false;
            dac2.Visibility = Visibility.Collapsed; dac2.IsEnabled = false;
        }

        //open + save options for the trace graph

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // Passes the selected mode; -1 when nothing is selected. A file that is not a trace
            // (no '|' on one of its first three lines, a value that is not a number, or fewer
            // than four lines) is reported instead of ending the program.
            try
            {
                openTrace(OverlayBox.SelectedIndex);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException || ex is IndexOutOfRangeException)
            {
                System.Windows.MessageBox.Show("Not a trace file: " + ex.Message, "Open Trace File");
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            saveTrace();
        }
        private void saveTrace()
        {
            string filename = null;
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.DefaultExt = ".text";
            saveDialog.Filter = "Text documents (.txt)|*.txt";
            saveDialog.FileName = "My Trace";
            // Both dialogs start in a Traces folder beside the executable.
            saveDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Traces\";
            if (saveDialog.ShowDialog() == true)
                filename = saveDialog.FileName;

            // The filename stays null when the dialog is cancelled, and nothing is written.
            if (filename != null)
            {
                // Before any trace is loaded the lists are empty and only the labels are written.
                if (TraceTheoretical != null)
                    using (StreamWriter writetext = new StreamWriter(filename))
                    {
                        // File layout: three lines of the form "Label|v1|v2|...", then the header
                        // text as a fourth line. openTrace relies on this order and skips
                        // everything before the first '|'.
                        writetext.Write("Theoretical Values");
                        for (int i = 0; i < TraceTheoretical.Count; i++)
                        {
                            writetext.Write("|" + TraceTheoretical[i].ToString());
                        }
                        writetext.Write("\nEncoder Values");
                        for (int i = 0; i < TraceEncoder.Count; i++)
                        {
                            writetext.Write("|" + TraceEncoder[i].ToString());
                        }
                        writetext.Write("\nDac Values");
                        for (int i = 0; i < TraceDAC.Count; i++)
                        {
                            writetext.Write("|" + TraceDAC[i].ToString());
                        }
                        // This fourth line is read back as lines[3] and becomes the window header
                        // on open.
                        writetext.Write("\n" + lblTraceHeader.Content);
                        writetext.Close();
                    }
            }
        }

        private void openTrace(int overlayBoxindex = 0)
        {
            //--- it only reads the trace files and doesn't accept files with non double values.

            // Create OpenFileDialog
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension
            dlg.Title = "Open Trace File";
            dlg.Filter = "Text files (*.txt)| *.txt|All files (*.*)|*.*";
            dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Traces\";

            Nullable<bool> result = dlg.ShowDialog();

            // Overlay mode falls back to a fresh load while no primary trace is shown yet (GValues
            // is empty). Index 0 is "New Trace" and 1 is "Overlay Trace" in OverlayBox.
            if (result == true && (overlayBoxindex == 0 || GValues.Count == 0))
            {
                //new file is opened and data is cleared
                TraceTheoretical.Clear();
                TraceEncoder.Clear();
                TraceDAC.Clear();

                // This empties all eight series, including any overlay and live points, not just
                // the primary trace.
                ClearGraph_Click(null, null);  //reinitialize all data points and geared values

                string[] lines = System.IO.File.ReadAllLines(dlg.FileName);
                // The substring keeps the first '|', so Split yields an empty first token that is
                // skipped below. A line with no '|' makes IndexOf return -1 and Substring throw,
                // which Open_Click reports. The file therefore needs at least four lines, and each
                // of the first three must hold at least one value.
                lines[0] = lines[0].Substring(lines[0].IndexOf('|'));  //chop off beginning desriptor in top trace
                lines[1] = lines[1].Substring(lines[1].IndexOf('|'));
                lines[2] = lines[2].Substring(lines[2].IndexOf('|'));
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] values = lines[i].Split('|');      //break up file buy demarcator character
                    for (int j = 0; j < values.Length; j++)
                    {
                        // This skips the empty token left by the leading '|' and a lone space.
                        if (values[j] == string.Empty || values[j] == " ")
                        {
                            continue;
                        }

                        if (i == 0) { TraceTheoretical.Add(Convert.ToDouble(values[j])); }
                        if (i == 1) { TraceEncoder.Add(Convert.ToDouble(values[j])); }
                        if (i == 2) { TraceDAC.Add(Convert.ToDouble(values[j])); }
                    }
                }

                GValues.Clear();
                GValues2.Clear();
                GValues3.Clear();

                theoretical2.Visibility = Visibility.Collapsed;   //update this when loading 2 graphs in
                encoder2.Visibility = Visibility.Collapsed;
                dac2.Visibility = Visibility.Collapsed;

                iniTraceDisplay();
                lblTraceHeader.Content = lines[3];
            }
            else if (result == true && overlayBoxindex == 1)
            {
                //NO new file opened, data is overlapped which allows 2 traces to be overlayed
                if (TraceTheoretical2 != null && TraceEncoder2 != null && TraceDAC2 != null)
                {
                    //then it needs to be cleared
                    TraceTheoretical2.Clear();
                    TraceEncoder2.Clear();
                    TraceDAC2.Clear();
                }

                string[] lines = System.IO.File.ReadAllLines(dlg.FileName);
                lines[0] = lines[0].Substring(lines[0].IndexOf('|'));  //chop off beginning desriptor in top trace
                lines[1] = lines[1].Substring(lines[1].IndexOf('|'));
                lines[2] = lines[2].Substring(lines[2].IndexOf('|'));
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] values = lines[i].Split('|');      //break up file buy demarcator character
                    for (int j = 0; j < values.Length; j++)
                    {
                        if (values[j] == string.Empty || values[j] == " ")
                        {
                            continue;
                        }

                        if (i == 0) { TraceTheoretical2.Add(Convert.ToDouble(values[j])); }
                        if (i == 1) { TraceEncoder2.Add(Convert.ToDouble(values[j])); }
                        if (i == 2) { TraceDAC2.Add(Convert.ToDouble(values[j])); }
                    }
                }

                // The previous overlay's points are dropped, so the new one is drawn alone.
                GValues4.Clear();
                GValues5.Clear();
                GValues6.Clear();

                // The widest x range and y spread seen so far are kept, so the overlay never
                // shrinks the limits set by the primary trace.
                iniTraceDisplay2();
                // The overlay's header is appended after the primary one so both sources stay
                // named.
                lblTraceHeader.Content += "        +          " + lines[3];
            }
            // Forces a full redraw after the series were refilled.
            chart.Update(true, false);
        }

        /// <summary>
        /// Only trace windows touch the trace lists, since live windows may never have them
        /// assigned. Live windows stop their timer, so a closed window stops plotting.
        /// </summary>
        private void GraphWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //clear all values from graph and store into another set of storage
            if (TraceGraphFlag)
            {
                TraceTheoretical.Clear();
                TraceEncoder.Clear();
                TraceDAC.Clear();
            }
            else
            {
                updateGraph.Stop();
            }
        }
    }
}
