/*
 * Collects a CSV path, an output folder and the cutting settings from the user. The file_pick and
 * dir_pick buttons fill the two path boxes from dialogs, and Start copies every control's value
 * into one Program.analyze_props. Nothing is converted here: the settings object left in Tag is
 * the form's only output. A caller must therefore show the form modally and read Tag once it has
 * closed.
 */
using System;
using System.Windows.Forms;
using System.Reflection;


namespace CSVNC_Converter
{
    public partial class Main_manu : Form
    {
        public Main_manu()
        {
            InitializeComponent();
        }

        private void dir_pick_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // Opens at the folder of the running assembly. On Cancel, save_folder keeps whatever
            // text it already had.
            dialog.SelectedPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                save_folder.Text = dialog.SelectedPath;
            }
        }

        private void file_pick_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            dialog.Filter = "CSVファイル(*.csv)|*.csv";
            dialog.Title = "変換するCSVファイルを選択してください";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                input_file.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Start only packs the settings into a Program.analyze_props stored in Tag and closes the
        /// form; Program.Main reads Tag after the form closes and runs the conversion itself.
        /// </summary>
        private void Start_Click(object sender, EventArgs e)
        {
            // The test is a case-sensitive substring match, so "a.csv.bak" passes and "A.CSV" is
            // refused.
            if (!input_file.Text.Contains(".csv"))
            {
                MessageBox.Show("CSVファイルを選択してください．");
            }
            else
            {
                Program.analyze_props this_prop = new Program.analyze_props();
                this_prop.CSV_file_path = input_file.Text;
                this_prop.output_folder_path = save_folder.Text;
                // The (int) casts drop any fraction, e.g. 2.9 becomes 2. The double fields keep
                // the two decimal places their spinners allow.
                this_prop.CSV_width_length_mm = (int)CSV_width_length_mm.Value;
                this_prop.one_pass_depth = (double)one_pass_depth.Value;
                this_prop.spindle_rpm = (int)spindle_rpm.Value;
                this_prop.x_y_move_speed = (int)x_y_move_speed.Value;
                this_prop.z_lower_speed = (int)z_lower_speed.Value;
                this_prop.z_raise_hight = (int)z_raise_hight.Value;
                this_prop.tool_diamater = (double)tool_diamater.Value;
                this_prop.tool_diamater_compensation = tool_diamater_compensation.Checked;
                this_prop.Roughing = Roughing.Checked;
                this_prop.Roughing_value = (double)Roughing_value.Value;
                // Tag must be set before Close, because a form closed by any other route leaves
                // Tag null.
                this.Tag = this_prop;
                this.Close();
            }
        }
    }
}
