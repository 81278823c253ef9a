namespace CSVNC_Converter
{
    partial class Main_manu
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button Start;
        private System.Windows.Forms.Button file_pick;
        private System.Windows.Forms.Button dir_pick;
        private System.Windows.Forms.TextBox save_folder;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox input_file;
        private System.Windows.Forms.NumericUpDown CSV_width_length_mm;
        private System.Windows.Forms.Label labelCSV_width_length_mm;
        private System.Windows.Forms.NumericUpDown one_pass_depth;
        private System.Windows.Forms.Label labelone_pass_depth;
        private System.Windows.Forms.NumericUpDown spindle_rpm;
        private System.Windows.Forms.Label labelspindle_rpm;
        private System.Windows.Forms.NumericUpDown x_y_move_speed;
        private System.Windows.Forms.Label labelx_y_move_speed;
        private System.Windows.Forms.NumericUpDown z_lower_speed;
        private System.Windows.Forms.Label labelz_lower_speed;
        private System.Windows.Forms.NumericUpDown z_raise_hight;
        private System.Windows.Forms.Label labelz_raise_hight;
        private System.Windows.Forms.NumericUpDown tool_diamater;
        private System.Windows.Forms.Label labeltool_diamater;
        private System.Windows.Forms.NumericUpDown Roughing_value;
        private System.Windows.Forms.Label labelRoughing_value;
        private System.Windows.Forms.CheckBox tool_diamater_compensation;
        private System.Windows.Forms.CheckBox Roughing;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.Start = new System.Windows.Forms.Button();
            this.file_pick = new System.Windows.Forms.Button();
            this.dir_pick = new System.Windows.Forms.Button();
            this.save_folder = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.input_file = new System.Windows.Forms.TextBox();
            this.CSV_width_length_mm = new System.Windows.Forms.NumericUpDown();
            this.labelCSV_width_length_mm = new System.Windows.Forms.Label();
            this.one_pass_depth = new System.Windows.Forms.NumericUpDown();
            this.labelone_pass_depth = new System.Windows.Forms.Label();
            this.spindle_rpm = new System.Windows.Forms.NumericUpDown();
            this.labelspindle_rpm = new System.Windows.Forms.Label();
            this.x_y_move_speed = new System.Windows.Forms.NumericUpDown();
            this.labelx_y_move_speed = new System.Windows.Forms.Label();
            this.z_lower_speed = new System.Windows.Forms.NumericUpDown();
            this.labelz_lower_speed = new System.Windows.Forms.Label();
            this.z_raise_hight = new System.Windows.Forms.NumericUpDown();
            this.labelz_raise_hight = new System.Windows.Forms.Label();
            this.tool_diamater = new System.Windows.Forms.NumericUpDown();
            this.labeltool_diamater = new System.Windows.Forms.Label();
            this.Roughing_value = new System.Windows.Forms.NumericUpDown();
            this.labelRoughing_value = new System.Windows.Forms.Label();
            this.tool_diamater_compensation = new System.Windows.Forms.CheckBox();
            this.Roughing = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.CSV_width_length_mm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.one_pass_depth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spindle_rpm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.x_y_move_speed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.z_lower_speed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.z_raise_hight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tool_diamater)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Roughing_value)).BeginInit();
            this.SuspendLayout();
            // 
            // Start
            // 
            this.Start.Location = new System.Drawing.Point(615, 283);
            this.Start.Name = "Start";
            this.Start.Size = new System.Drawing.Size(75, 23);
            this.Start.TabIndex = 30;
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
            this.label8.Text = "output_folder_path";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(109, 12);
            this.label1.TabIndex = 53;
            this.label1.Text = "CSV_file_path";
            // 
            // input_file
            // 
            this.input_file.Location = new System.Drawing.Point(155, 25);
            this.input_file.Name = "input_file";
            this.input_file.Size = new System.Drawing.Size(337, 19);
            this.input_file.TabIndex = 1;
            // 
            // labelCSV_width_length_mm
            // 
            this.labelCSV_width_length_mm.AutoSize = true;
            this.labelCSV_width_length_mm.Location = new System.Drawing.Point(11, 137);
            this.labelCSV_width_length_mm.Name = "labelCSV_width_length_mm";
            this.labelCSV_width_length_mm.Size = new System.Drawing.Size(130, 12);
            this.labelCSV_width_length_mm.TabIndex = 4;
            this.labelCSV_width_length_mm.Text = "CSV_width_length_mm";
            // 
            // CSV_width_length_mm
            // 
            this.CSV_width_length_mm.Location = new System.Drawing.Point(155, 135);
            this.CSV_width_length_mm.Maximum = new decimal(new int[] { 100000, 0, 0, 0});
            this.CSV_width_length_mm.Name = "CSV_width_length_mm";
            this.CSV_width_length_mm.Size = new System.Drawing.Size(120, 19);
            this.CSV_width_length_mm.TabIndex = 5;
            this.CSV_width_length_mm.Value = new decimal(new int[] { 100, 0, 0, 0});
            // 
            // labelone_pass_depth
            // 
            this.labelone_pass_depth.AutoSize = true;
            this.labelone_pass_depth.Location = new System.Drawing.Point(370, 137);
            this.labelone_pass_depth.Name = "labelone_pass_depth";
            this.labelone_pass_depth.Size = new System.Drawing.Size(130, 12);
            this.labelone_pass_depth.TabIndex = 6;
            this.labelone_pass_depth.Text = "one_pass_depth";
            // 
            // one_pass_depth
            // 
            this.one_pass_depth.DecimalPlaces = 2;
            this.one_pass_depth.Location = new System.Drawing.Point(514, 135);
            this.one_pass_depth.Maximum = new decimal(new int[] { 100000, 0, 0, 0});
            this.one_pass_depth.Name = "one_pass_depth";
            this.one_pass_depth.Size = new System.Drawing.Size(120, 19);
            this.one_pass_depth.TabIndex = 7;
            this.one_pass_depth.Value = new decimal(new int[] { 5, 0, 0, 65536});
            // 
            // labelspindle_rpm
            // 
            this.labelspindle_rpm.AutoSize = true;
            this.labelspindle_rpm.Location = new System.Drawing.Point(11, 167);
            this.labelspindle_rpm.Name = "labelspindle_rpm";
            this.labelspindle_rpm.Size = new System.Drawing.Size(130, 12);
            this.labelspindle_rpm.TabIndex = 8;
            this.labelspindle_rpm.Text = "spindle_rpm";
            // 
            // spindle_rpm
            // 
            this.spindle_rpm.Location = new System.Drawing.Point(155, 165);
            this.spindle_rpm.Maximum = new decimal(new int[] { 100000, 0, 0, 0});
            this.spindle_rpm.Name = "spindle_rpm";
            this.spindle_rpm.Size = new System.Drawing.Size(120, 19);
            this.spindle_rpm.TabIndex = 9;
            this.spindle_rpm.Value = new decimal(new int[] { 10000, 0, 0, 0});
            // 
            // labelx_y_move_speed
            // 
            this.labelx_y_move_speed.AutoSize = true;
            this.labelx_y_move_speed.Location = new System.Drawing.Point(370, 167);
            this.labelx_y_move_speed.Name = "labelx_y_move_speed";
            this.labelx_y_move_speed.Size = new System.Drawing.Size(130, 12);
            this.labelx_y_move_speed.TabIndex = 10;
            this.labelx_y_move_speed.Text = "x_y_move_speed";
            // 
            // x_y_move_speed
            // 
            this.x_y_move_speed.Location = new System.Drawing.Point(514, 165);
            this.x_y_move_speed.Maximum = new decimal(new int[] { 100000, 0, 0, 0});
            this.x_y_move_speed.Name = "x_y_move_speed";
            this.x_y_move_speed.Size = new System.Drawing.Size(120, 19);
            this.x_y_move_speed.TabIndex = 11;
            this.x_y_move_speed.Value = new decimal(new int[] { 300, 0, 0, 0});
            // 
            // labelz_lower_speed
            // 
            this.labelz_lower_speed.AutoSize = true;
            this.labelz_lower_speed.Location = new System.Drawing.Point(11, 197);
            this.labelz_lower_speed.Name = "labelz_lower_speed";
            this.labelz_lower_speed.Size = new System.Drawing.Size(130, 12);
            this.labelz_lower_speed.TabIndex = 12;
            this.labelz_lower_speed.Text = "z_lower_speed";
            // 
            // z_lower_speed
            // 
            this.z_lower_speed.Location = new System.Drawing.Point(155, 195);
            this.z_lower_speed.Maximum = new decimal(new int[] { 100000, 0, 0, 0});
            this.z_lower_speed.Name = "z_lower_speed";
            this.z_lower_speed.Size = new System.Drawing.Size(120, 19);
            this.z_lower_speed.TabIndex = 13;
            this.z_lower_speed.Value = new decimal(new int[] { 100, 0, 0, 0});
            // 
            // labelz_raise_hight
            // 
            this.labelz_raise_hight.AutoSize = true;
            this.labelz_raise_hight.Location = new System.Drawing.Point(370, 197);
            this.labelz_raise_hight.Name = "labelz_raise_hight";
            this.labelz_raise_hight.Size = new System.Drawing.Size(130, 12);
            this.labelz_raise_hight.TabIndex = 14;
            this.labelz_raise_hight.Text = "z_raise_hight";
            // 
            // z_raise_hight
            // 
            this.z_raise_hight.Location = new System.Drawing.Point(514, 195);
            this.z_raise_hight.Maximum = new decimal(new int[] { 100000, 0, 0, 0});
            this.z_raise_hight.Name = "z_raise_hight";
            this.z_raise_hight.Size = new System.Drawing.Size(120, 19);
            this.z_raise_hight.TabIndex = 15;
            this.z_raise_hight.Value = new decimal(new int[] { 5, 0, 0, 0});
            // 
            // labeltool_diamater
            // 
            this.labeltool_diamater.AutoSize = true;
            this.labeltool_diamater.Location = new System.Drawing.Point(11, 227);
            this.labeltool_diamater.Name = "labeltool_diamater";
            this.labeltool_diamater.Size = new System.Drawing.Size(130, 12);
            this.labeltool_diamater.TabIndex = 16;
            this.labeltool_diamater.Text = "tool_diamater";
            // 
            // tool_diamater
            // 
            this.tool_diamater.DecimalPlaces = 2;
            this.tool_diamater.Location = new System.Drawing.Point(155, 225);
            this.tool_diamater.Maximum = new decimal(new int[] { 100000, 0, 0, 0});
            this.tool_diamater.Name = "tool_diamater";
            this.tool_diamater.Size = new System.Drawing.Size(120, 19);
            this.tool_diamater.TabIndex = 17;
            this.tool_diamater.Value = new decimal(new int[] { 3, 0, 0, 0});
            // 
            // labelRoughing_value
            // 
            this.labelRoughing_value.AutoSize = true;
            this.labelRoughing_value.Location = new System.Drawing.Point(370, 227);
            this.labelRoughing_value.Name = "labelRoughing_value";
            this.labelRoughing_value.Size = new System.Drawing.Size(130, 12);
            this.labelRoughing_value.TabIndex = 18;
            this.labelRoughing_value.Text = "Roughing_value";
            // 
            // Roughing_value
            // 
            this.Roughing_value.DecimalPlaces = 2;
            this.Roughing_value.Location = new System.Drawing.Point(514, 225);
            this.Roughing_value.Maximum = new decimal(new int[] { 100000, 0, 0, 0});
            this.Roughing_value.Name = "Roughing_value";
            this.Roughing_value.Size = new System.Drawing.Size(120, 19);
            this.Roughing_value.TabIndex = 19;
            this.Roughing_value.Value = new decimal(new int[] { 2, 0, 0, 0});
            // 
            // tool_diamater_compensation
            // 
            this.tool_diamater_compensation.AutoSize = true;
            this.tool_diamater_compensation.Location = new System.Drawing.Point(11, 255);
            this.tool_diamater_compensation.Name = "tool_diamater_compensation";
            this.tool_diamater_compensation.Size = new System.Drawing.Size(180, 16);
            this.tool_diamater_compensation.TabIndex = 20;
            this.tool_diamater_compensation.Text = "tool_diamater_compensation";
            this.tool_diamater_compensation.UseVisualStyleBackColor = true;
            // 
            // Roughing
            // 
            this.Roughing.AutoSize = true;
            this.Roughing.Location = new System.Drawing.Point(370, 255);
            this.Roughing.Name = "Roughing";
            this.Roughing.Size = new System.Drawing.Size(180, 16);
            this.Roughing.TabIndex = 21;
            this.Roughing.Text = "Roughing";
            this.Roughing.UseVisualStyleBackColor = true;
            // 
            // Main_manu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(721, 320);
            this.Controls.Add(this.Start);
            this.Controls.Add(this.file_pick);
            this.Controls.Add(this.dir_pick);
            this.Controls.Add(this.save_folder);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.input_file);
            this.Controls.Add(this.labelCSV_width_length_mm);
            this.Controls.Add(this.CSV_width_length_mm);
            this.Controls.Add(this.labelone_pass_depth);
            this.Controls.Add(this.one_pass_depth);
            this.Controls.Add(this.labelspindle_rpm);
            this.Controls.Add(this.spindle_rpm);
            this.Controls.Add(this.labelx_y_move_speed);
            this.Controls.Add(this.x_y_move_speed);
            this.Controls.Add(this.labelz_lower_speed);
            this.Controls.Add(this.z_lower_speed);
            this.Controls.Add(this.labelz_raise_hight);
            this.Controls.Add(this.z_raise_hight);
            this.Controls.Add(this.labeltool_diamater);
            this.Controls.Add(this.tool_diamater);
            this.Controls.Add(this.labelRoughing_value);
            this.Controls.Add(this.Roughing_value);
            this.Controls.Add(this.tool_diamater_compensation);
            this.Controls.Add(this.Roughing);
            this.Name = "Main_manu";
            this.Text = "CSVNC_Converter";
            ((System.ComponentModel.ISupportInitialize)(this.CSV_width_length_mm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.one_pass_depth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spindle_rpm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.x_y_move_speed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.z_lower_speed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.z_raise_hight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tool_diamater)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Roughing_value)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
