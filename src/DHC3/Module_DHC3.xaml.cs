/*
 * Code-behind for a WPF UserControl that lets the user configure an aircraft add-on across four
 * tabs (state, load, radios, visual), save the choices to Configurations\DHC3.ini, and push some
 * of them into each Aircraft.cfg it can find. ActivateModule resets every control to a default,
 * then calls FSVersion to fill sim_paths with install folders read from the registry, then calls
 * read_settings so saved values override the defaults. The save button runs write_settings, which
 * writes the ini file and then calls readwrite_aircraftcfg; that method walks sim_paths and
 * rewrites the panel and model lines. get_radio_string is the shared link: its output goes into
 * both files, and read_settings maps it back to controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;

namespace DHC3
{
	public partial class Module_DHC3 : UserControl
	{
		// Constructor and startup functions
		private List<string> sim_paths = new List<string>();
		/// <summary>
		/// Opens on the Radios tab; SetTab touches named XAML controls, so it has to come after
		/// InitializeComponent.
		/// </summary>
		public Module_DHC3()
        {
            // Creates the named controls declared in the XAML; until this runs those fields are
            // null and SetTab would throw.
            InitializeComponent();
            SetTab(Tabs.Radios);
        }

        /// <summary>
        /// Short identifier, the same text used in the ini file name and the pack URIs of this
        /// assembly.
        /// </summary>
        public string GetObjectName()
        {
            return "DHC3";
        }

        /// <summary>
        /// Display name shown to the user; a fixed string.
        /// </summary>
        public string GetName()
        {
            return "de Havilland DHC-3 Otter";
        }

        /// <summary>
        /// Thumbnail loaded from an image resource compiled into the DHC3 assembly through a pack
        /// URI.
        /// </summary>
        public BitmapImage GetImage()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/Thumbnail.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Puts the controls into a known default state before loading saved settings, so any key
        /// absent from the ini file keeps the value set here. The order is required: defaults
        /// first, then FSVersion, then read_settings overriding what it finds.
        /// </summary>
        public void ActivateModule()
        {
            // Passengers is the default load type; if the radio button changes, its Checked
            // handler switches the visible load controls.
            rbx_fuelweight_interior_passengers.IsChecked = true;

            rbn_state_tstatus_readytofly.IsChecked = true;

            // No GPS and no weather radar: get_radio_string returns an empty string for this pair,
            // which becomes a "panel=" line in both files.
            rbx_radios_gps_none.IsChecked = true;
            cbx_radios_other_weatherradar.IsChecked = false;

            cbx_visual_showhide_reds.IsChecked = false;
            cbx_visual_showhide_stops.IsChecked = false;
            cbx_visual_cold_cover.IsChecked = false;

            // Must run before any save, because readwrite_aircraftcfg only visits the folders
            // FSVersion put in sim_paths; with an empty list no Aircraft.cfg is touched.
            FSVersion(); // Check which sim is installed and the aircraft.cfg path
            // The bool result is not used; when the ini file is missing the defaults set above
            // stay in place.
            read_settings(); // Read the settings file to apply last used configuration	
        }

		// Tabs on configurator
		private enum Tabs
		{
			FuelWeight,
			Radios,
			State,
			Visual
		}
		
		/// <summary>
		/// Shows exactly one content panel and disables that tab's own button, so the active tab
		/// cannot be clicked again; every other button is re-enabled. The FuelWeight tab drives
		/// btn_tab_load and stk_content_load. Each case sets all eight properties, so the result
		/// does not depend on which tab was shown before.
		/// </summary>
		private void SetTab(Tabs tab)
        { 
            switch (tab)
            {
                case Tabs.State:
                    btn_tab_state.IsEnabled = false;
                    btn_tab_load.IsEnabled = true;
                    btn_tab_radios.IsEnabled = true;
                    btn_tab_visual.IsEnabled = true;

                    stk_content_state.Visibility = Visibility.Visible;
                    stk_content_load.Visibility = Visibility.Collapsed;
                    stk_content_radios.Visibility = Visibility.Collapsed;
                    stk_content_visual.Visibility = Visibility.Collapsed;
                    break;
                case Tabs.FuelWeight:
                    btn_tab_state.IsEnabled = true;
                    btn_tab_load.IsEnabled = false;
                    btn_tab_radios.IsEnabled = true;
                    btn_tab_visual.IsEnabled = true;

                    stk_content_state.Visibility = Visibility.Collapsed;
                    stk_content_load.Visibility = Visibility.Visible;
                    stk_content_radios.Visibility = Visibility.Collapsed;
                    stk_content_visual.Visibility = Visibility.Collapsed;
                    break;
                case Tabs.Radios:
                    btn_tab_state.IsEnabled = true;
                    btn_tab_load.IsEnabled = true;
                    btn_tab_radios.IsEnabled = false;
                    btn_tab_visual.IsEnabled = true;

                    stk_content_state.Visibility = Visibility.Collapsed;
                    stk_content_load.Visibility = Visibility.Collapsed;
                    stk_content_radios.Visibility = Visibility.Visible;
                    stk_content_visual.Visibility = Visibility.Collapsed;
                    break;
                case Tabs.Visual:
                    btn_tab_state.IsEnabled = true;
                    btn_tab_load.IsEnabled = true;
                    btn_tab_radios.IsEnabled = true;
                    btn_tab_visual.IsEnabled = false;

                    stk_content_state.Visibility = Visibility.Collapsed;
                    stk_content_load.Visibility = Visibility.Collapsed;
                    stk_content_radios.Visibility = Visibility.Collapsed;
                    stk_content_visual.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Fades grd_content from fully transparent to opaque in 0.1 s. A new Storyboard is built
        /// on each call, and with the default HoldEnd fill behaviour the opacity stays at 1 when it
        /// finishes.
        /// </summary>
        private void TabAnimation()
        {
            // Establecer animacion
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 0;
            animation.To = 1;
            animation.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            // Targets the element instance directly, so the storyboard needs no name scope to
            // resolve it.
            Storyboard.SetTarget(animation, grd_content);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Grid.OpacityProperty));
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }

        /// <summary>
        /// Each tab handler swaps the panel first and then restarts the fade, so the new panel
        /// appears from zero opacity.
        /// </summary>
        private void btn_tab_state_Click(object sender, RoutedEventArgs e)
        {
            SetTab(Tabs.State);
            TabAnimation();
        }

        private void btn_tab_fuelweight_Click(object sender, RoutedEventArgs e)
        {
            SetTab(Tabs.FuelWeight);
            TabAnimation();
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

		// Radios tab sub-functions
		private string get_radio_string()
        {
            // The weather radar checkbox selects which table is used; inside a table the first
            // checked GPS button in the listed order wins. Example: rbx_radios_gps_f1650 with
            // radar on returns "GTN650x2_WX". Each string must match a case in read_settings
            // exactly, or the choice falls back to the default there.
            if (cbx_radios_other_weatherradar.IsChecked == false)
            {
                // Radar off has no entry for the none button, so that pair drops through to the
                // empty string at the end.
                if (rbx_radios_gps_530.IsChecked == true) return "mv530_430";
                if (rbx_radios_gps_f1650.IsChecked == true) return "GTN650x2";
                if (rbx_radios_gps_f1750.IsChecked == true) return "GTN750";
                if (rbx_radios_gps_f1650750.IsChecked == true) return "GTN750_650";
                if (rbx_radios_gps_mindstargns.IsChecked == true) return "Mindstar530";
                if (rbx_radios_gps_rxp.IsChecked == true) return "rxp530_430";
            }
            else
            {
                // Radar on with no GPS has its own value, "single_wx", which read_settings maps
                // back to the none button with radar on.
                if (rbx_radios_gps_none.IsChecked == true) return "single_wx";
                if (rbx_radios_gps_f1750.IsChecked == true) return "GNS750_WX";
                if (rbx_radios_gps_530.IsChecked == true) return "mv530_430_wx";
                if (rbx_radios_gps_f1650.IsChecked == true) return "GTN650x2_WX";
                if (rbx_radios_gps_f1650750.IsChecked == true) return "GTN750_650_WX";
                if (rbx_radios_gps_mindstargns.IsChecked == true) return "Mindstar530_WX";
                if (rbx_radios_gps_rxp.IsChecked == true) return "rxp530_430_WX";
            }
            // Reached when no listed button is checked for the active table, for example the none
            // button with radar off.
            return "";
        }

        // Load tab sub-functions
		private void hide_all_load_ctrls()
        {
			// Collapses the cargo group and the passenger controls listed here so
			// set_passenger_or_cargo can build the view from a blank state.
			stk_load_cargo.Visibility = Visibility.Collapsed;
			img_load_cargo.Visibility = Visibility.Collapsed;
			img_load_cargo_d.Visibility = Visibility.Collapsed;
			img_load_cargo_e.Visibility = Visibility.Collapsed;
			img_load_cargo_f.Visibility = Visibility.Collapsed;
			img_load_cargo_g.Visibility = Visibility.Collapsed;

			stk_load_passengers.Visibility = Visibility.Collapsed;
			img_load_passenger.Visibility = Visibility.Collapsed;
			img_load_passenger_d.Visibility = Visibility.Collapsed;
			img_load_passenger_e.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows either the passenger group or the cargo group; called from the two load-type radio
        /// handlers with true for passengers and false for cargo.
        /// </summary>
        private void set_passenger_or_cargo(bool passenger)
        {
            // Hiding first means a switch from cargo to passengers leaves no cargo controls
            // visible, and the reverse.
            hide_all_load_ctrls();

            
            if(passenger==true)
            {
				stk_load_passengers.Visibility = Visibility.Visible;
				img_load_passenger.Visibility = Visibility.Visible;
				img_load_passenger_d.Visibility = Visibility.Visible;
				img_load_passenger_e.Visibility = Visibility.Visible;
			}
			else
			{
				stk_load_cargo.Visibility = Visibility.Visible;
				img_load_cargo.Visibility = Visibility.Visible;
				img_load_cargo_d.Visibility = Visibility.Visible;
				img_load_cargo_e.Visibility = Visibility.Visible;
				img_load_cargo_f.Visibility = Visibility.Visible;
				img_load_cargo_g.Visibility = Visibility.Visible;
            }
        }

        // Save and Save and start buttons
		private bool write_settings()
        {
			// Returns false with a message if the ini file cannot be written; otherwise returns
			// the result of the Aircraft.cfg rewrite, so true means both steps succeeded.
			try
			{
                // Check if directory exists, create if not exists
                string dirname = "Configurations";
                // A relative path, so the folder is created under the process's current working
                // directory, the same place read_settings reads from.
                if (Directory.Exists(dirname) == false)
					Directory.CreateDirectory(dirname);

				// Write the output file
				using (StreamWriter outputFile = new StreamWriter(dirname + "\\DHC3.ini"))
				{
					// Any state other than cargo checked, including null, is saved as pax.
					if (rbx_fuelweight_interior_cargo.IsChecked==true)
						outputFile.WriteLine("load_type=cargo");
                    else
                        outputFile.WriteLine("load_type=pax");

                    // Ready to start is tested first, then cold and dark; if neither is checked
                    // the state is saved as ready_to_fly.
                    if (rbn_state_tstatus_readytostart.IsChecked == true)
						outputFile.WriteLine("default_state=ready_to_start");
					else if (rbn_state_tstatus_coldanddark.IsChecked == true)
						outputFile.WriteLine("default_state=cold_and_dark");
					else
						outputFile.WriteLine("default_state=ready_to_fly");

					// IsChecked is a bool?, so the concatenation writes "True" or "False", or
					// nothing after the '=' when it is null; read_settings treats anything but
					// exactly "True" as unchecked.
					outputFile.WriteLine("wxr="+cbx_radios_other_weatherradar.IsChecked);
					outputFile.WriteLine("reds="+cbx_visual_showhide_reds.IsChecked);
					outputFile.WriteLine("cold_cover="+cbx_visual_cold_cover.IsChecked);
					outputFile.WriteLine("stops="+cbx_visual_showhide_stops.IsChecked);
					// Written after wxr; because read_settings applies lines in file order, the
					// radar setting implied by panel is the one that wins on reload.
					outputFile.WriteLine("panel="+get_radio_string());

					// Both seat sets are always saved whatever the load type, so switching type
					// and back keeps the other set's choices.
					outputFile.WriteLine("pax_a=" + cbx_load_passengers_a.IsChecked);
					outputFile.WriteLine("pax_b=" + cbx_load_passengers_b.IsChecked);
					outputFile.WriteLine("pax_c=" + cbx_load_passengers_c.IsChecked);
					outputFile.WriteLine("pax_d=" + cbx_load_passengers_d.IsChecked);
					outputFile.WriteLine("pax_e=" + cbx_load_passengers_e.IsChecked);
					outputFile.WriteLine("cargo_d=" + cbx_load_cargo_d.IsChecked);
					outputFile.WriteLine("cargo_e=" + cbx_load_cargo_e.IsChecked);
					outputFile.WriteLine("cargo_f=" + cbx_load_cargo_f.IsChecked);
					outputFile.WriteLine("cargo_g=" + cbx_load_cargo_g.IsChecked);


				}

                // Runs only after the using block has closed the ini file; errors in the
                // Aircraft.cfg step show their own message and make this return false.
                return readwrite_aircraftcfg();
			}
			catch (Exception e)
			{
				// Shows the full exception text, including the stack, so the user can report the
				// actual I/O failure.
				MessageBox.Show("There was an error saving the settings file.\r\n\r\nException text:\r\n"+e.ToString(), "I/O Error", MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}
		}

        /// <summary>
        /// Reads the ini file line by line and applies each recognised key to its control; unknown
        /// keys and malformed lines are ignored, and matching is case-sensitive. Returns false when
        /// the file cannot be read, for example on first run before any save, leaving the defaults
        /// set by ActivateModule.
        /// </summary>
        private bool read_settings()
        {
            try
            {
                // Set array with text
                string[] lines = File.ReadAllLines("Configurations\\DHC3.ini");
                // Parse every line of the string
                foreach (String line in lines)
                {
                    // A line with no '=' gives one part and a value containing '=' gives three or
                    // more; both are dropped by the length check below. "panel=" gives two parts,
                    // with an empty value.
                    string[] val_array = line.Split('=');

                    // Need to have exactly two values, otherwise throw away line
                    if (val_array.Length == 2)
                    {
                        // Evaluate string and set to config if found
                        switch (val_array[0])
                        {
							// Only the exact text "True" checks the box; "False", "true" or an
							// empty value unchecks it. The other seat and cargo keys follow the
							// same rule.
							case "pax_a":
								if (val_array[1] == "True")
									cbx_load_passengers_a.IsChecked = true;
								else
									cbx_load_passengers_a.IsChecked = false;
								break;
							case "pax_b":
								if (val_array[1] == "True")
									cbx_load_passengers_b.IsChecked = true;
								else
									cbx_load_passengers_b.IsChecked = false;
								break;
							case "pax_c":
								if (val_array[1] == "True")
									cbx_load_passengers_c.IsChecked = true;
								else
									cbx_load_passengers_c.IsChecked = false;
								break;
							case "pax_d":
								if (val_array[1] == "True")
									cbx_load_passengers_d.IsChecked = true;
								else
									cbx_load_passengers_d.IsChecked = false;
								break;
							case "pax_e":
								if (val_array[1] == "True")
									cbx_load_passengers_e.IsChecked = true;
								else
									cbx_load_passengers_e.IsChecked = false;
								break;

							case "cargo_d":
								if (val_array[1] == "True")
									cbx_load_cargo_d.IsChecked = true;
								else
									cbx_load_cargo_d.IsChecked = false;
								break;
							case "cargo_e":
								if (val_array[1] == "True")
									cbx_load_cargo_e.IsChecked = true;
								else
									cbx_load_cargo_e.IsChecked = false;
								break;
							case "cargo_f":
								if (val_array[1] == "True")
									cbx_load_cargo_f.IsChecked = true;
								else
									cbx_load_cargo_f.IsChecked = false;
								break;
							case "cargo_g":
								if (val_array[1] == "True")
									cbx_load_cargo_g.IsChecked = true;
								else
									cbx_load_cargo_g.IsChecked = false;
								break;


							// Only "cargo" selects cargo; any other value selects passengers,
							// matching how write_settings writes pax.
							case "load_type":
                                if (val_array[1] == "cargo")
                                    rbx_fuelweight_interior_cargo.IsChecked = true;
                                else
                                    rbx_fuelweight_interior_passengers.IsChecked = true;
                                break;
                            // Unrecognised values fall back to ready to fly, the same default
                            // write_settings uses.
                            case "default_state":
                                if (val_array[1] == "ready_to_start")
                                    rbn_state_tstatus_readytostart.IsChecked = true;
                                else if (val_array[1] == "cold_and_dark")
                                    rbn_state_tstatus_coldanddark.IsChecked = true;
                                else
                                    rbn_state_tstatus_readytofly.IsChecked = true;
                                break;
                            // May be overridden by a later panel line, since every panel case also
                            // sets the radar checkbox.
                            case "wxr":
                                if (val_array[1] == "True")
                                    cbx_radios_other_weatherradar.IsChecked = true;
                                else
                                    cbx_radios_other_weatherradar.IsChecked = false;
                                break;
                            case "reds":
                                if (val_array[1] == "True")
                                    cbx_visual_showhide_reds.IsChecked = true;
                                else
                                    cbx_visual_showhide_reds.IsChecked = false;
                                break;
                            case "cold_cover":
                                if (val_array[1] == "True")
                                    cbx_visual_cold_cover.IsChecked = true;
                                else
                                    cbx_visual_cold_cover.IsChecked = false;
                                break;
                            case "stops":
                                if (val_array[1] == "True")
                                    cbx_visual_showhide_stops.IsChecked = true;
                                else
                                    cbx_visual_showhide_stops.IsChecked = false;
                                break;
                            // Inverse of get_radio_string: each value sets both the GPS button and
                            // the radar checkbox, so one line restores the whole radio choice.
                            case "panel":
                                switch (val_array[1])
                                {
                                    case "mv530_430":
                                        rbx_radios_gps_530.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = false;
                                        break;
                                    case "GTN650x2":
                                        rbx_radios_gps_f1650.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = false;
                                        break;
                                    case "GTN750":
                                        cbx_radios_other_weatherradar.IsChecked = false;
                                        rbx_radios_gps_f1750.IsChecked = true;
                                        break;
                                    // "GNS750_WX" is the exact string get_radio_string produces
                                    // for the f1750 button with radar, so that choice round-trips
                                    // through the file.
                                    case "GNS750_WX":
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        rbx_radios_gps_f1750.IsChecked = true;
                                        break;
                                    case "GTN750_650":
                                        rbx_radios_gps_f1650750.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = false;
                                        break;
                                    case "Mindstar530":
                                        rbx_radios_gps_mindstargns.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = false;
                                        break;
                                    case "rxp530_430":
                                        rbx_radios_gps_rxp.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = false;
                                        break;
                                    case "mv530_430_wx":
                                        rbx_radios_gps_530.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;
                                    case "GTN650x2_WX":
                                        rbx_radios_gps_f1650.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;
                                    case "GTN750_650_WX":
                                        rbx_radios_gps_f1650750.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;
                                    case "Mindstar530_WX":
                                        rbx_radios_gps_mindstargns.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;
                                    case "rxp530_430_WX":
                                        rbx_radios_gps_rxp.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;
                                    case "single_wx":
                                        rbx_radios_gps_none.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;
                                    // Any unrecognised value, including the empty string, falls
                                    // back to Default without weather radar.
                                    default:
                                        rbx_radios_gps_none.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = false;
                                        break;
                                }
                                break;
                        }

                    }
                }

                // True once the file has been read, even if no line was recognised.
                return true;
            }
            catch
            {
                // Return false if there was an IO error
                return false;
            }
        }

        /// <summary>
        /// The result is ignored; both failure paths have already shown a message box.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            write_settings();
        }

        /// <summary>
        /// Passenger load chosen: shows the passenger controls and hides the cargo ones.
        /// </summary>
        private void rbx_fuelweight_interior_passengers_Checked(object sender, RoutedEventArgs e)
        {
            set_passenger_or_cargo(true);
        }

        /// <summary>
        /// Cargo load chosen: shows the cargo controls and hides the passenger ones.
        /// </summary>
        private void rbx_fuelweight_interior_cargo_Checked(object sender, RoutedEventArgs e)
        {
            set_passenger_or_cargo(false);
        }


        /// <summary>
        /// Keeps every seat and cargo image in step with its checkbox. Each image's Tag records the
        /// state it currently shows, "full" or "empty", so a new BitmapImage is only created when
        /// the state differs from what is displayed.
        /// </summary>
        private void set_load_images()
        {
            // PAX A
            if (cbx_load_passengers_a.IsChecked == true)
            {
				// A null Tag means the image has not been set by this method yet, so the first
				// call always loads a bitmap; on later calls with the same checkbox state the
				// block is skipped.
				if (img_load_passenger_a.Tag == null || img_load_passenger_a.Tag.ToString() != "full")
				{
					img_load_passenger_a.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_a_on.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_a.Tag = "full";
				}
			}
			else
			{
                // An unchecked or null checkbox both count as empty here.
                if (img_load_passenger_a.Tag == null || img_load_passenger_a.Tag.ToString()!="empty")
                {
					img_load_passenger_a.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_a_off.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_a.Tag = "empty";
				}
			}

			////////////////////////////////////////////////
			// PAX B
			if (cbx_load_passengers_b.IsChecked == true)
			{
				if (img_load_passenger_b.Tag == null || img_load_passenger_b.Tag.ToString() != "full")
				{
					img_load_passenger_b.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_b_on.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_b.Tag = "full";
				}
			}
			else
			{
				if (img_load_passenger_b.Tag == null || img_load_passenger_b.Tag.ToString() != "empty")
				{
					img_load_passenger_b.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_b_off.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_b.Tag = "empty";
				}
			}

			////////////////////////////////////////////////
			// PAX C
			if (cbx_load_passengers_c.IsChecked == true)
			{
				if (img_load_passenger_c.Tag == null || img_load_passenger_c.Tag.ToString() != "full")
				{
					img_load_passenger_c.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_c_on.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_c.Tag = "full";
				}
			}
			else
			{
				if (img_load_passenger_c.Tag == null || img_load_passenger_c.Tag.ToString() != "empty")
				{
					img_load_passenger_c.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_c_off.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_c.Tag = "empty";
				}
			}

			////////////////////////////////////////////////
			// PAX D
			if (cbx_load_passengers_d.IsChecked == true)
			{
				if (img_load_passenger_d.Tag == null || img_load_passenger_d.Tag.ToString() != "full")
				{
					img_load_passenger_d.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_d_on.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_d.Tag = "full";
				}
			}
			else
			{
				if (img_load_passenger_d.Tag == null || img_load_passenger_d.Tag.ToString() != "empty")
				{
					img_load_passenger_d.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_d_off.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_d.Tag = "empty";
				}
			}

			////////////////////////////////////////////////
			// PAX E
			if (cbx_load_passengers_e.IsChecked == true)
			{
				if (img_load_passenger_e.Tag == null || img_load_passenger_e.Tag.ToString() != "full")
				{
					img_load_passenger_e.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_e_on.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_e.Tag = "full";
				}
			}
			else
			{
				if (img_load_passenger_e.Tag == null || img_load_passenger_e.Tag.ToString() != "empty")
				{
					img_load_passenger_e.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_passenger_e_off.png", UriKind.RelativeOrAbsolute));
					img_load_passenger_e.Tag = "empty";
				}
			}
			////////////////////////////////////////////////
			////////////////////////////////////////////////

			////////////////////////////////////////////////
			// CARGO D
			if (cbx_load_cargo_d.IsChecked == true)
			{
				// Cargo slots use the same on/off swap and Tag caching as the passenger seats
				// above.
				if (img_load_cargo_d.Tag == null || img_load_cargo_d.Tag.ToString() != "full")
				{
					img_load_cargo_d.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_cargo_d_on.png", UriKind.RelativeOrAbsolute));
					img_load_cargo_d.Tag = "full";
				}
			}
			else
			{
				if (img_load_cargo_d.Tag == null || img_load_cargo_d.Tag.ToString() != "empty")
				{
					img_load_cargo_d.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_cargo_d_off.png", UriKind.RelativeOrAbsolute));
					img_load_cargo_d.Tag = "empty";
				}
			}

			////////////////////////////////////////////////
			// CARGO E
			if (cbx_load_cargo_e.IsChecked == true)
			{
				if (img_load_cargo_e.Tag == null || img_load_cargo_e.Tag.ToString() != "full")
				{
					img_load_cargo_e.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_cargo_e_on.png", UriKind.RelativeOrAbsolute));
					img_load_cargo_e.Tag = "full";
				}
			}
			else
			{
				if (img_load_cargo_e.Tag == null || img_load_cargo_e.Tag.ToString() != "empty")
				{
					img_load_cargo_e.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_cargo_e_off.png", UriKind.RelativeOrAbsolute));
					img_load_cargo_e.Tag = "empty";
				}
			}
			////////////////////////////////////////////////

			////////////////////////////////////////////////
			// CARGO F
			if (cbx_load_cargo_f.IsChecked == true)
			{
				if (img_load_cargo_f.Tag == null || img_load_cargo_f.Tag.ToString() != "full")
				{
					img_load_cargo_f.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_cargo_f_on.png", UriKind.RelativeOrAbsolute));
					img_load_cargo_f.Tag = "full";
				}
			}
			else
			{
				if (img_load_cargo_f.Tag == null || img_load_cargo_f.Tag.ToString() != "empty")
				{
					img_load_cargo_f.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_cargo_f_off.png", UriKind.RelativeOrAbsolute));
					img_load_cargo_f.Tag = "empty";
				}
			}
			////////////////////////////////////////////////

			////////////////////////////////////////////////
			// CARGO G
			if (cbx_load_cargo_g.IsChecked == true)
			{
				if (img_load_cargo_g.Tag == null || img_load_cargo_g.Tag.ToString() != "full")
				{
					img_load_cargo_g.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_cargo_g_on.png", UriKind.RelativeOrAbsolute));
					img_load_cargo_g.Tag = "full";
				}
			}
			else
			{
				if (img_load_cargo_g.Tag == null || img_load_cargo_g.Tag.ToString() != "empty")
				{
					img_load_cargo_g.Source = new BitmapImage(new Uri("pack://application:,,,/DHC3;component/UI/img_module_dhc3_cargo_g_off.png", UriKind.RelativeOrAbsolute));
					img_load_cargo_g.Tag = "empty";
				}
			}
			////////////////////////////////////////////////
		}

		/// <summary>
		/// Shared handler for the load checkboxes; it refreshes all nine images, and the Tag check
		/// keeps unchanged ones from being reloaded.
		/// </summary>
		private void cbx_load_CheckChanged(object sender, RoutedEventArgs e)
		{
			set_load_images();
		}

		// Reading settings from registry
		public static T GetValue<T>(string registryKeyPath, string value, T defaultValue = default(T))
		{
			// Registry.GetValue returns the default when the value name is missing but null when
			// the key itself does not exist; casting that null to a value type such as int throws,
			// and a value stored with another type fails the cast, so callers wrap this in try
			// blocks.
			return (T)Registry.GetValue(registryKeyPath, value, defaultValue);
		}
		/// <summary>
		/// Collects the install folders of each simulator found in HKCU into sim_paths. Each call
		/// starts from an empty list, so a repeated call does not add the same paths again.
		/// </summary>
		public void FSVersion()
		{
			// Rebuilt from scratch each time so repeated activation does not add duplicate paths.
			sim_paths.Clear();
			bool fsx_steam_coexist = false;
			bool coexist_key_exists = false;
			try
			{
				// -1 marks a missing value. Three outcomes: -1 leaves both flags false; 1 sets
				// both true; any other number sets only coexist_key_exists.
				int steam = GetValue<int>(@"HKEY_CURRENT_USER\Software\Microsoft\Microsoft Games\Flight Simulator - Steam Edition", "Co-Existence", -1);
				if (steam != -1)
				{
					coexist_key_exists = true;
					if (steam == 1)
					{
						fsx_steam_coexist = true;
					}
				}
			}
			catch (Exception e)
			{

			}
			// This key is read when the co-existence value is 1 or when it is absent.
			if (fsx_steam_coexist || !coexist_key_exists)
			{
				try
				{
					string retail = GetValue<string>(@"HKEY_CURRENT_USER\Software\Microsoft\Microsoft Games\Flight Simulator\10.0", "AppPath", null);
					if (retail != null)
					{
						// Registry strings can carry NUL characters; they are removed before the
						// folder is used in Path.Combine.
						retail = retail.Replace("\0", "");
						sim_paths.Add(retail);
					}
				}
				catch (Exception e)
				{

				}
			}
			//SteamEdition
			try
			{
				// When the co-existence value is 1, a separate AppPath key is read; when the value
				// exists but is not 1, the same key as the block above is read instead, and since
				// that block was skipped in this case the path is added only once.
				string steam = null;
				if (fsx_steam_coexist)
				{
					steam = GetValue<string>(@"HKEY_CURRENT_USER\Software\Microsoft\Microsoft Games\Flight Simulator - Steam Edition\10.0", "AppPath", null);
				}
				else if (coexist_key_exists)
				{ //If true and S.E. is not co-existing, or SS version is present then lets check is S.E. is installed.
					steam = GetValue<string>(@"HKEY_CURRENT_USER\Software\Microsoft\Microsoft Games\Flight Simulator\10.0", "AppPath", null);
				}
				if (steam != null)
				{
					steam = steam.Replace("\0", "");
					sim_paths.Add(steam);
				}
			}
			catch (Exception e)
			{

			}
			//P3Dv2.5
			try
			{
				// Each remaining key is read in its own try block, so a missing or unreadable key
				// does not stop the others from being added.
				string p3d = GetValue<string>(@"HKEY_CURRENT_USER\Software\LockheedMartin\Prepar3D", "AppPath", null);
				if (p3d != null)
				{
					p3d = p3d.Replace("\0", "");
					sim_paths.Add(p3d);
				}
			}
			catch (Exception e)
			{

			}
			//P3Dv2.4
			try
			{
				string p3d = GetValue<string>(@"HKEY_CURRENT_USER\Software\Lockheed Martin\Prepar3D v2", "AppPath", null);
				if (p3d != null)
				{
					p3d = p3d.Replace("\0", "");
					sim_paths.Add(p3d);
				}
			}
			catch (Exception e)
			{

			}
			//P3Dv3
			try
			{
				string p3d = GetValue<string>(@"HKEY_CURRENT_USER\Software\Lockheed Martin\Prepar3D v3", "AppPath", null);
				if (p3d != null)
				{
					p3d = p3d.Replace("\0", "");
					sim_paths.Add(p3d);
				}
			}
			catch (Exception e)
			{

			}
			//P3Dv4
			try
			{
				string p3d = GetValue<string>(@"HKEY_CURRENT_USER\Software\Lockheed Martin\Prepar3D v4", "AppPath", null);
				if (p3d != null)
				{
					p3d = p3d.Replace("\0", "");
					sim_paths.Add(p3d);
				}
			}
			catch (Exception e)
			{

			}
		}
		/// <summary>
		/// For each folder in sim_paths, looks for Aircraft.cfg in four variant subfolders, backs
		/// each found file up, rewrites its panel and model lines from the current controls, and
		/// writes it back. Returns true when nothing threw, including when sim_paths is empty or no
		/// file was found.
		/// </summary>
		public bool readwrite_aircraftcfg()
		{
			// Aircraft.cfg airplane title tags
			int line_num = 0;
			bool saved = true;
			foreach (string path in sim_paths)
			{
				// Any exception is shown to the user and skips the rest of this sim path's variants,
				// including ones not yet processed, and goes on to the next path.
				try
				{
					// Each entry ends with a backslash so the file names can be appended by plain
					// string concatenation below.
					string[] aircraft_titles =
					{
						"SimObjects\\Airplanes\\DHC-3 Otter Pelleno\\",
						"SimObjects\\Airplanes\\DHC-3 Otter Pelleno Amphibian\\",
						"SimObjects\\Airplanes\\DHC-3 Otter Pelleno Floats\\",
						"SimObjects\\Airplanes\\DHC-3 Otter Pelleno Skis\\"
					};

					foreach (string title in aircraft_titles)
					{
						// line_num indexes into the current file's lines array, so it must start
						// at zero for each file.
						line_num = 0;
						// Read aircraft cfg file
						string aircraft_path = System.IO.Path.Combine(path, title);
						string aircraft_file = aircraft_path + "Aircraft.cfg";
						// A variant that is not installed is skipped without any message.
						if (File.Exists(aircraft_file) == false)
							continue;
						// The backup is written from the lines as read, before any change, and
						// replaces any backup left by an earlier save.
						string[] aircraft_file_lines = File.ReadAllLines(aircraft_file);

						// Backup file in case anything goes wrong
						File.WriteAllLines(aircraft_path + "Aircraft_backup.cfg", aircraft_file_lines);


						if (Directory.Exists(aircraft_path) == true)
						{
							foreach (String line in aircraft_file_lines)
							{
								// Only exact keys match: "panel=x" is rewritten, but "panel = x"
								// or "Panel=x" is left as is, and a line whose value contains '='
								// is skipped.
								String[] val_array = line.Split('=');

								// Need to have exactly two values, otherwise throw away line
								if (val_array.Length == 2)
								{
									// Evaluate string and set to config if found
									switch (val_array[0])
									{
										// Replace chosen gauge
										case "panel":
											// Replaced in place in the array, using the same panel
											// string the ini file stores; an empty string writes
											// "panel=".
											aircraft_file_lines[line_num] = "panel=" + get_radio_string();
											break;
                                        // Change the interior
                                        case "model":
                                            // Cargo writes "model=1"; passengers writes "model="
                                            // with an empty value.
                                            if (rbx_fuelweight_interior_cargo.IsChecked == true)
                                                aircraft_file_lines[line_num] = "model=1";
                                            else
                                                aircraft_file_lines[line_num] = "model=";
                                            break;

                                    }
								}
								// Incremented for every line, matched or not, so the index stays
								// equal to the foreach position.
								line_num++;
							}
							// Overwrites the original file with the whole modified array; lines
							// that did not match are written back unchanged.
							File.WriteAllLines(aircraft_file, aircraft_file_lines);
						}

					}

				}
				catch (Exception e)
				{
					// Marks the whole save as failed, but the loop still goes on to the next
					// folder in sim_paths.
					MessageBox.Show("There was an error writing the Aircraft.cfg file.\r\n\r\nException text:\r\n"+e.ToString(), "I/O Error", MessageBoxButton.OK, MessageBoxImage.Error);
					saved = false;
				}
			}
			// False if any folder raised an exception, even when other folders were written.
			return saved;
		}
	}

}
