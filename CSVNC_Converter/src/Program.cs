/*
 * Reads a grid of numeric heights and turns every cell with a negative value into milling moves,
 * writing them as a one-column G-code file. Settings come either from the Main_manu dialog,
 * returned through its Tag, or from an item/value settings file named by the first argument. The
 * grid is optionally widened by tool_diamater_comp_method. It is then handed to
 * hight_array_to_nc_program, which can first cut coarse block-averaged layers and then cuts the
 * full-resolution grid. Each cutting run comes from point_tracer, which walks towards the deepest
 * neighbouring cell, using can_move_dirction and count_removed_plain to lower the cut one pass
 * depth at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Text;
using Atsumic_tools;

namespace CSVNC_Converter
{
    partial class Program
    {
        /// <summary>
        /// Holds every conversion setting, plus the grid size and mm-per-cell scale that Main fills
        /// in after loading the CSV.
        /// </summary>
        public class analyze_props
        {
            public string CSV_file_path { get; set; }
            public string file_name { get; set; }
            public string output_folder_path { get; set; }

            public bool Roughing { get; set; }
            public double Roughing_value { get; set; }

            /// <summary>
            /// Millimetres per grid cell; multiplied by a cell index to give an X or Y coordinate.
            /// </summary>
            public double pixel_to_abslute_length_ratio { get; set; }
            /// <summary>
            /// Depth removed per visit to a cell by count_removed_plain.
            /// </summary>
            public double one_pass_depth { get; set; }
            public int spindle_rpm { get; set; }
            public int x_y_move_speed { get; set; }
            public int z_lower_speed { get; set; }
            public int z_raise_hight { get; set; }
            public double tool_diamater { get; set; }

            public bool tool_diamater_compensation { get; set; }
            public int CSV_width_length_mm { get; set; }
            public int width { get; set; }
            public int height { get; set; }

            /// <summary>
            /// Shallow copy; every property is a value type or a string, so changing the clone's
            /// numbers leaves the original unchanged.
            /// </summary>
            public analyze_props Clone()
            {
                return (analyze_props)this.MemberwiseClone();
            }

        }
        [STAThread]
        static void Main(string[] args)
        {
            analyze_props this_props = new analyze_props();
            if (args.Length == 0)
            {
                Form new_form = new Main_manu();
                new_form.ShowDialog();
                // The dialog passes its settings back through Tag; a null Tag means nothing was
                // chosen and the program exits without output.
                this_props = (analyze_props)new_form.Tag;
                if (this_props == null)
                {
                    return;
                }
            }
            else
            {
                // The settings file is a table with an "item" column naming each setting and a
                // "value" column holding it.
                DataTable input_setting_datatable = CSV_DataTable_tools.csv_to_datatable(args[0]);
                this_props.CSV_file_path = CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "CSV_file_path");
                this_props.output_folder_path = CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "output_folder_path");
                // int.Parse, double.Parse and Convert.ToBoolean throw when a value is missing or
                // not in the expected form, which ends the program before any output is made.
                this_props.CSV_width_length_mm = int.Parse(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "CSV_width_length_mm"));
                this_props.one_pass_depth = double.Parse(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "one_pass_depth"));
                this_props.spindle_rpm = int.Parse(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "spindle_rpm"));
                this_props.x_y_move_speed = int.Parse(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "x_y_move_speed"));
                this_props.z_lower_speed = int.Parse(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "z_lower_speed"));
                this_props.z_raise_hight = int.Parse(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "z_raise_hight"));
                this_props.tool_diamater = double.Parse(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "tool_diamater"));
                this_props.tool_diamater_compensation = Convert.ToBoolean(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "tool_diamater_compensation"));
                this_props.Roughing = Convert.ToBoolean(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "Roughing"));
                this_props.Roughing_value = double.Parse(CSV_DataTable_tools.DataTable_Vlookup(input_setting_datatable, "item", "value", "Roughing_value"));
            }

            this_props.file_name = Path.GetFileNameWithoutExtension(this_props.CSV_file_path);
            Console.WriteLine("CSV file loading...");
            DataTable origin_dt = CSV_DataTable_tools.csv_to_datatable(this_props.CSV_file_path, false);

            // Each CSV column is one cell along X and each row one cell along Y.
            this_props.width = origin_dt.Columns.Count;
            this_props.height = origin_dt.Rows.Count;
            // The CSV width in millimetres is spread over its columns, e.g. 100 mm over 200
            // columns gives 0.5 mm per cell.
            this_props.pixel_to_abslute_length_ratio = (double)this_props.CSV_width_length_mm / this_props.width;

            double[,] hight_array = new double[this_props.height, this_props.width];

            //高さ情報を配列に変換
            for (int i = 0; i < origin_dt.Rows.Count; i++)
            {
                for (int j = 0; j < origin_dt.Columns.Count; j++)
                {
                    // Rows are stored in reverse, so the first CSV row becomes the highest Y
                    // index, e.g. with 3 rows, CSV row 0 goes to index 2.
                    hight_array[this_props.height - i - 1, j] = double.Parse(origin_dt.Rows[i][j].ToString());
                }
            }


            // Compensation runs before any path is planned, so later stages only see the widened
            // heights.
            if (this_props.tool_diamater_compensation)
            {
                hight_array = tool_diamater_comp_method(hight_array, this_props);
            }


            Console.WriteLine("analyzing...");

            hight_array_to_nc_program(hight_array, this_props, "_result");

        }
        public static byte[] ImageToByteArray(Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// Turns the height grid into G-code. Optional roughing layers are planned first and the
        /// full-resolution pass after them, and all script blocks are saved to one file. Negative
        /// cells are still to be cut; the cut advances them towards zero.
        /// </summary>
        static void hight_array_to_nc_program(double[,] hight_array, analyze_props input_prop, string output_file_name)
        {
            analyze_props active_prop = input_prop.Clone();

            if (output_file_name == "_laser_result")
            {
                active_prop.one_pass_depth = double.MaxValue;
            }

            // Each inner list is one script block: one rough layer or the final pass.
            List<List<string>> output_list = new List<List<string>>();

            double[,] hight_array_copy = new double[hight_array.GetLength(0), hight_array.GetLength(1)];
            for (int i = 0; i < hight_array.GetLength(0); i++)
            {
                for (int j = 0; j < hight_array.GetLength(1); j++)
                {
                    hight_array_copy[i, j] = hight_array[i, j];
                }
            }

            // Working copy that the roughing stage and the tracer overwrite as material is
            // removed.
            double[,] absolute_hight_array = new double[hight_array_copy.GetLength(0), hight_array_copy.GetLength(1)];
            Array.Copy(hight_array_copy, absolute_hight_array, hight_array_copy.Length);

            //removed_depth_array内のdoubleは削った深さ[mm]を示す。
            double[,] removed_depth_array = new double[absolute_hight_array.GetLength(0), absolute_hight_array.GetLength(1)];
            // After roughing, absolute_hight_array holds only the depth still left below what the
            // rough layers take.
            if (active_prop.Roughing)
            {
                // Block edge in cells, e.g. Roughing_value 2 mm at 0.5 mm per cell gives 4. Blocks
                // of 4, 3 and 2 cells are then cut in that order, and a value of 1 or less skips
                // roughing.
                int Roughing_range = (int)Math.Ceiling(active_prop.Roughing_value / active_prop.pixel_to_abslute_length_ratio);
                analyze_props rough_analize_props = input_prop.Clone();

                rough_analize_props.pixel_to_abslute_length_ratio = active_prop.Roughing_value;

                for (int range_recall = Roughing_range; range_recall > 1; range_recall--)
                {
                    // Whole blocks that fit across the grid, e.g. width 202 with blocks of 4 gives
                    // 50 with remainder 2.
                    int rough_width_pixel_count = (int)Math.Floor((double)active_prop.width / range_recall);
                    int rough_width_pixel_remainder = active_prop.width % range_recall;

                    int rough_height_pixel_count = (int)Math.Floor((double)active_prop.height / range_recall);

                    // Millimetres per block, counting the partial block, e.g. 100 mm / (50 + 2/4)
                    // ≈ 1.98.
                    double new_scale = (double)active_prop.CSV_width_length_mm / (rough_width_pixel_count + (double)rough_width_pixel_remainder / range_recall);

                    Console.WriteLine("resolution = " + range_recall + ", Rough_value = " + new_scale);

                    // One cell per block: the block's highest remaining height, and the smallest
                    // depth already removed.
                    double[,] rough_absolute_hight_array = new double[rough_height_pixel_count, rough_width_pixel_count];
                    double[,] rough_removed_depth_array = new double[rough_height_pixel_count, rough_width_pixel_count];

                    for (int w = 0; w < rough_width_pixel_count - 1; w++)
                    {
                        for (int h = 0; h < rough_height_pixel_count - 1; h++)
                        {
                            double max_z = double.MinValue;
                            double min_removed_z = double.MaxValue;

                            // Scans the block's cells for the highest value (shallowest remaining
                            // cut) and the smallest removed depth.
                            for (int I_w = range_recall * w; I_w < range_recall * (w + 1); I_w++)
                            {
                                for (int I_h = range_recall * h; I_h < range_recall * (h + 1); I_h++)
                                {
                                    double nowtlayer_upper_z = absolute_hight_array[I_h, I_w];
                                    if (max_z < nowtlayer_upper_z)
                                        max_z = nowtlayer_upper_z;

                                    double nowtlayer_min_z = removed_depth_array[I_h, I_w];
                                    if (min_removed_z > nowtlayer_min_z)
                                        min_removed_z = nowtlayer_min_z;

                                }
                            }

                            // The shallowest cell sets the block's depth, so the coarse layer
                            // never cuts below any cell in the block; a cell above 0 leaves
                            // nothing to rough off.
                            if (max_z > 0)
                                max_z = 0;
                            rough_absolute_hight_array[h, w] = max_z;
                            rough_removed_depth_array[h, w] = min_removed_z;

                            double hight_new_scale = max_z + min_removed_z;
                            if (hight_new_scale < -3)
                            {
                                Console.WriteLine(hight_new_scale);
                            }

                            for (int I_w = range_recall * w; I_w < range_recall * (w + 1); I_w++)
                            {
                                for (int I_h = range_recall * h; I_h < range_recall * (h + 1); I_h++)
                                {
                                    // Takes the coarse cut out of every cell in the block, e.g.
                                    // cells -3 and -5 with max -3 become 0 and -2 for later
                                    // passes, which start from the rough layer's depth.
                                    absolute_hight_array[I_h, I_w] -= max_z;
                                    removed_depth_array[I_h, I_w] = hight_new_scale;
                                }
                            }
                        }
                    }


                    // The rough grid is traced with its own size and block scale, so coordinates
                    // come out in millimetres at block spacing.
                    rough_analize_props.width = rough_width_pixel_count;
                    rough_analize_props.height = rough_height_pixel_count;
                    rough_analize_props.pixel_to_abslute_length_ratio = new_scale;

                    // The outer loops each run once per layer; they exit when the inner search
                    // loop clears loop_flag.
                    bool loop_flag = true;
                    while (loop_flag)
                    {
                        loop_flag = true;
                        while (loop_flag)
                        {
                            List<string> each_script = new List<string>();
                            // The parenthesised line is a G-code comment that labels the block
                            // with active_prop's scale.
                            each_script.Add(String.Format("(resolution = {0})", active_prop.pixel_to_abslute_length_ratio));
                            loop_flag = true;

                            int now_point_w = 0;
                            int now_point_h = 0;
                            // Each round picks a start cell, traces one run from it and continues
                            // from where that run stopped, until no negative cell is left.
                            while (loop_flag)
                            {
                                DataTable ds = new DataTable();
                                ds.Columns.Add("X", Type.GetType("System.Int32"));
                                ds.Columns.Add("Y", Type.GetType("System.Int32"));
                                ds.Columns.Add("dist", Type.GetType("System.Double"));

                                double max_dist = double.MaxValue;
                                long hp_count = 0;
                                // Finds remaining cells, scanning each column of blocks before
                                // moving on; hp_count counts them for the progress message.
                                for (int w = 0; w < rough_analize_props.width - 1; w++)
                                {
                                    for (int h = 0; h < rough_analize_props.height - 1; h++)
                                    {
                                        //その場所が掘る部分であれば、
                                        double removed_d = rough_absolute_hight_array[h, w];
                                        if (removed_d < 0)
                                        {
                                            int first_w = w;
                                            int first_h = h;

                                            // Distance from the last stop point, taken as the
                                            // square root of the summed axis offsets.
                                            double dist = Math.Sqrt(Math.Abs(first_w - now_point_w) + Math.Abs(first_h - now_point_h));
                                            // A row is kept only when it is nearer than every
                                            // earlier one, so the table's rows shrink in distance.
                                            if (dist < max_dist)
                                            {
                                                DataRow dr = ds.NewRow();
                                                dr["X"] = first_w;
                                                dr["Y"] = first_h;
                                                dr["dist"] = dist;

                                                ds.Rows.Add(dr);

                                                max_dist = dist;
                                            }
                                            hp_count++;
                                        }
                                    }
                                }

                                // No negative cell left means this layer is finished.
                                if (ds.Rows.Count == 0)
                                {
                                    loop_flag = false;
                                }
                                else
                                {
                                    Console.WriteLine("Remaining quantity : " + hp_count);

                                    // The smallest distance is the remaining cell nearest the
                                    // last stop.
                                    DataRow[] DR = ds.Select("dist = MIN(dist)");


                                    int this_point_w = int.Parse(DR[0]["X"].ToString());
                                    int this_point_h = int.Parse(DR[0]["Y"].ToString());

                                    int next_point_w = 0;
                                    int next_point_h = 0;

                                    // Lowers the traced cells in both rough arrays and returns the
                                    // G-code for one cutting run.
                                    List<string> this_point_scripts = point_tracer(ref rough_absolute_hight_array, ref rough_removed_depth_array, this_point_h, this_point_w, rough_analize_props, out next_point_h, out next_point_w);

                                    // The next search measures distances from where this run
                                    // stopped.
                                    now_point_w = next_point_w;
                                    now_point_h = next_point_h;

                                    foreach (string str in this_point_scripts)
                                    {
                                        each_script.Add(str);
                                    }
                                }
                            }
                            output_list.Add(each_script);
                        }
                    }
                }
            }

            // Final pass at full resolution over what roughing left. It uses the same
            // search-and-trace loop as each rough layer, on absolute_hight_array and
            // removed_depth_array.
            bool loop_flag_basic = true;
            while (loop_flag_basic)
            {
                List<string> each_script = new List<string>();
                each_script.Add(String.Format("(resolution = {0})", active_prop.pixel_to_abslute_length_ratio));
                loop_flag_basic = true;

                int now_point_w = 0;
                int now_point_h = 0;
                while (loop_flag_basic)
                {
                    DataTable ds = new DataTable();
                    ds.Columns.Add("X", Type.GetType("System.Int32"));
                    ds.Columns.Add("Y", Type.GetType("System.Int32"));
                    ds.Columns.Add("dist", Type.GetType("System.Double"));

                    double max_dist = double.MaxValue;
                    long hp_count = 0;
                    for (int w = 0; w < active_prop.width; w++)
                    {
                        for (int h = 0; h < active_prop.height; h++)
                        {
                            //その場所が掘る部分であれば、
                            double removed_d = absolute_hight_array[h, w];
                            if (removed_d < 0)
                            {
                                int first_w = w;
                                int first_h = h;

                                double dist = Math.Sqrt(Math.Abs(first_w - now_point_w) + Math.Abs(first_h - now_point_h));
                                if (dist < max_dist)
                                {
                                    DataRow dr = ds.NewRow();
                                    dr["X"] = first_w;
                                    dr["Y"] = first_h;
                                    dr["dist"] = dist;

                                    ds.Rows.Add(dr);

                                    max_dist = dist;
                                }
                                hp_count++;
                            }
                        }
                    }

                    if (ds.Rows.Count == 0)
                    {
                        loop_flag_basic = false;
                    }
                    else
                    {
                        Console.WriteLine("Remaining quantity : " + hp_count);

                        // The smallest distance is the remaining cell nearest the last stop.
                        DataRow[] DR = ds.Select("dist = MIN(dist)");


                        int this_point_w = int.Parse(DR[0]["X"].ToString());
                        int this_point_h = int.Parse(DR[0]["Y"].ToString());

                        int next_point_w = 0;
                        int next_point_h = 0;

                        // Traces one run and lowers the cells it passes, in place.
                        List<string> this_point_scripts = point_tracer(ref absolute_hight_array, ref removed_depth_array, this_point_h, this_point_w, active_prop, out next_point_h, out next_point_w);

                        now_point_w = next_point_w;
                        now_point_h = next_point_h;

                        foreach (string str in this_point_scripts)
                        {
                            each_script.Add(str);
                        }
                    }
                }
                output_list.Add(each_script);
            }



            // Flattens all blocks into one column after a leading G90 line.
            DataTable output_dt = list_list_to_datatable(output_list);

            // The file is named after the input CSV plus the suffix, inside the output folder.
            string output = Path.Combine(active_prop.output_folder_path, active_prop.file_name + output_file_name + " .nc");
            CSV_DataTable_tools.ConvertDataTableToCsv(output_dt, output);
        }

        /// <summary>
        /// Carries the settings into count_removed_plain by reference.
        /// </summary>
        struct each_move_mem
        {
            public analyze_props file_trans_prop;

        }

        /// <summary>
        /// Cuts one pass at a cell and returns the total depth removed there, which is used as the
        /// tool's Z. absolute_array rises by one_pass_depth towards 0 and removed_array falls by
        /// the same amount. Any overshoot above 0 is handed back, so a cell is never cut past its
        /// target. For example, at -1.5 with a 1 mm pass, the first call gives Z -1, and the second
        /// gives 0 and Z -1.5.
        /// </summary>
        static double count_removed_plain(ref double[,] absolute_array, ref double[,] removed_array, int next_h, int next_w, ref each_move_mem input_mem)
        {
            each_move_mem this_mem = input_mem;

            absolute_array[next_h, next_w] += this_mem.file_trans_prop.one_pass_depth;
            removed_array[next_h, next_w] -= this_mem.file_trans_prop.one_pass_depth;

            // Pulls the overshoot back to 0 and returns the same amount to the removed depth.
            if (absolute_array[next_h, next_w] > 0)
            {
                double overshoot = Math.Abs(absolute_array[next_h, next_w]);
                absolute_array[next_h, next_w] -= overshoot;
                removed_array[next_h, next_w] += overshoot;
            }

            return removed_array[next_h, next_w];

        }

        /// <summary>
        /// Builds one cutting run from a start cell. It rapids to the start, turns the spindle on
        /// and plunges one pass. It then keeps stepping to the deepest remaining neighbour, cutting
        /// one pass at each cell, until can_move_dirction returns 5. Both arrays are changed in
        /// place, and the stop cell is returned through the out parameters.
        /// </summary>
        static List<string> point_tracer(ref double[,] absolute_hight_array, ref double[,] removed_height_array, int start_h, int start_w, analyze_props file_trans_prop, out int next_from_h, out int next_from_w)
        {
            each_move_mem this_mem;
            this_mem.file_trans_prop = file_trans_prop;

            List<string> scripts = new List<string>();

            int next_from_h_num = 0;
            int next_from_w_num = 0;

            string G00 = @"G00";
            // Grid indices become millimetres, e.g. 0.5 mm per cell and w=10, h=4 give X5.0000
            // Y2.0000.
            double start_w_cord = this_mem.file_trans_prop.pixel_to_abslute_length_ratio * start_w;
            double start_h_cord = this_mem.file_trans_prop.pixel_to_abslute_length_ratio * start_h;
            string X = "X" + start_w_cord.ToString("F4");
            string Y = "Y" + start_h_cord.ToString("F4");

            string move_a = G00 + " " + X + " " + Y;
            scripts.Add(move_a);

            // M3 starts the spindle at spindle_rpm.
            string M3 = @"M3";
            string S = @"S" + this_mem.file_trans_prop.spindle_rpm.ToString();
            scripts.Add(M3 + " " + S);

            if (!(this_mem.file_trans_prop.one_pass_depth == double.MaxValue))
            {
                // The plunge depth is the depth removed after cutting the start cell once.
                double Z = count_removed_plain(ref absolute_hight_array, ref removed_height_array, start_h, start_w, ref this_mem);

                string F_num = "F" + this_mem.file_trans_prop.z_lower_speed.ToString();
                string move_b = "G01 Z " + Z.ToString("F4") + F_num;
                scripts.Add(move_b);
            }

            bool end_flag = false;
            int next_target_h = start_h;
            int next_target_w = start_w;

            // Z of the last recorded move, starting at the plunge; a change in it forces the
            // pending move to be written.
            double nowtlayer_z = removed_height_array[start_h, start_w];

            // The pending G1 move; it is held back so that a straight run at one Z is written as
            // one move to its end. Only a level pending move may be merged into the next step.
            string move_C = "";
            bool move_C_level = true;
            // Starts as 5, the code for staying in place.
            int last_dir = 5;
            while (!end_flag)
            {
                //Directionで移動する方向を決め、移動してしまう。
                //現在位置の座標は変わる。
                double next_destination = 0;
                // Directions are numbered 1 to 9 as a 3×3 grid around the current cell, with 5 the
                // cell itself; the switch below moves w and h to match.
                int Direction = can_move_dirction(this_mem.file_trans_prop, absolute_hight_array, next_target_h, next_target_w);
                switch (Direction)
                {
                    case 1:
                        next_target_w--;
                        next_target_h++;
                        break;
                    case 2:
                        next_target_h++;
                        break;
                    case 3:
                        next_target_w++;
                        next_target_h++;
                        break;
                    case 4:
                        next_target_w--;
                        break;
                    // No deeper neighbour: the run ends here and this cell becomes the next search
                    // origin.
                    case 5:

                        end_flag = true;
                        next_from_h_num = next_target_h;
                        next_from_w_num = next_target_w;
                        break;

                    case 6:
                        next_target_w++;
                        break;
                    case 7:
                        next_target_w--;
                        next_target_h--;
                        break;
                    case 8:
                        next_target_h--;
                        break;
                    case 9:
                        next_target_w++;
                        next_target_h--;
                        break;
                }
                // Every step cuts the new cell one more pass; the final stay cuts nothing.
                if (!end_flag)
                    next_destination = count_removed_plain(ref absolute_hight_array, ref removed_height_array, next_target_h, next_target_w, ref this_mem);

                // When the direction or Z changes, or the pending move itself changed Z, the
                // previous run is over, so its last move is written. For example, three steps
                // right at one Z followed by a turn write only the third step.
                if (Direction != last_dir || next_destination != nowtlayer_z || !move_C_level)
                {
                    scripts.Add(move_C);
                }

                // Prepares the move to the new cell without writing it; the next direction or Z
                // change decides when it is written.
                if (!end_flag)
                {
                    string G = @"G1";
                    double X_new = this_mem.file_trans_prop.pixel_to_abslute_length_ratio * next_target_w;
                    double Y_new = this_mem.file_trans_prop.pixel_to_abslute_length_ratio * next_target_h;
                    double Z_new = next_destination;
                    string Xx = "X" + X_new.ToString("F4");
                    string Yy = "Y" + Y_new.ToString("F4");
                    string Zz = "Z" + Z_new.ToString("F4");
                    string F = "F" + this_mem.file_trans_prop.x_y_move_speed.ToString();

                    string move_all = G + " " + Xx + " " + Yy + " " + Zz + " " + F;
                    last_dir = Direction;
                    move_C_level = next_destination == nowtlayer_z;
                    nowtlayer_z = next_destination;

                    move_C = move_all;
                }
            }

            // M5 stops the spindle.
            string M5 = @"M5";
            string S_ = "S0";
            scripts.Add(M5 + " " + S_);

            if (!(this_mem.file_trans_prop.one_pass_depth == double.MaxValue))
            {
                // Raises the tool to z_raise_hight before the next run's rapid move.
                string raise = "G00 Z" + this_mem.file_trans_prop.z_raise_hight.ToString("F4");
                scripts.Add(raise);
            }

            // An empty line separates runs in the output.
            scripts.Add("");

            next_from_h = next_from_h_num;
            next_from_w = next_from_w_num;
            return scripts;
        }
        /// <summary>
        /// Picks the neighbour with the lowest value among cells still to cut, including the
        /// current cell as 5. Neighbours are checked from 1 to 9 with edge checks so indices stay
        /// inside the grid. A later cell wins only when strictly lower, so ties keep the earlier
        /// number. It returns 5 when nothing below 0 is nearer or lower.
        /// </summary>
        static int can_move_dirction(analyze_props file_trans_prop, double[,] this_layer, int now_h, int now_w)
        {
            int return_num = 5;
            // Holds the lowest value accepted so far; starting at 0 means only cells still to cut
            // can be chosen.
            double highest_z = 0;
            if (!(now_w == 0) && !(now_h == this_layer.GetLength(0) - 1) && this_layer[now_h + 1, now_w - 1] < 0 && this_layer[now_h + 1, now_w - 1] < highest_z)
            {
                return_num = 1;
                highest_z = this_layer[now_h + 1, now_w - 1];
            }
            if (!(now_h == this_layer.GetLength(0) - 1) && this_layer[now_h + 1, now_w] < 0 && this_layer[now_h + 1, now_w] < highest_z)
            {
                return_num = 2;
                highest_z = this_layer[now_h + 1, now_w];
            }
            if (!(now_w == this_layer.GetLength(1) - 1) && !(now_h == this_layer.GetLength(0) - 1) && this_layer[now_h + 1, now_w + 1] < 0 && this_layer[now_h + 1, now_w + 1] < highest_z)
            {
                return_num = 3;
                highest_z = this_layer[now_h + 1, now_w + 1];
            }
            if (!(now_w == 0) && this_layer[now_h, now_w - 1] < 0 && this_layer[now_h, now_w - 1] < highest_z)
            {
                return_num = 4;
                highest_z = this_layer[now_h, now_w - 1];
            }
            if (this_layer[now_h, now_w] < 0 && this_layer[now_h, now_w] < highest_z)
            {
                return_num = 5;
                highest_z = this_layer[now_h, now_w];
            }
            if (!(now_w == this_layer.GetLength(1) - 1) && this_layer[now_h, now_w + 1] < 0 && this_layer[now_h, now_w + 1] < highest_z)
            {
                return_num = 6;
                highest_z = this_layer[now_h, now_w + 1];
            }
            if (!(now_w == 0) && !(now_h == 0) && this_layer[now_h - 1, now_w - 1] < 0 && this_layer[now_h - 1, now_w - 1] < highest_z)
            {
                return_num = 7;
                highest_z = this_layer[now_h - 1, now_w - 1];
            }
            if (!(now_h == 0) && this_layer[now_h - 1, now_w] < 0 && this_layer[now_h - 1, now_w] < highest_z)
            {
                return_num = 8;
                highest_z = this_layer[now_h - 1, now_w];
            }
            if (!(now_w == this_layer.GetLength(1) - 1) && !(now_h == 0) && this_layer[now_h - 1, now_w + 1] < 0 && !(now_h == 0) && this_layer[now_h - 1, now_w + 1] < highest_z)
            {
                return_num = 9;
                highest_z = this_layer[now_h - 1, now_w + 1];
            }

            return return_num;
        }


        /// <summary>
        /// Returns a widened copy of the height grid in which each cell takes the highest input
        /// height within the tool's reach, so the cutter does not cut into nearby higher ground.
        /// Cells too close to an edge are set to 0 and are not cut.
        /// </summary>
        public static double[,] tool_diamater_comp_method(double[,] input_arr, analyze_props this_prop)
        {
            double[,] hight_array = new double[input_arr.GetLength(0), input_arr.GetLength(1)];
            for (int i = 0; i < input_arr.GetLength(0); i++)
            {
                for (int j = 0; j < input_arr.GetLength(1); j++)
                {
                    hight_array[i, j] = input_arr[i, j];
                }
            }

            // Tool radius in cells, e.g. 3 mm diameter at 0.5 mm per cell gives 3.
            double tool_rad_in = this_prop.tool_diamater / this_prop.pixel_to_abslute_length_ratio / 2;
            int scan_range = (int)Math.Ceiling(tool_rad_in);
            for (int y = 0; y < input_arr.GetLength(0); y++)
            {
                Console.WriteLine(String.Format("Tool diameter correction in progress. {0} / {1}", y, input_arr.GetLength(0)));
                for (int x = 0; x < input_arr.GetLength(1); x++)
                {
                    // Cells closer to an edge than scan_range cannot hold the whole tool and are
                    // marked here.
                    bool not_count_flag = false;

                    // Distances from the cell to the first and last row, and to the first and last
                    // column, measured in cells.
                    double len_left = Math.Abs(y);
                    double len_right = Math.Abs(y - input_arr.GetLength(0));
                    double len_top = Math.Abs(x);
                    double len_down = Math.Abs(x - input_arr.GetLength(1));
                    double len_left_right = Math.Min(len_left, len_right);
                    double len_top_down = Math.Min(len_top, len_down);
                    double len_corner = Math.Sqrt(Math.Pow(len_left_right, 2) + Math.Pow(len_top_down, 2));
                    double len_min = Math.Min(Math.Min(len_left_right, len_top_down), len_corner);

                    if (len_min < scan_range)
                    {
                        not_count_flag = true;
                    }

                    if (not_count_flag)
                    {
                        hight_array[y, x] = 0;
                    }
                    else
                    {
                        // Looks over a square window of scan_range cells on each side, clipped to
                        // the grid, for the highest input height.
                        double max_h = double.MinValue;

                        int start_y = y - scan_range;
                        int end_y = y + scan_range;
                        int start_x = x - scan_range;
                        int end_x = x + scan_range;
                        if (start_y < 0)
                        {
                            start_y = 0;
                        }
                        if (!(end_y < input_arr.GetLength(0)))
                        {
                            end_y = input_arr.GetLength(0);
                        }
                        if (start_x < 0)
                        {
                            start_x = 0;
                        }
                        if (!(end_x < input_arr.GetLength(0)))
                        {
                            end_x = input_arr.GetLength(1);
                        }

                        // scan_x runs over rows and scan_y over columns of input_arr.
                        for (int scan_x = start_y; scan_x < end_y; scan_x++)
                        {
                            for (int scan_y = start_x; scan_y < end_x; scan_y++)
                            {
                                // Distance to the window cell in cells; only cells under
                                // scan_range are counted.
                                double tool_rad = Math.Sqrt(Math.Pow(x - scan_y, 2) + Math.Pow(y - scan_x, 2));
                                if (tool_rad < scan_range)
                                {
                                    if (max_h < input_arr[scan_x, scan_y])
                                    {
                                        max_h = input_arr[scan_x, scan_y];
                                    }
                                }
                            }
                        }
                        // Heights are taken from input_arr, not the copy, so widened cells do not
                        // widen their neighbours again.
                        hight_array[y, x] = max_h;
                    }
                }
            }

            return hight_array;
        }

        /// <summary>
        /// Builds the output table with a single unnamed column, one G-code line per row.
        /// </summary>
        static DataTable list_list_to_datatable(List<List<string>> input_list)
        {
            DataTable output_table = new DataTable();
            output_table.Columns.Add();

            DataRow dr_0 = output_table.NewRow();
            // G90 sets absolute positioning for every coordinate that follows.
            dr_0[0] = "G90";
            output_table.Rows.Add(dr_0);


            foreach (List<string> sc in input_list)
            {
                foreach (string row in sc)
                {
                    DataRow work_dr = output_table.NewRow();
                    work_dr[0] = row;
                    output_table.Rows.Add(work_dr);
                }
            }
            return output_table;
        }
    }



}
