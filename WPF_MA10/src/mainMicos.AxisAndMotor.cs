/*
 * Lets the user rename device-tree nodes and axis names, shows the NanoDrive motor-parameter
 * panels while requesting each parameter from the active stage, and saves and loads axis names per
 * connection in a plain-text settings file. Tree renames put an inline TextBox in the node header
 * and store the result in renamedItems. Axis renames use a modal WinForms dialog, update AxisVals
 * and cbCmdAxis, and then either call postSystem or set tab_name and call parseTabData. The
 * settings file holds blocks made of a key line (port name or IP), the axis names, and a dashed
 * spacer line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using SELNOVIA.Controller.MMC100;
using SELNOVIA.COMM;


namespace WPF_MA10
{
    public partial class mainMicos : Window
    {
        #region Axis and Motor
        /// <summary>
        /// Starts an inline rename of the selected tree node by putting a TextBox, pre-filled with
        /// the current header text, in place of the header. Nothing happens when the selection is
        /// not a TreeViewItem.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            if (tvDevices.SelectedItem is TreeViewItem selectedItem)
            {
                TextBox renameTextBox = new TextBox
                {
                    Text = selectedItem.Header.ToString()
                };

                // Set up the event to finish renaming
                renameTextBox.LostFocus += (s, args) => SaveRenamedItem(selectedItem, renameTextBox.Text);
                // Return and loss of focus both commit the edit. If both fire, SaveRenamedItem
                // runs twice with the same text and writes the same header and dictionary value
                // again.
                renameTextBox.KeyDown += (s, args) =>
                {
                    if (args.Key == Key.Return)
                    {
                        SaveRenamedItem(selectedItem, renameTextBox.Text);
                    }
                };

                // Set the TextBox as the current "editable" element for the TreeViewItem
                selectedItem.Header = renameTextBox;
                // The box is focused first and then all its text is selected, so typing replaces
                // the whole old name.
                renameTextBox.Focus();
                renameTextBox.SelectAll();
            }
        }
        // Method to rename treeView nodes
        private void SaveRenamedItem(TreeViewItem item, string newName)
        {
            // Blank or whitespace-only text is ignored. Because the header was swapped for the
            // TextBox when the rename started, the header stays the TextBox in that case.
            if (!string.IsNullOrWhiteSpace(newName))
            {
                // The string replaces the TextBox header. renamedItems is keyed by the
                // TreeViewItem object, and the branch below adds or overwrites its entry, so each
                // node has at most one entry, holding its latest name.
                item.Header = newName;

                // Update or save the new name in the dictionary
                if (renamedItems.ContainsKey(item))
                {
                    renamedItems[item] = newName;
                }
                else
                {
                    renamedItems.Add(item, newName);
                }
            }
        }
        #region Axis Combo Boxes
        /// <summary>
        /// Renames the axis selected in cbCmdAxis through a modal dialog. It does nothing unless
        /// the selected item is a string. After a non-empty name is confirmed, it updates AxisVals,
        /// reselects the entry and pushes the change through postSystem or parseTabData.
        /// </summary>
        private void cbaxis_rename(object sender, RoutedEventArgs e)
        {
            // The active stage is read before the dialog opens. Its FirmwareVersion later decides
            // how the rename is sent.
            mcMMC101 curStage = myController.ActiveStage;

            if (cbCmdAxis.SelectedItem != null)
            {
                if (cbCmdAxis.SelectedItem is string curItem)
                {
                    // The dialog is built in code as a fixed-size 300x150 form. AutoScaleMode None
                    // keeps the hard-coded pixel positions of the label, box and buttons from
                    // being rescaled.
                    System.Windows.Forms.Form popup = new System.Windows.Forms.Form();
                    popup.Text = "CHANGE AXIS NAME";
                    popup.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                    popup.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    popup.Width = 300;
                    popup.Height = 150;
                    popup.MaximizeBox = false;
                    popup.MinimizeBox = false;
                    popup.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
                    popup.BackColor = System.Drawing.Color.CornflowerBlue;

                    // Create a new Label to show the current name
                    System.Windows.Forms.Label nameLabel = new System.Windows.Forms.Label();
                    nameLabel.Text = "Current Axis Name: " + curItem;
                    nameLabel.Location = new System.Drawing.Point(0, 0);
                    nameLabel.ForeColor = System.Drawing.Color.White;
                    nameLabel.AutoSize = true;

                    // Create a new TextBox to allow user input
                    System.Windows.Forms.TextBox newNameBox = new System.Windows.Forms.TextBox();
                    newNameBox.Location = new System.Drawing.Point(20, 20);
                    newNameBox.Width = 240;
                    newNameBox.Height = 30;
                    newNameBox.Font = new System.Drawing.Font("Segoe UI", 15);

                    // Create OK and Cancel buttons
                    System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
                    okButton.Text = "OK";
                    okButton.Location = new System.Drawing.Point(80, 80);
                    // When a button has a DialogResult, clicking it closes the modal form and
                    // makes ShowDialog return that value. This is how OK and Cancel end the dialog
                    // without click handlers.
                    okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
                    okButton.ForeColor = System.Drawing.Color.White;
                    okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;

                    System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
                    cancelButton.Text = "Cancel";
                    cancelButton.Location = new System.Drawing.Point(160, 80);
                    cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    cancelButton.ForeColor = System.Drawing.Color.White;
                    cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;

                    // Add controls to popup
                    popup.Controls.Add(nameLabel);
                    popup.Controls.Add(newNameBox);
                    popup.Controls.Add(okButton);
                    popup.Controls.Add(cancelButton);

                    // Set up the popup window so that the OK and Cancel buttons create the correct display result
                    popup.AcceptButton = okButton;
                    popup.CancelButton = cancelButton;

                    // Show the popup and check if the user clicked OK
                    if (popup.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string newName = newNameBox.Text;
                        // Only null or empty text is rejected here. A name made only of spaces
                        // passes this check and is stored.
                        if (!(string.IsNullOrEmpty(newName)))
                        {
                            cbCmdAxis.SelectedItem = newName;
                            // IndexOf finds the first entry equal to the old name, so only that
                            // entry is replaced. If the old name is not in AxisVals, the
                            // collection is left unchanged.
                            int index = AxisVals.IndexOf(curItem);
                            if (index != -1)
                            {
                                AxisVals[index] = newName;  // Update the item in the collection
                            }
                            // Reselects by the new name's position. For example, with AxisVals
                            // ["X","Y","Z"], renaming "Y" to "Lift" replaces index 1 and selects
                            // index 1. Renaming "Y" to "X" gives ["X","X","Z"], and index 0 is
                            // selected because IndexOf returns the first match. If the new name
                            // was never written, IndexOf gives -1 and the selection is cleared.
                            cbCmdAxis.SelectedIndex = AxisVals.IndexOf(newName);

                            // The length check keeps Substring(0, 7) from throwing on firmware
                            // strings shorter than seven characters. Only "MMC-ETH" firmware while
                            // tab_name is "Command" goes to postSystem. Every other case sets
                            // tab_name first, because parseTabData is called right after with that
                            // value in place.
                            if (curStage.FirmwareVersion.Length >= 7 && curStage.FirmwareVersion.Substring(0, 7) == "MMC-ETH" && tab_name == "Command")
                            {
                                postSystem();
                            }
                            else
                            {
                                tab_name = "Post-Post-System";
                                parseTabData();
                            }
                        }
                    }
                    // The dialog and its font are released once the answer has been read.
                    popup.Dispose();
                    newNameBox.Font.Dispose();
                }
            }
        }
        #endregion Axis Combo Boxes

        #region Controller Axis cmds section
        /// <summary>
        /// Shows four parameter panels: WFO, TEC, REZ and WFA. Each panel follows the same steps:
        /// show the top label and rectangle, set and show the title, send the matching query with
        /// TransmitActiveStageRequest, then reveal the input controls. WFO is the only one of the
        /// four that reveals two parameter labels.
        /// </summary>
        private void nanodrive_mtc1()
        {
            lbCES_22_Top.Visibility = Visibility.Visible;
            recCES_22.Visibility = Visibility.Visible;
            lbCES_22_Title.Content = "Waveform Offset WFO";
            lbCES_22_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("WFO", false);
            tbWFO_122.Visibility = Visibility.Visible;
            lblParWFO_122.Visibility = Visibility.Visible;
            lblParWFO_1221.Visibility = Visibility.Visible;

            lbCES_21_Top.Visibility = Visibility.Visible;
            recCES_21.Visibility = Visibility.Visible;
            lbCES_21_Title.Content = "FETs Settings TEC";
            lbCES_21_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("TEC", false);
            tbTEC_121.Visibility = Visibility.Visible;
            lblParTEC_121.Visibility = Visibility.Visible;

            lbCES_20_Top.Visibility = Visibility.Visible;
            recCES_20.Visibility = Visibility.Visible;
            lbCES_20_Title.Content = "Step Resolution REZ";
            lbCES_20_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("REZ", false);
            tbREZ_20.Visibility = Visibility.Visible;
            lblParREZ_20.Visibility = Visibility.Visible;

            lbCES_26_Top.Visibility = Visibility.Visible;
            recCES_26.Visibility = Visibility.Visible;
            lbCES_26_Title.Content = "Waveform Amplitude WFA";
            lbCES_26_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("WFA", false);
            tbWFA_26.Visibility = Visibility.Visible;
            lblParWFA_26.Visibility = Visibility.Visible;

        }
        /// <summary>
        /// Shows seven panels: FSR, MCM, MCS, MCR, MTV, EMF and PWM, sending one
        /// TransmitActiveStageRequest per panel. Here MCS uses panel slot 23 with two input boxes.
        /// PWM is entered through the cbPWM combo box instead of a text box.
        /// </summary>
        private void nanodrive_mtc2()
        {
            lbCES_25_Top.Visibility = Visibility.Visible;
            recCES_25.Visibility = Visibility.Visible;
            lbCES_25_Title.Content = "Full Steps/Rev FSR";
            lbCES_25_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("FSR", false);
            tbFSR_25.Visibility = Visibility.Visible;
            lblParFSR_25.Visibility = Visibility.Visible;

            lbCES_24_Top.Visibility = Visibility.Visible;
            recCES_24.Visibility = Visibility.Visible;
            lbCES_24_Title.Content = "Max Current MCM";
            lbCES_24_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("MCM", false);
            tbMCM_24.Visibility = Visibility.Visible;
            lblParMCM_24.Visibility = Visibility.Visible;

            lbCES_23_Top.Visibility = Visibility.Visible;
            recCES_23.Visibility = Visibility.Visible;
            lbCES_23_Title.Content = "Motor Current MCS";
            lbCES_23_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("MCS", false);
            tbMCS_123.Visibility = Visibility.Visible;
            lblParMCS_123.Visibility = Visibility.Visible;
            tbMCS_223.Visibility = Visibility.Visible;
            lblParMCS_223.Visibility = Visibility.Visible;

            lbCES_28_Top.Visibility = Visibility.Visible;
            recCES_28.Visibility = Visibility.Visible;
            lbCES_28_Title.Content = "Idle Current MCR";
            lbCES_28_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("MCR", false);
            tbMCR_128.Visibility = Visibility.Visible;
            lblParMCR_128.Visibility = Visibility.Visible;

            lbCES_18_Top.Visibility = Visibility.Visible;
            recCES_18.Visibility = Visibility.Visible;
            lbCES_18_Title.Content = "Motor Voltage MTV";
            lbCES_18_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("MTV", false);
            tbMTV_1.Visibility = Visibility.Visible;
            lblParMTV_1.Visibility = Visibility.Visible;

            lbCES_13_Top.Visibility = Visibility.Visible;
            recCES_13.Visibility = Visibility.Visible;
            lbCES_13_Title.Content = "Back EMF Const EMF";
            lbCES_13_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("EMF", false);
            tbEMF_1.Visibility = Visibility.Visible;
            lblParEMF_1.Visibility = Visibility.Visible;

            lbCES_19_Top.Visibility = Visibility.Visible;
            recCES_19.Visibility = Visibility.Visible;
            lbCES_19_Title.Content = "PWM Frequency PWM";
            lbCES_19_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("PWM", false);
            lblParPWM_1.Visibility = Visibility.Visible;
            cbPWM.Visibility = Visibility.Visible;
            lblParPWM_1.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Shows five panels: MCM, MCS, MTV, EMF and PWM. MCS uses panel slot 27 with three input
        /// boxes instead of the two-box slot 23 used in nanodrive_mtc2. Of the three nanodrive
        /// methods, only this one changes num_of_commands and tab_name.
        /// </summary>
        private void nanodrive_mtc3and4()
        {
            lbCES_24_Top.Visibility = Visibility.Visible;
            recCES_24.Visibility = Visibility.Visible;
            lbCES_24_Title.Content = "Max Current MCM";
            lbCES_24_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("MCM", false);
            tbMCM_24.Visibility = Visibility.Visible;
            lblParMCM_24.Visibility = Visibility.Visible;

            lbCES_27_Top.Visibility = Visibility.Visible;
            recCES_27.Visibility = Visibility.Visible;
            lbCES_27_Title.Content = "Motor Current MCS";
            lbCES_27_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("MCS", false);
            tbMCS_127.Visibility = Visibility.Visible;
            lblParMCS_127.Visibility = Visibility.Visible;
            tbMCS_227.Visibility = Visibility.Visible;
            lblParMCS_227.Visibility = Visibility.Visible;
            tbMCS_327.Visibility = Visibility.Visible;
            lblParMCS_327.Visibility = Visibility.Visible;

            lbCES_18_Top.Visibility = Visibility.Visible;
            recCES_18.Visibility = Visibility.Visible;
            lbCES_18_Title.Content = "Motor Voltage MTV";
            lbCES_18_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("MTV", false);
            tbMTV_1.Visibility = Visibility.Visible;
            lblParMTV_1.Visibility = Visibility.Visible;

            lbCES_13_Top.Visibility = Visibility.Visible;
            recCES_13.Visibility = Visibility.Visible;
            lbCES_13_Title.Content = "Back EMF Const EMF";
            lbCES_13_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("EMF", false);
            tbEMF_1.Visibility = Visibility.Visible;
            lblParEMF_1.Visibility = Visibility.Visible;

            lbCES_19_Top.Visibility = Visibility.Visible;
            recCES_19.Visibility = Visibility.Visible;
            lbCES_19_Title.Content = "PWM Frequency PWM";
            lbCES_19_Title.Visibility = Visibility.Visible;
            TransmitActiveStageRequest("PWM", false);
            cbPWM.Visibility = Visibility.Visible;
            lblParPWM_1.Visibility = Visibility.Visible;
            lblParPWM_1.Visibility = Visibility.Visible;

            // The 5 matches the five TransmitActiveStageRequest calls made above.
            num_of_commands += 5;

            // tab_name is set after all requests are sent, so the new value is in place for
            // whatever code next branches on tab_name.
            tab_name = "Post-Configuration_NanoDrive";
        }

        #endregion Controller Axis section
        #endregion Axis and motors Tab

        #region Settings
        /// <summary>
        /// Writes the current axis names as one block: a key line, each AxisVals entry, then the
        /// spacer. Any existing block for the same key is removed first, and the new block is
        /// always appended at the end of the file, so a saved connection moves to the bottom. For
        /// example, "COM3,X,Y,sp,COM4,A,B,sp" saved for COM3 with ["X1","Y"] becomes
        /// "COM4,A,B,sp,COM3,X1,Y,sp". Any exception is only written to the console.
        /// </summary>
        private void SaveSetting()
        {
            try
            {
                string spacer = "-----------";

                // Define the specific lines you want to save
                string line1 = myPort.PortName;

                // The key is the serial port name. When that name is null or empty, the IP address
                // from ipWindow is used instead.
                if (string.IsNullOrEmpty(line1))
                {
                    line1 = ipWindow.ip;
                }
                
                List<string> combinedList = new List<string>();
                combinedList.Add(line1);

                // Add remaining lines to the list
                for (int i = 0; i < AxisVals.Count; i++)
                {
                    combinedList.Add(AxisVals[i]);
                }
                combinedList.Add(spacer);  // Add the spacer

                // Read existing content
                List<string> existingContent = new List<string>();
                // A missing file starts as an empty list, so the first save creates it with a
                // single block.
                if (File.Exists(iniFilePath))
                {
                    existingContent = File.ReadAllLines(iniFilePath).ToList();
                }

                // Check if the key exists in the content
                int keyStartIndex = -1;
                int keyEndIndex = -1;

                // The search stops at the first line whose trimmed text equals the key. It then
                // looks forward for the next spacer. If no spacer follows the key, keyEndIndex
                // stays -1, nothing is removed, and the file ends up with a second block for the
                // same key.
                for (int i = 0; i < existingContent.Count; i++)
                {
                    if (existingContent[i].Trim() == line1.Trim())
                    {
                        keyStartIndex = i;
                        // Find the end of this key's data (the next spacer)
                        for (int j = keyStartIndex + 1; j < existingContent.Count; j++)
                        {
                            if (existingContent[j].Trim() == spacer.Trim())
                            {
                                keyEndIndex = j;
                                break;
                            }
                        }
                        break;
                    }
                }

                // If the key is found, remove its old values
                if (keyStartIndex != -1 && keyEndIndex != -1)
                {
                    // Removes the key line through its spacer, inclusive. For example, a key at
                    // index 4 and a spacer at index 7 removes 4 lines, indexes 4 to 7.
                    existingContent.RemoveRange(keyStartIndex, (keyEndIndex - keyStartIndex) + 1);
                }

                // Append new lines
                existingContent.AddRange(combinedList);

                // Write the modified content back to the file
                File.WriteAllLines(iniFilePath, existingContent);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error saving settings: " + ex.Message);
            }
        }
        /// <summary>
        /// Reads back the block written by SaveSetting into AxisVals by position. The lookup key is
        /// the IP address when the IP connection is open and the port name otherwise, so this
        /// choice depends on IS_IP_OPEN rather than on an empty port name. AxisVals never grows: at
        /// most AxisVals.Count lines are read after the key.
        /// </summary>
        private void LoadSetting()
        {
            try
            {
                string lookingForKey = myPort.PortName;
                string stopperValue = "-----------";


                // Read all lines from the file
                List<string> fileContent = File.ReadAllLines(iniFilePath).ToList();
                bool wasFound = false;

                // Check if port is IP then search for IP number; else search for PortName
                if (myPort.IS_IP_OPEN())
                {
                    lookingForKey = ipWindow.ip;
                }

                // Find the key and load its values until "-----------" is encountered
                for (int i = 0; i < fileContent.Count; i++)
                {
                    if (fileContent[i].Trim() == lookingForKey.Trim())
                    {
                        wasFound = true;
                        // Found the key, start loading values
                        for (int j = 0; j < AxisVals.Count; j++)
                        {
                            // This bounds check stops reading at the end of the file when a block
                            // is cut short.
                            if (i + 1 + j < fileContent.Count)
                            {
                                string currentLine = fileContent[i + 1 + j].Trim();

                                // Stop if we encounter the stopper
                                if (currentLine == stopperValue)
                                {
                                    break;
                                }

                                // Load into your list
                                AxisVals[j] = currentLine;
                            }
                        }
                        break; // Done with this key
                    }
                }
                // A missing key only produces a console message, and AxisVals keeps its current
                // contents.
                if (!wasFound)
                {
                    Console.WriteLine("Settings for " + lookingForKey + " not found.");

                }
            }
            catch (FileNotFoundException)
            {
                // File.ReadAllLines throws FileNotFoundException when the file is absent. AxisVals
                // is left unchanged, and SaveSetting creates the file on its next run.
                Console.WriteLine("settings.ini file not found. A new one will be created on save.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error loading settings: " + ex.Message);
            }
        }
        #endregion Settings Tab
    }
}
