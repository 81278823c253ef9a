namespace NCGrbl_Converter
{
    partial class Main_manu
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button Start;
        private System.Windows.Forms.Button file_pick;
        private System.Windows.Forms.Button dir_pick;
        private System.Windows.Forms.TextBox save_folder;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox input_file;
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main_manu));
            this.Start = new System.Windows.Forms.Button();
            this.file_pick = new System.Windows.Forms.Button();
            this.dir_pick = new System.Windows.Forms.Button();
            this.save_folder = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.input_file = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // Start
            // 
            this.Start.Location = new System.Drawing.Point(615, 91);
            this.Start.Name = "Start";
            this.Start.Size = new System.Drawing.Size(75, 23);
            this.Start.TabIndex = 4;
            this.Start.Text = "開始";
            this.Start.UseVisualStyleBackColor = true;
            this.Start.Click += new System.EventHandler(this.Start_Click);
            // 
            // file_pick
            // 
            this.file_pick.Location = new System.Drawing.Point(56, 25);
            this.file_pick.Name = "file_pick";
            this.file_pick.Size = new System.Drawing.Size(75, 23);
            this.file_pick.TabIndex = 0;
            this.file_pick.Text = "選択";
            this.file_pick.UseVisualStyleBackColor = true;
            this.file_pick.Click += new System.EventHandler(this.file_pick_Click);
            // 
            // dir_pick
            // 
            this.dir_pick.Location = new System.Drawing.Point(56, 89);
            this.dir_pick.Name = "dir_pick";
            this.dir_pick.Size = new System.Drawing.Size(75, 23);
            this.dir_pick.TabIndex = 2;
            this.dir_pick.Text = "選択";
            this.dir_pick.UseVisualStyleBackColor = true;
            this.dir_pick.Click += new System.EventHandler(this.dir_pick_Click);
            // 
            // save_folder
            // 
            this.save_folder.Location = new System.Drawing.Point(155, 91);
            this.save_folder.Name = "save_folder";
            this.save_folder.Size = new System.Drawing.Size(337, 19);
            this.save_folder.TabIndex = 3;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 77);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(41, 12);
            this.label8.TabIndex = 74;
            this.label8.Text = "保存先";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(109, 12);
            this.label1.TabIndex = 53;
            this.label1.Text = "変換するNCプログラム";
            // 
            // input_file
            // 
            this.input_file.Location = new System.Drawing.Point(155, 25);
            this.input_file.Name = "input_file";
            this.input_file.Size = new System.Drawing.Size(337, 19);
            this.input_file.TabIndex = 1;
            this.input_file.DragDrop += new System.Windows.Forms.DragEventHandler(this.input_file_DragDrop);
            // 
            // Main_manu
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(721, 172);
            this.Controls.Add(this.Start);
            this.Controls.Add(this.file_pick);
            this.Controls.Add(this.dir_pick);
            this.Controls.Add(this.save_folder);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.input_file);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Main_manu";
            this.Text = "NCGrbl_converter";
            this.Load += new System.EventHandler(this.Main_manu_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.input_file_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Main_manu_DragEnter);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
