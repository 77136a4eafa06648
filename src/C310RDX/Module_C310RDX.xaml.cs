/*
 * Provides a WPF settings panel for one aircraft add-on: it keeps a chosen panel layout index and
 * a cold-and-dark flag, and installs the chosen layout into every simulator found on the machine.
 * ActivateModule loads the saved index and flag from files in a relative Configurations folder,
 * then fills sim_paths from registry AppPath values. Saving writes both files and copies the panel
 * file picked in cmb_unit over panel.cfg in each found simulator folder. The unit and unitinit
 * fields work with UnitChange so that the saved index survives the combo box reset during
 * activation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace C310RDX
{
    public partial class Module_C310RDX : UserControl
    {
        // required
        public int unit;
        /// <summary>
        /// unit holds the index read from the binary settings file. While unitinit is false,
        /// UnitChange forces the combo box back to that index once and then sets unitinit to true.
        /// </summary>
        public bool unitinit;

        // FS-Version detection
        private List<string> sim_paths = new List<string>();

        /// <summary>
        /// Starts on the radios tab; nothing is loaded from disk until ActivateModule runs.
        /// </summary>
        public Module_C310RDX()
        {
            InitializeComponent();
            SetTab(Tabs.Radios);
        }

        private enum Tabs
        {
            Radios = 0x00,
            Visual = 0x01
        }

        public string GetObjectName()
        {
            return "C310RDX";
        }
        public string GetName()
        {
            return "Cessna 310R Redux";
        }

        // Thumbnail
        public BitmapImage GetImage()
        {
            // The component segment of this pack URI points to a resource compiled into the
            // C310RDX assembly, not to a loose file on disk.
            return new BitmapImage(new Uri("pack://application:,,,/C310RDX;component/UI/Thumbnail.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Order matters: settings load first so unit and the check box are set, then path
        /// detection runs, which the save button depends on. While sim_paths is empty,
        /// readwrite_aircraftcfg copies nothing. The results of read_settings are not checked.
        /// </summary>
        public void ActivateModule()
        {
            /* Read */
            read_settings();

            /* FS detection */
            FSVersion();

            // Must run after read_settings. When a saved unit is non-zero, UnitChange turns this 0
            // back into the saved index. After that every pick stays.
            cmb_unit.SelectedIndex = 0;
            // This is also needed when the saved index is 0, because UnitChange then never sees a
            // difference and never sets the flag itself.
            unitinit = true;
        }
        /// <summary>
        /// Registry.GetValue returns null when the key does not exist and defaultValue when only
        /// the value is missing. Casting null to a value type such as int throws, and the callers'
        /// catch blocks absorb that.
        /// </summary>
        public static T GetValue<T>(string registryKeyPath, string value, T defaultValue = default(T))
        {
            return (T)Registry.GetValue(registryKeyPath, value, defaultValue);
        }

        /// <summary>
        /// Rebuilds sim_paths from scratch, so entries from an earlier call are dropped. Each
        /// lookup has its own try block, so one failing read does not stop the rest.
        /// </summary>
        public void FSVersion()
        {
            var fsx_steam_coexist = false;
            var coexist_key_exists = false;
            sim_paths.Clear();

            try
            {
                // Trace: a value of 1 sets both flags true, and a value of 0 sets only
                // coexist_key_exists. A missing value returns -1. A missing key returns null, and
                // its cast to int throws, so in both of those cases the flags stay false.
                var co_existence = GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Microsoft Games\Flight Simulator - Steam Edition", @"Co-Existence", -1);
                if (co_existence != -1)
                {
                    coexist_key_exists = true;
                    if (co_existence == 1)
                    {
                        fsx_steam_coexist = true;
                    }
                }
            }
            catch (Exception) { }

            // Runs when the value is 1 or absent. A present value other than 1 skips this block,
            // and the next block reads the same key instead, so that key is added once in every
            // case.
            if (fsx_steam_coexist || !coexist_key_exists)
            {
                try
                {
                    var retail_path = GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Microsoft Games\Flight Simulator\10.0", @"AppPath", (string)null);
                    if (retail_path != null)
                    {
                        // Strips embedded NUL characters that a registry string can carry before
                        // the path is stored and later combined.
                        retail_path = retail_path.Replace("\0", "");
                        sim_paths.Add(retail_path);
                    }
                }
                catch (Exception) { }
            }
            try
            {
                string simulator_path = null;
                if (fsx_steam_coexist)
                {
                    simulator_path = GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Microsoft Games\Flight Simulator - Steam Edition\10.0", @"AppPath", (string)null);
                }
                else if (coexist_key_exists)
                {
                    simulator_path = GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Microsoft Games\Flight Simulator\10.0", @"AppPath", (string)null);
                }
                if (simulator_path != null)
                {
                    simulator_path = simulator_path.Replace("\0", "");
                    sim_paths.Add(simulator_path);
                }
            }
            catch { }
            // The remaining lookups do not depend on the flags above; each AppPath found is
            // appended in this order.
            try
            {
                var p3d_v1_path = GetValue(@"HKEY_CURRENT_USER\Software\LockheedMartin\Prepar3D", @"AppPath", (string)null);
                if (p3d_v1_path != null)
                {
                    p3d_v1_path = p3d_v1_path.Replace("\0", "");
                    sim_paths.Add(p3d_v1_path);
                }
            }
            catch (Exception) { }

            try
            {
                var p3d_v2_path = GetValue(@"HKEY_CURRENT_USER\Software\Lockheed Martin\Prepar3D v2", @"AppPath", (string)null);
                if (p3d_v2_path != null)
                {
                    p3d_v2_path = p3d_v2_path.Replace("\0", "");
                    sim_paths.Add(p3d_v2_path);
                }
            }
            catch (Exception) { }

            try
            {
                var p3d_v3_path = GetValue(@"HKEY_CURRENT_USER\Software\Lockheed Martin\Prepar3D v3", @"AppPath", (string)null);
                if (p3d_v3_path != null)
                {
                    p3d_v3_path = p3d_v3_path.Replace("\0", "");
                    sim_paths.Add(p3d_v3_path);
                }
            }
            catch (Exception) { }

            try
            {
                var p3d_v4_path = GetValue(@"HKEY_CURRENT_USER\Software\Lockheed Martin\Prepar3D v4", @"AppPath", (string)null);
                if (p3d_v4_path != null)
                {
                    p3d_v4_path = p3d_v4_path.Replace("\0", "");
                    sim_paths.Add(p3d_v4_path);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Exactly one content panel is visible at a time, and Collapsed also removes the hidden
        /// panel from layout.
        /// </summary>
        private void SetTab(Tabs tab)
        {
            switch (tab)
            {
                case Tabs.Radios:
                    stk_content_radios.Visibility = Visibility.Visible;
                    stk_content_visual.Visibility = Visibility.Collapsed;
                    break;

                case Tabs.Visual:
                    stk_content_radios.Visibility = Visibility.Collapsed;
                    stk_content_visual.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Fades the whole content grid from transparent to opaque in 0.1 s. The storyboard's
        /// default fill behavior holds the opacity at 1 afterwards.
        /// </summary>
        private void TabAnimation()
        {
            DoubleAnimation opacity = new DoubleAnimation()
            {
                From = 0.0,
                To = 1.0,
                Duration = TimeSpan.FromSeconds(0.1)
            };
            Storyboard.SetTarget(opacity, grd_content);
            Storyboard.SetTargetProperty(opacity, new PropertyPath(UIElement.OpacityProperty));
            Storyboard storyboard = new Storyboard()
            {
                Children = { opacity }
            };
            storyboard.Begin();
        }

        private void btn_tab_radios_Click(object sender, RoutedEventArgs e)
        {
            SetTab(Tabs.Radios);
            TabAnimation();
        }
        private void btn_tab_visual_Click(object sender, RoutedEventArgs e)
        {
            SetTab(Tabs.Visual);
            TabAnimation();
        }


        private void cbx_visual_coldanddark_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Makes items 0 to 14 visible, and items from index 15 on keep their current visibility.
        /// The cast throws if any of the first 15 items is not a ComboBoxItem.
        /// </summary>
        private void combobox_visibility_enable_all()
        {
            for (int i = 0; i != 15; i++)
            {
                var cbi_ = (ComboBoxItem)cmb_unit.Items[i];
                cbi_.Visibility = Visibility.Visible;
            }
        }


        // R/W Settings
        private bool write_settings()
        {
            try
            {
                // This is a relative path, so the folder is resolved against the process's current
                // directory.
                var config_path = "Configurations";
                if (!Directory.Exists(config_path))
                {
                    Directory.CreateDirectory(config_path);
                }

                // StreamWriter truncates any existing ini, so the file holds only the ColdandDark
                // line.
                using (StreamWriter outfile = new StreamWriter(config_path + @"\C310R.ini"))
                {
                    // Visual
                    
                    if (cbx_visual_coldanddark.IsChecked == true)
                    {
                        outfile.WriteLine("ColdandDark=" + "True");
                    }
                    else 
                    {
                        outfile.WriteLine("ColdandDark=" + "False");
                    }

                }

                /* Data */
                var config_file = File.Open(config_path+@"\C310R.privolor", FileMode.OpenOrCreate);
                BinaryWriter binary = new BinaryWriter(config_file);
                // WriteInt32 writes 4 bytes. OpenOrCreate does not truncate, so each save
                // overwrites the first 4 bytes, and any longer old content stays after them.
                binary.Write(cmb_unit.SelectedIndex);


                binary.Close();
                binary.Dispose();
                return true;
            }
            catch (Exception exc)
            {
                // Shows the full exception text, stack trace included, and falls through to return
                // false. btn_save_Click ignores the result and still copies the panel file.
                MessageBox.Show($"There was an error saving the settings file.\r\n\r\nException text:\r\n{exc}", "I/O Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return false;
        }
        private bool read_settings()
        {
            try
            {
                // Without the binary file, unit keeps its current value (0 on first run) and
                // unitinit is left unchanged.
                if (File.Exists(@"Configurations\C310R.privolor"))
                {
                    /* Data */
                    var config_file = File.Open(@"Configurations\C310R.privolor", FileMode.OpenOrCreate);
                    BinaryReader binary = new BinaryReader(config_file);
                    
                    // Reads the first 4 bytes. A shorter file throws, which also skips the ini
                    // read and returns false.
                    unit = binary.ReadInt32();
                    unitinit = false;
                    // This raises UnitChange, which does nothing here because the index already
                    // equals unit.
                    cmb_unit.SelectedIndex = unit;

                    binary.Close();
                    binary.Dispose();
                }

                // ReadAllLines throws when the ini is missing, so a run with only the binary file
                // still returns false after applying the index.
                foreach (var line_ in File.ReadAllLines(@"Configurations\C310R.ini"))
                {
                    // Only lines with exactly one '=' count. For example, ColdandDark=True splits
                    // into two parts, while a=b=c gives three and is skipped. Unknown keys are
                    // ignored.
                    var split_ = line_.Split('=');
                    if (split_.Length == 2)
                    {
                        switch (split_[0])
                        {
                            case "ColdandDark":
                                // The comparison is case-sensitive: any value other than the exact
                                // text True, such as true, unchecks the box.
                                if (split_[1] == "True")
                                {
                                    cbx_visual_coldanddark.IsChecked = true;
                                }
                                else 
                                {
                                    cbx_visual_coldanddark.IsChecked = false;
                                }
                                break;
                        }
                    }
                }

                return true;
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Copies the chosen layout into each detected simulator's aircraft panel folder. The
        /// result is false on every path.
        /// </summary>
        public bool readwrite_aircraftcfg()
        {
            foreach (var sim_path in sim_paths)
            {
                 try 
                {
                    // Example: for a simulator path of C:\Sim, air_path becomes
                    // C:\Sim\SimObjects\Airplanes\MV_C310R\panel\ and pan_path appends
                    // PanelConfigs\ to that.
                    var air_path = Path.Combine(sim_path, @"SimObjects\Airplanes\MV_C310R\panel" + @"\");
                    var pan_path = air_path + @"PanelConfigs" + @"\";
                    // Only the panel folder is checked. If PanelConfigs or the chosen file is
                    // missing, File.Copy throws, the error is shown and this simulator is skipped.
                    if (Directory.Exists(air_path))
                    {
                        string[] filenames = {
                            "MV_GNS530_430_Panel.cfg",
                            "MV_GNS530_430_WX_Panel.cfg",

                            "F1_GNS430x2_Panel.cfg",
                            "F1_GNS430x2_WX_Panel.cfg",
                            "F1_GNS530_430_Panel.cfg",
                            "F1_GNS530_430_WX_Panel.cfg",
                            "F1_GTN650x2_Panel.cfg",
                            "F1_GTN650x2_WX_Panel.cfg",
                            "F1_GTN750_650_Panel.cfg",
                            "F1_GTN750_650_WX_Panel.cfg",
                            "F1_GTN750_GNS430_Panel.cfg",
                            "F1_GTN750_GNS430_WX_Panel.cfg",

                            // RXP Setups
                            "RXP_430x2_Panel.cfg",
                            "RXP_430x2_WX_Panel.cfg",
                            "RXP_530_430_panel.cfg",
                            "RXP_530_430_WX_panel.cfg",

                            "NavStax_Panel.cfg",
                            "NavStax_WX_Panel.cfg",
                            "Freeradio_Panel.cfg",
                            "Freeradio_WX_Panel.cfg",
                        };

                        // The filenames array must keep the same order and count (20) as the
                        // cmb_unit items. With no selection the index is -1, which throws and is
                        // shown by the catch below.
                        var pan_home = pan_path + filenames[this.cmb_unit.SelectedIndex];
                        // Example: index 2 selects F1_GNS430x2_Panel.cfg from PanelConfigs, and it
                        // is written over panel.cfg in the panel folder.
                        var pan_away = air_path + "panel.cfg";

                        File.Copy(pan_home, pan_away, true);
                    }
                }
                catch (Exception exc)
                {
                    // Shows one message per failing simulator, and the loop then continues with
                    // the next path.
                    MessageBox.Show($"There was an error writing the panel.cfg file.\r\n\r\nException text:\r\n{exc}", "I/O Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return false;
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            // The copy runs even when write_settings failed, because neither result is checked.
            write_settings();
            readwrite_aircraftcfg();
        }

        /// <summary>
        /// While unitinit is false, the first change that moves the selection away from unit is
        /// reverted and ends the guard. Example: with saved unit 5, ActivateModule sets 0, and this
        /// handler restores 5 and sets unitinit. The nested change event finds the index equal to
        /// unit and does nothing.
        /// </summary>
        private void UnitChange(object sender, SelectionChangedEventArgs e)
        {
            if (!unitinit && this.cmb_unit.SelectedIndex != unit)
            {
                this.cmb_unit.SelectedIndex = unit;
                unitinit = true;
            }
        }
    }
}
