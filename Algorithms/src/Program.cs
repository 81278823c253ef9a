/*
 * Turns a grid of heights, in which negative cells are depths still to be removed, into NC program
 * lines and writes them as a one-column CSV file. hight_array_to_nc_program can first rough the
 * grid in coarse blocks whose size halves on each pass; it then repeatedly finds the negative cell
 * nearest the last tool position and hands that cell to point_tracer. point_tracer grows the
 * nonzero region around the cell, splits it into groups, stacks each cell into depth steps, and
 * walks the points with a branch stack for backtracking. It then shortens out-and-back stretches
 * with min_root_tbl_searcher, swaps some backtracks for lifts and formats G-code lines. It sets
 * the traced cells to 0 in the array it receives by ref, which is how the caller's search moves on
 * to other cells. list_list_to_datatable flattens the settings and all passes under a G90 line;
 * the remaining methods convert images, write grey-scale bitmaps, widen heights by a tool radius
 * and rank neighbour moves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Atsumic_tools;
using Time_mesure;

namespace Algorithms
{
    /// <summary>
    /// Holds only static members, so all state travels through parameters, the analyze_props
    /// objects and the arrays passed by ref.
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
        }



        /// <summary>
        /// Asks System.Drawing's ImageConverter for the byte[] form of img. The cast holds because
        /// byte[] is the requested target type, and the method does no conversion of its own.
        /// </summary>
        public static byte[] ImageToByteArray(System.Drawing.Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }








        /// <summary>
        /// mm→hight_array(byte[,])→nc_program
        /// </summary>
        /// <param name="hight_array">0～255(byte) 255が一番高い</param>
        /// <param name="input_prop"></param>
        /// <param name="output_file_name"></param>
        public static void hight_array_to_nc_program(double[,] hight_array ,analyze_props input_prop , string output_file_name )
        {
            // Settings adjusted below, such as one_pass_depth, are written to the object returned
            // by Clone rather than to input_prop itself. point_tracer later also writes x_center
            // and y_center onto whichever props object it receives.
            var file_trans_prop = input_prop.Clone();
            // isNotSeparation decides whether the full-resolution pass at the end runs. With
            // Roughing on, that final pass is skipped.
            bool isNotSeparation = true;

            if (file_trans_prop.Roughing) 
            {
                isNotSeparation = false;
            }

            // The two laser output names switch on laser behaviour here, in the roughing test
            // below and inside point_tracer, so these string comparisons have to stay identical in
            // every place.
            if (output_file_name=="_laser_pointing_result" || output_file_name=="_laser_writing_result")
            {
                // Laser runs get Double.MaxValue as the depth per pass, and this is the value the
                // settings header records. point_tracer swaps it for 1000000 while tracing,
                // because (decimal)Double.MaxValue would throw OverflowException.
                file_trans_prop.one_pass_depth = Double.MaxValue;
            }



            // One inner list per pass; each list becomes a block of NC lines in the output file,
            // in the order the lists were added.
            var nc_list = new List<List<String>>();
            // Copies element by element, so the cutting below never changes the caller's
            // hight_array.
            var hignt_array_copy = new double[hight_array.GetLength(0), hight_array.GetLength(1)];


            for (int h = 0; h < hight_array.GetLength(0); h++)
            {
                for (int w = 0; w < hight_array.GetLength(1); w++)
                {
                    hignt_array_copy[h, w] = hight_array[h, w];
                }
            }
            // minus_array is the working grid: roughing subtracts from it, and the final pass
            // hands it to point_tracer by ref. Array.Copy treats the two 2-D arrays of the same
            // shape as flat row-major sequences of Length elements.
            double[,] minus_array = new double[hignt_array_copy.GetLength(0), hignt_array_copy.GetLength(1)];
            Array.Copy(hignt_array_copy, minus_array, hignt_array_copy.Length);
            // Starts as all zeros; the roughing loop reads block minimums from it and writes them
            // back.
            double[,] minus_array_min = new double[minus_array.GetLength(0), minus_array.GetLength(1)];







            // Roughing runs only when it is requested, and never for the two laser output names.
            if (file_trans_prop.Roughing&&output_file_name!= "_laser_pointing_result"&&output_file_name!= "_laser_writing_result")
            {
                // Block edge in pixels, rounded up. Example: Roughing_value 2.0 and
                // pixel_to_abslute_length_ratio 0.1 give 20, so the passes below use blocks of 20,
                // 10, 5 and 2 pixels. Integer halving then reaches 1, which ends the loop.
                int resolution_box = (int)Math.Ceiling( file_trans_prop.Roughing_value/ file_trans_prop.pixel_to_abslute_length_ratio);

                // parm_set describes the coarse grid to point_tracer; its width, height and
                // pixel_to_abslute_length_ratio are replaced for each resolution below.
                analyze_props parm_set =input_prop.Clone();
                parm_set.pixel_to_abslute_length_ratio = file_trans_prop.Roughing_value;

                // resolution_box の半分に削り落とす、最小値 + resolution_box が 終点 
                for (int resolution = resolution_box; resolution >1;  resolution /= 2)
                {


                    // Counts the whole blocks across and the pixels left over. Example: width 105
                    // at resolution 20 gives 5 blocks and 5 leftover pixels.
                    int loop_width = (int)Math.Floor((double)file_trans_prop.width / resolution);
                    int suju_width = file_trans_prop.width % resolution;

                    // Leftover rows are dropped here; vertically only whole blocks are counted.
                    int loop_height = (int)Math.Floor((double)file_trans_prop.height / resolution);


                    // Millimetres per block, counting the leftover strip as a fraction of a block.
                    // Continuing the example with width_length_mm 10.5: 10.5 / (5 + 5/20) = 2.0.
                    double new_ratios = file_trans_prop.width_length_mm / (loop_width+(double)suju_width/resolution); 

                    Console.WriteLine("resolution = "+resolution.ToString() + ", Rough_value = "+ new_ratios.ToString());


                    // rough_array holds one cell per block and is the grid point_tracer traces for
                    // this resolution. rough_array_min is filled alongside it with block minimums.
                    double[,] rough_array = new double[loop_height, loop_width];
                    double[,] rough_array_min = new double[loop_height, loop_width]; 
                    

                    // Blocks are visited column by column, and each block covers resolution ×
                    // resolution pixels of minus_array.
                    for (int w = 0; w < loop_width-1; w++)
                    {
                        for (int h = 0; h < loop_height-1; h++)
                        {
                            // max collects the shallowest (highest) remaining value in the block;
                            // min collects the smallest value of minus_array_min there.
                            double max = double.MinValue;
                            double min = double.MaxValue;

                            for (int w_in = resolution * w; w_in < resolution * (w + 1); w_in++)
                            {
                                for (int h_in = resolution * h; h_in < resolution * (h + 1); h_in++)
                                {
                                    double new_hgt = minus_array[h_in, w_in];
                                    if (max<new_hgt)
                                    {
                                        max = new_hgt;
                                    }

                                    double new_min = minus_array_min[h_in, w_in];
                                    if (min>new_min)
                                    {
                                        min = new_min;
                                    }

                                }
                            }
                            // A cell above 0 leaves nothing in the block to rough off.
                            if (max > 0)
                            {
                                max = 0;
                            }
                            // The clamped maximum becomes the block's depth. Cutting the whole
                            // block to that level takes no cell below its own value. Example:
                            // cells -3, -5 and -2 give -2.
                            rough_array[h, w] = max;
                            rough_array_min[h, w] = min;


                            for (int w_in = resolution * w; w_in < resolution * (w + 1); w_in++)
                            {
                                for (int h_in = resolution * h; h_in < resolution * (h + 1); h_in++)
                                {
                                    // Subtracting the block depth leaves only what is still to be
                                    // cut, so finer resolutions and the final pass see just the
                                    // remainder. In the example, -3, -5 and -2 become -1, -3 and
                                    // 0.
                                    minus_array[h_in, w_in] -= max;
                                    minus_array_min[h_in, w_in] = min;
                                }
                            }

                        }

                    }

                    // point_tracer reads width, height and the mm-per-block ratio from parm_set,
                    // so X and Y in this pass are counted in blocks and scaled to millimetres.
                    parm_set.width = loop_width;
                    parm_set.height = loop_height;
                    parm_set.pixel_to_abslute_length_ratio = new_ratios;


                    // Each pass traces rough_array until no negative cell remains, tracing from the
                    // remaining cell nearest the last position.
                    bool isRough = true;
                    // Once the innermost loop clears isRough, the two outer loops also see false
                    // and end. Each resolution therefore yields exactly one bin_nc list.
                    while (isRough)
                    {
                        isRough = true;
                        while (isRough)
                        {
                            // Collects the lines for this resolution; the parenthesised first line
                            // is an NC comment.
                            var bin_nc = new List<string>();
                            bin_nc.Add($"(resolution = {file_trans_prop.pixel_to_abslute_length_ratio})");
                            isRough = true;
                            // The first nearest-cell search measures from block (0,0).
                            int last_height = 0;
                            int last_width = 0;


                            while (isRough)
                            {


                                //乱雑でスピードの低下を招くポイント探索
                                DataTable dist_tbl = new DataTable();
                                // Candidate log for this search: X is the column, Y the row and
                                // dist the ranking value.
                                dist_tbl.Columns.Add("X", Type.GetType("System.Int32"));
                                dist_tbl.Columns.Add("Y", Type.GetType("System.Int32"));
                                dist_tbl.Columns.Add("dist", Type.GetType("System.Double"));



                                // Despite its name, max_dist holds the smallest distance seen so
                                // far. It starts at Double.MaxValue, so the first negative block
                                // found is always logged.
                                var max_dist = Double.MaxValue;
                                long start_count = 0;
                                // The scan covers columns 0..width-2 and rows 0..height-2 of
                                // rough_array, the same blocks filled above.
                                for (int w = 0; w < parm_set.width - 1; w++)
                                {
                                    for (int h = 0; h < parm_set.height - 1; h++)
                                    {
                                        if (rough_array[h, w] < 0)
                                        {


                                            // The square root of a Manhattan distance keeps the
                                            // same ordering as the distance itself, so only its
                                            // rank matters. Rows are added only when a new smallest
                                            // is found.
                                            double dist = Math.Sqrt(Math.Abs(w - last_width) + Math.Abs(h - last_height));

                                            // Ties keep the block found first, since only a
                                            // strictly smaller distance is logged. Example:
                                            // measured from (0,0), the block at w=3, h=4 scores
                                            // sqrt(7).
                                            if (dist < max_dist)
                                            {
                                                var addro = dist_tbl.NewRow();
                                                addro["X"] = w;
                                                addro["Y"] = h;
                                                addro["dist"] = dist;
                                                dist_tbl.Rows.Add(addro);

                                                max_dist = dist;
                                            }

                                            // start_count counts every negative block, logged or
                                            // not, for the progress line.
                                            start_count++;
                                        }
                                    }
                                }

                                // No negative block left means this resolution is fully traced.
                                if (dist_tbl.Rows.Count == 0)
                                {
                                    isRough = false;
                                }
                                else
                                {
                                    Console.WriteLine("Remaining quantity : " + start_count.ToString());
                                    // After the scan, the smallest logged distance is the
                                    // negative cell nearest the last position.
                                    var select_row = dist_tbl.Select("dist = MIN(dist)");

                                    // X is the column and Y the row, so point_tracer receives them
                                    // as (ny, nx), that is, row first, then column.
                                    var nx = int.Parse(select_row[0]["X"].ToString());
                                    var ny = int.Parse(select_row[0]["Y"].ToString());

                                    var return_height = 0;
                                    var return_width = 0;
                                    // point_tracer sets the blocks on its emitted path to 0 in
                                    // rough_array through ref, so the next scan finds different
                                    // blocks. It also reports where its walk ended.
                                    var inserter = point_tracer(ref rough_array, ny, nx, parm_set, output_file_name, out return_height, out return_width);

                                    // The next search measures from the end of the last trace,
                                    // which keeps the moves between traces short.
                                    last_height = return_height;
                                    last_width = return_width;
                                    foreach (var inserter_point in inserter)
                                    {
                                        bin_nc.Add(inserter_point);
                                    }
                                }

                            }

                            // Adds one list per resolution, coarsest first.
                            nc_list.Add(bin_nc);


                        }

                    }

                }
            }




            // Final pass at full resolution on minus_array; it is skipped entirely when Roughing
            // is on.
            bool roop = true;
            while (roop&& isNotSeparation)
            {
                var temp_list = new List<string>();
                // The header records the pixel ratio used in this pass.
                temp_list.Add($"(resolution = {file_trans_prop.pixel_to_abslute_length_ratio})");
                roop = true;
                int last_height = 0;
                int last_width = 0;



                // Same nearest-cell search as in roughing, here over every pixel of minus_array.
                // It stops once no cell is below 0, which comes about as point_tracer zeroes the
                // cells it emits.
                while (roop)
                {

                    //乱雑でスピードの低下を招くポイント探索
                    DataTable dist_tbl = new DataTable();
                    dist_tbl.Columns.Add("X", Type.GetType("System.Int32"));
                    dist_tbl.Columns.Add("Y", Type.GetType("System.Int32"));
                    dist_tbl.Columns.Add("dist", Type.GetType("System.Double"));



                    var max_dist = Double.MaxValue;
                    long start_count = 0;
                    // Unlike the roughing scan, this one uses the full width and height from
                    // file_trans_prop. These must not exceed hight_array's dimensions, or the
                    // indexing throws.
                    for (int w = 0; w < file_trans_prop.width; w++) 
                    { 
                        for (int h = 0; h < file_trans_prop.height; h++)
                        {
                            if (minus_array[h,w]<0)
                            {


                                // Same ranking as in roughing: the square root of the Manhattan
                                // distance from where the last trace ended.
                                double dist = Math.Sqrt(Math.Abs(w-last_width)+Math.Abs(h-last_height));

                                if (dist<max_dist)
                                {
                                    var addro = dist_tbl.NewRow();
                                    addro["X"] = w;
                                    addro["Y"] = h;
                                    addro["dist"] = dist;
                                    dist_tbl.Rows.Add(addro);

                                    max_dist = dist;
                                }

                                start_count++;
                            }
                        }
                    }

                    if (dist_tbl.Rows.Count == 0)
                    {
                        roop = false;
                    }
                    else
                    {
                        Console.WriteLine("Remaining quantity : " + start_count.ToString());
                        // Rows are only added on a strictly smaller distance, so MIN(dist) selects
                        // the last logged row, which is the nearest cell found first.
                        var select_row = dist_tbl.Select("dist = MIN(dist)");

                        var nx = int.Parse(select_row[0]["X"].ToString());
                        var ny = int.Parse(select_row[0]["Y"].ToString());

                        var return_height = 0;
                        var return_width = 0;
                        // minus_array is passed by ref and comes back with the traced cells set to
                        // 0.
                        var inserter= point_tracer(ref minus_array, ny, nx, file_trans_prop,output_file_name,out return_height,out return_width);

                        last_height = return_height;
                        last_width = return_width;
                        foreach (var inserter_point in inserter)
                        {
                            temp_list.Add(inserter_point);
                        }
                    }

                }

                // The whole final pass forms a single list.
                nc_list.Add(temp_list);

            }





            // The settings are written as parenthesised NC comment lines, so the file records the
            // values used. For laser runs, one_pass_depth shows Double.MaxValue.
            var prop_list = new List<string>();
            prop_list.Add($"(height={file_trans_prop.height})");
            prop_list.Add($"(laser_pointing_mode={file_trans_prop.laser_pointing_mode})");
            prop_list.Add($"(laser_stop_time={file_trans_prop.laser_stop_time})");
            prop_list.Add($"(laser_writing_mode={file_trans_prop.laser_writing_mode})");
            prop_list.Add($"(one_pass_depth={file_trans_prop.one_pass_depth})");
            prop_list.Add($"(particle_size={file_trans_prop.particle_size})");
            prop_list.Add($"(Roughing_value={file_trans_prop.Roughing_value})");
            prop_list.Add($"(spindle_rpm={file_trans_prop.spindle_rpm})");
            prop_list.Add($"(tool_diamater={file_trans_prop.tool_diamater})");
            prop_list.Add($"(width={file_trans_prop.width})");
            prop_list.Add($"(x_y_move_speed={file_trans_prop.x_y_move_speed})");
            prop_list.Add($"(z_lower_speed={file_trans_prop.z_lower_speed})");
            prop_list.Add($"(z_raise_hight={file_trans_prop.z_raise_hight})");

            // Inserted at index 0, so the settings come directly after the G90 line that
            // list_list_to_datatable adds.
            nc_list.Insert(0, prop_list);

            // Flattens header, settings and passes into one column, one NC line per row.
            var nc_tbl = list_list_to_datatable(nc_list);

            // The output path joins output_folder_path with file_name, the output_file_name suffix
            // and the literal " .nc".
            string nc_tbl_file_name = System.IO.Path.Combine(file_trans_prop.output_folder_path, file_trans_prop.file_name + output_file_name + " .nc");
            CSV_DataTable_tools.ConvertDataTableToCsv(nc_tbl, nc_tbl_file_name, false, false);

            // When time_limitter is set, Time_mesure.Limit_divider receives the path of the file
            // just written, together with the settings.
            if (file_trans_prop.time_limitter)
            {
                Time_mesure.Time_mesure.Limit_divider(nc_tbl_file_name, file_trans_prop);
            }

        }




        /// <summary>
        /// Traces one connected nonzero region, starting at (start_h, start_w), and returns its NC
        /// lines. The array is changed through ref: every point on the emitted path is set to 0.
        /// next_from_h and next_from_w receive the point where the last group whose walk passed all
        /// of its points ended, or 0 if there is none. x_center and y_center are set on
        /// file_trans_prop. In laser runs, its one_pass_depth becomes 1000000 while a group is
        /// traced and Double.MaxValue once the group is done.
        /// </summary>
        static public List<string> point_tracer(ref double[,] absolute_hight_array, int start_h, int start_w, analyze_props file_trans_prop, string output_file_name, out int next_from_h, out int next_from_w )
        {
            // Collects the NC lines of every group in order; an empty line closes each group.
            var nc_row_list = new List<string>();

            // Stays 0 unless some group's walk ends with every point passed.
            var home_position_h = 0;
            var home_position_w = 0;



            // isPointing switches on laser behaviour: one point per cell, no edge-distance search,
            // ordering by Y, Z written as 0, and a lift for every backtrack.
            bool isPointing = false;
            if (output_file_name == "_laser_pointing_result" || output_file_name == "_laser_writing_result")
            {
                isPointing = true;
            }


            // Set to true to print per-group and per-step trace lines to the console.
            bool isView_processing_results = false;


            // Largest number of cells per group; the region is cut into groups of this size in
            // row-major scan order.
            var island_border = file_trans_prop.particle_size;


            // Debug switch. When it is true, every cell below dbg_border (-2) is raised to -2 in
            // the caller's array before tracing.
            var dbg = false;
            var dbg_border = -2;
            if (dbg)
            {
                for (int  h = 0; h < absolute_hight_array.GetLength(0); h++)
                {
                    for (int w = 0; w < absolute_hight_array.GetLength(1); w++)
                    {
                        var x = absolute_hight_array[h, w];
                        if (x<dbg_border)
                        {
                            absolute_hight_array[h, w] = dbg_border;
                        }
                    }
                }
            }








            // dt lists the region's cells, with X as the column and Y as the row.
            var dt = new DataTable();
            dt.Columns.Add("X", Type.GetType("System.Double"));
            dt.Columns.Add("Y", Type.GetType("System.Double"));



            // first_map marks the cells of the region; the start cell is marked even if its value
            // is 0.
            var first_map = new bool[absolute_hight_array.GetLength(0), absolute_hight_array.GetLength(1)];


            first_map[start_h, start_w] = true;

            // Region growing: a nonzero, unmarked cell joins when any cell of its 3×3
            // neighbourhood is already marked. The region is therefore 8-connected and can include
            // positive cells as well as negative ones.
            for (int h = 0; h < absolute_hight_array.GetLength(0); h++)
            {
                for (int w = 0; w < absolute_hight_array.GetLength(1); w++)
                {
                    bool isFindHit = false;
                    bool isSearchEnd = false;
                    // Neighbour indices below 0 are moved up to 0. An index that reaches the far
                    // edge ends the search for this cell, whether or not a marked neighbour was
                    // found.
                    for (int _w = w - 1; _w < w + 2 && !isSearchEnd; _w++)
                    {
                        for (int _h = h - 1; _h < h + 2; _h++)
                        {
                            if (_w < 0)
                            {
                                _w = 0;
                            }
                            if (_w >= absolute_hight_array.GetLength(1))
                            {
                                isSearchEnd = true;
                                break;
                            }
                            if (_h < 0)
                            {
                                _h = 0;
                            }
                            if (_h >= absolute_hight_array.GetLength(0))
                            {
                                isSearchEnd = true;
                                break;
                            }

                            if (first_map[_h, _w])
                            {
                                isFindHit = true;
                                isSearchEnd = true;
                                break;
                            }
                        }
                            
                    }

                    // After a cell is marked, stepping h and w back by one makes the loops revisit
                    // cells up to one row above and one column to the left. A new mark can thus
                    // pull in cells the sweep has already passed.
                    if (isFindHit && absolute_hight_array[h,w] != 0 && !(first_map[h,w]))
                    {
                        first_map[h, w] = true;
                        if (w > 0)
                        {
                            w--;
                        }
                        if (h>0)
                        {
                            h--;
                        }
                    }

                }
            }



            // Cells are added in row-major order, rows outer, and this order decides the grouping
            // below.
            for (int h = 0; h < first_map.GetLength(0); h++)
            {
                for (int w = 0; w < first_map.GetLength(1); w++)
                {
                    if (first_map[h,w])
                    {
                        var x = dt.NewRow();
                        x["X"] = w;
                        x["Y"] = h;
                        dt.Rows.Add(x);
                    }
                }
            }
            



            // Stores the region's centroid, in pixel units, on file_trans_prop, where
            // can_move_dirction reads it.
            var avg_x = dt.Compute("Avg (X)", null);
            file_trans_prop.x_center = double.Parse(avg_x.ToString());
            var avg_y = dt.Compute("Avg (Y)", null);
            file_trans_prop.y_center = double.Parse(avg_y.ToString());




            // Number of groups, rounded up. Example: 250 cells with particle_size 100 give 3
            // groups.
            var island_count = (int)Math.Ceiling((double)dt.Rows.Count / island_border);
            var adder_dt = new DataTable[island_count];
            for (int add_tbl = 0; add_tbl < island_count; add_tbl++)
            {
                adder_dt[add_tbl] = dt.Clone();
            }


            for (int  row = 0; row < dt.Rows.Count; row++)
            {
                // Row r goes to group ceil((r+1)/island_border) - 1. With island_border 100, rows
                // 0-99 go to group 0, 100-199 to group 1 and 200-249 to group 2.
                var index = (int)Math.Ceiling(((double)row + 1)/ island_border)-1;
                var new_row = adder_dt[index].NewRow();
                for (int col = 0; col < dt.Columns.Count; col++)
                {
                    new_row[col] = dt.Rows[row][col];
                }
                adder_dt[index].Rows.Add(new_row);
            }







            var count = 0;
            // Each group is traced on its own and appends its own block of NC lines.
            foreach (var island_tbl in adder_dt)
            {
                count++;
                if (isView_processing_results)
                {
                    Console.WriteLine("now island number is "+ count +" / "+ adder_dt.Length);
                }

                // A group can exceed island_border only after rows have been appended to it by
                // this split or by the leftover move near the end of the walk. Rows after index
                // island_border are then moved, last first, into the group at index count, the one
                // after this group, which is created if missing.
                if (island_tbl.Rows.Count>island_border)
                {
                    for (int i = island_tbl.Rows.Count - 1;  island_border < i; i--)
                    {
                        var slice_row = island_tbl.Rows[i];
                        if (adder_dt.Length<=count)
                        {
                            // Array.Resize replaces adder_dt with a longer copy, and the new slot
                            // receives an empty table with dt's columns.
                            var new_dt = dt.Clone();
                            Array.Resize(ref adder_dt, adder_dt.Length + 1);
                            adder_dt[count] = new_dt;
                        }
                        var adder_row = adder_dt[adder_dt.Length - 1].NewRow();
                        adder_row["X"] = slice_row["X"];
                        adder_row["Y"] = slice_row["Y"];
                        adder_dt[count].Rows.Add(adder_row);
                        island_tbl.Rows.RemoveAt(i);
                    }
                }



            
                var h = start_h;
                var w = start_w;





                // point_tbl holds the points to cut, one row per cell and depth step. Passed marks
                // visited points, Pathed holds the visit order, and Distance_form_Edge holds the
                // rank used to choose the start and the directions.
                var point_tbl = new DataTable();
                point_tbl.Columns.Add("ID", Type.GetType("System.Int32"));
                point_tbl.Columns.Add("X", Type.GetType("System.Decimal"));
                point_tbl.Columns.Add("Y", Type.GetType("System.Decimal"));
                point_tbl.Columns.Add("Z", Type.GetType("System.Decimal"));
                point_tbl.Columns.Add("Passed", Type.GetType("System.Boolean"));
                point_tbl.Columns.Add("Pathed", Type.GetType("System.Int32"));
                point_tbl.Columns.Add("Distance_form_Edge", Type.GetType("System.Int32"));


                // ID numbers the points of this group in creation order.
                uint ID = 0;

                // Laser runs arrive with one_pass_depth at Double.MaxValue, and the (decimal)
                // casts below would throw OverflowException on that value. 1000000 also keeps each
                // cell to a single depth point unless the cell lies deeper than -1000000.
                if (isPointing)
                {
                    file_trans_prop.one_pass_depth = 1000000;
                }


                foreach (DataRow temp_dr in island_tbl.Rows)
                {
                    var now_width_tbl = int.Parse(temp_dr["X"].ToString());
                    var now_height_tbl = int.Parse(temp_dr["Y"].ToString());
                    // Cells no deeper than one pass get a single point at their own depth; deeper
                    // cells get one point per pass. Example with one_pass_depth 1: -0.4 and -1
                    // each give one point, while -2.5 gives -1, -2 and -2.5.
                    if (!(absolute_hight_array[now_height_tbl, now_width_tbl] / file_trans_prop.one_pass_depth < -1))
                    {
                        // my_depth is the value written to Z; the two laser modes rescale it
                        // first.
                        double my_depth = absolute_hight_array[now_height_tbl, now_width_tbl];

                        if (isPointing && !file_trans_prop.monochromatic_mode)
                        {
                            // Grey-scale laser mode scales 0..-255 linearly to 0..-1000; for
                            // example, -51 becomes -200.
                            my_depth = my_depth * 1000 / 255;
                        }

                        if (isPointing && file_trans_prop.monochromatic_mode)
                        {
                            // Monochrome laser mode turns every nonzero depth into -1000.
                            if (my_depth != 0)
                                my_depth = -1000;
                        }



                        // Passed starts as false; Pathed and Distance_form_Edge stay empty until
                        // they are filled in below.
                        var dr = point_tbl.NewRow();
                        dr["ID"] = ID++;
                        dr["X"] = now_width_tbl;
                        dr["Y"] = now_height_tbl;
                        dr["Z"] = my_depth;
                        dr["Passed"] = false;
                        point_tbl.Rows.Add(dr);
                    }
                    else
                    {
                        // Steps down from -one_pass_depth while still above the cell depth minus
                        // one pass. The last step is clamped to the cell depth, so the deepest
                        // point matches the cell exactly. Example with one_pass_depth 1 and depth
                        // -2: first -1, then -2; the next step, -3, fails the test.
                        for (double h_depth = -(file_trans_prop.one_pass_depth); h_depth > (absolute_hight_array[now_height_tbl, now_width_tbl] - file_trans_prop.one_pass_depth); h_depth -= file_trans_prop.one_pass_depth)
                        {
                            if (h_depth < absolute_hight_array[now_height_tbl, now_width_tbl])
                            {
                                h_depth = absolute_hight_array[now_height_tbl, now_width_tbl];
                            }
                            var dr = point_tbl.NewRow();
                            dr["ID"] = ID++;
                            dr["X"] = now_width_tbl;
                            dr["Y"] = now_height_tbl;
                            dr["Z"] = h_depth;
                            dr["Passed"] = false;
                            point_tbl.Rows.Add(dr);
                        }
                    }
                }



                Console.WriteLine("Now processing points " + island_tbl.Rows.Count);
                // Percentages 0..100, each removed once printed, so each progress value appears at
                // most once.
                var display_ln = new List<int>();
                for (int i = 0; i <= 100; i++)
                {
                    display_ln.Add(i);
                }




                foreach (DataRow temp_dr in point_tbl.Rows)
                {
                    // Integer progress: the row index times 100, divided by the row count.
                    var ln = 100 * point_tbl.Rows.IndexOf(temp_dr) / point_tbl.Rows.Count;

                    var isTargetLine = false;


                    if (display_ln.Contains(ln))
                    {
                        isTargetLine = true;
                        display_ln.Remove(ln);
                    }


                    if (isTargetLine)
                    {
                        Console.CursorLeft = 0;
                        Console.Write("Analyzing = " + ln.ToString() + " % ");
                    }



                    var current_width_tbl = int.Parse(temp_dr["X"].ToString());
                    var current_height_tbl = int.Parse(temp_dr["Y"].ToString());
                    var base_viewer_distance = 0;



                    // Distance_form_Edge search: d doubles while the columns X = x±d and the rows
                    // Y = y±d all still contain some point of this group, then the step halves
                    // back. It settles on the smallest d at which one of the four is empty.
                    // Example: 2 passes and 4 fails, then 3 fails, so the result is 3. Laser runs
                    // skip the search.
                    var over_flow_flg = true;
                    var width_distance_on_DataTable = 1;
                    var isLoop = true;
                    while (isLoop && !isPointing)
                    {

                        var qurstr1 = "X = " + (current_width_tbl + base_viewer_distance).ToString();
                        var qurstr2 = "X = " + (current_width_tbl - base_viewer_distance).ToString();
                        var qurstr3 = "Y = " + (current_height_tbl + base_viewer_distance).ToString();
                        var qurstr4 = "Y = " + (current_height_tbl - base_viewer_distance).ToString();

                        // Select counts every row in that column or row, at any depth and anywhere
                        // along it.
                        var hit1 = point_tbl.Select(qurstr1).Count();
                        var hit2 = point_tbl.Select(qurstr2).Count();
                        var hit3 = point_tbl.Select(qurstr3).Count();
                        var hit4 = point_tbl.Select(qurstr4).Count();


                        if (hit1 > 0 && hit2 > 0 && hit3 > 0 && hit4 > 0)
                        {

                            if (over_flow_flg)
                            {
                                width_distance_on_DataTable *= 2;
                                base_viewer_distance = width_distance_on_DataTable;
                            }
                            else
                            {
                                base_viewer_distance += width_distance_on_DataTable;
                            }

                            isLoop = true;
                        }
                        else
                        {
                            if (over_flow_flg)
                            {
                                over_flow_flg = false;
                            }
                            if (width_distance_on_DataTable != 0)
                            {
                                width_distance_on_DataTable = (int)Math.Floor(width_distance_on_DataTable / 2.0);

                                base_viewer_distance -= width_distance_on_DataTable;

                            }
                            if (width_distance_on_DataTable == 0)
                            {
                                isLoop = false;
                            }

                        }

                    }

                    if (isPointing)
                    {
                        // In laser runs the rank is the row index, so higher Y ranks first.
                        base_viewer_distance = current_height_tbl;
                    }

                    // Stored for each point; the start choice and the neighbour priorities read
                    // it.
                    temp_dr["Distance_form_Edge"] = base_viewer_distance;

                }


                Console.WriteLine();
                Console.WriteLine("Searching for Tool path.");
                if (point_tbl.Rows.Count == 0)
                {
                    Console.WriteLine();
                }



                var next_w = 0;
                var next_h = 0;
                var next_z = decimal.MaxValue;


                var next_point_row = 0;

                var select_max = "DESC";


                // Start point: among the points with the highest Distance_form_Edge, the one with
                // the lowest Z, that is, the deepest. sort_max2[0] requires point_tbl to hold at
                // least one row.
                var sort_max2 = point_tbl.Select("","Distance_form_Edge "+ select_max);
                var max_val = int.Parse(sort_max2[0]["Distance_form_Edge"].ToString());
                var max_point_tbl = point_tbl.Select("Distance_form_Edge = " + max_val).CopyToDataTable<DataRow>();

                var sort_min = max_point_tbl.Select("", "Z ASC");

                next_w = int.Parse(sort_min[0]["X"].ToString());
                next_h = int.Parse(sort_min[0]["Y"].ToString());
                next_z = (decimal)sort_min[0]["Z"];
                var first_w = next_w;
                var first_h = next_h;


                

                // Finds the row index of the start point by its X, Y and Z, so that row can be
                // marked passed and first in the visit order.
                foreach (DataRow temp_dr in point_tbl.Rows)
                {
                    var reader_w = (int)((decimal)temp_dr["X"]);
                    var reader_h = (int)((decimal)temp_dr["Y"]);
                    var reader_z = (decimal)temp_dr["Z"];
                    if (next_z == reader_z &&
                        reader_w == next_w &&
                        reader_h == next_h
                        )
                    {
                        next_point_row = point_tbl.Rows.IndexOf(temp_dr);
                        break;
                    }
                }
                // The start point is visit number 1.
                point_tbl.Rows[next_point_row]["Passed"] = true;
                point_tbl.Rows[next_point_row]["Pathed"] = 1;


                // This local point_tracer table shadows the method name. It records the walk in
                // order, with Returning set on backtracking steps.
                var point_tracer = new DataTable();
                point_tracer.Columns.Add("X", Type.GetType("System.Decimal"));
                point_tracer.Columns.Add("Y", Type.GetType("System.Decimal"));
                point_tracer.Columns.Add("Z", Type.GetType("System.Decimal"));
                point_tracer.Columns.Add("Returning", Type.GetType("System.Boolean"));
                point_tracer.Columns.Add("opt.", Type.GetType("System.Boolean"));

                var first_row = point_tracer.NewRow();
                first_row["X"] = next_w;
                first_row["Y"] = next_h;
                first_row["Z"] = next_z;
                first_row["Returning"] = false;
                point_tracer.Rows.Add(first_row);


                //  ここから継ぎ足し

                var result_tree = new List<DataTable>();
                // result_tree is a stack of branch tables. Forward steps append to the top table,
                // each extra direction found at a fork pushes a table holding the fork point, and
                // backtracking pops rows from the top.
                var first_tree = point_tracer.Clone();
                result_tree.Add(first_tree);

                // True while the current step is a backtrack. Such steps are recorded with
                // Returning set and are not added to the branch stack.
                var loop_return = false;
                // Passed count at the last progress update; it is also the base for the Pathed
                // numbering.
                var point_tbl_retention_count = 0;
                var processor_times = new List<int>();
                for (int i = 0; i <=100; i++)
                {
                    processor_times.Add(i);
                }




                var isLoop_contlol = true;

                var isNothingDeeper = false;
                // pass_per_row holds the points not yet visited, and rows are removed rather than
                // flagged as the walk reaches them. The copy is taken after the start point was
                // flagged as passed.
                var pass_per_row = point_tbl.Copy();
                // Each iteration records the current point and marks it, then chooses the next
                // one: a deeper step at the same cell, a neighbour, a backtrack, or a rise to the
                // next layer at this cell.
                while (isLoop_contlol)
                {

                    var passed_pixel = 0;
                    foreach (DataRow temp_dr in point_tbl.Rows)
                    {
                        if ((bool)temp_dr["Passed"])
                        {
                            passed_pixel++;
                        }
                    }


                    // Every point is visited: the walk ends here, and this point becomes the
                    // position reported to the caller.
                    if (passed_pixel == point_tbl.Rows.Count)
                    {
                        isLoop_contlol = false;
                        home_position_w = next_w;
                        home_position_h = next_h;

                    }



                    if (point_tbl_retention_count != passed_pixel)
                    {
                        var per = 100 * passed_pixel / point_tbl.Rows.Count;
                        var isPostProcessingResult = false;
                        if (processor_times.Contains(per))
                        {
                            isPostProcessingResult = true;
                            processor_times.Remove(per);
                        }
                        if (isPostProcessingResult)
                        {
                            Console.CursorLeft = 0;
                            Console.Write("Construction of tool path = " + per.ToString() + " % ");
                        }
                        point_tbl_retention_count = passed_pixel;
                    }



                    if (isView_processing_results)
                    {
                        Console.WriteLine(" X = " + next_w.ToString() + ", Y = " + next_h.ToString() + ", Z = " + next_z.ToString() + " Passed_cnt = " + passed_pixel.ToString() + " Noded_root = " + result_tree.Count.ToString() + " Remain_cnt = " + pass_per_row.Rows.Count.ToString());
                    }



                    if (isLoop_contlol)
                    {
                        
                        //  nc ファイルの軌跡記録
                        if (next_z == decimal.MaxValue)
                        {
                            // decimal.MaxValue is the "no next point" sentinel; recording it as a
                            // position is refused with a bare Exception.
                            throw new Exception();
                        }
                        // The first iteration records the start point a second time, and the
                        // duplicate removal after the walk collapses the pair.
                        var nc_reader = point_tracer.NewRow();
                        nc_reader["X"] = next_w;
                        nc_reader["Y"] = next_h;
                        nc_reader["Z"] = next_z;
                        nc_reader["Returning"] = loop_return;


                        point_tracer.Rows.Add(nc_reader);


                        // 軌跡ポイントツリーの記録
                        if (!(loop_return))
                        {
                            // Forward steps extend the top branch table, so a later backtrack can
                            // retrace them.
                            var tree_count = result_tree.Count();
                            var past_tree = result_tree[tree_count - 1];
                            var tree_reader = past_tree.NewRow();

                            tree_reader["X"] = next_w;
                            tree_reader["Y"] = next_h;
                            tree_reader["Z"] = next_z;
                            past_tree.Rows.Add(tree_reader);

                            result_tree[tree_count - 1] = past_tree;
                        }


                        //  割り当てているポイントを通過済としてマークする
                        for (int i = 0; i < point_tbl.Rows.Count; i++)
                        {
                            // Only the first row matching X, Y and Z is marked. Pathed gets the
                            // running visit number if it is still empty, since DBNull prints as
                            // "".
                            var judge_w = (decimal)point_tbl.Rows[i]["X"];
                            var judge_h = (decimal)point_tbl.Rows[i]["Y"];
                            decimal judge_z = (decimal)point_tbl.Rows[i]["Z"];

                            if (judge_w == next_w && judge_h == next_h && judge_z == next_z)
                            {
                                point_tbl.Rows[i]["Passed"] = true;
                                if (point_tbl.Rows[i]["Pathed"].ToString() == "")
                                {
                                    point_tbl.Rows[i]["Pathed"] = (point_tbl_retention_count + 1);
                                }
                                break;
                            }
                        }



                        

                        // Removes the visited point from the remaining set, so later neighbour
                        // searches cannot choose it again.
                        for (int i = 0; i < pass_per_row.Rows.Count; i++)
                        {
                            decimal judge_w = (decimal)pass_per_row.Rows[i]["X"];
                            decimal judge_h = (decimal)pass_per_row.Rows[i]["Y"];
                            decimal judge_z = (decimal)pass_per_row.Rows[i]["Z"];

                            if (judge_w == next_w && judge_h == next_h && judge_z == next_z)
                            {
                                pass_per_row.Rows.RemoveAt(i);
                                break;
                            }
                        }

                        // No point remains, so the walk ends without choosing another one.
                        if (pass_per_row.Rows.Count == 0)
                        {
                            isLoop_contlol = false;
                        }
                        else
                        {



                            // After a backtracking step, isNothingDeeper latches once no
                            // remaining point lies at or below the current depth. From then on,
                            // dead ends backtrack instead of searching for a deeper layer, until
                            // isNothingDeeper is cleared in the else branch below.
                            if (!isNothingDeeper)
                            {

                                // Checked only right after a backtrack, and never in laser runs.
                                if (loop_return && !isPointing)
                                {
                                    var hit_res = "Z <= " + next_z.ToString();
                                    var res = pass_per_row.Copy();

      




                                    if (res.Select(hit_res).Count() == 0)
                                    {
                                        isNothingDeeper = true;
                                    }




                                }
                            }

                            // Cleared before the next move is chosen; the backtrack branch below
                            // sets it again.
                            loop_return = false;


                            if (!loop_return)
                            {








                                var loop_next = false;
                                bool only_horizontal_clean_isTarget = false;
                                // res2 narrows the remaining points to the 3×3 box around the
                                // current cell. Each bound is applied only if it keeps at least
                                // one row, so a bound that no point meets is skipped instead of
                                // emptying res2.
                                var res2 = pass_per_row.Copy();
                                var qurstr1 = "X >= " + (next_w-1).ToString();
                                var qurstr2 = "X <= " + (next_w + 1).ToString();
                                var qurstr3 = "Y >= " + (next_h - 1).ToString();
                                var qurstr4 = "Y <= " + (next_h + 1).ToString();



                                if (res2.Select(qurstr1).Count() > 0)
                                    res2 = res2.Select(qurstr1).CopyToDataTable<DataRow>();
                                if (res2.Select(qurstr2).Count() > 0)
                                    res2 = res2.Select(qurstr2).CopyToDataTable<DataRow>();
                                if (res2.Select(qurstr3).Count() > 0)
                                    res2 = res2.Select(qurstr3).CopyToDataTable<DataRow>();
                                if (res2.Select(qurstr4).Count() > 0)
                                    res2 = res2.Select(qurstr4).CopyToDataTable<DataRow>();



                                // Step down at the same cell: an unvisited point at least
                                // one_pass_depth below the current Z is taken at once. Each match
                                // updates next_z, so a later row matches only if it lies at least
                                // one more pass below. The move is written to the path here, and
                                // the target is written again at the top of the next iteration.
                                foreach (DataRow res2_row in res2.Rows)
                                {
                                    if (int.Parse(res2_row["X"].ToString()) == next_w && int.Parse(res2_row["Y"].ToString()) == next_h && (decimal)res2_row["Z"] <= next_z - (decimal)file_trans_prop.one_pass_depth && !(bool)res2_row["Passed"]) 
                                    {
                                        next_z = (decimal)res2_row["Z"];
                                        loop_next = true;


                                        //  nc ファイルの軌跡記録
                                        var nc_down_row = point_tracer.NewRow();
                                        nc_down_row["X"] = res2_row["X"];
                                        nc_down_row["Y"] = res2_row["Y"];
                                        nc_down_row["Z"] = res2_row["Z"];
                                        nc_down_row["Returning"] = false;
                                        point_tracer.Rows.Add(nc_down_row);


                                        next_w = int.Parse(res2_row["X"].ToString());
                                        next_h = int.Parse(res2_row["Y"].ToString());
                                        next_z = (decimal)res2_row["Z"];
                                    }
                                }




                                var dirction_cnt = 0;

                                //  分岐ルートの発見ともっとも優先すべき行先の確定
                                var next_w_1 = 0;
                                var next_h_1 = 0;
                                var next_z_1 = new decimal(0);
                                // Without a step down, every unvisited 8-neighbour in res2 that
                                // passes the test below becomes a candidate direction.
                                if (!loop_next)
                                {


                                    var dir_tbl = new DataTable();
                                    dir_tbl.Columns.Add("X");
                                    dir_tbl.Columns.Add("Y");
                                    dir_tbl.Columns.Add("Z");
                                    dir_tbl.Columns.Add("Priority", Type.GetType("System.Int32"));

                                    foreach (DataRow inner_dr in res2.Rows)
                                    {
                                        // X and Y are stored as decimal and truncated to int for
                                        // the neighbour tests.
                                        var inner_w = (int)((decimal)inner_dr["X"]);
                                        var inner_h = (int)((decimal)inner_dr["Y"]);
                                        var inner_z = (decimal)inner_dr["Z"];
                                        var isPass = (bool)inner_dr["Passed"];


                                        // For a positive one_pass_depth, the last eight tests
                                        // cover the first sixteen: any unvisited 8-neighbour below
                                        // next_z + one_pass_depth qualifies. Example with
                                        // one_pass_depth 1 at Z -2: neighbours at -2.5 or -1.5
                                        // qualify, while one at -1 does not.
                                        if (
                                            (
                                            (inner_w == next_w - 1 && inner_h == next_h - 1 && inner_z == next_z && !isPass) ||
                                            (inner_w == next_w && inner_h == next_h - 1 && inner_z == next_z && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h - 1 && inner_z == next_z && !isPass) ||
                                            (inner_w == next_w - 1 && inner_h == next_h && inner_z == next_z && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h && inner_z == next_z && !isPass) ||
                                            (inner_w == next_w - 1 && inner_h == next_h + 1 && inner_z == next_z && !isPass) ||
                                            (inner_w == next_w && inner_h == next_h + 1 && inner_z == next_z && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h + 1 && inner_z == next_z && !isPass) ||

                                            (inner_w == next_w - 1 && inner_h == next_h - 1 && inner_z <= next_z - (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w && inner_h == next_h - 1 && inner_z <= next_z - (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h - 1 && inner_z <= next_z - (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w - 1 && inner_h == next_h && inner_z <= next_z - (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h && inner_z <= next_z - (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w - 1 && inner_h == next_h + 1 && inner_z <= next_z - (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w && inner_h == next_h + 1 && inner_z <= next_z - (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h + 1 && inner_z <= next_z - (decimal)file_trans_prop.one_pass_depth && !isPass) ||

                                            (inner_w == next_w - 1 && inner_h == next_h - 1 && inner_z < next_z + (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w && inner_h == next_h - 1 && inner_z < next_z + (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h - 1 && inner_z < next_z + (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w - 1 && inner_h == next_h && inner_z < next_z + (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h && inner_z < next_z + (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w - 1 && inner_h == next_h + 1 && inner_z < next_z + (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w && inner_h == next_h + 1 && inner_z < next_z + (decimal)file_trans_prop.one_pass_depth && !isPass) ||
                                            (inner_w == next_w + 1 && inner_h == next_h + 1 && inner_z < next_z + (decimal)file_trans_prop.one_pass_depth && !isPass)
                                            )




                                            )
                                        {
                                            // Priority starts from the neighbour's
                                            // Distance_form_Edge, so neighbours ranked higher by
                                            // the edge search are preferred.
                                            var priority = int.Parse(inner_dr["Distance_form_Edge"].ToString());
                                            // A zero-priority neighbour only produces an empty
                                            // console line; it is still added.
                                            if (priority == 0)
                                            {
                                                Console.WriteLine();
                                            }


                                            var isDiagonal=false;
                                            if (
                                                (inner_w == next_w - 1 && inner_h == next_h - 1)||
                                                (inner_w == next_w - 1 && inner_h == next_h + 1)||
                                                (inner_w == next_w + 1 && inner_h == next_h - 1)||
                                                (inner_w == next_w + 1 && inner_h == next_h + 1)
                                                )
                                            {
                                                isDiagonal = true;
                                            }
                                            if (isDiagonal)
                                            {
                                                // Diagonal neighbours lose 4 priority points, so an
                                                // orthogonal neighbour of equal rank is preferred. A
                                                // diagonal one wins outright only when it is ranked
                                                // at least 5 higher.
                                                priority -= 4;
                                            }

                                            var dir_adder = dir_tbl.NewRow();
                                            dir_adder["X"] = inner_w;
                                            dir_adder["Y"] = inner_h;
                                            dir_adder["Z"] = inner_z;
                                            dir_adder["Priority"] = priority;

                                            dir_tbl.Rows.Add(dir_adder);



                                        }

                                    }





                                    // dirction_cnt counts every candidate, not just the chosen
                                    // one, and decides how many branch tables are pushed below.
                                    dirction_cnt = dir_tbl.Rows.Count;

                                    // Stays an empty clone when no candidate was found; next_w_1,
                                    // next_h_1 and next_z_1 then keep 0.
                                    DataTable sorted_datatable = dir_tbl.Clone();

                                    if (!(dirction_cnt < 1))
                                    {
 

                                        var sort_max = "DESC";


                                        // Priority is an Int32 column, so the descending sort is
                                        // numeric and dirKing[0] carries the top priority.
                                        var dirKing = dir_tbl.Select("","Priority " + sort_max);

                                        DataTable dir_tbl_tmp = dir_tbl.Clone();

                                        foreach (DataRow temp_row in dirKing)
                                        {
                                            var new_row = dir_tbl_tmp.NewRow();

                                            for (int i = 0; i < dir_tbl_tmp.Columns.Count; i++)
                                            {
                                                new_row[i] = decimal.Parse(temp_row[i].ToString());
                                            }

                                            dir_tbl_tmp.Rows.Add(new_row);
                                        }


                                        sorted_datatable = dir_tbl_tmp;

                                        var dir_tbl_select_tmp = dir_tbl.Copy();
                                        // Only rows with the highest priority are kept. Among
                                        // those, the highest Z wins, or for laser passes the
                                        // highest Y.
                                        var comparison_priority = int.Parse(dirKing[0]["Priority"].ToString());

                                        for (int i = dir_tbl_select_tmp.Rows.Count - 1; i >= 0; i--)
                                        {
                                            var evaluation = int.Parse(dir_tbl_select_tmp.Rows[i]["Priority"].ToString());
                                            if (evaluation != comparison_priority)
                                            {
                                                dir_tbl_select_tmp.Rows.RemoveAt(i);
                                            }
                                        }

                                        var dir_z = dir_tbl_select_tmp.Select("", "Z DESC");
                                        var sorted_datatable_tmp2 = dir_tbl_select_tmp.Clone();


                                        if (isPointing)
                                        {
                                            dir_z = dir_tbl_select_tmp.Select("", "Y DESC");
                                        }

                                        foreach (DataRow temp_row in dir_z)
                                        {
                                            var new_row = sorted_datatable_tmp2.NewRow();

                                            for (int i = 0; i < sorted_datatable_tmp2.Columns.Count; i++)
                                            {
                                                new_row[i] = decimal.Parse(temp_row[i].ToString());
                                            }

                                            sorted_datatable_tmp2.Rows.Add(new_row);
                                        }


                                        sorted_datatable = sorted_datatable_tmp2;

                                        next_w_1 = int.Parse(sorted_datatable.Rows[0]["X"].ToString());
                                        next_h_1 = int.Parse(sorted_datatable.Rows[0]["Y"].ToString());
                                        next_z_1 = decimal.Parse(sorted_datatable.Rows[0]["Z"].ToString());





                                        dir_tbl = sorted_datatable;

                                        next_w_1 = int.Parse(dir_tbl.Rows[0]["X"].ToString());
                                        next_h_1 = int.Parse(dir_tbl.Rows[0]["Y"].ToString());
                                        next_z_1 = decimal.Parse(dir_tbl.Rows[0]["Z"].ToString());


                                    }

                                    if (isView_processing_results)
                                    {
                                        Console.Write("dir_cnt = " + dirction_cnt);
                                    }
                                }




                                // A fork with n candidates pushes n-1 branch tables, each holding
                                // the fork point, so the walk can return here once for every
                                // direction it has not taken. Example: 3 candidates push 2 tables.
                                if (dirction_cnt>1)
                                {
                                    for (int i = 1; i < dirction_cnt; i++)
                                    {
                                        var new_tree = point_tracer.Clone();
                                        var tree_reader = new_tree.NewRow();
                                        tree_reader["X"] = next_w;
                                        tree_reader["Y"] = next_h;
                                        tree_reader["Z"] = next_z;

                                        new_tree.Rows.Add(tree_reader);


                                        result_tree.Add(new_tree);
                                    }
                                }







                                // Moves to the chosen neighbour; the next iteration records it.
                                if (dirction_cnt >= 1)
                                {
                                    next_w = next_w_1;
                                    next_h = next_h_1;
                                    next_z = next_z_1;
                                }
                                else
                                {






                                    // At a dead end, only_horizontal_clean_isTarget is true when
                                    // no remaining point lies at or below the current Z, that is,
                                    // when only shallower layers are left.
                                    only_horizontal_clean_isTarget = false;
                                    var res3 = pass_per_row.Copy();
                                    var hit_res2 = "Z <= " + next_z.ToString();
                                    if (res3.Select(hit_res2).Count() == 0)
                                    {
                                        only_horizontal_clean_isTarget = true;
                                    }
                                    else
                                    {
                                        only_horizontal_clean_isTarget = false;
                                    }
                                }

                                // A found direction or a step down at this cell means the head has
                                // already moved, so the rest of this iteration, which handles dead
                                // ends, is skipped.
                                if (dirction_cnt > 0 || loop_next)
                                {
                                    continue;
                                }



                                // Backtracks when the stack holds a pushed branch and deeper work
                                // is exhausted, or in laser runs whenever such a branch exists;
                                // the base table at index 0 is never popped. The top table's last
                                // row becomes the current point and is removed from it, and a
                                // table emptied this way is dropped.
                                var result_tree_count = result_tree.Count();
                                if (result_tree_count >= 2 && (isNothingDeeper || only_horizontal_clean_isTarget || isPointing))
                                {
                                    var past_tree = result_tree[result_tree_count - 1];
                                    var last_row = past_tree.Rows.Count - 1;
                                    next_w = (int)((decimal)past_tree.Rows[last_row]["X"]);
                                    next_h = (int)((decimal)past_tree.Rows[last_row]["Y"]);
                                    next_z = (decimal)past_tree.Rows[last_row]["Z"];
                                    past_tree.Rows.RemoveAt(last_row);

                                    result_tree[result_tree_count - 1] = past_tree;
                                    loop_return = true;

                                    if (last_row == 0)
                                    {
                                        result_tree.RemoveAt(result_tree_count - 1);
                                    }



                                }
                                else
                                {
                                    // Otherwise the walk rises at the same cell: max_z ends as the
                                    // smallest unvisited Z above the current one, the next layer
                                    // up. Example: unvisited layers -1 and -2 above a current -3
                                    // give -2. With no such layer, next_z becomes the sentinel
                                    // decimal.MaxValue.
                                    var max_z = decimal.MaxValue;
                                    foreach (DataRow trans_across_dr in pass_per_row.Rows)
                                    {
                                        var judge_w = int.Parse(trans_across_dr["X"].ToString());
                                        var judge_h = int.Parse(trans_across_dr["Y"].ToString());
                                        var judge_z = decimal.Parse(trans_across_dr["Z"].ToString());
                                        var isPassed = (bool)trans_across_dr["Passed"];

                                        if (
                                            (judge_w == next_w && judge_h == next_h) &&
                                            isPassed == false &&
                                            judge_z>next_z &&
                                            max_z>judge_z
                                        )
                                        {
                                            max_z = judge_z;

                                        }

                                    }
                                    next_z = max_z;

       
                                    // Rising to a new layer turns the search for deeper points
                                    // back on.
                                    isNothingDeeper = false;
                                }



                                // When the search above found no unpassed deeper layer at this
                                // cell, next_z stays at the sentinel decimal.MaxValue.
                                // Every unpassed point is then moved out of point_tbl into the
                                // last island table, so a later iteration of the outer foreach
                                // handles it as a separate island.
                                if (next_z == decimal.MaxValue )
                                {

                                    // Afterwards point_tbl holds only passed rows, so the next
                                    // loop check counts all of them as passed and ends the walk
                                    // before the sentinel can be recorded.
                                    for (int i = point_tbl.Rows.Count-1; 0<= i; i--)
                                    {
                                        var slice_row = point_tbl.Rows[i];
                                        var tmp_chk = Convert.ToBoolean(slice_row["Passed"]);
                                        if (!(tmp_chk))
                                        {
                                            if (adder_dt.Length <= count)
                                            {
                                                var new_dt = dt.Clone();
                                                Array.Resize(ref adder_dt, adder_dt.Length + 1);
                                                adder_dt[count] = new_dt;
                                            }
                                            var adder_row = adder_dt[adder_dt.Length - 1].NewRow();
                                            adder_row["X"] = slice_row["X"];
                                            adder_row["Y"] = slice_row["Y"];
                                            adder_dt[adder_dt.Length - 1].Rows.Add(adder_row);
                                            point_tbl.Rows.RemoveAt(i);
                                        }

                                    }


                                }
                            }
        
                        }
                    }
                }
                Console.WriteLine();
                Console.WriteLine("Readjusting");




                //  不要な同一行の削除
                var copy_result_tree = point_tracer.Clone();



                // Walks backward and drops a row equal in X, Y and Z to the row after it, keeping
                // the later row. Repeated points produced by backtracking collapse to one, which is
                // returning only when both were.
                for (int i = point_tracer.Rows.Count - 1; i >= 0; i--)
                {
                    var new_row = copy_result_tree.NewRow();
                    for (int j = 0; j < point_tracer.Columns.Count; j++)
                    {
                        new_row[j] = point_tracer.Rows[i][j];
                    }



                    var isSet = true;
                    if (i != point_tracer.Rows.Count - 1)
                    {
                        var toward_w = (decimal)point_tracer.Rows[i + 1]["X"];
                        var toward_h = (decimal)point_tracer.Rows[i + 1]["Y"];
                        var toward_z = (decimal)point_tracer.Rows[i + 1]["Z"];

                        var nextward_w = (decimal)point_tracer.Rows[i]["X"];
                        var nextward_h = (decimal)point_tracer.Rows[i]["Y"];
                        var nextward_z = (decimal)point_tracer.Rows[i]["Z"];

                        if (toward_w == nextward_w && toward_h == nextward_h && toward_z == nextward_z)
                        {
                            // A cut row stays a cut when its returning repeat is the one kept.
                            if (!(bool)point_tracer.Rows[i]["Returning"])
                            {
                                copy_result_tree.Rows[copy_result_tree.Rows.Count - 1]["Returning"] = false;
                            }
                            continue;
                        }
                    }
                    // Rows are appended while i counts down, so copy_result_tree, and everything
                    // built from it, holds the walk in reverse: its last point comes first and its
                    // start point last.
                    copy_result_tree.Rows.Add(new_row);
                }



                var judge_virsin_path = copy_result_tree;

                //  Virsin 判定の記入
                judge_virsin_path.Columns.Add("Virsin", Type.GetType("System.Boolean"));
                // Virsin is true on the first occurrence of each X, Y, Z in the reversed path and
                // false on every later repeat. A row already set to false is skipped, because the
                // first occurrence has already flagged all of its repeats.
                for (int i = 0; i < judge_virsin_path.Rows.Count; i++)
                {
                    if (judge_virsin_path.Rows[i]["Virsin"] == DBNull.Value)
                    {
                        judge_virsin_path.Rows[i]["Virsin"] = true;
                    }
                    else
                    {
                        continue;
                    }


                    var self_X = (decimal)judge_virsin_path.Rows[i]["X"];
                    var self_Y = (decimal)judge_virsin_path.Rows[i]["Y"];
                    var self_Z = (decimal)judge_virsin_path.Rows[i]["Z"];

                    for (int j = i + 1; j < judge_virsin_path.Rows.Count; j++)
                    {
                        var son_X = (decimal)judge_virsin_path.Rows[j]["X"];
                        var son_Y = (decimal)judge_virsin_path.Rows[j]["Y"];
                        var son_Z = (decimal)judge_virsin_path.Rows[j]["Z"];

                        if (self_X == son_X && self_Y == son_Y && self_Z == son_Z)
                        {
                            judge_virsin_path.Rows[j]["Virsin"] = false;
                        }

                    }
                }








                // isLoop_2 is fixed to true, so the optimisation below always runs.
                var isLoop_2 = true;
                if (isLoop_2)
                {
                    Console.WriteLine(("Optimizing"));
                    var display_ln_2 = new List<int>();
                    for (int i = 0; i <= 100; i++)
                    {
                        display_ln_2.Add(i);
                    }




                    // Shortens out-and-back stretches. For a first-occurrence row i, it looks from
                    // the end down to i+3 for a repeat j with the same X, Y and Z at an even
                    // distance, such that rows i..j read the same forwards and backwards. Example:
                    // in A B C B A, i is the first A and j the second.
                    for (int i = 0; i < judge_virsin_path.Rows.Count; i++)
                    {
                        var ln = 100 * i / judge_virsin_path.Rows.Count;

                        var isPostProcessingResult = false;
                        if (display_ln_2.Contains(ln))
                        {
                            isPostProcessingResult = true;
                            display_ln_2.Remove(ln);
                        }


                        if (isPostProcessingResult)
                        {
                            Console.CursorLeft = 0;
                            Console.Write("Processing = " + ln.ToString() + " % ");
                        }
                        // Only first occurrences can start a stretch.
                        if (!(bool)judge_virsin_path.Rows[i]["Virsin"])
                        {
                            continue;
                        }
                        // pass_tbl receives the replacement rows for i..j and has
                        // judge_virsin_path's columns.
                        var pass_tbl = judge_virsin_path.Clone();




                        // Scanning from the far end tries the longest candidate stretch first, and
                        // the first successful rewrite ends the scan for this i.
                        for (int j = judge_virsin_path.Rows.Count - 1; j > i + 2; j--)
                        {

                            if (((bool)judge_virsin_path.Rows[j]["Virsin"]) == true)
                            {
                                continue;
                            }


                            var pass_dist = j - i;
                            // With an even distance the stretch has an odd number of rows and a
                            // single middle row to turn at; odd distances are passed over.
                            if (pass_dist % 2 != 0)
                            {
                                continue;
                            }
                            else
                            {

                                // a→b = x　なら　b→a は必要ない
                                if (
                                    !(
                                    ((decimal)judge_virsin_path.Rows[i]["X"] == (decimal)judge_virsin_path.Rows[j]["X"]) &&
                                    ((decimal)judge_virsin_path.Rows[i]["Y"] == (decimal)judge_virsin_path.Rows[j]["Y"])
                                    ) ||
                                    (
                                    (decimal)judge_virsin_path.Rows[i]["Z"] != (decimal)judge_virsin_path.Rows[j]["Z"]
                                    )
                                    )
                                {
                                    continue;



                                }
                                else
                                {

                                    pass_tbl.Clear();



                                    // slice_count is half the stretch; for A B C B A it is 2,
                                    // which makes C the turning row.
                                    int slice_count = pass_dist / 2;


                                    bool isOutLoop = false;
                                    // Walks inward from both ends. Before the middle the rows must
                                    // match in pairs, or the candidate is dropped. Each step that
                                    // continues copies row i+loop_dist, so a full walk copies rows
                                    // i..j in order.
                                    for (int loop_dist = 0; loop_dist <= pass_dist; loop_dist++)
                                    {




                                        var now = i + loop_dist;
                                        var last = j - loop_dist;




                                        var sort_pass_row = pass_tbl.NewRow();
                                        var isPastMiddle = false;
                                        // now >= last means the two walkers have met or crossed,
                                        // so the remaining rows are copied without comparison.
                                        if (now >= last)
                                        {
                                            isPastMiddle = true;
                                        }


                                        var isPass_skip = false;
                                        //  同じ点に戻る場合は虚数経路の省略が出来る
                                        if (isPastMiddle == false)
                                        {
                                            if (
                                            (decimal)judge_virsin_path.Rows[now]["X"] == (decimal)judge_virsin_path.Rows[last]["X"] &&
                                            (decimal)judge_virsin_path.Rows[now]["Y"] == (decimal)judge_virsin_path.Rows[last]["Y"] &&
                                            (decimal)judge_virsin_path.Rows[now]["Z"] == (decimal)judge_virsin_path.Rows[last]["Z"]
                                            )
                                            {
                                                isPass_skip = true;
                                            }

                                        }


                                        if (isPastMiddle || isPass_skip)
                                        {
                                            sort_pass_row["X"] = judge_virsin_path.Rows[now]["X"];
                                            sort_pass_row["Y"] = judge_virsin_path.Rows[now]["Y"];
                                            sort_pass_row["Z"] = judge_virsin_path.Rows[now]["Z"];
                                            pass_tbl.Rows.Add(sort_pass_row);
                                            continue;
                                        }
                                        else
                                        {
                                            isOutLoop = true;
                                            break;
                                        }
                                    }
                                    // A mismatch before the middle leaves the path unchanged, and
                                    // the scan tries a nearer j.
                                    if (isOutLoop)
                                    {
                                        continue;
                                    }


                                    // sort_select takes the return half, from the turning row to
                                    // j; in the example that is C B A.
                                    var sort_select = pass_tbl.Clone();
                                    for (int slicer = 0; slicer < pass_tbl.Rows.Count; slicer++)
                                    {
                                        if (slicer >= slice_count)
                                        {
                                            var new_tbl = sort_select.NewRow();
                                            new_tbl["X"] = pass_tbl.Rows[slicer]["X"];
                                            new_tbl["Y"] = pass_tbl.Rows[slicer]["Y"];
                                            new_tbl["Z"] = pass_tbl.Rows[slicer]["Z"];
                                            sort_select.Rows.Add(new_tbl);
                                        }
                                    }


                                    // min_root_tbl_searcher drops rows of the return half that an
                                    // adjacent later row makes unnecessary; if A neighbours C, C B
                                    // A becomes C A.
                                    var minlooptbl = min_root_tbl_searcher(sort_select, file_trans_prop);




                                    // Removes slice_count + 1 rows, the turning row and the return
                                    // half, leaving the outward half A B. Appending the shortened
                                    // C A then gives A B C A.
                                    for (int reconfig = 0; reconfig <= slice_count; reconfig++)
                                    {
                                        pass_tbl.Rows.RemoveAt(pass_tbl.Rows.Count - 1);
                                    }
                                    foreach (DataRow temp in minlooptbl.Rows)
                                    {
                                        var new_row = pass_tbl.NewRow();
                                        new_row["X"] = temp["X"];
                                        new_row["Y"] = temp["Y"];
                                        new_row["Z"] = temp["Z"];
                                        new_row["Virsin"] = temp["Virsin"];
                                        pass_tbl.Rows.Add(new_row);
                                    }


                                    //  古い経路を排除
                                    for (int reconfig = j; i <= reconfig; reconfig--)
                                    {
                                        // Deletes the rows of the old stretch, from j down to i,
                                        // before the rewrite is inserted at i.
                                        judge_virsin_path.Rows.RemoveAt(reconfig);
                                    }


                                    //  新規経路を書き込み
                                    for (int reconfig = pass_tbl.Rows.Count - 1; reconfig >= 0; reconfig--)
                                    {
                                        // Inserting at i from the last row backwards keeps the
                                        // rows in order. They are marked opt. and not Returning,
                                        // and Virsin comes from pass_tbl, where it was never set,
                                        // so it is DBNull.
                                        var new_row = judge_virsin_path.NewRow();
                                        new_row["X"] = pass_tbl.Rows[reconfig]["X"];
                                        new_row["Y"] = pass_tbl.Rows[reconfig]["Y"];
                                        new_row["Z"] = pass_tbl.Rows[reconfig]["Z"];
                                        new_row["Returning"] = false;
                                        new_row["opt."] = true;
                                        new_row["Virsin"] = pass_tbl.Rows[reconfig]["Virsin"];
                                        judge_virsin_path.Rows.InsertAt(new_row, i);
                                    }

                                    // Scanning resumes at index j+1.
                                    i = j;

                                    break;
                                }
                            }

                        }

                    }


                }

                //  不要な戻りと移動の接続








                double return_being_pos_w = 0;
                double return_being_pos_h = 0;
                double return_being_pos_z = 0;
                double return_end_pos_w = 0;
                double return_end_pos_h = 0;
                double return_end_pos_z = 0;

                double return_being_dist_w = 0;
                double return_being_dist_h = 0;
                double return_being_dist_z = 0;

                // Backtrack consolidation. isHit is true while inside a run of Returning rows, and
                // starter_pointer_id holds the index of the most recent Returning row seen.
                var isHit = false;
                var starter_pointer_id = 0;
                // Scans the reversed path from its end. The first Returning row of a run records
                // return_being_pos, each Returning row adds its X, Y and Z distance to the row
                // after it, and the next non-Returning row records return_end_pos and closes the
                // run.
                for (int i = judge_virsin_path.Rows.Count - 1; i > 0; i--)
                {
                    if ((!Convert.ToBoolean(judge_virsin_path.Rows[i]["Returning"])) && (!isHit)) { continue; }



                    if (
                        Convert.ToBoolean(judge_virsin_path.Rows[i]["Returning"]) &&
                        (!isHit)
                        )
                    {
                        starter_pointer_id = i;
                        isHit = true;

                        return_being_pos_w = double.Parse(judge_virsin_path.Rows[i]["X"].ToString());
                        return_being_pos_h = double.Parse(judge_virsin_path.Rows[i]["Y"].ToString());
                        return_being_pos_z = double.Parse(judge_virsin_path.Rows[i]["Z"].ToString());



                    }
                    if (
                        Convert.ToBoolean(judge_virsin_path.Rows[i]["Returning"]) &&
                        isHit
                        )
                    {
                        starter_pointer_id = i;
                        isHit = true;

                        return_being_dist_w += Math.Abs(double.Parse(judge_virsin_path.Rows[i + 1]["X"].ToString()) - double.Parse(judge_virsin_path.Rows[i]["X"].ToString()));
                        return_being_dist_h += Math.Abs(double.Parse(judge_virsin_path.Rows[i + 1]["Y"].ToString()) - double.Parse(judge_virsin_path.Rows[i]["Y"].ToString()));
                        return_being_dist_z += Math.Abs(double.Parse(judge_virsin_path.Rows[i + 1]["Z"].ToString()) - double.Parse(judge_virsin_path.Rows[i]["Z"].ToString()));
                    }
                    if (
                        !Convert.ToBoolean(judge_virsin_path.Rows[i]["Returning"]) &&
                        isHit
                        )
                    {
                        return_end_pos_w = double.Parse(judge_virsin_path.Rows[i]["X"].ToString());
                        return_end_pos_h = double.Parse(judge_virsin_path.Rows[i]["Y"].ToString());
                        return_end_pos_z = double.Parse(judge_virsin_path.Rows[i]["Z"].ToString());
                    }
                    if (
                        !Convert.ToBoolean(judge_virsin_path.Rows[i]["Returning"]) &&
                        isHit
                        )
                    {
                        isHit = false;

                        // res_route weighs the run's summed moves: sqrt(dw² + dh²) scaled by
                        // x_y_move_speed and the pixel ratio, plus dz times z_lower_speed.
                        // Example: dw 3 and dh 4 give 5 pixel units before scaling.
                        var res_route = Math.Sqrt(Math.Pow(return_being_dist_w, 2) + Math.Pow(return_being_dist_h, 2)) * file_trans_prop.x_y_move_speed * file_trans_prop.pixel_to_abslute_length_ratio + return_being_dist_z * file_trans_prop.z_lower_speed;
                        // res_add weighs a direct hop between the run's two end positions, plus
                        // (z_raise_hight - (begin Z + end Z)) times z_lower_speed. With
                        // z_raise_hight 5 and Zs of -1 and -2, that term is 8.
                        var res_add = Math.Sqrt(Math.Pow(return_end_pos_w - return_being_pos_w, 2) + Math.Pow(return_end_pos_h - return_being_pos_h, 2)) * file_trans_prop.x_y_move_speed * file_trans_prop.pixel_to_abslute_length_ratio + ((file_trans_prop.z_raise_hight - (return_being_pos_z + return_end_pos_z))) * file_trans_prop.z_lower_speed;





                        // When the run costs more, and in every laser run, rows from
                        // starter_pointer_id down to i are removed and new rows are inserted at i.
                        // Each InsertAt at i pushes the previous insert later, so they end up in
                        // this order: end position at its Z, end position at z_raise_hight, begin
                        // position at z_raise_hight. Laser runs get only the middle row.
                        if (res_route > res_add || isPointing)
                        {

                            for (int j = starter_pointer_id; i <= j; j--)
                            {
                                judge_virsin_path.Rows.RemoveAt(j);

                            }
                            if (!isPointing)
                            {
                                var new_return_row = judge_virsin_path.NewRow();
                                new_return_row["X"] = return_being_pos_w;
                                new_return_row["Y"] = return_being_pos_h;
                                new_return_row["Z"] = file_trans_prop.z_raise_hight;
                                new_return_row["Returning"] = true;
                                new_return_row["opt."] = true;
                                new_return_row["Virsin"] = false;
                                judge_virsin_path.Rows.InsertAt(new_return_row, i);
                            }




                            var new_return_row2 = judge_virsin_path.NewRow();
                            new_return_row2["X"] = return_end_pos_w;
                            new_return_row2["Y"] = return_end_pos_h;
                            new_return_row2["Z"] = file_trans_prop.z_raise_hight;
                            new_return_row2["Returning"] = true;
                            new_return_row2["opt."] = true;
                            new_return_row2["Virsin"] = false;
                            judge_virsin_path.Rows.InsertAt(new_return_row2, i);


                            if (!isPointing)
                            {
                                var new_return_row3 = judge_virsin_path.NewRow();
                                new_return_row3["X"] = return_end_pos_w;
                                new_return_row3["Y"] = return_end_pos_h;
                                new_return_row3["Z"] = return_end_pos_z;
                                new_return_row3["Returning"] = true;
                                new_return_row3["opt."] = true;
                                new_return_row3["Virsin"] = false;
                                judge_virsin_path.Rows.InsertAt(new_return_row3, i);
                            }
                        }

                        // Resets everything for the next run.
                        return_being_pos_w = 0;
                        return_being_pos_h = 0;
                        return_being_pos_z = 0;
                        return_end_pos_w = 0;
                        return_end_pos_h = 0;
                        return_end_pos_z = 0;
                        return_being_dist_w = 0;
                        return_being_dist_h = 0;
                        return_being_dist_z = 0;
                        starter_pointer_id = 0;
                    }


                }





                // result_tbl_for_reward is the copy that gets millimetre X and Y and the angles,
                // while judge_virsin_path keeps pixel values for the differences below.
                var result_tbl_for_reward = judge_virsin_path.Copy();
                Console.WriteLine();




                result_tbl_for_reward.Columns.Add("theta", Type.GetType("System.Double"));
                result_tbl_for_reward.Columns.Add("phi", Type.GetType("System.Double"));
                // The first row has no predecessor, so its angles are 0.
                result_tbl_for_reward.Rows[0]["theta"] = 0;
                result_tbl_for_reward.Rows[0]["phi"] = 0;
                for (int i = 0; i < result_tbl_for_reward.Rows.Count; i++)
                {
                    // Pixel indices are read before the scaling below, and that cell of the
                    // caller's array is set to 0 for every emitted row.
                    var cell_w = int.Parse(result_tbl_for_reward.Rows[i]["X"].ToString());
                    var cell_h = int.Parse(result_tbl_for_reward.Rows[i]["Y"].ToString());




                    //  実際の値を割り当てる
                    absolute_hight_array[cell_h, cell_w] = 0;
                    // X and Y become millimetres: the pixel index times
                    // pixel_to_abslute_length_ratio. Example: pixel 25 at 0.1 gives 2.5.
                    result_tbl_for_reward.Rows[i]["X"] = double.Parse(result_tbl_for_reward.Rows[i]["X"].ToString()) * file_trans_prop.pixel_to_abslute_length_ratio;
                    result_tbl_for_reward.Rows[i]["Y"] = double.Parse(result_tbl_for_reward.Rows[i]["Y"].ToString()) * file_trans_prop.pixel_to_abslute_length_ratio;



                    if (i == 0) continue;

                    // The differences come from judge_virsin_path, still in pixels, because
                    // result_tbl_for_reward's previous row is already scaled.
                    var dx = ((decimal)(judge_virsin_path.Rows[i]["X"]) - (decimal)(judge_virsin_path.Rows[i - 1]["X"]));
                    var dy = ((decimal)judge_virsin_path.Rows[i]["Y"] - (decimal)judge_virsin_path.Rows[i - 1]["Y"]);
                    var dz = ((decimal)judge_virsin_path.Rows[i]["Z"] - (decimal)judge_virsin_path.Rows[i - 1]["Z"]);






                    //  実際の値を用いてNCコードを記録する
                    result_tbl_for_reward.Rows[i]["theta"] = Math.Atan2((double)dy, (double)dx);

                    // theta is the heading of the step in the XY plane. taper is the point's
                    // distance from the origin in millimetres, not the step length. Since taper is
                    // never negative, phi takes the sign of dz, which is what the feed choice
                    // below tests.
                    var taper = Math.Sqrt(Math.Pow(double.Parse(result_tbl_for_reward.Rows[i]["X"].ToString()), 2) + Math.Pow(double.Parse(result_tbl_for_reward.Rows[i]["Y"].ToString()), 2));

                    result_tbl_for_reward.Rows[i]["phi"] = Math.Atan2((double)dz, taper);

                }



                // Milling output starts with a rapid move up to z_raise_hight; F4 writes four
                // decimals, so 5 becomes 5.0000.
                if (!isPointing)
                {
                    var return_go_start_h = "G00 Z" + file_trans_prop.z_raise_hight.ToString("F4");
                    nc_row_list.Add(return_go_start_h);
                }



                // A rapid move in XY to the first row of the reversed path, in millimetres.
                var rapid = "G00";
                var start_x = double.Parse(result_tbl_for_reward.Rows[0]["X"].ToString());
                var start_y = double.Parse(result_tbl_for_reward.Rows[0]["Y"].ToString());
                var start_x_word = "X" + start_x.ToString("F4");
                var start_y_word = "Y" + start_y.ToString("F4");
                var rapid_to_start = rapid + " " + start_x_word + " " + start_y_word;
                nc_row_list.Add(rapid_to_start);



                // Laser pointing emits no start block. Milling gets M03 and laser writing M04,
                // both with S spindle_rpm. Milling then feeds down to the first Z, written with no
                // space before F, as in "G01 Z -1.0000F100"; laser writing adds an empty line
                // instead.
                var spindle_on = "";
                if (output_file_name != "_laser_pointing_result")
                {
                    spindle_on = "M03";

                    if (output_file_name == "_laser_writing_result")
                    {
                        spindle_on = "M04";
                    }

                    var spindle_speed = "S" + file_trans_prop.spindle_rpm.ToString();
                    nc_row_list.Add(spindle_on + " " + spindle_speed);
                    var start_z = double.Parse(result_tbl_for_reward.Rows[0]["Z"].ToString());
                    var plunge_feed = "F" + file_trans_prop.z_lower_speed.ToString();


                    var plunge = "G01 Z " + start_z.ToString("F4") + plunge_feed;
                    if (output_file_name== "_laser_writing_result")
                    {
                        plunge = "";
                    }
                    nc_row_list.Add(plunge);


                }





                // One G01 per row, except the collinear rows that are skipped; the last row is
                // never skipped, since there is no next row to compare it with.
                foreach (DataRow temp_dr in result_tbl_for_reward.Rows)
                {
                    if (result_tbl_for_reward.Rows.IndexOf(temp_dr) != result_tbl_for_reward.Rows.Count - 1)
                    {
                        var temp_theta = Convert.ToDouble(temp_dr["theta"].ToString());
                        var temp_phi = Convert.ToDouble(temp_dr["phi"].ToString());

                        var temp_theta_next = Convert.ToDouble(result_tbl_for_reward.Rows[result_tbl_for_reward.Rows.IndexOf(temp_dr) + 1]["theta"].ToString());
                        var temp_phi_next = Convert.ToDouble(result_tbl_for_reward.Rows[result_tbl_for_reward.Rows.IndexOf(temp_dr) + 1]["phi"].ToString());
                        // A point is skipped when its heading matches the next point's within
                        // 0.001 and the slopes into and out of it are flat. Collinear level moves
                        // merge into one G01. Laser passes keep every point.
                        if (Math.Abs(temp_theta - temp_theta_next) < 0.001 && Math.Abs(temp_phi) < 0.001 && Math.Abs(temp_phi_next) < 0.001)
                        {
                            if (!isPointing)
                            {
                                continue;
                            }
                        }
                    }

                    // In laser runs a repeated point (Virsin false) switches the laser off with
                    // M05. A first occurrence, or a row whose Virsin is empty, fires once in
                    // pointing mode: M03 with S equal to minus Z, a G04 dwell of laser_stop_time,
                    // then M05. Example: Z -200 gives "M03 S200".
                    if (output_file_name == "_laser_pointing_result" || output_file_name == "_laser_writing_result")
                    {
                        if (temp_dr["Virsin"].ToString() != "" && (!(bool)temp_dr["Virsin"]))
                        {
                            nc_row_list.Add("M05");
                        }
                        else
                        {
                            if (output_file_name == "_laser_pointing_result")
                            {
                                var laser_on = "M03";
                                double pointing_z = -double.Parse(temp_dr["Z"].ToString());
                                var laser_power = "S" + pointing_z;
                                nc_row_list.Add(laser_on + " " + laser_power);
                                var dwell = "G04 P" + file_trans_prop.laser_stop_time.ToString();
                                nc_row_list.Add(dwell);
                                nc_row_list.Add("M05");
                            }
                        }
                    }



                    var move = "G01";
                    var x = double.Parse(temp_dr["X"].ToString());
                    var y = double.Parse(temp_dr["Y"].ToString());
                    var z = double.Parse(temp_dr["Z"].ToString());
                    // Laser moves stay at Z 0.
                    if (isPointing)
                    {
                        z = 0;
                    }
                    var x_word = "X" + x.ToString("F4");
                    var y_word = "Y" + y.ToString("F4");
                    var z_word = "Z" + z.ToString("F4");
                    var feed_word = "F" + file_trans_prop.x_y_move_speed.ToString();
                    var taper = double.Parse(temp_dr["phi"].ToString());


                    // In milling, descending moves (phi below 0) use z_lower_speed as the feed;
                    // all other moves use x_y_move_speed.
                    if (taper<0 && !isPointing)
                    {
                        feed_word =  "F" + file_trans_prop.z_lower_speed.ToString();
                    }

                    var all_cmd = move + " " + x_word + " " + y_word + " " + z_word + " " + feed_word;
                    nc_row_list.Add(all_cmd);
                }





                // Each group ends with M05 S0, then a retract to z_raise_hight for milling, then
                // an empty line separating it from the next group.
                nc_row_list.Add("M05 S0");


                if (!isPointing)
                {
                    var return_go_start_height = "G00 Z" + file_trans_prop.z_raise_hight.ToString("F4");
                    nc_row_list.Add(return_go_start_height);
                }



                nc_row_list.Add("");


                // Restores the value the caller set for laser runs, so the next group repeats the
                // 1000000 swap before its casts, and the settings header later shows
                // Double.MaxValue.
                if (isPointing)
                {
                    file_trans_prop.one_pass_depth = Double.MaxValue;
                }

            }



            // The out values are assigned only after all groups, so they describe the last group
            // whose walk passed every point.
            next_from_h = home_position_h;
            next_from_w = home_position_w;



            return nc_row_list;





        }


        /// <summary>
        /// Shortens a copy of the path table. For each row i, any later row j ≥ i+2 that is an
        /// 8-neighbour of i removes all the rows between them, and the search then restarts at i+2.
        /// A neighbour qualifies unless it lies one_pass_depth or more above, or exactly
        /// one_pass_depth below, and the same cell at another Z never qualifies. Example: C B A,
        /// with A next to C, becomes C A.
        /// </summary>
        static private DataTable min_root_tbl_searcher(DataTable input_tbl, analyze_props file_trans_prop)
        {
            var output_root_tbl = input_tbl.Copy();

            // 要隣接3層構造(±1)問　の処理
            for (int i = 0; i < output_root_tbl.Rows.Count; i++)
            {
                var self_X = (decimal)output_root_tbl.Rows[i]["X"];
                var self_Y = (decimal)output_root_tbl.Rows[i]["Y"];
                var self_Z = (decimal)output_root_tbl.Rows[i]["Z"];

                bool isMatch = false;
                for (int j = i + 2; j < output_root_tbl.Rows.Count; j++)
                {
                    var son_X = (decimal)output_root_tbl.Rows[j]["X"];
                    var son_Y = (decimal)output_root_tbl.Rows[j]["Y"];
                    var son_Z = (decimal)output_root_tbl.Rows[j]["Z"];


                    if(
                        (son_X == self_X - 1 && son_Y == self_Y - 1 && son_Z == self_Z) ||
                        (son_X == self_X && son_Y == self_Y - 1 && son_Z == self_Z) ||
                        (son_X == self_X + 1 && son_Y == self_Y - 1 && son_Z == self_Z) ||
                        (son_X == self_X - 1 && son_Y == self_Y && son_Z == self_Z) ||
                        (son_X == self_X + 1 && son_Y == self_Y && son_Z == self_Z) ||
                        (son_X == self_X - 1 && son_Y == self_Y + 1 && son_Z == self_Z) ||
                        (son_X == self_X && son_Y == self_Y + 1 && son_Z == self_Z) ||
                        (son_X == self_X + 1 && son_Y == self_Y + 1 && son_Z == self_Z) ||

                        (son_X == self_X - 1 && son_Y == self_Y - 1 && son_Z < self_Z - (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X && son_Y == self_Y - 1 && son_Z < self_Z - (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X + 1 && son_Y == self_Y - 1 && son_Z < self_Z - (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X - 1 && son_Y == self_Y && son_Z < self_Z - (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X + 1 && son_Y == self_Y && son_Z < self_Z - (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X - 1 && son_Y == self_Y + 1 && son_Z < self_Z - (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X && son_Y == self_Y + 1 && son_Z < self_Z - (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X + 1 && son_Y == self_Y + 1 && son_Z < self_Z - (decimal)file_trans_prop.one_pass_depth) ||

                        (son_X == self_X - 1 && son_Y == self_Y - 1 && Math.Abs(self_Z - son_Z) < (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X && son_Y == self_Y - 1 && Math.Abs(self_Z - son_Z) < (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X + 1 && son_Y == self_Y - 1 && Math.Abs(self_Z - son_Z) < (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X - 1 && son_Y == self_Y && Math.Abs(self_Z - son_Z) < (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X + 1 && son_Y == self_Y && Math.Abs(self_Z - son_Z) < (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X - 1 && son_Y == self_Y + 1 && Math.Abs(self_Z - son_Z) < (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X && son_Y == self_Y + 1 && Math.Abs(self_Z - son_Z) < (decimal)file_trans_prop.one_pass_depth) ||
                        (son_X == self_X + 1 && son_Y == self_Y + 1 && Math.Abs(self_Z - son_Z) < (decimal)file_trans_prop.one_pass_depth) 
                        )

                    {
                        isMatch = true;
                    }

                    if (isMatch)
                    {
                        // Removes rows j-1 down to i+1, last first, so the indices of rows still
                        // to be removed do not shift.
                        for (int k = j-1; i+1 <= k; k--)
                        {
                            output_root_tbl.Rows.RemoveAt(k);
                        }

                        j = i+1;
                        isMatch = false;
                    }
                }
            }


            return output_root_tbl;
        }


        /// <summary>
        /// Ranks moves from (now_h, now_w) to the cell itself and its eight neighbours in
        /// this_layer. Codes 1-3 cover row now_h+1 (columns w-1, w, w+1), 4-6 cover row now_h and
        /// 7-9 cover row now_h-1; 0 means no move. A cell becomes a candidate when it is below 0
        /// and not above now_hight, which starts at 0 and drops to the value of each accepted
        /// candidate, so acceptance depends on the fixed order of the checks.
        /// </summary>
        static private int can_move_dirction(analyze_props file_trans_prop, double[,] this_layer, int now_h, int now_w)
        {
            int move_direction = 0;
            double now_hight = 0;
            double now_dist = 0;

            // dt collects the accepted candidates with their code, height and distance from the
            // centroid. Each test checks the bounds before reading this_layer, relying on &&
            // short-circuiting.
            var dt = new DataTable();
            dt.Columns.Add("move_direction", Type.GetType("System.Double"));
            dt.Columns.Add("Hight", Type.GetType("System.Double"));
            dt.Columns.Add("Dist", Type.GetType("System.Double"));



            //      左下（3バイト）
            if (now_w != 0 && now_h != this_layer.GetLength(0) - 1 && this_layer[now_h + 1, now_w - 1] < 0  && this_layer[now_h + 1, now_w - 1] <= now_hight)
            {
                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - (now_w - 1), 2) + Math.Pow(file_trans_prop.y_center-(now_h + 1), 2));
                move_direction = 1;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h + 1, now_w - 1];

                var row = dt.NewRow();
                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }
            //      下（3バイト）
            if (now_h != this_layer.GetLength(0) - 1 && this_layer[now_h + 1, now_w] < 0 && this_layer[now_h + 1, now_w] <= now_hight)
            {

                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - now_w, 2) + Math.Pow(file_trans_prop.y_center - (now_h +1), 2));
                move_direction = 2;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h + 1, now_w];


                var row = dt.NewRow();
                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }
            //      右下（3バイト）
            if (now_w != this_layer.GetLength(1) - 1 && now_h != this_layer.GetLength(0) - 1 && this_layer[now_h + 1, now_w + 1] < 0 && this_layer[now_h + 1, now_w + 1] <= now_hight)
            {
                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - (now_w + 1), 2) + Math.Pow(file_trans_prop.y_center - (now_h+ 1), 2));
                move_direction = 3;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h + 1, now_w + 1];


                var row = dt.NewRow();
                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }


            //      左（3バイト）
            if (now_w != 0 && this_layer[now_h, now_w - 1] < 0 && this_layer[now_h, now_w - 1] <= now_hight)
            {
                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - (now_w - 1), 2) + Math.Pow(file_trans_prop.y_center - now_h, 2));
                move_direction = 4;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h, now_w - 1];


                var row = dt.NewRow();
                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }
            //      中央
            if (this_layer[now_h, now_w] < 0 && this_layer[now_h, now_w] <= now_hight)
            {
                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - now_w, 2) + Math.Pow(file_trans_prop.y_center - now_h, 2));
                move_direction = 5;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h, now_w];


                var row = dt.NewRow();

                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }
            //      右
            if (now_w != this_layer.GetLength(1) - 1 && this_layer[now_h, now_w + 1] < 0 && this_layer[now_h, now_w + 1] <= now_hight)
            {
                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - (now_w + 1), 2) + Math.Pow(file_trans_prop.y_center - now_h, 2));
                move_direction = 6;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h, now_w + 1];


                var row = dt.NewRow();

                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }


            //      左上（3バイト）
            if (now_w != 0 && now_h != 0 && this_layer[now_h - 1, now_w - 1] < 0 && this_layer[now_h - 1, now_w - 1] <= now_hight) 
            {
                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - (now_w - 1), 2) + Math.Pow(file_trans_prop.y_center - (now_h - 1), 2));
                move_direction = 7;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h - 1, now_w - 1];


                var row = dt.NewRow();
                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }
            //      上（3バイト）
            if (now_h != 0 && this_layer[now_h - 1, now_w] < 0 && this_layer[now_h - 1, now_w] <= now_hight)
            {
                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - now_w, 2) + Math.Pow(file_trans_prop.y_center - (now_h - 1), 2));
                move_direction = 8;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h - 1, now_w];


                var row = dt.NewRow();
                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }
            //      右上（3バイト）
            if (now_w != this_layer.GetLength(1) - 1 && now_h != 0 && this_layer[now_h - 1, now_w + 1] < 0 && now_h != 0 && this_layer[now_h - 1, now_w + 1] <= now_hight)
            {
                double now_dist_new = Math.Sqrt(Math.Pow(file_trans_prop.x_center - (now_w + 1), 2) + Math.Pow(file_trans_prop.y_center - (now_h - 1), 2));
                move_direction = 9;
                now_dist = now_dist_new;
                now_hight = this_layer[now_h - 1, now_w + 1];


                var row = dt.NewRow();
                row["move_direction"] = move_direction;
                row["Hight"] = now_hight;
                row["Dist"] = now_dist_new;
                dt.Rows.Add(row);
            }



            // Among the candidates, the lowest Hight wins, and ties go to the one farthest from
            // the centroid (x_center, y_center) that point_tracer set. Example: two cells at -3,
            // at distances 2 and 5, give the one at 5.
            if (dt.Rows.Count != 0)
            {                
                var chk_min_hit = dt.Select("Hight = MIN(Hight)","Dist DESC");
                var copy_tbl = chk_min_hit.CopyToDataTable<DataRow>();
                move_direction = int.Parse(copy_tbl.Rows[0]["move_direction"].ToString());
            }


            return move_direction;



        }



        //  file_trans_prop.width で横の大きさが決まる
        //  file_trans_prop.height で縦の大きさが決まる
        //  出力の文字色は白黒
        public static void output_image(string output_path, analyze_props file_trans_prop, int offset, byte[,] output_arr)
        {

            // Builds a grey-scale image of height rows by width + offset columns from output_arr,
            // which must be at least that large; 0 gives black and 255 white.
            Color[,] color_map = new Color[file_trans_prop.height, file_trans_prop.width + offset];
            Bitmap bmp;
            byte[] pixels = new byte[file_trans_prop.height * (file_trans_prop.width + offset)];



            // 出力の元になるプロパティ作成
            for (int i = 0, h = 0; h < file_trans_prop.height; h++)
            {
                for (int w = 0; w < file_trans_prop.width + offset; w++)
                {
                    byte temp = output_arr[h, w];

                    Color temp_color = System.Drawing.Color.FromArgb(temp, temp, temp); // byte 値はR、G、Bの値で、同じ値にすると白黒になる
                    color_map[h, w] = temp_color;

                    i++;

                }
            }



            // Bitmap takes the width first, while color_map is indexed as [row, column].
            bmp = new Bitmap(file_trans_prop.width + offset, file_trans_prop.height);
            for (int h = 0; h < file_trans_prop.height; h++)
            {
                for (int w = 0; w < file_trans_prop.width + offset; w++)
                {
                    bmp.SetPixel(w, h, color_map[h, w]);
                }
            }


            // 画像に保存
            bmp.Save(output_path);
            // Dispose releases the GDI+ bitmap once it has been saved.
            bmp.Dispose();



        }


        //  マスク処理
        //  ツールの半径以内で最高値を収集する
        //  マスク　mask
        public static double[,] tool_diamater_comp_method(double[,] input_arr, analyze_props this_prop)
        {
            // The result starts as a copy of input_arr, and every cell is then overwritten below.
            var out_put_arr = new double[input_arr.GetLength(0), input_arr.GetLength(1)];
            for (int h = 0; h < input_arr.GetLength(0); h++)
            {
                for (int w = 0; w < input_arr.GetLength(1); w++)
                {
                    out_put_arr[h, w] = input_arr[h, w];
                }
            }
            // Radius in pixels: half the diameter divided by the mm-per-pixel ratio. Example:
            // diameter 1.0 at 0.1 gives 5, while diameter 0.3 gives 1.5, which is rounded up to 2
            // on the next line.
            var diamater_pixel = this_prop.tool_diamater / this_prop.pixel_to_abslute_length_ratio / 2; // pixel_to_abslute_length_ratio は mm/pixel のはず (2021.12.30)
            var dist_from_max = (int)Math.Ceiling(diamater_pixel);




            for (int h = 0; h < input_arr.GetLength(0); h++)
            {
                Console.CursorLeft = 0;
                Console.Write(string.Format("Tool diameter correction in progress. {0} / {1}", h, input_arr.GetLength(0)));
                for (int w = 0; w < input_arr.GetLength(1); w++)
                {
                    bool isNearEdge = false;

                    // Distance to the nearest border. diff_x2 counts from the height, so the last
                    // row scores 1, not 0. The diagonal term is never smaller than both of the
                    // others, so diag_diff equals min(diff_x, diff_y).
                    double diff_x1 = Math.Abs(h);
                    double diff_x2 = Math.Abs(h - input_arr.GetLength(0));
                    double diff_y1 = Math.Abs(w);
                    double diff_y2 = Math.Abs(w - input_arr.GetLength(1));
                    double diff_x = Math.Min(diff_x1, diff_x2);
                    double diff_y = Math.Min(diff_y1, diff_y2);
                    double diff_cross = Math.Sqrt(Math.Pow(diff_x, 2) + Math.Pow(diff_y, 2));
                    double diag_diff = Math.Min(Math.Min(diff_x, diff_y), diff_cross);

                    if (diag_diff < dist_from_max)
                    {
                        isNearEdge = true;
                    }


                    // Cells closer to a border than the radius become 0, which also keeps the
                    // window below inside the array.
                    if (isNearEdge)
                    {
                        out_put_arr[h, w] = 0;
                    }
                    else
                    {
                        // Interior cells take the highest input value within the radius, a
                        // grey-scale dilation by a disc.
                        double max = double.MinValue;

                        int upper = h - dist_from_max;
                        int lower = h + dist_from_max;
                        int left = w - dist_from_max;
                        int right = w + dist_from_max;


                        if (upper < 0)
                        {
                            upper = 0;
                        }

                        if (input_arr.GetLength(0) <= lower)
                        {
                            lower = input_arr.GetLength(0);
                        }

                        if (left < 0)
                        {
                            left = 0;
                        }

                        if (input_arr.GetLength(0) <= right)
                        {
                            right = input_arr.GetLength(1);
                        }


                        // With r = dist_from_max, the window covers rows h-r to h+r-1 and columns
                        // w-r to w+r-1, and only offsets strictly shorter than r count. Example
                        // with r 2: an offset of (1,1), about 1.41, counts; (0,2) does not.
                        for (int _h = upper; _h < lower; _h++)
                        {
                            for (int _w = left; _w < right; _w++)
                            {
                                // The offset and the radius are both in pixels.
                                var one_pixdistance = Math.Sqrt(Math.Pow(w- _w,2) + Math.Pow(h- _h,2));
                                if (one_pixdistance < dist_from_max)
                                {
                                    if ( max < input_arr[_h, _w])
                                    {
                                        max = input_arr[_h, _w];
                                    }
                                }
                            }
                        }
                        out_put_arr[h, w] = max;
                    }
                }
            }
            Console.WriteLine();

            return out_put_arr;
        }


        public static DataTable list_list_to_datatable(List<List<String>> input_list)
        {
            // A single column added without a type, so each row holds one NC line as a string.
            DataTable output_tbl = new DataTable();

            output_tbl.Columns.Add();

            


            // Every file starts with G90, ahead of all other lines.
            var nc_header = output_tbl.NewRow();
            nc_header[0] = "G90"; // 絶対値
            output_tbl.Rows.Add(nc_header);




            // Lines keep the order of the outer list, then of each inner list; empty input yields
            // just the G90 row.
            foreach (List<string> inner_list in input_list)
            {
                foreach (var str in inner_list)
                {
                    var nc_line_row = output_tbl.NewRow();
                    nc_line_row[0] = str;
                    output_tbl.Rows.Add(nc_line_row);
                }
            }




            return output_tbl;
        }
    }





}
