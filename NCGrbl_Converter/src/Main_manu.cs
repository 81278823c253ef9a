/*
 * Collects the NC program path and the output folder, through file and folder dialogs or by
 * dropping a file on the form, and hands them on only when Start is clicked. Start packs both
 * paths into an analyze_props object, stores it in the form's Tag and closes the form; closing the
 * form any other way leaves Tag unset.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Atsumic_tools;
using System.Reflection;
using Algorithms;


namespace NCGrbl_Converter
{
    public partial class Main_manu : Form
    {
        public Main_manu()
        {
            InitializeComponent();
        }

        private void dir_pick_Click(object sender, EventArgs e)
        {
            /* エクスプローラっぽいフォルダを選択できるダイアログ */
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            /* 初期位置は実行ファイルの場所 */
            dialog.SelectedPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            /*ダイアログを表示し、選択してもらった結果がOKだった場合のみ以下の処理を行う 分からなかったらネットで調べて*/
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                save_folder.Text = dialog.SelectedPath;
            }
        }

        private void file_pick_Click(object sender, EventArgs e)
        {/* エクスプローラっぽいファイルを選択できるダイアログ */
            OpenFileDialog dialog = new OpenFileDialog();
            // Both dialogs open in the folder of the running executable, and the text box changes
            // only when the user confirms.
            dialog.InitialDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            dialog.Filter = "NCプログラムファイル(*.nc)|*.nc";
            dialog.Title = "変換するNCプログラムファイルを選択してください";


            /*ダイアログを表示し、選択してもらった結果がOKだった場合のみ以下の処理を行う 分からなかったらネットで調べて*/
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                input_file.Text = dialog.FileName;
            }
        }

        private void Start_Click(object sender, EventArgs e)
        {
            // This is a substring test, so any path containing ".nc" passes; the save folder is
            // not checked here.
            if (!input_file.Text.Contains(".nc"))
            {
                MessageBox.Show("NCプログラムを選択してください．");
            }
            else
            {
                Algorithms.analyze_props this_prop= new Algorithms.analyze_props();
                this_prop.nc_rewrite_mode = true;
                this_prop.analize_file_path = input_file.Text;
                this_prop.output_folder_path = save_folder.Text;
                this.Tag = this_prop;
                this.Close();
            }
        }

        private void Main_manu_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to both the form and the text box; when several files are dropped, the loop leaves
        /// the last one in the box.
        /// </summary>
        private void input_file_DragDrop(object sender, DragEventArgs e)
        {
            //取得したデータが、ファイルドロップならばtrue
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;


            //string型配列に格納
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

            //ドロップしたファイルのパスを表示
            foreach (string file in files)
            {
                input_file.Text = file;
            }
        }

        private void Main_manu_DragEnter(object sender, DragEventArgs e)
        {
            // Without the Copy effect the drop is refused and DragDrop is not raised, so only file
            // drops get through.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.Copy;

        }
    }
}
