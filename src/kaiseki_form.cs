/*
 * Loads a recorded run of time and engine-rpm samples, turns it into road speed, power and torque
 * curves, and draws them as a graph on the form. Display settings come from k_form.ini, vehicle
 * parameters from para.ini and samples from data.ini, all in the current directory. Closing writes
 * the settings back to k_form.ini in the order Load reads them. Every repaint and every control
 * change goes through paint, which calls all_keisan to re-read data.ini, rebuild all arrays and
 * recompute every series before drawing the checked curves. The save button runs the same
 * computation and writes the plotted sample range to a CSV file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace mini_roga_read
{
	/// <summary>
	/// kaiseki_form の概要の説明です。
	/// </summary>
	public partial class kaiseki_form : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox box;
		private System.Windows.Forms.Panel canvas;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown idou_box;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button hozon_button;
		private System.Windows.Forms.Button tojiru_button;
		
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.NumericUpDown ps_box;
		private System.Windows.Forms.NumericUpDown torque_box;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown rpm_box;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.NumericUpDown manual_hosei_box;
		private System.Windows.Forms.CheckBox sonsitu_hosei_ch_box;
		private System.Windows.Forms.NumericUpDown dft_box;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox r_ps_ch;
		private System.Windows.Forms.NumericUpDown sampling_time_box;
		private System.Windows.Forms.CheckBox idou_ps_ch;
		private System.Windows.Forms.CheckBox idou_torque_ch;
		private System.Windows.Forms.CheckBox dft_ps_ch;
		private System.Windows.Forms.CheckBox dft_torque_ch;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox kihon_ps_ch;
		private System.Windows.Forms.CheckBox kihon_torque_ch;
		private System.Windows.Forms.SaveFileDialog file_save_dialog;
		
		private System.Windows.Forms.Splitter k_splitter;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Directory captured in Load; every ini file is read from and written to it.
		/// </summary>
		string cf="";
		//ファイル
		bool file_open_flag=false;
		/// <summary>
		/// Sample count of the working arrays; read_master_data reassigns it several times while
		/// resampling and padding, and every later loop runs up to it.
		/// </summary>
		int data_count=0;//サンプリングデータ点
		/// <summary>
		/// Number of synthetic ramp samples read_master_data puts before the measured data; drawing
		/// and export start at this index.
		/// </summary>
		int up_count=0;
		int down_count=0;
		/// <summary>
		/// Number of synthetic tail samples at the end of the arrays; drawing and export stop
		/// before them.
		/// </summary>
		int del_data=0;
		//反力ローラデータ×サンプリング間隔
		double	[]time;//時間
		double	[]rpm;//エンジン回転数
		double	[]speed;//速度
		/// <summary>
		/// speed scaled by 3600/1000 for the speed column of the CSV export.
		/// </summary>
		double	[]speed_put_buf;//速度
		
		//解析変数
		double []ps;//馬力ps
		/// <summary>
		/// Running-resistance power computed from speed and the para.ini coefficients, independent
		/// of the measured acceleration.
		/// </summary>
		double []r_ps;//走行馬力ps
		/// <summary>
		/// Filtered power plus running resistance, filled by net_ps_keisan only while the
		/// resistance checkbox is on.
		/// </summary>
		double []net_ps;
		double []idou_ps;//馬力ps
		/// <summary>
		/// Window-averaged rpm paired with idou_ps, so the moving-average curves and torque use
		/// matching x values.
		/// </summary>
		double []idou_rpm;//回転数
		double []idou_torque;//トルク
		double []dft_ps;//dft馬力ps
		double []dft_torque;//dftトルク
		double []kasokudo;
		double []g_kasokudo;
		//解析グラフ
		float x_start=0;
		float x_end=0;
		float y_top=0;
		float y_end=0;
		/// <summary>
		/// Pixels per 1000 rpm on the x axis, set in draw_setup.
		/// </summary>
		float x_step=0;
		/// <summary>
		/// Pixels between the eleven horizontal grid lines.
		/// </summary>
		float y_step=0;
		/// <summary>
		/// Pixels per rpm; rpm values are multiplied by it to get x offsets from x_start.
		/// </summary>
		float x_up=0;
		/// <summary>
		/// Pixels per ps; the plot height covers ten times ps_box.Value.
		/// </summary>
		float ps_up=0;
		float torque_up=0;
		
		//パラメータなど
		double	air_data=0;
		double	korogari_data=0;
		double	tire_data=0;
		double	rider_weight_data=0;
		double	machine_weight_data=0;
		double	itizi_data=0;
		double	drive_data=0;
		double	driven_data=0;
		double 	gear1=0;
		double	gear2=0;
		double	gear3=0;
		double	gear4=0;
		double	gear5=0;
		double	gear6=0;
		/// <summary>
		/// Ratio of the gear named in data.ini as returned by select_gear; 0 when the index is not
		/// 1 to 6.
		/// </summary>
		double gear_data=0;



		public kaiseki_form()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(kaiseki_form));
			this.box = new System.Windows.Forms.GroupBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.dft_box = new System.Windows.Forms.NumericUpDown();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.r_ps_ch = new System.Windows.Forms.CheckBox();
			this.idou_ps_ch = new System.Windows.Forms.CheckBox();
			this.idou_torque_ch = new System.Windows.Forms.CheckBox();
			this.dft_ps_ch = new System.Windows.Forms.CheckBox();
			this.dft_torque_ch = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.idou_box = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.sonsitu_hosei_ch_box = new System.Windows.Forms.CheckBox();
			this.manual_hosei_box = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.ps_box = new System.Windows.Forms.NumericUpDown();
			this.torque_box = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.rpm_box = new System.Windows.Forms.NumericUpDown();
			this.hozon_button = new System.Windows.Forms.Button();
			this.tojiru_button = new System.Windows.Forms.Button();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.sampling_time_box = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.kihon_ps_ch = new System.Windows.Forms.CheckBox();
			this.kihon_torque_ch = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.canvas = new System.Windows.Forms.Panel();
			this.file_save_dialog = new System.Windows.Forms.SaveFileDialog();
			this.k_splitter = new System.Windows.Forms.Splitter();
			this.box.SuspendLayout();
			this.groupBox5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dft_box)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.idou_box)).BeginInit();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.manual_hosei_box)).BeginInit();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ps_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.torque_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpm_box)).BeginInit();
			this.groupBox6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sampling_time_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.canvas.SuspendLayout();
			this.SuspendLayout();
			// 
			// box
			// 
			this.box.Controls.AddRange(new System.Windows.Forms.Control[] {
																			  this.groupBox5,
																			  this.groupBox1,
																			  this.groupBox2,
																			  this.groupBox3,
																			  this.groupBox4,
																			  this.hozon_button,
																			  this.tojiru_button});
			this.box.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.box.Location = new System.Drawing.Point(0, 357);
			this.box.Name = "box";
			this.box.Size = new System.Drawing.Size(648, 224);
			this.box.TabIndex = 0;
			this.box.TabStop = false;
			this.box.Enter += new System.EventHandler(this.box_Enter);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.label3,
																					this.dft_box});
			this.groupBox5.Location = new System.Drawing.Point(376, 16);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(104, 112);
			this.groupBox5.TabIndex = 10;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "DFTフィルタ";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "抽出レベル";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// dft_box
			// 
			this.dft_box.Location = new System.Drawing.Point(24, 56);
			this.dft_box.Minimum = new System.Decimal(new int[] {
																	1,
																	0,
																	0,
																	0});
			this.dft_box.Name = "dft_box";
			this.dft_box.Size = new System.Drawing.Size(56, 19);
			this.dft_box.TabIndex = 7;
			this.dft_box.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.dft_box.Value = new System.Decimal(new int[] {
																  7,
																  0,
																  0,
																  0});
			this.dft_box.ValueChanged += new System.EventHandler(this.dft_box_ValueChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.r_ps_ch,
																					this.idou_ps_ch,
																					this.idou_torque_ch,
																					this.dft_ps_ch,
																					this.dft_torque_ch});
			this.groupBox1.Location = new System.Drawing.Point(8, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(248, 112);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "表示データ選択";
			// 
			// r_ps_ch
			// 
			this.r_ps_ch.Checked = true;
			this.r_ps_ch.CheckState = System.Windows.Forms.CheckState.Checked;
			this.r_ps_ch.ForeColor = System.Drawing.Color.Green;
			this.r_ps_ch.Location = new System.Drawing.Point(24, 80);
			this.r_ps_ch.Name = "r_ps_ch";
			this.r_ps_ch.Size = new System.Drawing.Size(96, 24);
			this.r_ps_ch.TabIndex = 3;
			this.r_ps_ch.Text = "走行抵抗(ps)";
			this.r_ps_ch.CheckedChanged += new System.EventHandler(this.r_ps_ch_CheckedChanged);
			// 
			// idou_ps_ch
			// 
			this.idou_ps_ch.Checked = true;
			this.idou_ps_ch.CheckState = System.Windows.Forms.CheckState.Checked;
			this.idou_ps_ch.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.idou_ps_ch.Location = new System.Drawing.Point(24, 24);
			this.idou_ps_ch.Name = "idou_ps_ch";
			this.idou_ps_ch.TabIndex = 2;
			this.idou_ps_ch.Text = "移動平均馬力";
			this.idou_ps_ch.CheckedChanged += new System.EventHandler(this.idou_ps_ch_CheckedChanged);
			// 
			// idou_torque_ch
			// 
			this.idou_torque_ch.Checked = true;
			this.idou_torque_ch.CheckState = System.Windows.Forms.CheckState.Checked;
			this.idou_torque_ch.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.idou_torque_ch.Location = new System.Drawing.Point(24, 48);
			this.idou_torque_ch.Name = "idou_torque_ch";
			this.idou_torque_ch.TabIndex = 2;
			this.idou_torque_ch.Text = "移動平均トルク";
			this.idou_torque_ch.CheckedChanged += new System.EventHandler(this.idou_torque_ch_CheckedChanged);
			// 
			// dft_ps_ch
			// 
			this.dft_ps_ch.Checked = true;
			this.dft_ps_ch.CheckState = System.Windows.Forms.CheckState.Checked;
			this.dft_ps_ch.ForeColor = System.Drawing.Color.Red;
			this.dft_ps_ch.Location = new System.Drawing.Point(152, 24);
			this.dft_ps_ch.Name = "dft_ps_ch";
			this.dft_ps_ch.Size = new System.Drawing.Size(72, 24);
			this.dft_ps_ch.TabIndex = 2;
			this.dft_ps_ch.Text = "DFT馬力";
			this.dft_ps_ch.CheckedChanged += new System.EventHandler(this.dft_ps_ch_CheckedChanged);
			// 
			// dft_torque_ch
			// 
			this.dft_torque_ch.Checked = true;
			this.dft_torque_ch.CheckState = System.Windows.Forms.CheckState.Checked;
			this.dft_torque_ch.ForeColor = System.Drawing.Color.Salmon;
			this.dft_torque_ch.Location = new System.Drawing.Point(152, 48);
			this.dft_torque_ch.Name = "dft_torque_ch";
			this.dft_torque_ch.Size = new System.Drawing.Size(80, 24);
			this.dft_torque_ch.TabIndex = 2;
			this.dft_torque_ch.Text = "DFTトルク";
			this.dft_torque_ch.CheckedChanged += new System.EventHandler(this.dft_torque_ch_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.idou_box,
																					this.label1});
			this.groupBox2.Location = new System.Drawing.Point(264, 16);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(104, 112);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "移動平均フィルタ";
			this.groupBox2.Enter += new System.EventHandler(this.groupBox2_Enter);
			// 
			// idou_box
			// 
			this.idou_box.Increment = new System.Decimal(new int[] {
																	   2,
																	   0,
																	   0,
																	   0});
			this.idou_box.Location = new System.Drawing.Point(24, 56);
			this.idou_box.Maximum = new System.Decimal(new int[] {
																	 1000,
																	 0,
																	 0,
																	 0});
			this.idou_box.Minimum = new System.Decimal(new int[] {
																	 2,
																	 0,
																	 0,
																	 0});
			this.idou_box.Name = "idou_box";
			this.idou_box.Size = new System.Drawing.Size(56, 19);
			this.idou_box.TabIndex = 1;
			this.idou_box.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.idou_box.Value = new System.Decimal(new int[] {
																   20,
																   0,
																   0,
																   0});
			this.idou_box.ValueChanged += new System.EventHandler(this.idou_box_ValueChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "平滑レベル";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.sonsitu_hosei_ch_box,
																					this.manual_hosei_box,
																					this.label2,
																					this.label8});
			this.groupBox3.Location = new System.Drawing.Point(488, 16);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(152, 112);
			this.groupBox3.TabIndex = 0;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "修正馬力";
			this.groupBox3.Enter += new System.EventHandler(this.groupBox3_Enter);
			// 
			// sonsitu_hosei_ch_box
			// 
			this.sonsitu_hosei_ch_box.Checked = true;
			this.sonsitu_hosei_ch_box.CheckState = System.Windows.Forms.CheckState.Checked;
			this.sonsitu_hosei_ch_box.Location = new System.Drawing.Point(16, 16);
			this.sonsitu_hosei_ch_box.Name = "sonsitu_hosei_ch_box";
			this.sonsitu_hosei_ch_box.Size = new System.Drawing.Size(128, 24);
			this.sonsitu_hosei_ch_box.TabIndex = 3;
			this.sonsitu_hosei_ch_box.Text = "走行抵抗を加算する";
			this.sonsitu_hosei_ch_box.CheckedChanged += new System.EventHandler(this.sonsitu_hosei_ch_box_CheckedChanged);
			// 
			// manual_hosei_box
			// 
			this.manual_hosei_box.DecimalPlaces = 3;
			this.manual_hosei_box.Increment = new System.Decimal(new int[] {
																			   1,
																			   0,
																			   0,
																			   131072});
			this.manual_hosei_box.Location = new System.Drawing.Point(32, 64);
			this.manual_hosei_box.Maximum = new System.Decimal(new int[] {
																			 2,
																			 0,
																			 0,
																			 0});
			this.manual_hosei_box.Minimum = new System.Decimal(new int[] {
																			 5,
																			 0,
																			 0,
																			 65536});
			this.manual_hosei_box.Name = "manual_hosei_box";
			this.manual_hosei_box.Size = new System.Drawing.Size(56, 19);
			this.manual_hosei_box.TabIndex = 2;
			this.manual_hosei_box.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.manual_hosei_box.Value = new System.Decimal(new int[] {
																		   1,
																		   0,
																		   0,
																		   0});
			this.manual_hosei_box.ValueChanged += new System.EventHandler(this.manual_hosei_box_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "マニュアル倍率";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(96, 72);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(24, 23);
			this.label8.TabIndex = 6;
			this.label8.Text = "倍";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.ps_box,
																					this.torque_box,
																					this.label4,
																					this.label5,
																					this.label6,
																					this.rpm_box});
			this.groupBox4.Location = new System.Drawing.Point(8, 136);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(360, 72);
			this.groupBox4.TabIndex = 7;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "グラフ設定";
			// 
			// ps_box
			// 
			this.ps_box.DecimalPlaces = 1;
			this.ps_box.Increment = new System.Decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 65536});
			this.ps_box.Location = new System.Drawing.Point(24, 40);
			this.ps_box.Maximum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.ps_box.Minimum = new System.Decimal(new int[] {
																   1,
																   0,
																   0,
																   65536});
			this.ps_box.Name = "ps_box";
			this.ps_box.Size = new System.Drawing.Size(64, 19);
			this.ps_box.TabIndex = 0;
			this.ps_box.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.ps_box.Value = new System.Decimal(new int[] {
																 1,
																 0,
																 0,
																 0});
			this.ps_box.ValueChanged += new System.EventHandler(this.ps_box_ValueChanged);
			// 
			// torque_box
			// 
			this.torque_box.DecimalPlaces = 2;
			this.torque_box.Increment = new System.Decimal(new int[] {
																		 1,
																		 0,
																		 0,
																		 131072});
			this.torque_box.Location = new System.Drawing.Point(136, 40);
			this.torque_box.Maximum = new System.Decimal(new int[] {
																	   10,
																	   0,
																	   0,
																	   0});
			this.torque_box.Minimum = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   131072});
			this.torque_box.Name = "torque_box";
			this.torque_box.Size = new System.Drawing.Size(64, 19);
			this.torque_box.TabIndex = 0;
			this.torque_box.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.torque_box.Value = new System.Decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 65536});
			this.torque_box.ValueChanged += new System.EventHandler(this.torque_box_ValueChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.TabIndex = 0;
			this.label4.Text = "馬力１目盛りの値";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(120, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 16);
			this.label5.TabIndex = 0;
			this.label5.Text = "トルク１目盛りの値";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(240, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(104, 16);
			this.label6.TabIndex = 0;
			this.label6.Text = "回転数軸の最大値";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// rpm_box
			// 
			this.rpm_box.Increment = new System.Decimal(new int[] {
																	  1000,
																	  0,
																	  0,
																	  0});
			this.rpm_box.Location = new System.Drawing.Point(256, 40);
			this.rpm_box.Maximum = new System.Decimal(new int[] {
																	20000,
																	0,
																	0,
																	0});
			this.rpm_box.Minimum = new System.Decimal(new int[] {
																	5000,
																	0,
																	0,
																	0});
			this.rpm_box.Name = "rpm_box";
			this.rpm_box.Size = new System.Drawing.Size(72, 19);
			this.rpm_box.TabIndex = 0;
			this.rpm_box.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.rpm_box.Value = new System.Decimal(new int[] {
																  13000,
																  0,
																  0,
																  0});
			this.rpm_box.ValueChanged += new System.EventHandler(this.rpm_box_ValueChanged);
			// 
			// hozon_button
			// 
			this.hozon_button.Location = new System.Drawing.Point(392, 152);
			this.hozon_button.Name = "hozon_button";
			this.hozon_button.Size = new System.Drawing.Size(72, 40);
			this.hozon_button.TabIndex = 1;
			this.hozon_button.Text = "一括保存";
			this.hozon_button.Click += new System.EventHandler(this.hozon_button_Click);
			// 
			// tojiru_button
			// 
			this.tojiru_button.Location = new System.Drawing.Point(504, 152);
			this.tojiru_button.Name = "tojiru_button";
			this.tojiru_button.Size = new System.Drawing.Size(120, 40);
			this.tojiru_button.TabIndex = 2;
			this.tojiru_button.Text = "×閉じる";
			this.tojiru_button.Click += new System.EventHandler(this.tojiru_button_Click);
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.sampling_time_box,
																					this.label9});
			this.groupBox6.Location = new System.Drawing.Point(112, 144);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(128, 64);
			this.groupBox6.TabIndex = 11;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "疑似サンプリング間隔";
			this.groupBox6.Visible = false;
			// 
			// sampling_time_box
			// 
			this.sampling_time_box.DecimalPlaces = 2;
			this.sampling_time_box.Increment = new System.Decimal(new int[] {
																				1,
																				0,
																				0,
																				131072});
			this.sampling_time_box.Location = new System.Drawing.Point(16, 24);
			this.sampling_time_box.Maximum = new System.Decimal(new int[] {
																			  10,
																			  0,
																			  0,
																			  0});
			this.sampling_time_box.Minimum = new System.Decimal(new int[] {
																			  1,
																			  0,
																			  0,
																			  131072});
			this.sampling_time_box.Name = "sampling_time_box";
			this.sampling_time_box.Size = new System.Drawing.Size(56, 19);
			this.sampling_time_box.TabIndex = 9;
			this.sampling_time_box.Value = new System.Decimal(new int[] {
																			1,
																			0,
																			0,
																			131072});
			this.sampling_time_box.ValueChanged += new System.EventHandler(this.sampling_time_box_ValueChanged);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(72, 32);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(24, 23);
			this.label9.TabIndex = 6;
			this.label9.Text = "sec";
			// 
			// kihon_ps_ch
			// 
			this.kihon_ps_ch.ForeColor = System.Drawing.Color.Green;
			this.kihon_ps_ch.Location = new System.Drawing.Point(16, 136);
			this.kihon_ps_ch.Name = "kihon_ps_ch";
			this.kihon_ps_ch.Size = new System.Drawing.Size(80, 24);
			this.kihon_ps_ch.TabIndex = 2;
			this.kihon_ps_ch.Text = "基本馬力";
			this.kihon_ps_ch.Visible = false;
			this.kihon_ps_ch.CheckedChanged += new System.EventHandler(this.kihon_ps_ch_CheckedChanged);
			// 
			// kihon_torque_ch
			// 
			this.kihon_torque_ch.ForeColor = System.Drawing.Color.LimeGreen;
			this.kihon_torque_ch.Location = new System.Drawing.Point(16, 176);
			this.kihon_torque_ch.Name = "kihon_torque_ch";
			this.kihon_torque_ch.Size = new System.Drawing.Size(80, 24);
			this.kihon_torque_ch.TabIndex = 2;
			this.kihon_torque_ch.Text = "基本トルク";
			this.kihon_torque_ch.Visible = false;
			this.kihon_torque_ch.CheckedChanged += new System.EventHandler(this.kihon_torque_ch_CheckedChanged);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(144, 72);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(24, 23);
			this.label7.TabIndex = 6;
			this.label7.Text = "ｐｓ";
			this.label7.Visible = false;
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(104, 80);
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(48, 19);
			this.numericUpDown1.TabIndex = 5;
			this.numericUpDown1.Visible = false;
			// 
			// checkBox3
			// 
			this.checkBox3.Location = new System.Drawing.Point(64, 48);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(152, 24);
			this.checkBox3.TabIndex = 4;
			this.checkBox3.Text = "駆動ロス馬力を加算する";
			this.checkBox3.Visible = false;
			// 
			// canvas
			// 
			this.canvas.BackColor = System.Drawing.Color.White;
			this.canvas.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.kihon_torque_ch,
																				 this.kihon_ps_ch,
																				 this.checkBox3,
																				 this.label7,
																				 this.numericUpDown1,
																				 this.groupBox6});
			this.canvas.Dock = System.Windows.Forms.DockStyle.Top;
			this.canvas.Name = "canvas";
			this.canvas.Size = new System.Drawing.Size(640, 357);
			this.canvas.TabIndex = 1;
			this.canvas.Paint += new System.Windows.Forms.PaintEventHandler(this.canvas_Paint);
			this.canvas.DoubleClick += new System.EventHandler(this.canvas_DoubleClick);
			// 
			// file_save_dialog
			// 
			this.file_save_dialog.Filter = "CSVファイル[*.csv]|*.csv";
			this.file_save_dialog.FileOk += new System.ComponentModel.CancelEventHandler(this.file_save_dialog_FileOk);
			// 
			// k_splitter
			// 
			this.k_splitter.BackColor = System.Drawing.Color.Gray;
			this.k_splitter.Location = new System.Drawing.Point(640, 0);
			this.k_splitter.Name = "k_splitter";
			this.k_splitter.Size = new System.Drawing.Size(10, 357);
			this.k_splitter.TabIndex = 2;
			this.k_splitter.TabStop = false;
			// 
			// kaiseki_form
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(648, 581);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.k_splitter,
																		  this.canvas,
																		  this.box});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "kaiseki_form";
			this.Text = "馬力解析";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.kaiseki_form_Closing);
			this.SizeChanged += new System.EventHandler(this.kaiseki_form_SizeChanged);
			this.Load += new System.EventHandler(this.kaiseki_form_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.kaiseki_form_Paint);
			this.box.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dft_box)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.idou_box)).EndInit();
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.manual_hosei_box)).EndInit();
			this.groupBox4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ps_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.torque_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpm_box)).EndInit();
			this.groupBox6.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sampling_time_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.canvas.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread; Application.Run shows
		/// the form and runs the message loop until it closes.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new kaiseki_form());
		}

		/// <summary>
		/// k_form.ini must hold twelve lines in the order kaiseki_form_Closing writes them; a
		/// missing line makes Parse throw, and a value outside a control's Minimum to Maximum makes
		/// NumericUpDown.Value throw. read_para has to run before read_master_data, because
		/// select_gear reads the gear fields read_para fills.
		/// </summary>
		private void kaiseki_form_Load(object sender, System.EventArgs e)
		{
	
			cf=Directory.GetCurrentDirectory();

			StreamReader scsv = new StreamReader(cf+"\\k_form.ini", System.Text.Encoding.Default);
			//保存ファイル選択

			idou_ps_ch.Checked=bool.Parse(scsv.ReadLine());
			dft_ps_ch.Checked=bool.Parse(scsv.ReadLine());
			r_ps_ch.Checked=bool.Parse(scsv.ReadLine());
			idou_torque_ch.Checked=bool.Parse(scsv.ReadLine());
			dft_torque_ch.Checked=bool.Parse(scsv.ReadLine());
			// Setting these values raises handlers that call paint, which returns at once because
			// file_open_flag is still false.
			idou_box.Value=decimal.Parse(scsv.ReadLine());
			dft_box.Value=decimal.Parse(scsv.ReadLine());
			sonsitu_hosei_ch_box.Checked=bool.Parse(scsv.ReadLine());
			manual_hosei_box.Value=decimal.Parse(scsv.ReadLine());
			ps_box.Value=decimal.Parse(scsv.ReadLine());
			torque_box.Value=decimal.Parse(scsv.ReadLine());
			rpm_box.Value=decimal.Parse(scsv.ReadLine());

			scsv.Close();

			//パラメータ読み込み
			read_para();

			//ローラーデータ読み込み
			read_master_data();
			
			canvas.Width=Width-40;

			// Set only after all data is loaded, so paint draws nothing before the arrays exist.
			file_open_flag=true;

			paint();

		
		}
		
		/// <summary>
		/// Builds the working rpm series in stages: rebase times to the first sample, interpolate
		/// 100 linear sub-steps per gap, resample at sampling_time_box intervals, prepend a ramp
		/// from 0 rpm, append a falling tail, then put every sample on a fixed 0.01 s grid. It
		/// finally allocates every result array at the final data_count, so all_keisan must call it
		/// before any computation.
		/// </summary>
		void read_master_data()
		{
			int data_read_count=0;
			int	i,j,k,m;
			int	sa_del_data=0;
			int	sa_keisan_kaisu=100;//5msec
			double	step_time,step_rpm;
			double	[]all_time;//時間
			double	[]all_rpm;//エンジン回転数

			double	up_s=0.6;
			double	[]buf;//エンジン回転数
			double	[]buf2;//エンジン回転数


			StreamReader scsv = new StreamReader(cf+"\\data.ini", System.Text.Encoding.Default);

			// The first line is a gear index and is replaced by that gear's ratio.
			gear_data=int.Parse(scsv.ReadLine());
			gear_data=select_gear(gear_data);

			// The second line sizes the arrays; the loop below reads time and rpm lines in pairs
			// until end of file, filling from index 0.
			m=int.Parse(scsv.ReadLine());//指定時間
			time=new double[m+1];//時間
			rpm=new double[m+1];//エンジン回転数

			while(scsv.Peek() != -1)
			{
				
				time[data_read_count]=float.Parse(scsv.ReadLine());		//時間
				rpm[data_read_count]=float.Parse(scsv.ReadLine());		//回転数
				data_read_count++;
		
			}
			scsv.Close();		//ファイルクローズ
			// data_count is one less than the pairs read, so the last pair read sits at index
			// data_count.
			data_count=data_read_count=data_read_count-1;

			// Times 1 to data_count-1 become offsets from the first sample; when the loop ends
			// data_read_count equals data_count, which the rpm line below uses as its index.
			for(data_read_count=1;data_read_count<data_count;data_read_count++)
			{
				time[data_read_count]=time[data_read_count]-time[0];
			}
			
			time[0]=0;
			rpm[data_read_count]=0;

			//eq＝マスデータ取り込み
			all_time=new double[data_count*sa_keisan_kaisu];//時間
			all_rpm=new double[data_count*sa_keisan_kaisu];//エンジン回転数

			m=0;
			// Each gap between samples i and i+1 is split into 100 linear steps; with data_count 3
			// the two gaps give 200 entries and m ends at 199, the last filled index.
			for(i=0;i<data_count-1;i++)
			{
				step_time=(time[i+1]-time[i])/sa_keisan_kaisu;
				step_rpm=(rpm[i+1]-rpm[i])/sa_keisan_kaisu;
				for(j=0;j<sa_keisan_kaisu;j++)
				{
					all_time[m]=time[i]+step_time*j;
					all_rpm[m]=rpm[i]+step_rpm*j;
					m++;
				}
			}

			sa_del_data=m=m-1;
			
			//サンプリング間隔にデータ変更

			double	sampling_time=0;
			double	temp_slptime=0;

			sampling_time=(double)sampling_time_box.Value;
			// Expected resampled count; with the default 0.01 s and a last time of 2.0 this is
			// 200.
			data_count=(int)(all_time[m]/sampling_time);
			
			time=new double[data_count+1];//時間
			rpm=new double[data_count+1];//エンジン回転数
			m=1;
			// Intervals are accumulated until they exceed sampling_time, then one sample is kept
			// with the accumulated time added to the previous kept time; index 0 stays at time 0
			// and rpm 0.
			for(i=0;i<sa_del_data-2;i++)
			{
				temp_slptime=temp_slptime+(all_time[i+1]-all_time[i]);
				if(temp_slptime>sampling_time)
				{
					time[m]=time[m-1]+temp_slptime;
					rpm[m]=all_rpm[i];
					m++;
					temp_slptime=0;
					data_count=m;
				}
			}

			data_count=data_count-1;

			// Finds the first sample more than 200 rpm above rpm[1]; its index k serves as the
			// sample span for the slope.
			for(i=0;i<data_count;i++)
			{
				if((rpm[1] + 200) < rpm[i])
				{
					//クラッチを切ったデータを除去する値
					//回転数設定
					break;
				}
				
			}
			k=i;
			//おおまかに勾配を算出
			
			//１秒当たりの勾配は	
			up_s=(rpm[i]-rpm[1])/k;
			
			if(up_s<0)
			{
				up_s=-up_s;
			}

			// How many steps of up_s a ramp from 0 needs to reach rpm[1]; rpm[1] 3000 and rpm[10]
			// 3250 give up_s 25 and up_count 120.
			up_count=(int)(rpm[1]/up_s);//上死点データ
	
			buf=new double[data_count+up_count];//エンジン回転数
			buf2=new double[data_count+up_count];//エンジン回転数

			
			//最初から立ち上がりデータまで挿入
			for(i=0;i<up_count;i++)
			{
				// The ramp's times advance in sampling steps and its rpm rises from 0 by up_s per
				// step.
				buf[i]=(double)sampling_time_box.Value*i;
				buf2[i]=up_s*i;
			}

			
			k=up_count;
			// Measured samples from index 1 follow the ramp, times shifted past its last time;
			// rpm[0] is dropped.
			for(i=1;i<data_count;i++)
			{
				buf[k]=buf[up_count-1]+time[i];
				buf2[k]=rpm[i];
				k++;
			}
			
			// Ramp plus measured samples 1 to data_count-1 make data_count+up_count-1 entries.
			data_count=data_count+up_count-1;
			
			time=new double[data_count];//時間
			rpm=new double[data_count];//エンジン回転数
			
			for(i=0;i<data_count;i++)
			{
				time[i]=buf[i];//時間
				rpm[i]=buf2[i];//エンジン回転数
			}

			//走行終了データ処理
			//最後の回転数から勾配を引いて０回転にする
			double	end_s=0;
			double	end_up=0;
			// Scans backward for the first sample more than 500 rpm below the final rpm, checking
			// down to index 11; if none is found i ends at 10 and end_s stays 0.
			for(i=data_count-1;i>10;i--)
			{
				if(rpm[data_count-1]-500 > rpm[i])//終了回転数
				{
					//最後のほうで速度が落ちる所
					end_s=rpm[i];
					break;
				}
							
			}

			// Average drop per sample over that stretch, halved: final 12000 and end_s 11400 found
			// 60 samples from the end give 10, then 5.
			end_up=(rpm[data_count-1]-end_s)/(data_count-i);
			end_up=end_up/2;//0.01Sec間隔

			buf=new double[data_count*2];
			buf2=new double[data_count*2];

			
			for(i=0;i<data_count;i++)
			{
				buf2[i]=rpm[i];//エンジン回転数
			}

			// A tail as long as the data itself is appended. It starts at the final rpm and
			// falls by end_up per sample.
			for(i=data_count;i<data_count+data_count;i++)
			{
				buf2[i]=rpm[data_count-1]-end_up*(i-data_count);
			}

			
			// The tail is del_data long; data_count becomes 2*data_count-1, so the last tail value
			// is dropped.
			del_data=data_count-1;

			data_count=data_count+data_count-1;

			time=new double[data_count];//時間
			rpm=new double[data_count];//エンジン回転数

			for(i=0;i<data_count;i++)
			{
				// Times are rebuilt on a fixed 0.01 s grid whatever sampling_time_box holds;
				// kasokudo_keisan divides by the same 0.01.
				time[i]=0.01*i;
				rpm[i]=buf2[i];//エンジン回転数
			}
	
			//計算用変数の初期化。
			speed=new double [data_count];//時間
			speed_put_buf=new double [data_count];//時間
			ps=new double[data_count];
			r_ps=new double[data_count];
			net_ps=new double[data_count];
			idou_ps=new double[data_count];
			idou_rpm=new double[data_count];
			idou_torque=new double[data_count];
			dft_ps=new double[data_count];
			dft_torque=new double[data_count];
			kasokudo=new double[data_count];
			g_kasokudo=new double[data_count];
		}

		/// <summary>
		/// Reads fourteen numbers from para.ini in fixed order, the last six being gear ratios 1 to
		/// 6; a missing or non-numeric line makes double.Parse throw.
		/// </summary>
		void read_para()
		{	

			StreamReader para = new StreamReader(cf+"\\para.ini", System.Text.Encoding.Default);

			air_data=double.Parse(para.ReadLine());//空気抵抗係数
			korogari_data=double.Parse(para.ReadLine());//転がり抵抗定数
			tire_data=double.Parse(para.ReadLine());//後輪直径
			rider_weight_data=double.Parse(para.ReadLine());//ライダー重量
			machine_weight_data=double.Parse(para.ReadLine());//自転車重量
			itizi_data=double.Parse(para.ReadLine());//一次減速比
			drive_data=double.Parse(para.ReadLine());//エンジン歯数
			driven_data=double.Parse(para.ReadLine());//クランク歯数
			
			gear1=double.Parse(para.ReadLine());	
			gear2=double.Parse(para.ReadLine());
			gear3=double.Parse(para.ReadLine());
			gear4=double.Parse(para.ReadLine());
			gear5=double.Parse(para.ReadLine());
			gear6=double.Parse(para.ReadLine());
			para.Close();

		}

		/// <summary>
		/// Maps gear index 1 to 6 onto gear1 to gear6; any other value returns 0.
		/// </summary>
		double	select_gear(double index)
		{
		double	dat=0;
		if(index==1)
		{
			dat=gear1;
		}
		if(index==2)
		{
			dat=gear2;
		}
		if(index==3)
		{
			dat=gear3;
		}
		if(index==4)
		{
			dat=gear4;
		}
		if(index==5)
		{
			dat=gear5;
		}
		if(index==6)
		{
			dat=gear6;
		}

		return dat;
		}

		/// <summary>
		/// Truncates toward zero at iDigits decimals: 1.27 with 1 digit gives floor(12.7)/10 = 1.2,
		/// and -1.27 gives ceiling(-12.7)/10 = -1.2. Used for axis labels.
		/// </summary>
		public static double ToRoundDown(double dValue,int iDigits)
		{
			double dCoef = System.Math.Pow(10,iDigits);

			//dValue>=0は、切り捨てでいいけど、
			//dValue<0の場合は切り上げになるので符号を逆にして判定させる。

			//切り上げの場合の’＋１’はナシ。
			return dValue > 0 ? System.Math.Floor(dValue * dCoef)/dCoef :
				System.Math.Ceiling(dValue * dCoef)/dCoef;
		
		}

		/// <summary>
		/// Sizes the canvas to the bottom panel's width and top edge, then sets margins and scales;
		/// must run before any drawing. Canvas height 357 gives y_end 322 and a 302-pixel plot, so
		/// with ps_box at 1 ps_up is 30.2 pixels per ps and the top line reads 10 ps.
		/// </summary>
		void draw_setup()
		{
			this.canvas.Width=box.Width;
			this.canvas.Height=box.Top;

			x_start=50;
			x_end=canvas.Width-50;
			y_top=20;
			y_end=canvas.Height-35;

			x_step=(x_end-x_start)/(float)(rpm_box.Value/1000);
			y_step=(y_end-y_top)/10;

			x_up=(x_end-x_start)/(float)rpm_box.Value;
			ps_up=(y_end-y_top)/(float)(ps_box.Value*10);
			torque_up=(y_end-y_top)/(float)(torque_box.Value*10);
		}

		/// <summary>
		/// Draws one vertical line per 1000 rpm labeled in thousands, and eleven horizontal lines
		/// labeled in ps steps on the left and torque steps on the right, straight onto the canvas
		/// until the next clear.
		/// </summary>
		void draw_masu()
		{
			//グラフ目盛り
			int i=0;
			Graphics g=this.canvas.CreateGraphics();
			Pen	pen=new Pen(Color.LightGray, 1 );
			System.Drawing.Font drawFont = new Font("ＭＳ Ｐ ゴシック", 10);
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			
			for(i=0;i<rpm_box.Value/1000+1;i++)
			{
				//each step
				g.DrawLine(pen,x_start+x_step*i,y_top,x_start+x_step*i,y_end);
				g.DrawString(i.ToString(), drawFont, drawBrush,x_start+x_step*i-5, y_end+6);
			}
			for(i=0;i<11;i++)
			{
				g.DrawLine(pen,x_start,y_end-y_step*i,x_end,y_end-y_step*i);
				g.DrawString(ToRoundDown((double)(i*ps_box.Value),1).ToString(), drawFont, drawBrush,x_start-35,y_end-y_step*i-7);
				g.DrawString(ToRoundDown((double)(i*torque_box.Value),2).ToString(), drawFont, drawBrush,x_end+5,y_end-y_step*i-7);
			}
			g.Dispose();
			pen.Dispose();
			drawBrush.Dispose();
			drawFont.Dispose();
		}

		/// <summary>
		/// Plots ps_data against rpm_data as connected segments; a color name other than the three
		/// keeps the red pen. Starting at up_count and stopping before the del_data tail keeps the
		/// synthetic ramp and tail off the graph.
		/// </summary>
		void draw_ps(string color,double []ps_data,double []rpm_data)
		{
			int i=0;
			Graphics g=this.canvas.CreateGraphics();
			Pen p=new Pen(Color.Red, 1 );

			if(color=="red")
				p=new Pen(Color.Red, 1 );
			if(color=="blue")
				p=new Pen(Color.Blue, 1 );
			if(color=="green")
				p=new Pen(Color.Green, 1 );
		
			for(i=up_count;i<data_count-1-del_data;i++)
			{
				// Stops at the first sample whose x reaches the plot's right edge.
				if((x_start+(float)rpm_data[i]*x_up)>=x_end)break;
				// A segment is drawn only when both ends are not negative; NaN values fail the
				// test and are skipped too.
				if((y_end-(float)ps_data[i]*ps_up)<=y_end && (y_end-(float)ps_data[i+1]*ps_up)<=y_end)
				{
					g.DrawLine(p,x_start+(float)rpm_data[i]*x_up,y_end-(float)ps_data[i]*ps_up,x_start+(float)rpm_data[i+1]*x_up,y_end-(float)ps_data[i+1]*ps_up);
				}
			}
			g.Dispose();
			p.Dispose();
		
		}

		/// <summary>
		/// Same as draw_ps, scaled by torque_up and with lighter colors for each name.
		/// </summary>
		void draw_torque(string color,double []torque_data,double []rpm_data)
		{
			int i=0;
			Graphics g=this.canvas.CreateGraphics();
			Pen p=new Pen(Color.Red, 1 );

			if(color=="red")
				p=new Pen(Color.LightSalmon, 1 );
			if(color=="blue")
				p=new Pen(Color.DeepSkyBlue, 1 );
			if(color=="green")
				p=new Pen(Color.LimeGreen, 1 );
		
			for(i=up_count;i<data_count-1-del_data;i++)
			{
				if((x_start+(float)rpm_data[i]*x_up)>=x_end)break;
				if((y_end-(float)torque_data[i]*torque_up)<=y_end && (y_end-(float)torque_data[i+1]*torque_up)<=y_end)
				{
					g.DrawLine(p,x_start+(float)rpm_data[i]*x_up,y_end-(float)torque_data[i]*torque_up,x_start+(float)rpm_data[i+1]*x_up,y_end-(float)torque_data[i+1]*torque_up);
				}
			}
			g.Dispose();
			p.Dispose();
		
		}

		/// <summary>
		/// temp is the distance per engine revolution: the overall reduction (primary times gear
		/// times driven/drive) gives wheel degrees per engine turn, turned into arc length with
		/// tire_data/2π and π/180. A reduction of 6 gives 60 degrees per turn. speed is that
		/// distance times revolutions per second.
		/// </summary>
		void speed_keisan()
		{

			int i=0;
			double temp=0;
			double tempkm=0;
			
			tempkm=tire_data/6.28318;
			temp=itizi_data*gear_data*(driven_data/drive_data);
			temp=360/temp;
			temp=temp*tempkm*3.1415926535/180;//この時点ではm
			temp=temp/1000;//kmに

			for(i=0;i<data_count;i++)
			{
				speed[i]=temp*(rpm[i]/60);
				// Scaling by 3600/1000 gives km/h when speed is m/s, as ps_keisan and r_ps_keisan
				// treat it.
				speed_put_buf[i]=speed[i]*3600/1000;//時速に変換

			}
		}

		/// <summary>
		/// Power from the change in kinetic energy of rider plus machine between neighbouring
		/// samples: 260 kg going from 10 to 10.1 m/s in 0.01 s gains 261.3 J, 26130 W, about 35.5
		/// ps. ps[0] has no predecessor and is 0.
		/// </summary>
		void ps_keisan()
		{

			//単位はｍ/秒、キロジュール/秒（=kW）
			int i=0;
			const double	watt_per_ps	=735.49875;
			double	[]energy;
			//単位：Nm/s= J/s = W → kW = W/1000
			//馬力:1PS＝735.49875W
			energy=new double[data_count];
			double	weight;
			weight=rider_weight_data+machine_weight_data;
			for(i=0;i<data_count;i++)
			{
				energy[i]=0.5*weight*speed[i]*speed[i];
			}
			ps[0]=0;
			for(i=0;i<data_count-1;i++)
			{
				ps[i+1]=((energy[i+1]-energy[i])/(time[i+1]-time[i]))/watt_per_ps;
			}
		}

		/// <summary>
		/// Per sample, with v in km/h: (air_data·v² + korogari_data·total weight)·v / 270.
		/// </summary>
		void r_ps_keisan()
		{
			int i=0;
			double	temp=0;
			//単位はｍ/秒、キロジュール/秒（=kW）
			//馬力:1PS＝735.49875W
			//馬力＝〔空気抵抗(Cd×A×V^2)＋転がり抵抗係数×(ライダー重量＋マシン重量)〕×V
			//Cd×A：風抵抗 A：車両前面投影面積(m)	一枚張り：0.518 スポーツ：0.9024
			//V ＝車両平均速度（m/s）
			//空気抵抗係数 一枚張り：0.7238 スポーツ：1.26378
			//転がり抵抗係数 一枚張り：0.007 スポーツ：0.01
			//重量 (Kg)170+90 160+90
			for(i=0;i<data_count;i++)
			{
				temp=speed[i]*3600/1000;//km/hに
				r_ps[i]=(air_data*temp*temp+korogari_data*(rider_weight_data+machine_weight_data))*temp/270;
				
			}
		}

		/// <summary>
		/// Element-wise sum into net_ps; both inputs need at least data_count entries.
		/// </summary>
		void net_ps_keisan(double	[]ps1,double	[]ps2)
		{
			//総力を出す計算
			int i=0;
			for(i=0;i<data_count;i++)
			{
				net_ps[i]=ps1[i]+ps2[i]; 
			
			}
		}

		/// <summary>
		/// Backward difference of speed over the 0.01 s grid; index 0 is 0 and the last index keeps
		/// its allocated 0.
		/// </summary>
		void kasokudo_keisan()
		{
			int i=0;
			//加速度=速度差÷サンプリング
			kasokudo[0]=0;
			for(i=1;i<data_count-1;i++)
			{
				kasokudo[i]=(speed[i]-speed[i-1])/0.01;

			}
		}

		/// <summary>
		/// Acceleration in units of standard gravity.
		/// </summary>
		void g_kasokudo_keisan()
		{
			int i=0;
			//重力加速度=加速度÷9.80665
			for(i=0;i<data_count;i++)
			{
				g_kasokudo[i]=kasokudo[i]/9.80665;
			}
		}
		/// <summary>
		/// Scales ps in place, so it must run once after each ps_keisan; all_keisan reruns
		/// ps_keisan first, so the factor does not compound across repaints.
		/// </summary>
		void manual_bairitu_keisan()
		{
			int i=0;
			//馬力×マニュアル倍率
			for(i=0;i<data_count;i++)
			{
				ps[i]=ps[i]*(double)manual_hosei_box.Value;
			}
		}

		/// <summary>
		/// Centered average over n samples starting n/2 before i, shrinking at both ends: n 20 and
		/// i 3 give indices 0 to 12, 13 samples. rpm is averaged over the same window, and the
		/// result always goes to idou_ps whatever array is passed.
		/// </summary>
		void idou_keisan(int n,double	[]data)
		{
			int i=0;
			int j=0;
			int start=0;
			int end=0;
			//移動平均 端では範囲を縮める
			for(i=0;i<data_count;i++)
			{
				start=i-n/2;
				end=start+n;
				if(start<0)start=0;
				if(end>data_count)end=data_count;
				idou_ps[i]=0;
				idou_rpm[i]=0;
				for(j=start;j<end;j++)
				{
					idou_ps[i]=idou_ps[i]+data[j];
					idou_rpm[i]=idou_rpm[i]+rpm[j];
				}
				idou_ps[i]=idou_ps[i]/(end-start);
				idou_rpm[i]=idou_rpm[i]/(end-start);
			}
		}

		/// <summary>
		/// Low-pass filter: each bin from 0 to level is correlated with cosine and sine, bins other
		/// than 0 are doubled, and the component is added back, leaving the mean plus the first
		/// level harmonics. The series is treated as periodic over n, so its start and end affect
		/// each other.
		/// </summary>
		double	[]dft_keisan(double	[]data)
		{
			int i=0;
			int k=0;
			int n=data.Length;
			int level=(int)dft_box.Value;
			double	re=0;
			double	im=0;
			double	w=0;
			double	[]return_data;

			//低い周波数成分(0～抽出レベル)だけで再合成する
			return_data=new double[n];
			for(k=0;k<=level && k<n;k++)
			{
				re=0;
				im=0;
				for(i=0;i<n;i++)
				{
					w=2*Math.PI*k*i/n;
					re=re+data[i]*Math.Cos(w);
					im=im+data[i]*Math.Sin(w);
				}
				if(k!=0)
				{
					re=re*2;
					im=im*2;
				}
				for(i=0;i<n;i++)
				{
					w=2*Math.PI*k*i/n;
					return_data[i]=return_data[i]+(re*Math.Cos(w)+im*Math.Sin(w))/n;
				}
			}
			return return_data;
		}

		/// <summary>
		/// Torque from averaged power and averaged rpm with the factor 0.001396.
		/// </summary>
		void idou_torque_keisan()
		{
			int i=0;
			//トルク＝馬力／(回転数×0.001396)
			for(i=0;i<data_count;i++)
			{
				idou_torque[i]=idou_ps[i]/(idou_rpm[i]*0.001396);

			}
		}
		/// <summary>
		/// Same formula against unaveraged rpm; index 0 is forced to 0 because the ramp starts
		/// rpm[0] at 0.
		/// </summary>
		double	[]torque_keisan(double	[]ps_data)
		{

			int i=0;
			double	[]return_data;

			//トルク＝馬力／(回転数×0.001396)
			return_data=new double[data_count];
			for(i=0;i<data_count;i++)
			{
				return_data[i]=ps_data[i]/(rpm[i]*0.001396);
				
			}
			return_data[0]=0;
			return return_data;

		}

		/// <summary>
		/// Order matters: read_master_data reallocates every array; draw_setup sets scales before
		/// the grid; speed feeds acceleration and power; g_kasokudo comes from raw acceleration
		/// before both are filtered; the manual factor precedes averaging and DFT, while r_ps never
		/// gets it.
		/// </summary>
		void all_keisan()
		{
			//計算用実行
			read_master_data();
			draw_setup();
			draw_masu();
			speed_keisan();
			kasokudo_keisan();
			g_kasokudo_keisan();
			kasokudo=dft_keisan(kasokudo);
			g_kasokudo=dft_keisan(g_kasokudo);
			ps_keisan();//速度と回転数から馬力を計算
			manual_bairitu_keisan();//馬力データ調整
			r_ps_keisan();//走行抵抗由来の馬力を計算
			//移動平均処理
			idou_keisan((int)idou_box.Value,ps);
			//移動平均馬力から移動平均トルクに変換
			idou_torque_keisan();
			//dftフィルターをかける
			dft_ps=dft_keisan(ps);
			dft_torque=torque_keisan(dft_ps);
		}

		/// <summary>
		/// With the resistance box on, the red curves show dft_ps plus r_ps; the moving-average
		/// curves never include r_ps.
		/// </summary>
		void paint()
		{
			//ファイル読み込み前は描かない
			if(file_open_flag==false)return;

			Graphics g=this.canvas.CreateGraphics();
			g.Clear(canvas.BackColor);
			g.Dispose();

			all_keisan();

			if(idou_ps_ch.Checked)
				draw_ps("blue",idou_ps,idou_rpm);
			if(idou_torque_ch.Checked)
				draw_torque("blue",idou_torque,idou_rpm);
			if(sonsitu_hosei_ch_box.Checked)
			{
				//走行抵抗を加算した後輪出力
				net_ps_keisan(dft_ps,r_ps);
				if(dft_ps_ch.Checked)
					draw_ps("red",net_ps,rpm);
				if(dft_torque_ch.Checked)
					draw_torque("red",torque_keisan(net_ps),rpm);
			}
			else
			{
				if(dft_ps_ch.Checked)
					draw_ps("red",dft_ps,rpm);
				if(dft_torque_ch.Checked)
					draw_torque("red",dft_torque,rpm);
			}
			if(r_ps_ch.Checked)
				draw_ps("green",r_ps,rpm);
		}


		/// <summary>
		/// Each handler like this repaints, which re-reads data.ini and recomputes from scratch.
		/// </summary>
		private void idou_box_ValueChanged(object sender, System.EventArgs e)
		{
		paint();
		}

		private void ps_box_ValueChanged(object sender, System.EventArgs e)
		{
		paint();
		}

		private void torque_box_ValueChanged(object sender, System.EventArgs e)
		{
		paint();
		}

		private void rpm_box_ValueChanged(object sender, System.EventArgs e)
		{
		paint();
		}

		private void tojiru_button_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{

		}

		private void canvas_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			paint();
		}

		/// <summary>
		/// draw_setup inside paint then sets the canvas width to the bottom panel's width.
		/// </summary>
		private void kaiseki_form_SizeChanged(object sender, System.EventArgs e)
		{
			canvas.Width=Width-40;
			paint();
		}

		private void dft_box_ValueChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void r_ps_ch_CheckedChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void sonsitu_hosei_ch_box_CheckedChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void sampling_time_box_ValueChanged(object sender, System.EventArgs e)
		{
		paint();
		}

		private void idou_ps_ch_CheckedChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void dft_ps_ch_CheckedChanged(object sender, System.EventArgs e)
		{
			paint();

		}

		private void dft_torque_ch_CheckedChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void manual_hosei_box_ValueChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void kihon_ps_ch_CheckedChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void kihon_torque_ch_CheckedChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void groupBox3_Enter(object sender, System.EventArgs e)
		{

		}

		private void idou_torque_ch_CheckedChanged(object sender, System.EventArgs e)
		{
			paint();
		}

		private void hozon_button_Click(object sender, System.EventArgs e)
		{
			file_save_dialog.ShowDialog();
		}

		/// <summary>
		/// Recomputes, then writes one row per sample from up_count up to the del_data tail, with
		/// times restarting at 0 in 0.01 s steps. The output-power and torque columns always add
		/// r_ps, whatever the resistance checkbox shows.
		/// </summary>
		private void file_save_dialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int i=0;
			int k=0;
			double	[]temp_ps;

			temp_ps= new double[data_count];
			//計算処理

			all_keisan();

			for(i=0;i<data_count;i++)
			{
				//最終的な馬力データ
				temp_ps[i]=dft_ps[i]+r_ps[i];
			}
			//最終的なトルクに変換
			temp_ps=torque_keisan(temp_ps);
			StreamWriter scsv = new StreamWriter(file_save_dialog.FileName, false, System.Text.Encoding.Default);
			//CSVファイルを指定した名前、方法で開く。
			scsv.WriteLine("時間(sec),回転数(rpm),速度(km/h),走行馬力(ps),走行トルク(kg-m),後輪出力馬力(ps),後輪出力トルク(kg-m),加速度(m/s^2),重力加速度(G),走行抵抗(ps)");	
			//ヘッダ情報を書き込み。
			for(i=up_count;i<data_count-del_data;i++)
			{
				scsv.WriteLine((0.01*k).ToString()+ ","+
					rpm[i].ToString()+ ","+
					speed_put_buf[i].ToString()+ ","+
					dft_ps[i].ToString()+ ","+
					dft_torque[i].ToString()+ ","+
					(dft_ps[i]+r_ps[i]).ToString()+ ","+
					temp_ps[i].ToString()+ ","+
					kasokudo[i].ToString()+ ","+
					g_kasokudo[i].ToString()+ ","+
					r_ps[i].ToString());	
				//データ出力。カンマ区切り
				k++;
			}
			
			scsv.Close();
			
		}

		private void box_Enter(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Writes the twelve settings in exactly the order kaiseki_form_Load reads them; the
		/// True/False and decimal text from ToString is what Parse reads back.
		/// </summary>
		private void kaiseki_form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		StreamWriter scsv = new StreamWriter(cf+"\\k_form.ini", false, System.Text.Encoding.Default);

		
		scsv.WriteLine(idou_ps_ch.Checked.ToString());
		scsv.WriteLine(dft_ps_ch.Checked.ToString());
		scsv.WriteLine(r_ps_ch.Checked.ToString());
		scsv.WriteLine(idou_torque_ch.Checked.ToString());
		scsv.WriteLine(dft_torque_ch.Checked.ToString());
		scsv.WriteLine(idou_box.Value.ToString());
		scsv.WriteLine(dft_box.Value.ToString());
		scsv.WriteLine(sonsitu_hosei_ch_box.Checked.ToString());	//保存ファイル選択
		scsv.WriteLine(manual_hosei_box.Value.ToString());
		scsv.WriteLine(ps_box.Value.ToString());
		scsv.WriteLine(torque_box.Value.ToString());
		scsv.WriteLine(rpm_box.Value.ToString());
		
		scsv.Close();
			
		}

		private void kaiseki_form_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			paint();
		}

		private void groupBox2_Enter(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Width becomes height times the primary screen's width/height ratio: 1920 by 1080 with
		/// height 357 gives 634.
		/// </summary>
		private void canvas_DoubleClick(object sender, System.EventArgs e)
		{
			//解析グラフでサイズ変更
			double	temp1;
			double	temp2;
			double	temp;
			temp1=System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
			temp2=System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
			temp=temp2/temp1;

			canvas.Width=(int)(canvas.Height*temp);

		}





	}
}
