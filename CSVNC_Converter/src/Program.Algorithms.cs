/*
 * Turns a CSV grid of height values into an NC toolpath file. Main reads the grid, flips its rows
 * so the first CSV row lands at the highest row index, optionally applies tool diameter
 * compensation, then hands the array to hight_array_to_nc_program. That method works on a copy: an
 * optional roughing stage reduces the grid to ever smaller blocks, removes each block's highest
 * value from the full-resolution copy and traces paths over the coarse grid. A fine stage then
 * traces paths over whatever negative residue remains. Every pass yields a list of strings, and
 * all of them are written as one CSV with an .nc extension.
 */
using Atsumic_tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CSVNC_Converter
{
    public partial class Program
    {
        [STAThread]
        static public void Main(Algorithms.analyze_props file_trans_prop)
        {
            // file_name is joined with the output suffix to name the result file.
            file_trans_prop.file_name = Path.GetFileNameWithoutExtension(file_trans_prop.analize_file_path);

            Console.WriteLine("CSV file loading...");
            // Every cell must later parse as a double at the inner loop below.
            DataTable dt_input = CSV_DataTable_tools.csv_to_datatable(file_trans_prop.analize_file_path, false);

            file_trans_prop.width = dt_input.Columns.Count;
            file_trans_prop.height = dt_input.Rows.Count;
            // Millimetres per grid column, e.g. 50 mm over 500 columns gives 0.1; roughing block
            // sizes and pass scales are derived from it.
            file_trans_prop.pixel_to_abslute_length_ratio = (double)file_trans_prop.width_length_mm / file_trans_prop.width;
            double[,] input_data = new double[file_trans_prop.height, file_trans_prop.width];

            for (int h = 0; h < dt_input.Rows.Count; h++)
            {
                for (int w = 0; w < dt_input.Columns.Count; w++)
                {
                    // Row h goes to index height-h-1, so with 3 rows CSV row 0 becomes array row
                    // 2. double.Parse throws on an empty or non-numeric cell, ending the
                    // conversion.
                    input_data[file_trans_prop.height - h - 1, w] = double.Parse(dt_input.Rows[h][w].ToString());
                }
            }

            if (file_trans_prop.tool_diamater_compensation)
            {
                // Compensation replaces the array before any path work, so both stages see the
                // compensated heights.
                input_data = Algorithms.Program.tool_diamater_comp_method(input_data, file_trans_prop);
            }

            Console.WriteLine("analyzing...");

            Algorithms.Program.hight_array_to_nc_program(input_data, file_trans_prop, "_result");
        }

        private static void hight_array_to_nc_program(double[,] hight_array, Algorithms.analyze_props input_prop, string output_file_name)
        {
            // Cloned so the depth change below does not reach the caller's properties.
            Algorithms.analyze_props work_prop = input_prop.Clone();
            if (output_file_name == "_laser_result")
            {
                // Only the "_laser_result" output gets an unlimited one_pass_depth.
                work_prop.one_pass_depth = double.MaxValue;
            }
            List<List<string>> points = new List<List<string>>();
            // The caller's array is copied twice, so hight_array itself is never modified.
            // Array.Copy copies all elements of the same-shape 2D array in row-major order, giving
            // absolute_hight_array its own storage for roughing and tracing to change.
            double[,] work_height_array = new double[hight_array.GetLength(0), hight_array.GetLength(1)];
            for (int h = 0; h < hight_array.GetLength(0); h++)
            {
                for (int w = 0; w < hight_array.GetLength(1); w++)
                {
                    work_height_array[h, w] = hight_array[h, w];
                }
            }
            double[,] absolute_hight_array = new double[work_height_array.GetLength(0), work_height_array.GetLength(1)];
            Array.Copy(work_height_array, absolute_hight_array, work_height_array.Length);
            // Starts all zero.
            double[,] cut_mark = new double[absolute_hight_array.GetLength(0), absolute_hight_array.GetLength(1)];

            ///roughing start
            if (work_prop.Roughing)
            {
                // Block size in grid cells, e.g. Roughing_value 2 mm at 0.1 mm per cell gives 20.
                // Integer halving then gives passes of 20, 10, 5 and 2.
                int resolution_max = (int)Math.Ceiling(work_prop.Roughing_value / work_prop.pixel_to_abslute_length_ratio);

                // Describes the coarse grid handed to the tracer; its size and scale are
                // overwritten on every pass.
                Algorithms.analyze_props work_prop2 = input_prop.Clone();
                work_prop2.pixel_to_abslute_length_ratio = work_prop.Roughing_value;

                //間引き処理
                // Each pass halves the block size. The loop stops before 1 because full resolution
                // is left to the fine pass.
                for (int resolution = resolution_max; resolution > 1; resolution /= 2)
                {
                    int width_max = (int)Math.Floor((double)work_prop.width / resolution);
                    int width_amari = work_prop.width % resolution;
                    int height_max = (int)Math.Floor((double)work_prop.height / resolution);
                    int height_amari = work_prop.height % resolution;

                    // Equals the base ratio times resolution, e.g. 105 columns over 10.5 mm at
                    // resolution 20: 10.5 / (5 + 5/20) = 2.0 mm per block.
                    double pixel_to_abslute_length_ratio_int = work_prop.width_length_mm / (width_max + ((double)width_amari / resolution));

                    Console.WriteLine("resolution = " + resolution + ", Rough_value = " + pixel_to_abslute_length_ratio_int);

                    // Allocated fresh for each pass, so no coarse result carries over.
                    double[,] roughing_height_array_low_resolution = new double[height_max, width_max];
                    double[,] roughing_cut_mark_low_resolution = new double[height_max, width_max];
                    // 区画内の最大値と最小値を洗い出す
                    for (int w = 0; w < width_max - 1; w++)
                    {
                        // Only blocks below index width_max-1 and height_max-1 are filled. The
                        // last block row and column keep 0, which the path search treats as
                        // nothing to cut.
                        for (int h = 0; h < height_max - 1; h++)
                        {
                            double work_max = double.MinValue;
                            double work_min = double.MaxValue;
                            for (int p = resolution * w; p < resolution * (w + 1); p++)
                            {
                                for (int q = resolution * (h); q < resolution * (h + 1); q++)
                                {
                                    // q indexes rows and p columns, matching the [h, w] layout
                                    // built in Main.
                                    double cell_height = absolute_hight_array[q, p];
                                    if (work_max < cell_height)
                                    {
                                        work_max = cell_height;
                                    }

                                    double cell_cut_mark = cut_mark[q, p];
                                    if (work_min > cell_cut_mark)
                                    {
                                        work_min = cell_cut_mark;
                                    }
                                }
                            }
                            // The block's highest (shallowest) value becomes its coarse depth, so
                            // a coarse cut never goes below any cell in the block.
                            roughing_height_array_low_resolution[h, w] = work_max;
                            roughing_cut_mark_low_resolution[h, w] = work_min;

                            for (int p = resolution * w; p < resolution * (w + 1); p++)
                            {
                                for (int q = resolution * (h); q < resolution * (h + 1); q++)
                                {
                                    // Leaves each cell's remaining depth below the block maximum,
                                    // always zero or less. E.g. block -3, -1, -2, -5 has maximum
                                    // -1 and keeps -2, 0, -1, -4. Finer passes and the fine stage
                                    // work only on this residue.
                                    absolute_hight_array[q, p] -= work_max;
                                    cut_mark[q, p] = work_min;
                                }
                            }

                        }
                    }

                    work_prop2.width = width_max;
                    work_prop2.height = height_max;
                    work_prop2.pixel_to_abslute_length_ratio = pixel_to_abslute_length_ratio_int;

                    // Runs once, because the inner loop ends only by setting work_flag to false.
                    bool work_flag = true;
                    while (work_flag)
                    {
                        //一連の経路リスト
                        List<string> ranges = new List<string>();
                        // A parenthesised NC comment holding work_prop's full-resolution ratio,
                        // not the coarse pass scale.
                        ranges.Add(string.Format("(resolution = {0})", work_prop.pixel_to_abslute_length_ratio));

                        work_flag = true;
                        int x_pointer = 0;
                        int y_pointer = 0;
                        while (work_flag)
                        {
                            //経路を求める範囲
                            DataTable tmp = new DataTable();
                            tmp.Columns.Add("X", Type.GetType("System.Int32"));
                            tmp.Columns.Add("Y", Type.GetType("System.Int32"));
                            tmp.Columns.Add("dist", Type.GetType("System.Double"));
                            double max_dist = double.MinValue;
                            long remain = 0;
                            for (int w = 0; w < work_prop2.width - 1; w++)
                            {
                                for (int h = 0; h < work_prop2.height - 1; h++)
                                {
                                    //Z座標が深さより深い→切削する点だよ
                                    if (roughing_height_array_low_resolution[h, w] < 0)
                                    {
                                        // Square root of the Manhattan distance from the last
                                        // trace end. It keeps the same ordering as the plain sum.
                                        double dist = Math.Sqrt(Math.Abs(w - x_pointer) + Math.Abs(h - y_pointer));

                                        // A row is added only when the distance grows, so the
                                        // table's distances rise row by row.
                                        if (max_dist < dist)
                                        {
                                            DataRow dr_tmp = tmp.NewRow();
                                            dr_tmp["X"] = w;
                                            dr_tmp["Y"] = h;
                                            dr_tmp["dist"] = dist;
                                            tmp.Rows.Add(dr_tmp);
                                            max_dist = dist;
                                        }
                                        remain++;
                                    }
                                }
                            }

                            if (tmp.Rows.Count == 0)
                            {
                                work_flag = false;
                                continue;
                            }

                            // Because distances rise, the minimum is always the first row added.
                            // That is the first negative cell met scanning columns from w = 0,
                            // each from h = 0.
                            DataRow[] drs = tmp.Select("dist = MIN(dist)");
                            int maker_w = int.Parse(drs[0]["X"].ToString());
                            int maker_h = int.Parse(drs[0]["Y"].ToString());

                            // remain counts every negative cell in the scanned range, not just the
                            // candidates.
                            Console.WriteLine("Remaining quantity : " + remain);


                            int return_work_x_pointer = 0;
                            int return_work_y_pointer = 0;
                            // The array is passed by ref and the tracer's end position becomes
                            // the reference point for the next search. The loop ends only once no
                            // negative cell remains, so each trace must clear the cells it covers
                            // or the loop never exits.
                            List<string> work_points = Algorithms.Program.point_tracer(ref roughing_height_array_low_resolution, maker_h, maker_w, work_prop2, output_file_name, out return_work_y_pointer, out return_work_x_pointer);
                            // The next search measures from where this trace ended.
                            x_pointer = return_work_x_pointer;
                            y_pointer = return_work_y_pointer;
                            foreach (string val in work_points)
                            {
                                ranges.Add(val);
                            }

                        }
                        // Each pass or stage becomes one list, started by its header string.
                        points.Add(ranges);
                    }
                }
            }

            ///fine_cut_start
            bool fine_cut_enable = true;
            // Runs once for the same reason as the roughing loop. It traces the full-resolution
            // residue with work_prop's original scale.
            while (fine_cut_enable)
            {
                //一連の経路リスト
                List<string> ranges = new List<string>();
                ranges.Add(string.Format("(resolution = {0})", work_prop.pixel_to_abslute_length_ratio));
                fine_cut_enable = true;
                int x_pointer = 0;
                int y_pointer = 0;
                //経路をトレースするループ
                while (fine_cut_enable)
                {
                    //経路を求める範囲
                    DataTable tmp = new DataTable();
                    tmp.Columns.Add("X", Type.GetType("System.Int32"));
                    tmp.Columns.Add("Y", Type.GetType("System.Int32"));
                    tmp.Columns.Add("dist", Type.GetType("System.Double"));
                    double max_dist = double.MinValue;
                    long remain = 0;
                    for (int w = 0; w < work_prop.width - 1; w++)
                    {
                        for (int h = 0; h < work_prop.height - 1; h++)
                        {
                            // After roughing, only depth below the coarse cuts is still negative
                            // here. Without roughing it is the raw compensated heights.
                            if (absolute_hight_array[h, w] < 0)
                            {
                                double dist = Math.Sqrt(Math.Abs(w - x_pointer) + Math.Abs(h - y_pointer));

                                if (max_dist < dist)
                                {
                                    DataRow dr_tmp = tmp.NewRow();
                                    dr_tmp["X"] = w;
                                    dr_tmp["Y"] = h;
                                    dr_tmp["dist"] = dist;
                                    tmp.Rows.Add(dr_tmp);
                                    max_dist = dist;
                                }
                                remain++;
                            }
                        }
                    }
                    if (tmp.Rows.Count == 0)
                    {
                        fine_cut_enable = false;
                        continue;
                    }

                    // Same selection as roughing: the first negative cell in scan order.
                    DataRow[] drs = tmp.Select("dist = MIN(dist)");
                    int maker_w = int.Parse(drs[0]["X"].ToString());
                    int maker_h = int.Parse(drs[0]["Y"].ToString());

                    Console.WriteLine("Remaining quantity : " + remain);

                    int return_work_x_pointer = 0;
                    int return_work_y_pointer = 0;
                    // Like the roughing call, it must clear the cells it covers or this loop never
                    // exits.
                    List<string> work_points = Algorithms.Program.point_tracer(ref absolute_hight_array, maker_h, maker_w, work_prop, output_file_name, out return_work_y_pointer, out return_work_x_pointer);
                    x_pointer = return_work_x_pointer;
                    y_pointer = return_work_y_pointer;
                    foreach (string val in work_points)
                    {
                        ranges.Add(val);
                    }

                }
                points.Add(ranges);
            }
            // Roughing passes come first in the table, fine cut last.
            DataTable dt_out = Algorithms.Program.list_list_to_datatable(points);

            // E.g. file_name "part" gives "part_result .nc", with a space before the extension.
            string save_file_name = Path.Combine(work_prop.output_folder_path, work_prop.file_name + output_file_name + " .nc");
            CSV_DataTable_tools.ConvertDataTableToCsv(dt_out, save_file_name, false, false);
        }
    }
}
