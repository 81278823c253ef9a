using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Algorithms;
using Xunit;

namespace Tests
{
    public class Algorithms_tests
    {
        // 10 x 10 cells over 10 mm with three separate pockets.
        static double[,] Grid()
        {
            var grid = new double[10, 10];
            for (int h = 2; h < 4; h++) for (int w = 2; w < 4; w++) grid[h, w] = -1.5;
            for (int h = 6; h < 8; h++) for (int w = 5; w < 8; w++) grid[h, w] = -0.5;
            grid[3, 7] = -1;
            return grid;
        }

        static analyze_props Props(string folder)
        {
            return new analyze_props { output_folder_path = folder, file_name = "grid", width = 10, height = 10, width_length_mm = 10, pixel_to_abslute_length_ratio = 1, particle_size = 100, one_pass_depth = 0.5, spindle_rpm = 1000, x_y_move_speed = 300, z_lower_speed = 100, z_raise_hight = 2, tool_diamater = 1, laser_stop_time = 0.5 };
        }

        static string[] Result(analyze_props props, string suffix, double[,] grid = null)
        {
            Algorithms.Program.hight_array_to_nc_program(grid ?? Grid(), props, suffix);
            return File.ReadAllLines(Path.Combine(props.output_folder_path, "grid" + suffix + " .nc"));
        }

        [Fact]
        public void Milling_cuts_each_pocket_down_to_its_depth_one_pass_at_a_time()
        {
            var lines = Result(Props(Helpers.New_folder()), "_result");
            Assert.Equal("G90", lines[0]);
            Assert.Equal(3, lines.Count(l => l == "M03 S1000"));
            foreach (var depth in new[] { "X2.0000 Y2.0000 Z-0.5000", "X2.0000 Y2.0000 Z-1.0000", "X2.0000 Y2.0000 Z-1.5000", "X7.0000 Y3.0000 Z-1.0000" })
            {
                Assert.Contains(lines, l => l.StartsWith("G01 " + depth));
            }
            Assert.DoesNotContain(lines, l => l.Contains("Z-2.0000"));
        }

        [Fact]
        public void Straight_run_is_merged_only_between_level_steps()
        {
            var grid = new double[8, 8];
            double[] row = { 0, -1, -1, -0.5, -0.5, -0.5, 0, 0 };
            for (int w = 0; w < 8; w++) grid[3, w] = row[w];
            var props = Props(Helpers.New_folder());
            props.width = props.height = 8;
            props.one_pass_depth = 1;
            var moves = Result(props, "_result", grid).Where(l => l.StartsWith("G01 X"));
            Assert.Equal(new[] { "G01 X5.0000 Y3.0000 Z-0.5000 F300", "G01 X3.0000 Y3.0000 Z-0.5000 F300", "G01 X2.0000 Y3.0000 Z-1.0000 F100", "G01 X1.0000 Y3.0000 Z-1.0000 F300" }, moves);
        }

        static double[,] Rows(params double[][] rows)
        {
            var grid = new double[rows.Length, rows[0].Length];
            for (int h = 0; h < rows.Length; h++) for (int w = 0; w < rows[0].Length; w++) grid[h, w] = rows[h][w];
            return grid;
        }

        [Fact]
        public void A_cut_left_by_a_return_is_kept_and_a_dead_end_with_layers_left_climbs_in_place()
        {
            var props = Props(Helpers.New_folder());
            props.width = props.height = 5;
            var kept = Result(props, "_result", Rows(new double[] { 0, 0, 0, 0, 0 }, new[] { 0, -1.5, -0.5, -1, 0 }, new[] { 0, -0.5, -0.5, 0, 0 }, new[] { 0, -1, -2, -1.5, 0 }, new double[] { 0, 0, 0, 0, 0 }));
            Assert.Contains(kept, l => l.StartsWith("G01 X3.0000 Y1.0000 Z-1.0000"));

            var climbed = Result(props, "_result", Rows(new double[] { 0, 0, 0, 0, 0 }, new[] { 0, 0, -0.5, -3, 0 }, new[] { 0, -0.5, -3, 0, 0 }, new[] { 0, -1, -1.5, 0, 0 }, new double[] { 0, 0, 0, 0, 0 }));
            Assert.DoesNotContain(climbed, l => l.Contains("Z2.0000 F"));
        }

        [Fact]
        public void Roughing_a_block_with_a_raised_cell_cuts_no_deeper_than_its_cells()
        {
            var grid = new double[8, 8];
            for (int h = 0; h < 4; h++) for (int w = 0; w < 4; w++) grid[h, w] = -1;
            grid[3, 3] = 3;
            var props = Props(Helpers.New_folder());
            props.width = props.height = props.width_length_mm = 8;
            props.one_pass_depth = 1;
            props.Roughing = true;
            props.Roughing_value = 4;

            var lines = Result(props, "_result", grid);
            Assert.Contains(lines, l => l.StartsWith("G01 ") && l.Contains("Z-1.0000"));
            Assert.DoesNotContain(lines, l => l.Contains("Z-2.0000"));
        }

        [Fact]
        public void Laser_pointing_fires_and_waits_at_each_point_and_writing_uses_M04()
        {
            var props = Props(Helpers.New_folder());
            var pointing = Result(props, "_laser_pointing_result");
            int fires = pointing.Count(l => l.StartsWith("M03 S"));
            Assert.Equal(5 + 6, fires);
            Assert.Equal(fires, pointing.Count(l => l == "G04 P0.5"));
            Assert.Equal(fires, pointing.Count(l => l == "M05"));
            Assert.DoesNotContain(pointing, l => l.Contains("Z-"));

            var writing = Result(props, "_laser_writing_result");
            Assert.Equal(3, writing.Count(l => l == "M04 S1000"));
            Assert.DoesNotContain(writing, l => l.StartsWith("M03"));
        }

        [Fact]
        public void Time_limit_splits_between_runs_into_parts_within_the_limit()
        {
            var props = Props(Helpers.New_folder());
            props.time_limitter = true;
            props.time_limit_sec = 5;
            var whole = Result(props, "_result");

            var parts = Enumerable.Range(1, 10).Select(n => Path.Combine(props.output_folder_path, "grid_result_" + n + " .nc")).Where(File.Exists).Select(File.ReadAllLines).ToList();
            Assert.True(parts.Count > 1);
            Assert.All(parts, part => Assert.Equal("G90", part[0]));
            Assert.All(parts, part => Assert.Equal("", part.Last()));
            Assert.Equal(whole.Where(l => l.StartsWith("G01")), parts.SelectMany(p => p).Where(l => l.StartsWith("G01")));
        }

        [Fact]
        public void Time_limit_times_moves_at_their_feed_and_keeps_an_oversized_run_whole()
        {
            string folder = Helpers.New_folder();
            string nc_file = Path.Combine(folder, "a_result .nc");
            // Run 1: 10 mm at F600 = 1 s plus a 2 s wait. Run 2: G00 10 mm at x_y_move_speed 60 = 10 s.
            // Run 3: 5 mm at the kept F600 = 0.5 s.
            File.WriteAllLines(nc_file, new[] { "G90", "G01 X10 F600", "G04 P2", "", "G00 X0", "", "G01 Y5", "" });
            Time_mesure.Time_mesure.Limit_divider(nc_file, new analyze_props { x_y_move_speed = 60, time_limit_sec = 4 });

            Assert.Equal(new[] { "G90", "G01 X10 F600", "G04 P2", "" }, File.ReadAllLines(Path.Combine(folder, "a_result_1 .nc")));
            Assert.Equal(new[] { "G90", "G00 X0", "" }, File.ReadAllLines(Path.Combine(folder, "a_result_2 .nc")));
            Assert.Equal(new[] { "G90", "G01 Y5", "" }, File.ReadAllLines(Path.Combine(folder, "a_result_3 .nc")));
            Assert.False(File.Exists(Path.Combine(folder, "a_result_4 .nc")));
        }

        [Fact]
        public void Tool_compensation_keeps_only_cells_the_tool_fits_in()
        {
            var grid = new double[9, 9];
            for (int h = 2; h < 7; h++) for (int w = 2; w < 7; w++) grid[h, w] = -1;
            var props = new analyze_props { tool_diamater = 4, pixel_to_abslute_length_ratio = 1 };

            var result = Algorithms.Program.tool_diamater_comp_method(grid, props);
            Assert.Equal(-1, result[4, 4]);
            Assert.Equal(-1, result[3, 3]);
            Assert.Equal(0, result[2, 4]);
            Assert.Equal(-1, grid[2, 4]);
        }

        [Fact]
        public void Tool_compensation_counts_tool_and_distance_in_cells_in_both_versions()
        {
            var grid = new double[12, 12];
            for (int h = 2; h < 4; h++) for (int w = 2; w < 5; w++) grid[h, w] = -1.5;
            grid[8, 8] = -1;

            var result = Algorithms.Program.tool_diamater_comp_method(grid, new analyze_props { tool_diamater = 8, pixel_to_abslute_length_ratio = 2 });
            var result_002 = CSVNC_Converter.Program.tool_diamater_comp_method(grid, new CSVNC_Converter.Program.analyze_props { tool_diamater = 8, pixel_to_abslute_length_ratio = 2 });
            Assert.Equal(new double[] { 0, 0, 0, 0 }, new[] { result[3, 3], result[8, 8], result_002[3, 3], result_002[8, 8] });

            // A radius under one or two cells is rounded up: the tool still covers its own cell.
            var pocket = new double[12, 12];
            for (int h = 2; h < 5; h++) for (int w = 2; w < 7; w++) pocket[h, w] = -1;
            var cells = new double[] { 1, 3 }.SelectMany(tool =>
            {
                var library = Algorithms.Program.tool_diamater_comp_method(pocket, new analyze_props { tool_diamater = tool, pixel_to_abslute_length_ratio = 1 });
                Assert.Equal(library, CSVNC_Converter.Program.tool_diamater_comp_method(pocket, new CSVNC_Converter.Program.analyze_props { tool_diamater = tool, pixel_to_abslute_length_ratio = 1 }));
                return new[] { library[3, 4], library[2, 2] };
            }).ToArray();
            Assert.Equal(new double[] { -1, -1, -1, 0 }, cells);
        }

        [Fact]
        public void Output_image_writes_grey_levels_and_its_bytes_read_back()
        {
            string path = Path.Combine(Helpers.New_folder(), "grey.png");
            var levels = new byte[2, 4] { { 0, 64, 128, 255 }, { 255, 128, 64, 0 } };
            Algorithms.Program.output_image(path, new analyze_props { width = 3, height = 2 }, 1, levels);

            using (var image = new Bitmap(path))
            {
                Assert.Equal(4, image.Width);
                Assert.Equal(Color.FromArgb(64, 64, 64).ToArgb(), image.GetPixel(1, 0).ToArgb());
                Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), image.GetPixel(0, 1).ToArgb());
                var bytes = Algorithms.Program.ImageToByteArray(image);
                using (var again = new Bitmap(new MemoryStream(bytes)))
                {
                    Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), again.GetPixel(2, 0).ToArgb());
                }
            }
        }
    }
}
