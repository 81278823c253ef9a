using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Algorithms;

namespace Time_mesure
{
    public class Time_mesure
    {
        /// <summary>
        /// Splits a written NC program into parts that each run within time_limit_sec. Each line's
        /// time comes from the file itself: a G00/G01 move takes its distance from the last
        /// position at its feed in mm/min (G00 at x_y_move_speed, a G01 without F keeps the last
        /// feed), and G04 P waits its seconds. Cuts fall only after the blank line that ends each
        /// tool run, so a run longer than the limit goes whole into a part of its own. Each part
        /// starts with G90 and is written beside nc_file, e.g. "a_result .nc" gives
        /// "a_result_1 .nc", "a_result_2 .nc" and so on.
        /// </summary>
        public static void Limit_divider(string nc_file, analyze_props file_trans_prop)
        {
            var parts = new List<List<string>>();
            var part = new List<string>();
            var run = new List<string>();
            double part_sec = 0;
            double run_sec = 0;

            // X, Y and Z of the last position, the last G01 feed and whether G00 is in force.
            var position = new double[3];
            double feed = file_trans_prop.x_y_move_speed;
            bool rapid = false;

            Action close_run = () =>
            {
                if (part.Count > 0 && part_sec + run_sec > file_trans_prop.time_limit_sec)
                {
                    parts.Add(part);
                    part = new List<string>();
                    part_sec = 0;
                }
                part.AddRange(run);
                part_sec += run_sec;
                run.Clear();
                run_sec = 0;
            };

            foreach (var line in File.ReadAllLines(nc_file))
            {
                run.Add(line);

                var next_position = (double[])position.Clone();
                bool move = false;
                double dwell_sec = 0;
                // Comments in parentheses are skipped; "Z -1.0000F100" reads as Z-1 and F100.
                foreach (Match word in Regex.Matches(Regex.Replace(line, @"\(.*?\)", ""), @"([GXYZFP])\s*(-?[0-9.]+)"))
                {
                    double value = double.Parse(word.Groups[2].Value);
                    switch (word.Groups[1].Value)
                    {
                        case "G":
                            if (value == 0 || value == 1)
                            {
                                rapid = value == 0;
                            }
                            break;
                        case "F":
                            feed = value;
                            break;
                        case "P":
                            dwell_sec = value;
                            break;
                        default:
                            next_position["XYZ".IndexOf(word.Groups[1].Value)] = value;
                            move = true;
                            break;
                    }
                }

                run_sec += dwell_sec;
                if (move)
                {
                    double distance = Math.Sqrt(Math.Pow(next_position[0] - position[0], 2) + Math.Pow(next_position[1] - position[1], 2) + Math.Pow(next_position[2] - position[2], 2));
                    run_sec += distance / (rapid ? file_trans_prop.x_y_move_speed : feed) * 60;
                    position = next_position;
                }

                if (line.Trim() == "")
                {
                    close_run();
                }
            }
            close_run();
            if (part.Count > 0)
            {
                parts.Add(part);
            }

            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i][0] != "G90")
                {
                    parts[i].Insert(0, "G90");
                }
                File.WriteAllLines(nc_file.Remove(nc_file.LastIndexOf(" .nc")) + "_" + (i + 1) + " .nc", parts[i]);
            }
        }
    }
}
