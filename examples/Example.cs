/*
 * Calls the Algorithms library and the public CSV converter on a small grid with three pockets,
 * writing every result into the folder named by the first argument.
 */
using System;
using System.Drawing;
using System.IO;

namespace Example
{
    class Example
    {
        static void Main(string[] args)
        {
            // args[0] must be given. A relative folder resolves against the current directory, and
            // CreateDirectory leaves an existing folder as it is.
            string folder = Path.GetFullPath(args[0]);
            Directory.CreateDirectory(folder);

            // 12 x 12 cells over 12 mm; negative cells are material to cut.
            var grid = new double[12, 12];
            // A pocket 1.5 mm deep over rows 2–3 and columns 2–4, six cells in all.
            for (int h = 2; h < 4; h++) for (int w = 2; w < 5; w++) grid[h, w] = -1.5;
            // A 0.5 mm pocket over rows 7–8 and columns 6–8.
            for (int h = 7; h < 9; h++) for (int w = 6; w < 9; w++) grid[h, w] = -0.5;
            // A single cell 1 mm deep, the smallest pocket in the grid.
            grid[4, 9] = -1;

            var props = new Algorithms.analyze_props();
            props.output_folder_path = folder;
            props.file_name = "grid";
            props.width = 12;
            props.height = 12;
            props.width_length_mm = 12;
            props.pixel_to_abslute_length_ratio = 1;
            props.particle_size = 100;
            props.one_pass_depth = 0.5;
            props.spindle_rpm = 1000;
            props.x_y_move_speed = 300;
            props.z_lower_speed = 100;
            props.z_raise_hight = 2;
            props.tool_diamater = 1;
            props.laser_stop_time = 0.5;

            // The same grid and settings go through three times, differing only in the suffix
            // argument.
            Algorithms.Program.hight_array_to_nc_program(grid, props, "_result");
            Algorithms.Program.hight_array_to_nc_program(grid, props, "_laser_pointing_result");
            Algorithms.Program.hight_array_to_nc_program(grid, props, "_laser_writing_result");

            var rough = props.Clone();
            rough.file_name = "grid_rough";
            rough.Roughing = true;
            rough.Roughing_value = 4;
            Algorithms.Program.hight_array_to_nc_program(grid, rough, "_result");

            var limited = props.Clone();
            limited.file_name = "grid_limited";
            limited.time_limitter = true;
            limited.time_limit_sec = 5;
            Algorithms.Program.hight_array_to_nc_program(grid, limited, "_result");

            var widened = props.Clone();
            widened.tool_diamater = 4;
            double[,] compensated = Algorithms.Program.tool_diamater_comp_method(grid, widened);
            // Cell (3,3) lies inside the 1.5 mm pocket, so this prints its depth before and after
            // compensation with a 4 mm tool.
            Console.WriteLine("compensated cell (3,3): " + grid[3, 3] + " -> " + compensated[3, 3]);

            // Grey levels: 0 mm is white, -1.5 mm black.
            var grey = new byte[12, 12];
            // The factor 170 maps depth to grey: 0 gives 255, -0.5 gives 170, -1 gives 85 and -1.5
            // gives 0.
            for (int h = 0; h < 12; h++) for (int w = 0; w < 12; w++) grey[h, w] = (byte)(255 + grid[h, w] * 170);
            string image_path = Path.Combine(folder, "grid.png");
            Algorithms.Program.output_image(image_path, props, 0, grey);
            // The image is reopened from disk and its encoded size is printed. The using block
            // disposes it so the file is released afterwards.
            using (var image = Image.FromFile(image_path))
            {
                Console.WriteLine("grid.png: " + Algorithms.Program.ImageToByteArray(image).Length + " bytes");
            }

            string csv_path = Path.Combine(folder, "table.csv");
            // Four rows of four fields with no header line, and a 2 × 2 block at -1 in the middle.
            // The width_length_mm set below is 4, one per column.
            File.WriteAllLines(csv_path, new[] { "0,0,0,0", "0,-1,-1,0", "0,-1,-1,0", "0,0,0,0" });
            var csv_props = props.Clone();
            csv_props.analize_file_path = csv_path;
            csv_props.width_length_mm = 4;
            CSVNC_Converter.Program.Main(csv_props);

            // Lists every file in the folder, including any left there from earlier runs.
            foreach (var file in Directory.GetFiles(folder))
            {
                Console.WriteLine("wrote " + file);
            }
        }
    }
}
