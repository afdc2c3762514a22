/*
 * Checks kaiseki_form end to end from the outside: each test copies the three ini files into a
 * fresh temporary folder, starts the form there, and reads or calls its private members through
 * the reflection helpers get and call. The helpers look members up by name only, so each field or
 * method name used here must match one member of the form. Curves on the canvas are checked by
 * grabbing the screen and counting pixels of exact colours, so the form must be visible and not
 * covered while those tests run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using mini_roga_read;
using Xunit;

namespace mini_roga_read.Tests
{
	// The form is started in a temporary folder holding the shipped k_form.ini, para.ini and data.ini,
	// and its private members are reached by reflection.
	public class kaiseki_form_tests
	{
		/// <summary>
		/// Covers private, public, instance and static members, so the same flags also reach the
		/// static Main.
		/// </summary>
		const BindingFlags all=BindingFlags.Instance|BindingFlags.Static|BindingFlags.NonPublic|BindingFlags.Public;

		static object get(object f,string name)
		{
			return f.GetType().GetField(name,all).GetValue(f);
		}

		static object call(object f,string name,params object[] args)
		{
			return f.GetType().GetMethod(name,all).Invoke(f,args);
		}

		static string make_folder()
		{
			// A new GUID for each folder keeps settings written by one test from reaching another.
			string dir=Path.Combine(Path.GetTempPath(),"kaiseki_"+Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			foreach(string name in new string[]{"k_form.ini","para.ini","data.ini"})
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,name),Path.Combine(dir,name));
			return dir;
		}

		static kaiseki_form start(string dir)
		{
			// The working directory is changed before the form is built, so it starts with the
			// copied files in its working directory.
			Directory.SetCurrentDirectory(dir);
			kaiseki_form f=new kaiseki_form();
			f.Show();
			// Lets the pending show and paint messages run before the test reads anything.
			Application.DoEvents();
			return f;
		}

		// Counts the canvas pixels of one colour on screen and gives the topmost row holding one.
		static int count_colour(kaiseki_form f,Color c,out int top)
		{
			// Pending repaints must finish before the screen is grabbed, or the copy can show the
			// old drawing.
			Application.DoEvents();
			Panel canvas=(Panel)get(f,"canvas");
			Bitmap bmp=new Bitmap(canvas.Width,canvas.Height);
			using(Graphics g=Graphics.FromImage(bmp))
				g.CopyFromScreen(canvas.PointToScreen(Point.Empty),Point.Empty,canvas.Size);
			int n=0;
			top=int.MaxValue;
			for(int y=0;y<bmp.Height;y++)
				for(int x=0;x<bmp.Width;x++)
					if(bmp.GetPixel(x,y).ToArgb()==c.ToArgb())
					{
						n++;
						// Screen rows grow downward, so a smaller top means a point drawn higher;
						// top stays int.MaxValue when no pixel matches.
						top=Math.Min(top,y);
					}
			bmp.Dispose();
			return n;
		}

		[Fact]
		public void main_starts_the_window_and_load_reads_the_three_files()
		{
			string dir=make_folder();
			File.WriteAllText(Path.Combine(dir,"k_form.ini"),"True\nTrue\nFalse\nTrue\nTrue\n10\n5\nTrue\n1\n1\n0.1\n13000\n");
			Directory.SetCurrentDirectory(dir);
			kaiseki_form seen=null;
			decimal idou=0,dft=0;
			bool r_ps_on=true;
			// The test relies on Main running the message loop: the Tick handler reads the boxes
			// and closes the window from inside that loop, which lets the Invoke call below
			// return.
			Timer timer=new Timer();
			timer.Interval=300;
			timer.Tick+=delegate
			{
				timer.Stop();
				seen=(kaiseki_form)Application.OpenForms[0];
				idou=((NumericUpDown)get(seen,"idou_box")).Value;
				dft=((NumericUpDown)get(seen,"dft_box")).Value;
				r_ps_on=((CheckBox)get(seen,"r_ps_ch")).Checked;
				seen.Close();
			};
			timer.Start();
			typeof(kaiseki_form).GetMethod("Main",all).Invoke(null,null);

			Assert.Equal(10m,idou);
			Assert.Equal(5m,dft);
			Assert.False(r_ps_on);
			// Expects the values set by the written settings text above to appear in the boxes
			// once Main has run.
			Assert.True((bool)get(seen,"file_open_flag"));
			Assert.Equal(1.6,(double)get(seen,"gear_data"));
			int count=(int)get(seen,"data_count");
			double[] rpm=(double[])get(seen,"rpm");
			Assert.Equal(count,rpm.Length);
			// Expects the rpm value del_data samples before the end to be higher than the last
			// one.
			Assert.True(rpm[count-1]<rpm[count-1-(int)get(seen,"del_data")]);
			double max=0;
			foreach(double p in (double[])get(seen,"dft_ps"))
				max=Math.Max(max,p);
			Assert.InRange(max,3.0,10.0);
		}

		[Fact]
		public void dft_keisan_keeps_the_frequencies_up_to_the_level_only()
		{
			kaiseki_form f=start(make_folder());
			((NumericUpDown)get(f,"dft_box")).Value=3;
			int n=200;
			double[] data=new double[n];
			for(int i=0;i<n;i++)
			{
				double w=2*Math.PI*i/n;
				// A mean of 2 plus cosines at frequencies 3 and 4 and a sine at 20; with the level
				// at 3 only the mean and frequency 3 should be left.
				data[i]=2+Math.Cos(3*w)+0.5*Math.Cos(4*w)+Math.Sin(20*w);
			}
			double[] result=(double[])call(f,"dft_keisan",data);
			Assert.Equal(n,result.Length);
			for(int i=0;i<n;i++)
				Assert.Equal(2+Math.Cos(3*2*Math.PI*i/n),result[i],9);
			f.Close();
		}

		[Fact]
		public void idou_keisan_averages_data_and_rpm_over_the_same_cut_window()
		{
			kaiseki_form f=start(make_folder());
			int count=(int)get(f,"data_count");
			double[] rpm=(double[])get(f,"rpm");
			call(f,"idou_keisan",4,rpm);
			double[] idou_ps=(double[])get(f,"idou_ps");
			double[] idou_rpm=(double[])get(f,"idou_rpm");
			Assert.Equal(count,idou_ps.Length);
			for(int i=0;i<count;i++)
				Assert.Equal(idou_rpm[i],idou_ps[i]);

			double[] ones=new double[count];
			for(int i=0;i<count;i++)
				ones[i]=1;
			call(f,"idou_keisan",4,ones);
			// A constant 1 must stay 1 even at the first and last sample, so the ends are not
			// pulled toward zero.
			Assert.Equal(1,idou_ps[0],9);
			Assert.Equal(1,idou_ps[count-1],9);

			double[] spike=new double[count];
			spike[count/2]=4;
			call(f,"idou_keisan",4,spike);
			int hit=0;
			for(int i=0;i<count;i++)
				if(idou_ps[i]!=0)
				{
					Assert.Equal(1,idou_ps[i],9);
					hit++;
				}
			// A single 4 with window 4 must spread into exactly four samples of 4/4 = 1.
			Assert.Equal(4,hit);
			f.Close();
		}

		[Fact]
		public void paint_draws_nothing_before_load_and_each_checked_curve_after()
		{
			Directory.SetCurrentDirectory(Path.GetTempPath());
			// Built in the system temp folder, not a prepared one, and never shown; passes if
			// paint returns without throwing.
			call(new kaiseki_form(),"paint");

			kaiseki_form f=start(make_folder());
			string[] boxes={"idou_ps_ch","idou_torque_ch","dft_ps_ch","dft_torque_ch","r_ps_ch"};
			Color[] colours={Color.Blue,Color.DeepSkyBlue,Color.Red,Color.LightSalmon,Color.Green};
			int top;
			for(int i=0;i<boxes.Length;i++)
			{
				CheckBox box=(CheckBox)get(f,boxes[i]);
				Assert.True(count_colour(f,colours[i],out top)>0,boxes[i]);
				box.Checked=false;
				Assert.Equal(0,count_colour(f,colours[i],out top));
				// The next colour in turn must still be drawn, so unchecking one box hides only
				// its own curve.
				Assert.True(count_colour(f,colours[(i+1)%boxes.Length],out top)>0);
				box.Checked=true;
			}

			// 走行抵抗を加算する lifts the red power curve by the running resistance.
			count_colour(f,Color.Red,out top);
			int with_resistance=top;
			((CheckBox)get(f,"sonsitu_hosei_ch_box")).Checked=false;
			count_colour(f,Color.Red,out top);
			// Turning the correction off must move the red curve down, giving a larger top row.
			Assert.True(with_resistance<top);
			f.Close();
		}

		[Fact]
		public void filter_levels_recompute_the_smoothed_curves()
		{
			kaiseki_form f=start(make_folder());
			double[] idou_ps=(double[])get(f,"idou_ps");
			double[] dft_ps=(double[])get(f,"dft_ps");
			((NumericUpDown)get(f,"idou_box")).Value=40;
			Assert.NotEqual(idou_ps,(double[])get(f,"idou_ps"));
			// Changing only the moving-average level must leave the DFT curve as it was.
			Assert.Equal(dft_ps,(double[])get(f,"dft_ps"));
			((NumericUpDown)get(f,"dft_box")).Value=3;
			Assert.NotEqual(dft_ps,(double[])get(f,"dft_ps"));
			f.Close();
		}

		[Fact]
		public void manual_factor_scales_power_before_both_filters()
		{
			kaiseki_form f=start(make_folder());
			double[] idou_ps=(double[])get(f,"idou_ps");
			double[] dft_ps=(double[])get(f,"dft_ps");
			double[] r_ps=(double[])get(f,"r_ps");
			((NumericUpDown)get(f,"manual_hosei_box")).Value=2;
			double[] idou_ps2=(double[])get(f,"idou_ps");
			double[] dft_ps2=(double[])get(f,"dft_ps");
			double[] r_ps2=(double[])get(f,"r_ps");
			for(int i=0;i<dft_ps.Length;i++)
			{
				Assert.Equal(2*idou_ps[i],idou_ps2[i],9);
				Assert.Equal(2*dft_ps[i],dft_ps2[i],9);
				// The factor 2 doubles both smoothed power curves and leaves r_ps unchanged.
				Assert.Equal(r_ps[i],r_ps2[i],9);
			}
			f.Close();
		}

		[Fact]
		public void graph_settings_rescale_the_axes()
		{
			kaiseki_form f=start(make_folder());
			((NumericUpDown)get(f,"ps_box")).Value=2;
			((NumericUpDown)get(f,"torque_box")).Value=0.5m;
			((NumericUpDown)get(f,"rpm_box")).Value=10000;
			float height=(float)get(f,"y_end")-(float)get(f,"y_top");
			float width=(float)get(f,"x_end")-(float)get(f,"x_start");
			// For example, with a plot height of 400 a ps_box of 2 must give ps_up of 20, and a
			// torque_box of 0.5 must give torque_up of 80.
			Assert.Equal(height/20,(float)get(f,"ps_up"),4);
			Assert.Equal(height/5,(float)get(f,"torque_up"),4);
			Assert.Equal(height/10,(float)get(f,"y_step"),4);
			Assert.Equal(width/10,(float)get(f,"x_step"),4);
			Assert.Equal(width/10000,(float)get(f,"x_up"),6);
			f.Close();
		}

		[Fact]
		public void save_writes_one_csv_row_per_shown_sample()
		{
			string dir=make_folder();
			kaiseki_form f=start(dir);
			SaveFileDialog dialog=(SaveFileDialog)get(f,"file_save_dialog");
			Assert.Contains("*.csv",dialog.Filter);
			dialog.FileName=Path.Combine(dir,"out.csv");
			// Calls the handler directly, so no dialog window opens during the test.
			call(f,"file_save_dialog_FileOk",dialog,new System.ComponentModel.CancelEventArgs());
			string[] lines=File.ReadAllLines(dialog.FileName);
			Assert.Equal("時間(sec),回転数(rpm),速度(km/h),走行馬力(ps),走行トルク(kg-m),後輪出力馬力(ps),後輪出力トルク(kg-m),加速度(m/s^2),重力加速度(G),走行抵抗(ps)",lines[0]);
			// One row per shown sample: data_count minus the del_data samples at the end and the
			// up_count samples at the start, plus one header line.
			int rows=(int)get(f,"data_count")-(int)get(f,"del_data")-(int)get(f,"up_count");
			Assert.Equal(rows+1,lines.Length);
			double[] rpm=(double[])get(f,"rpm");
			int up_count=(int)get(f,"up_count");
			for(int k=0;k<rows;k++)
			{
				string[] cols=lines[k+1].Split(',');
				Assert.Equal(10,cols.Length);
				// The time column starts at 0 and grows by 0.01 for each row.
				Assert.Equal(0.01*k,double.Parse(cols[0]),9);
				Assert.Equal(rpm[up_count+k],double.Parse(cols[1]),6);
				// Column 6 must equal column 4 plus column 10.
				Assert.Equal(double.Parse(cols[3])+double.Parse(cols[9]),double.Parse(cols[5]),6);
			}
			f.Close();
		}

		[Fact]
		public void close_button_saves_the_settings_for_the_next_start()
		{
			string dir=make_folder();
			kaiseki_form f=start(dir);
			((NumericUpDown)get(f,"idou_box")).Value=30;
			((NumericUpDown)get(f,"rpm_box")).Value=15000;
			((CheckBox)get(f,"dft_torque_ch")).Checked=false;
			((Button)get(f,"tojiru_button")).PerformClick();
			Application.DoEvents();
			// The close button must really close and dispose the form, which is when the settings
			// get written.
			Assert.True(f.IsDisposed);

			kaiseki_form next=start(dir);
			Assert.Equal(30m,((NumericUpDown)get(next,"idou_box")).Value);
			Assert.Equal(15000m,((NumericUpDown)get(next,"rpm_box")).Value);
			Assert.False(((CheckBox)get(next,"dft_torque_ch")).Checked);
			next.Close();
		}

		[Fact]
		public void resizing_redraws_to_the_new_canvas_width()
		{
			kaiseki_form f=start(make_folder());
			Panel canvas=(Panel)get(f,"canvas");
			int before=canvas.Width;
			f.Width=f.Width+200;
			Application.DoEvents();
			Assert.Equal(before+200,canvas.Width);
			// The right edge of the plot must stay 50 pixels inside the canvas after the resize.
			Assert.Equal(canvas.Width-50,(float)get(f,"x_end"));
			f.Close();
		}
	}
}
