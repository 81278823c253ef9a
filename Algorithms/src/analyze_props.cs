/*
 * Holds mode flags, numeric options and result values as independent read-write properties, with
 * no validation or defaults beyond the language's zero, false and null. Clone gives a separate
 * instance holding the same values.
 */
using System;

namespace Algorithms
{
    public class analyze_props
    {
        //動作関連
        public bool bmp_mode { get; set; }
        public bool csv_mode { get; set; }
        public bool nc_rewrite_mode { get; set; }

        //bmp関連プロパティ
        public String analize_file_path { get; set; }
        public String file_name { get; set; }
        public String output_folder_path { get; set; }
        public bool U_mode { get; set; }
        public bool laser_pointing_mode { get; set; }
        public bool laser_writing_mode { get; set; }
        public bool V_mode { get; set; }
        public bool Roughing { get; set; }
        public double Roughing_value { get; set; }
        /// <summary>
        /// Going by its unit comment, a pixel count times this ratio gives a length in millimetres:
        /// for example, 0.1 with 200 pixels gives 20 mm.
        /// </summary>
        public double pixel_to_abslute_length_ratio { get; set; }//mm/pixcel
        public bool monochromatic_mode { get; set; }
        public double laser_stop_time { get; set; }
        public double V_mode_max_depth { get; set; }
        public double U_mode_depth { get; set; }
        public double one_pass_depth { get; set; }
        public int spindle_rpm { get; set; }
        public int x_y_move_speed { get; set; }
        public int z_lower_speed { get; set; }
        public int z_raise_hight { get; set; }
        public double tool_diamater { get; set; }
        public bool tool_diamater_compensation { get; set; }
        public bool reversal { get; set; }
        public bool time_limitter { get; set; }
        public int time_limit_sec { get; set; }

        //csv関連
        public int width_length_mm { get; set; }

        //解析結果
        public int stride { get; set; }
        public int one_pixcel_byte { get; set; }
        public int one_pixcel_bit { get; set; }
        public int particle_size { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public double x_center { get; set; }
        public double y_center { get; set; }

        /// <summary>
        /// MemberwiseClone copies every backing field. All fields here are bools, numbers or
        /// immutable strings, so later setting a property on the copy leaves the original
        /// unchanged.
        /// </summary>
        public analyze_props Clone()
        {
            return (analyze_props)this.MemberwiseClone();
        }
    }
}
