using System;
using System.Windows.Forms;

namespace NCGrbl_Converter
{
    static class Program
    {
        /// <summary>
        /// Shows Main_manu; its Start hands the settings back through Tag, and a null Tag means the
        /// window was closed without Start, so the program exits without output.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Form new_form = new Main_manu();
            new_form.ShowDialog();
            Algorithms.analyze_props this_prop = (Algorithms.analyze_props)new_form.Tag;
            if (this_prop == null)
            {
                return;
            }
            NCGrbl_converter.Main(this_prop);
        }
    }
}
