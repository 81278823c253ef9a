using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class NCGrbl_Converter_tests
    {
        static string[] Convert(params string[] program)
        {
            string folder = Helpers.New_folder();
            File.WriteAllLines(Path.Combine(folder, "sample.nc"), program);
            NCGrbl_Converter.NCGrbl_converter.Main(new Algorithms.analyze_props { nc_rewrite_mode = true, analize_file_path = Path.Combine(folder, "sample.nc"), output_folder_path = folder });
            return File.ReadAllLines(Path.Combine(folder, "sample_result.nc"));
        }

        [Fact]
        public void Plain_lines_are_kept_and_while_and_if_then_macros_are_run()
        {
            var lines = Convert("(test macro)", "G90", "#1=0", "#2=2", "WHILE[#1LT3]DO1", "G01 X#1 Y#2 F100", "#1=#1+1", "END1", "IF[#2EQ2]THEN#3=SQRT[16]", "G01 Z#3", "M30");
            Assert.Equal(new[] { "G90", "G01X0Y2F100", "G01X1Y2F100", "G01X2Y2F100", "G01Z4", "M30" }, lines);
        }

        [Fact]
        public void If_goto_and_goto_jump_to_their_N_lines_and_M3_becomes_M03()
        {
            var lines = Convert("G90", "M3 S1000", "#1=0", "N10", "G01 X#1 F200", "#1=#1+1", "IF[#1LT2]GOTO10", "GOTO30", "G01 X99", "N30", "M30");
            Assert.Equal(new[] { "G90", "M03 S1000", "N10", "G01X0F200", "G01X1F200", "M30" }, lines);
        }

        [Fact]
        public void Fix_fup_atan_left_to_right_products_unset_variables_and_while_false_at_entry()
        {
            var lines = Convert("G90", "#1=FIX[2.7]", "#2=FUP[-1.2]", "G01 X#1 Y#2", "#3=ATAN[1]", "#4=8/2*2", "#6=#6+1", "G01 X#3 Y#4 Z#6",
                "#5=9", "WHILE[#5LT5]DO1", "G01 Z#5", "#5=#5+1", "END1", "M30");
            Assert.Equal(new[] { "G90", "G01X2Y-2", "G01X45Y8Z1", "M30" }, lines);
        }

        static Form Window(string path)
        {
            var form = new NCGrbl_Converter.Main_manu();
            Helpers.Field<TextBox>(form, "input_file").Text = path;
            Helpers.Field<TextBox>(form, "save_folder").Text = "/data/out";
            return form;
        }

        [Fact]
        public void Window_start_hands_paths_back_through_tag()
        {
            var form = Window("/data/a.nc");
            Helpers.Press_start(form);

            var props = (Algorithms.analyze_props)form.Tag;
            Assert.True(props.nc_rewrite_mode);
            Assert.Equal("/data/a.nc", props.analize_file_path);
            Assert.Equal("/data/out", props.output_folder_path);
        }

        [Fact]
        public void Window_start_without_nc_path_leaves_tag_null()
        {
            var form = Window("/data/a.txt");
            Helpers.Press_start(form);
            Assert.Null(form.Tag);
        }

        [Fact]
        public void Dropped_file_is_accepted_and_fills_the_input()
        {
            var form = Window("");
            var data = new DataObject(DataFormats.FileDrop, new[] { "/data/dropped.nc" });
            var enter = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
            Helpers.Call(form.GetType(), "Main_manu_DragEnter", form, form, enter);
            Helpers.Call(form.GetType(), "input_file_DragDrop", form, form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));

            Assert.True(form.AllowDrop);
            Assert.Equal(DragDropEffects.Copy, enter.Effect);
            Assert.Equal("/data/dropped.nc", Helpers.Field<TextBox>(form, "input_file").Text);
        }
    }
}
