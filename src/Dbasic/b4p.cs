/*
 * Loads two ADIF log files into two tables and removes each pair of rows, one per table, that
 * match in all six columns, leaving only the records that differ. The constructor builds the form
 * and controls in initialize, allocates arrays in _globals, and __main_app_start sets the column
 * names and ADIF tags before calling __main_cmp2. That sub picks both files, imports each through
 * __main_imp_qso and __main_add_qso, prunes matches in __main_clrt and resizes the tables. The
 * subs share state through fields: var__main_qso holds the row being added and var__main_lenarr
 * the longest value per column. Each sub reports its errors through ShowError, which can stop the
 * program; __main_button1_click reruns the comparison, and selecting a call or date cell passes it
 * to __main_fic.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Collections;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using Dbasic.EnhancedControls;

namespace Dbasic {
	/// <summary>
	/// One class serves as both the entry point and the runtime: it owns the form, the control and
	/// stream registries, and every sub of the main module.
	/// </summary>
	public class b4p
	{
		public CEnhancedForm mainForm;
		public CEnhancedForm shownForm = null;
		public CEnhancedObject CEnhancedObject;

		public System.Collections.CaseInsensitiveComparer caseNotCompare;
		public System.Collections.Comparer caseCompare;
		public static CultureInfo cul = new CultureInfo("en-US", false);

        public CCompareNumbers numbersCompare;
		public bool quitFlag = false;
		Other Other;
		public Color transColor = Color.Violet;
		public System.Drawing.SolidBrush foreBrush = new System.Drawing.SolidBrush(Color.Violet);
		/// <summary>
		/// Maps each sub's name to a delegate of matching arity: del0 takes no arguments, del1 one
		/// string, del2 two strings. It is filled in initialize.
		/// </summary>
		public System.Collections.Hashtable htSubs = new System.Collections.Hashtable();
		 /// <summary>
		 /// Both factors are 1, so each division or multiplication by them in the layout code
		 /// leaves the number unchanged.
		 /// </summary>
		 public const double fixX = 1;
		 public const double fixY = 1;
        public static Double scaleX = 1;
        public static Double scaleY = 1;
        public static bool autoScale = false;
  		/// <summary>
  		/// Every control is registered here under its name. ShowError and CloseProgram walk this
  		/// table to pause timers or to dispose objects.
  		/// </summary>
  		public CHtControls htControls = new CHtControls();
		object[] localVars;
        public ASCIIEncoding ae = new ASCIIEncoding();
		public string sender = "";
		public string dateFormat = "MM/dd/yyyy";
		public string timeFormat = "HH:mm";
		/// <summary>
		/// Holds open file readers keyed by name. __main_imp_qso uses the key "_main_c1", and
		/// CloseProgram closes whatever is left.
		/// </summary>
		public System.Collections.Hashtable htStreams = new System.Collections.Hashtable();
		/// <summary>
		/// Base folder passed to Path.Combine in __main_imp_qso. A rooted file name, such as one
		/// returned by the open dialog, replaces it entirely.
		/// </summary>
		public string b4pdir = Application.StartupPath;
		public static string cPPC = "false";
		Random rnd = new Random();
		public int screenY = 268;
		public int screenX = 238;
		public string icon = "";
		public System.Threading.Thread tdRunning;
		public Exception lastError;
		public ArrayList alFormsDisplayOrder = new ArrayList();

		/// <summary>
		/// Sends the event to the control's own AddRunTimeEvent when it implements
		/// IEnhancedControl. Otherwise it goes to the shared CEnhancedObject helper, which also
		/// needs the control's name.
		/// </summary>
		private void AddRuntimeEvent(string name, string eventName, string subName)
		{
			if(htControls[name] is IEnhancedControl)
				((IEnhancedControl)htControls[name]).AddRunTimeEvent(eventName, subName);
			else
				CEnhancedObject.AddRunTimeEvent(htControls[name], name, eventName, subName);
		}
		/// <summary>
		/// An empty string and "0" count as equal in either order, so CompareEqual("", "0") and
		/// CompareEqual("0", "") are both true. Any other pair needs an exact match.
		/// </summary>
		public bool CompareEqual(string lSide, string rSide)
		{
			if((lSide == "" && rSide == "0") || (lSide == "0" && rSide == ""))
				return true;
			return lSide == rSide;
		}
		/// <summary>
		/// One-sided: only an empty left side matches a right side of "0". LCompareEqual("", "0")
		/// is true but LCompareEqual("0", "") is false. The subs call it with literal right sides,
		/// such as a row count against "0".
		/// </summary>
		public bool LCompareEqual(string lSide, string rSide)
		{
			if(lSide == "" && rSide == "0")
				return true;
			return lSide == rSide;
		}
		/// <summary>
		/// Mirror of LCompareEqual: only "0" on the left matches an empty right side.
		/// </summary>
		public bool RCompareEqual(string lSide, string rSide)
		{
			if(lSide == "0" && rSide == "")
				return true;
			return lSide == rSide;
		}
		/// <summary>
		/// Returns true when the program is stopping, either because it was already quitting or
		/// because the user answered No. Returns false when execution should go on.
		/// </summary>
		public bool ShowError(Exception ex, string subName)
		{
			Cursor.Current = Cursors.Default;
			// An earlier error already chose to quit, so no second box is shown.
			if(quitFlag)
				return true;	// Another error oocured

			// Running timers are stopped while the modal box is open so their ticks cannot raise
			// more errors. Only the timers that were enabled are remembered and switched back on
			// after Yes.
			ArrayList alTemp = new ArrayList();
			object oTemp;
			foreach(System.Collections.DictionaryEntry de in htControls)
			{
				oTemp = de.Value;
				if(oTemp is System.Windows.Forms.Timer && ((System.Windows.Forms.Timer)oTemp).Enabled)
				{
					((System.Windows.Forms.Timer)oTemp).Enabled = false;
					alTemp.Add(oTemp);
				}
			}
			if(System.Windows.Forms.MessageBox.Show("An error occurred on sub " + subName + ".\r\n\r\n" + ex.Message + "\r\nContinue?", "Basic4ppc", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.No)
			{
				this.quitFlag = true;
				if(mainForm != null)
					mainForm.Close();
				return true;
			}
			foreach(System.Windows.Forms.Timer timer in alTemp)
				timer.Enabled = true;
			return false;
		}
		/// <summary>
		/// Steps run in order: set the quit flag, close every open stream, close secondary forms
		/// and stop timers, dispose each disposable entry while ignoring errors, empty the
		/// registry, then end the message loop on this thread.
		/// </summary>
		public void CloseProgram()
		{
			quitFlag = true;
			this.shownForm = null;
			if(CEnhancedObject.htShemotAzamim != null)
				CEnhancedObject.htShemotAzamim.Clear();
			foreach(System.Collections.DictionaryEntry de in htStreams)
				((IStream)de.Value).Close();
			htStreams.Clear();
			object oTemp;
			foreach(System.Collections.DictionaryEntry de in htControls)
			{
				oTemp = de.Value;
				// The main form is not closed here; it goes away when the message loop ends. Other
				// forms are closed explicitly.
				if(oTemp is CEnhancedForm && oTemp != mainForm)
					((CEnhancedForm)oTemp).Close();
				else
					if(oTemp is System.Windows.Forms.Timer)
					((System.Windows.Forms.Timer)oTemp).Enabled = false;
				try
				{
					if(oTemp != null && oTemp is System.IDisposable) // TimerExt, Serialport
						((System.IDisposable)oTemp).Dispose();
				}
				catch
				{}
			}
			htControls.Clear();
			System.GC.Collect();
			Application.ExitThread();
			Cursor.Current = System.Windows.Forms.Cursors.Default;
		}


		/// <summary>
		/// initialize builds the controls and _globals allocates the arrays; __main_app_start reads
		/// both, so this order must hold. Any exception thrown in these steps or while the form
		/// runs ends in the "Error loading program" box.
		/// </summary>
		public b4p(string[] args)
		{
			try
			{
				CEnhancedObject = new CEnhancedObject(this);
				Other = new Other(this);
				tdRunning = System.Threading.Thread.CurrentThread;
				
				b4p.cPPC = "false";

				// Named per-thread slots store the platform flag (parsed from "false"), an
				// optimized flag, this instance and a version number, so code on this thread can
				// read them.
				System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot("cPPC"), bool.Parse(cPPC));
				System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot("optimized"), true);
				System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot("b4p"), this);
				System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot("version"), 6.9);
				var__main_args = args;
				initialize();
				_globals();
				__main_app_start();
				// The message loop starts only if a sub has set shownForm; without it the
				// constructor returns and the program ends.
				if(shownForm != null)
					System.Windows.Forms.Application.Run(shownForm);
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("Error loading program.\n" + ex.Message, "Basic4ppc", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}

		}
		/// <summary>
		/// Windows Forms and common dialogs such as OpenFileDialog need a single-threaded
		/// apartment.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			new b4p(args);
		}



		//AREA:Sub
		private void initialize()
		{
			// Registers the eight subs by name, then builds the 800x548 layout. From top to bottom
			// it holds label1, table1, then label2 and the button side by side, then table2, plus
			// the ADIF open dialog.
			htSubs.Add("__main_table2_selectionchanged", new del2(this.__main_table2_selectionchanged));		htSubs.Add("__main_table1_selectionchanged", new del2(this.__main_table1_selectionchanged));		htSubs.Add("__main_button1_click", new del0(this.__main_button1_click));		htSubs.Add("__main_add_qso", new del1(this.__main_add_qso));		htSubs.Add("__main_imp_qso", new del2(this.__main_imp_qso));		htSubs.Add("__main_clrt", new del0(this.__main_clrt));		htSubs.Add("__main_cmp2", new del0(this.__main_cmp2));		htSubs.Add("__main_app_start", new del0(this.__main_app_start));		//AREA:Form Create
		//AREA:Sub

			screenX = 800;
			screenY = 548;
			this.__main_form1 = new CEnhancedForm(this) ;
        	this.__main_form1.name = "__main_form1";
			this.__main_form1.Text = "  eQSL - работа над ошибками";
			this.__main_form1.BackColor = Color.FromArgb(-2302756);
			// Paints the form's background once in its back color.
			this.__main_form1.graphics.FillRectangle(new System.Drawing.SolidBrush(this.__main_form1.BackColor), 0, 0, this.__main_form1.Width, this.__main_form1.Height);
			this.__main_form1.AddEvents();
			this.htControls.Add("__main_form1", __main_form1);
			this.__main_label2 = new CEnhancedLabel(this) ;
        	this.__main_label2.name = "__main_label2";
        	this.__main_label2.Left = 15;
        	this.__main_label2.Top = 275;
        	this.__main_label2.Width = 540;
        	this.__main_label2.Height = 20;
			this.__main_label2.Text = "";
			this.__main_label2.BackColor = Color.FromArgb(-2302756);
			this.__main_label2.ForeColor = Color.FromArgb(-16777216);
			this.__main_label2.MyEnabled = true;
			this.__main_label2.Visible = true;
			this.__main_label2.Transparent = false;

			this.__main_label2.Font = new System.Drawing.Font(this.__main_label2.Font.Name, 9, this.__main_label2.Font.Style);
			this.__main_form1.Controls.Add(this.__main_label2) ;
			this.htControls.Add("__main_label2", __main_label2);
			this.__main_button1 = new CEnhancedButton(this);
			this.__main_button1.name = "__main_button1";
        	this.__main_button1.Left = 572;
        	this.__main_button1.Top = 272;
        	this.__main_button1.Width = 225;
        	this.__main_button1.Height = 20;
			this.__main_button1.Text = "СРАВНИМ ЕЩЁ РАЗОЧЕК";
			this.__main_button1.BackColor = Color.FromArgb(-986956);
			this.__main_button1.ForeColor = Color.FromArgb(-16777216);
			this.__main_button1.Enabled = true;
			this.__main_button1.Visible = true;
			this.__main_button1.Font = new System.Drawing.Font(this.__main_button1.Font.Name, 9, this.__main_button1.Font.Style);
            this.__main_button1.AddEvents();
			this.__main_form1.Controls.Add(this.__main_button1);
			this.htControls.Add("__main_button1", __main_button1);
			this.__main_table2 = new CEnhancedTable(this, "__main_table2");
			this.__main_table2.name = "__main_table2";
        	this.__main_table2.Left = 0;
        	this.__main_table2.Top = 295;
        	this.__main_table2.Width = 800;
        	this.__main_table2.Height = 250;
			this.__main_table2.Text = "";
			this.__main_table2.propColor = Color.FromArgb(-657931);
			this.__main_table2.TableStyles[0].ForeColor = Color.FromArgb(-16777216);
			this.__main_table2.Enabled = true;
			this.__main_table2.Visible = true;
			this.__main_table2.Font = new System.Drawing.Font(this.__main_table2.Font.Name, 9, this.__main_table2.Font.Style);
            this.__main_table2.AddEvents();

			this.__main_form1.Controls.Add(this.__main_table2);
			this.htControls.Add("__main_table2", __main_table2);
			this.__main_table1 = new CEnhancedTable(this, "__main_table1");
			this.__main_table1.name = "__main_table1";
        	this.__main_table1.Left = 0;
        	this.__main_table1.Top = 20;
        	this.__main_table1.Width = 800;
        	this.__main_table1.Height = 250;
			this.__main_table1.Text = "";
			this.__main_table1.propColor = Color.FromArgb(-657931);
			this.__main_table1.TableStyles[0].ForeColor = Color.FromArgb(-16777216);
			this.__main_table1.Enabled = true;
			this.__main_table1.Visible = true;
			this.__main_table1.Font = new System.Drawing.Font(this.__main_table1.Font.Name, 9, this.__main_table1.Font.Style);
            this.__main_table1.AddEvents();

			this.__main_form1.Controls.Add(this.__main_table1);
			this.htControls.Add("__main_table1", __main_table1);
			this.__main_opendialog1 = new System.Windows.Forms.OpenFileDialog();
			// The dialog offers only *.adi files and is reused for both picks in __main_cmp2.
			this.__main_opendialog1.Filter= "ADIF |*.adi";
			this.htControls.Add("__main_opendialog1", __main_opendialog1);
			this.__main_label1 = new CEnhancedLabel(this) ;
        	this.__main_label1.name = "__main_label1";
        	this.__main_label1.Left = 10;
        	this.__main_label1.Top = 0;
        	this.__main_label1.Width = 540;
        	this.__main_label1.Height = 20;
			this.__main_label1.Text = "";
			this.__main_label1.BackColor = Color.FromArgb(-2302756);
			this.__main_label1.ForeColor = Color.FromArgb(-16777216);
			this.__main_label1.MyEnabled = true;
			this.__main_label1.Visible = true;
			this.__main_label1.Transparent = false;

			this.__main_label1.Font = new System.Drawing.Font(this.__main_label1.Font.Name, 9, this.__main_label1.Font.Style);
			this.__main_form1.Controls.Add(this.__main_label1) ;
			this.htControls.Add("__main_label1", __main_label1);
			this.__main_label3 = new CEnhancedLabel(this) ;
        	this.__main_label3.name = "__main_label3";
        	this.__main_label3.Left = 765;
        	this.__main_label3.Top = 5;
        	this.__main_label3.Width = 35;
        	this.__main_label3.Height = 20;
			this.__main_label3.Text = "lorrolia";
			this.__main_label3.BackColor = Color.FromArgb(-2302756);
			this.__main_label3.ForeColor = Color.FromArgb(-4276546);
			this.__main_label3.MyEnabled = true;
			this.__main_label3.Visible = true;
			this.__main_label3.Transparent = false;

			this.__main_label3.Font = new System.Drawing.Font(this.__main_label3.Font.Name, 7, this.__main_label3.Font.Style);
			this.__main_form1.Controls.Add(this.__main_label3) ;
			this.htControls.Add("__main_label3", __main_label3);
		}
		/// <summary>
		/// Delegate type for subs with no arguments; like every sub here, it returns a string.
		/// </summary>
		public delegate string del0();
		//AREA:Globals
		CEnhancedForm __main_form1;
		CEnhancedLabel __main_label2;
		CEnhancedButton __main_button1;
		CEnhancedTable __main_table2;
		CEnhancedTable __main_table1;
		System.Windows.Forms.OpenFileDialog __main_opendialog1;
		CEnhancedLabel __main_label1;
		CEnhancedLabel __main_label3;
        string [] var__main_args;
        ClassLibrary1.Fics __main_fic;
        /// <summary>
        /// Longest value length seen per column: index 0 is the reason column, 1 to 5 the imported
        /// fields. It is allocated only in _globals, so widths can grow across repeated comparisons
        /// but never shrink.
        /// </summary>
        int [] var__main_lenarr;
        string [] var__main_namarr;
        /// <summary>
        /// ADIF tag prefixes searched on each line, in the same order as columns 1 to 5.
        /// </summary>
        string [] var__main_adifw;
        /// <summary>
        /// Values parsed for the current record, indexed like var__main_adifw. A fresh array
        /// replaces it whenever a record starts.
        /// </summary>
        string [] var__main_adifp;
        /// <summary>
        /// The row being built: slot 0 holds the reason text and slots 1 to 5 the values copied
        /// from var__main_adifp.
        /// </summary>
        string [] var__main_qso;
        string var__main_fname1 = "";
        string var__main_fname2 = "";
        /// <summary>
        /// Number of imported fields. It is taken from the five-slot var__main_adifp before any
        /// import, so its value is 5.
        /// </summary>
        int var__main_qfields;
        /// <summary>
        /// Table heights at start. __main_cmp2 uses them as the space each table may normally take.
        /// </summary>
        int var__main_t1h;
        int var__main_t2h;
		/// <summary>
		/// Must run before __main_app_start, which writes into these arrays and reads
		/// var__main_adifp's length.
		/// </summary>
		private string _globals()
		{
			var__main_lenarr=new int[6];
			var__main_namarr=new string[6];
			var__main_adifw=new string[5];
			var__main_adifp=new string[5];
			var__main_qso=new string[6];
			return "";
		}
		//AREA:Sub
		private string __main_app_start()
		{
			string _col="";
			double _last1;
			double _next1;
			double _last2;
			double _next2;
			try {
			// Read before any import, while var__main_adifp still has five slots.
			// var__main_qfields is therefore 5, and the later six-slot arrays do not change it.
			var__main_qfields = var__main_adifp.GetLength(0 );
			var__main_namarr[0]=( "reason");
			var__main_namarr[1]=( "call");
			var__main_namarr[2]=( "dat");
			var__main_namarr[3]=( "tim");
			var__main_namarr[4]=( "mode");
			var__main_namarr[5]=( "band");
			var__main_adifw[0]=( "<CALL:");
			var__main_adifw[1]=( "<QSO_DATE:");
			var__main_adifw[2]=( "<TIME_ON:");
			var__main_adifw[3]=( "<MODE:");
			var__main_adifw[4]=( "<BAND:");
			var__main_t1h = (int)(this.__main_table1.Height / fixY);
			var__main_t2h = (int)(this.__main_table2.Height / fixY);
			// A fresh __main_fic replaces any earlier one. The old object's entry in the name
			// table is dropped first so it does not linger.
			if(this.htControls["__main_fic"] != null)
				CEnhancedObject.htShemotAzamim.Remove(this.htControls["__main_fic"]);
			__main_fic = new ClassLibrary1.Fics();
			this.htControls["__main_fic"] = __main_fic;
			CEnhancedObject.htShemotAzamim[__main_fic] = "__main_fic";
			// Columns are added only while table1 has no rows: six string columns of width 100,
			// named from var__main_namarr. The counter is kept as an invariant-culture string,
			// parsed on each pass, and runs from 0 to 5.
			if(LCompareEqual(__main_table1.dataTable.DefaultView.Count.ToString(cul), "0" ))
				{
				_col = "0";
				_last1 = var__main_namarr.GetLength(0 )- 1;
				_next1 = double.Parse(_col, cul);
				while( _next1 <= _last1) {
				this.__main_table1.AddCol(typeof(string) , var__main_namarr[(int)double.Parse(_col, cul)], 100 , false);

				_next1 = double.Parse(_col, cul) + 1;
				 _col = _next1.ToString(cul);
				}
				}
			if(LCompareEqual(__main_table2.dataTable.DefaultView.Count.ToString(cul), "0" ))
				{
				_col = "0";
				_last2 = var__main_namarr.GetLength(0 )- 1;
				_next2 = double.Parse(_col, cul);
				while( _next2 <= _last2) {
				this.__main_table2.AddCol(typeof(string) , var__main_namarr[(int)double.Parse(_col, cul)], 100 , false);

				_next2 = double.Parse(_col, cul) + 1;
				 _col = _next2.ToString(cul);
				}
				}
			// The form is shown before __main_cmp2 runs, so the file dialogs appear over it.
			this.__main_form1.show();
			__main_cmp2();
			return "";
			} catch (Exception ex) {
			ShowError(ex, "_main_app_start");
			return "";
			}
		}
		//AREA:Sub
		private string __main_cmp2()
		{
			string _col="";
			string _oldHeight="";
			string _height1="";
			string _height2="";
			double _last;
			double _next;
			try {
			// Both tables are cleared, then the two files are asked for in turn. A Cancel keeps
			// the file name from the last pass, so the pass stops only when no file was ever
			// chosen, leaving the tables empty.
			this.__main_table1.dataTable.Clear();
			this.__main_table1.dataTable.AcceptChanges();
			this.__main_table2.dataTable.Clear();
			this.__main_table2.dataTable.AcceptChanges();
			if(this.__main_opendialog1.ShowDialog() != DialogResult.Cancel)
				{
				var__main_fname1 = this.__main_opendialog1.FileName;
				}
			if(LCompareEqual(var__main_fname1, "" ))
				{
				return "";
				}
			__main_label1.Text = var__main_fname1;
			__main_imp_qso(var__main_fname1, "1" );
			if(this.__main_opendialog1.ShowDialog() != DialogResult.Cancel)
				{
				var__main_fname2 = this.__main_opendialog1.FileName;
				}
			if(LCompareEqual(var__main_fname2, "" ))
				{
				return "";
				}
			__main_label2.Text = var__main_fname2;
			__main_imp_qso(var__main_fname2, "2" );
			 // Sets the widths of the first var__main_qfields grid columns (indexes 0 to 4) from
			 // their longest values: 7.5 pixels per character plus 15. For example, a longest call
			 // of 6 characters gives 6*7.5+15 = 60.
			 _col = "0";
			 _last = var__main_qfields- 1;
			 _next = double.Parse(_col, cul);
			while( _next<= _last)
				{
				this.__main_table1.TableStyles[0].GridColumnStyles[var__main_namarr[(int)double.Parse(_col, cul)]].Width = (int) (((var__main_lenarr[(int)double.Parse(_col, cul)]*7.5+15))/fixX);
				this.__main_table2.TableStyles[0].GridColumnStyles[var__main_namarr[(int)double.Parse(_col, cul)]].Width = (int) (((var__main_lenarr[(int)double.Parse(_col, cul)]*7.5+15))/fixX);


				 _next = double.Parse(_col, cul) + 1;
				_col = _next.ToString(cul);
				}
			// Matching rows are removed before heights are computed, so the heights reflect only
			// the rows left over.
			__main_clrt();
			// _oldHeight keeps table1's height from before resizing, so the controls below it can
			// be shifted by the change.
			_oldHeight = (this.__main_table1.Height / fixY).ToString(cul);
			// Wanted height is (rows + 1) × font size × 2 + 15. With font size 9 and 10 rows that
			// is 11*18+15 = 213.
			_height1 = ((this.__main_table1.dataTable.DefaultView.Count+1)*this.__main_table1.Font.Size*2+15).ToString(cul);
			_height2 = ((this.__main_table2.dataTable.DefaultView.Count+1)*this.__main_table2.Font.Size*2+15).ToString(cul);
			// When both tables are too tall, each is capped at its start height. This runs first,
			// so the two checks below never see both heights above their caps.
			if(double.Parse(_height1, cul) > var__main_t1h)
			{
				if(double.Parse(_height2, cul) > var__main_t2h)
				{
					 _height1 = var__main_t1h.ToString(cul);
					 _height2 = var__main_t2h.ToString(cul);
				}
			}
			// When only table1 is too tall, it may take the room table2 leaves unused, up to the
			// combined start heights. With 250 each, h1 = 303 and h2 = 213 sum to 516 > 500, so h1
			// becomes 287. With h2 = 105 the sum is 408, which fits, so h1 stays 303.
			if(double.Parse(_height1, cul) > var__main_t1h)
			{
				if(double.Parse(_height2, cul) < var__main_t2h)
				{
					if(double.Parse(_height1, cul) + double.Parse(_height2, cul) > var__main_t1h + var__main_t2h)
						_height1 = (var__main_t1h + var__main_t2h - double.Parse(_height2, cul)).ToString(cul);
				}
			}
			// Mirror case: when only table2 is too tall, it may take the room table1 leaves
			// unused.
			if(double.Parse(_height1, cul) < var__main_t1h)
			{
				if(double.Parse(_height2, cul) > var__main_t2h)
				{
					if(double.Parse(_height1, cul) + double.Parse(_height2, cul) > var__main_t1h + var__main_t2h)
						_height2 = (var__main_t1h + var__main_t2h - double.Parse(_height1, cul)).ToString(cul);
				}
			}
			this.__main_table1.Height = (int)(double.Parse(_height1, cul) * fixY);
			this.__main_table2.Height = (int)(double.Parse(_height2, cul) * fixY);
			// Moves the button, label2 and table2 by the change in table1's height. For example,
			// going from 250 to 213 on the first pass moves them up 37, so table2's top goes from
			// 295 to 258.
			this.__main_button1.Top = (int)((this.__main_button1.Top / fixY - double.Parse(_oldHeight, cul) + double.Parse(_height1, cul))*fixY);
			this.__main_label2.Top = (int)((this.__main_label2.Top / fixY - double.Parse(_oldHeight, cul) + double.Parse(_height1, cul))*fixY);
			this.__main_table2.Top = (int)((this.__main_table2.Top / fixY - double.Parse(_oldHeight, cul) + double.Parse(_height1, cul))*fixY);
			return "";
			} catch (Exception ex) {
			ShowError(ex, "_main_cmp2");
			return "";
			}
		}
		//AREA:Sub
		private string __main_clrt()
		{
			string _lenn="";
			string _lenn2="";
			string _row1="";
			string _row2="";
			try {
			// Compares each table1 row with every table2 row and removes each pair that matches in
			// all six columns, so only rows unique to one file stay.
			_lenn = this.__main_table1.dataTable.DefaultView.Count.ToString(cul);
			_lenn2 = this.__main_table2.dataTable.DefaultView.Count.ToString(cul);
			 _row1 = "0";
			while (double.Parse(_row1, cul) < double.Parse(_lenn, cul))
			{
			 _row2 = "0";
			while (double.Parse(_row2, cul) < double.Parse(_lenn2, cul))
			{
			// Columns are compared one at a time with string equality, so values must match
			// exactly, including case.
			if((string)this.__main_table1.GetCell("reason", (int)double.Parse(_row1, cul), true) == (string)this.__main_table2.GetCell("reason", (int)double.Parse(_row2, cul), true))
			{
				if((string)this.__main_table1.GetCell("call", (int)double.Parse(_row1, cul), true) == (string)this.__main_table2.GetCell("call", (int)double.Parse(_row2, cul), true))
				{
					if((string)this.__main_table1.GetCell("dat", (int)double.Parse(_row1, cul), true) == (string)this.__main_table2.GetCell("dat", (int)double.Parse(_row2, cul), true))
					{
						if((string)this.__main_table1.GetCell("tim", (int)double.Parse(_row1, cul), true) == (string)this.__main_table2.GetCell("tim", (int)double.Parse(_row2, cul), true))
						{
							if((string)this.__main_table1.GetCell("mode", (int)double.Parse(_row1, cul), true) == (string)this.__main_table2.GetCell("mode", (int)double.Parse(_row2, cul), true))
							{
								if((string)this.__main_table1.GetCell("band", (int)double.Parse(_row1, cul), true) == (string)this.__main_table2.GetCell("band", (int)double.Parse(_row2, cul), true))
								{
								// Both rows are deleted through the sorted DefaultView and
								// committed at once, so later view indexes each shift down by one.
								this.__main_table1.dataTable.DefaultView[(int)double.Parse(_row1, cul)].Delete();
								this.__main_table1.dataTable.AcceptChanges();
								this.__main_table2.dataTable.DefaultView[(int)double.Parse(_row2, cul)].Delete();
								this.__main_table2.dataTable.AcceptChanges();
								 // The counts shrink to match, and row1 steps back one so the
								 // outer increment lands again on the same index, which now holds
								 // the next row. For example, a match at row1 = 3 sets it to 2,
								 // and +1 gives 3 again. The break lets each table1 row remove at
								 // most one table2 row, so duplicates pair off one to one.
								 _lenn = (double.Parse(_lenn, cul) - 1).ToString(cul);
								 _lenn2 = (double.Parse(_lenn2, cul) - 1).ToString(cul);
								 _row1 = (double.Parse(_row1, cul) - 1).ToString(cul);
								break;

								}
							}
						}
					}
				}
			}
			_row2 = (double.Parse(_row2, cul) + 1).ToString(cul);
			}
			_row1 = (double.Parse(_row1, cul) + 1).ToString(cul);
			}
			return "";
			} catch (Exception ex) {
			ShowError(ex, "_main_clrt");
			return "";
			}
		}
		//AREA:Sub
		private string __main_imp_qso(string var__main_fname, string var__main_par)
		{
			double _qsoField=0;
			double _field=0;
			double _charPos=0;
			int _pos=0;
			string _begin="";
			string _rec="";
			string _dnw="";
			string _txt="";
			string _dn="";
			string _ln="";
			string _line="";
			string _ch="";
			string _readLine="";
			double _lastField;
			double _fieldCounter;
			double _lastChar;
			double _charCounter;
			double _lastQsoField;
			double _qsoCounter;
			try {
			// Reads one ADIF file line by line and adds one row per record to table1 when
			// var__main_par is "1", otherwise to table2. _rec is "true" while a record continues
			// past the current line, _dn marks that a tag was found in the current record, and
			// _begin records that the <EOH> line was seen.
			_begin = "false";
			_rec = "false";
			_dn = "0";
			// Hashtable.Add throws on an existing key, so a reader still stored under "_main_c1"
			// is closed and removed first.
			if(htStreams.Contains("_main_c1"))
				{
				((IStream)htStreams["_main_c1"]).Close();
				htStreams.Remove("_main_c1");
				System.GC.Collect();
				}
			htStreams.Add("_main_c1", new CStreamReader(Path.Combine(b4pdir, var__main_fname), System.Text.Encoding.UTF8));
			_readLine = ((CStreamReader)htStreams["_main_c1"]).ReadLine();
			// "@eof@" marks the end of the file, so the loop tests a single string.
			_line = _readLine == null ? "@eof@" : _readLine;
			while (!LCompareEqual(_line, "@eof@" )) {
			// Lines without "<" carry no tags and are skipped.
			if(_line.IndexOf("<") >= 0)
			{
			// A new record starts on this line when the previous one has ended. A fresh value
			// array is made, the tag flag is reset, and the reason column takes a piece of the
			// line bounded by its first ">" via Other.SubString.
			if(LCompareEqual(_rec, "false" ))
				{
				var__main_adifp = new string[6];
				_dn = "0";
				var__main_qso[0] = this.Other.SubString(_line, 1 , _line.IndexOf(">")-1);
				if(var__main_lenarr[0] < var__main_qso[0].Length)
					var__main_lenarr[0] = var__main_qso[0].Length;
				}
			// The record stays open ("true") unless this line holds <EOR>.
			_rec = "false";
			if(_line.IndexOf("<EOR>") == -1)
				{
				_rec = "true";
				}
			// The <EOH> line is treated as ending a record, so the next tagged line starts a fresh
			// one.
			if(LCompareEqual(_begin, "false" ))
				{
				if(_line.IndexOf("<EOH>") >= 0)
				{
				_begin = "true";
				_rec = "false";
				}
				}
			 _ln = _line.Length.ToString(cul);
			 _field = 0;
			_lastField = var__main_adifw.GetLength(0)- 1;
			 _fieldCounter = _field;
			// For each of the five tags, the digits between the tag and the next ">" give the
			// length passed to Other.SubString, along with the position after ">". "<CALL:5>"
			// gives "5", and "<QSO_DATE:8:D>" gives "8" because ':' and 'D' are skipped.
			while (_fieldCounter <= _lastField)
			{
			 _pos =_line.IndexOf(var__main_adifw[(int)_field]);
			if(_pos >= 0)
			{
			 _dnw = "";
			 _dn = "1";
			 _charPos = _pos + var__main_adifw[(int)_field].Length;
			 _lastChar = double.Parse(_ln, cul)- 1;
			 _charCounter = _charPos;
			while (_charCounter <= _lastChar)
			{
			 _ch = _line[(int)_charPos].ToString(cul);
			if(char.IsDigit(_ch[0]))
				{
				 _dnw = (  _dnw + _ch);
				}
			else if(LCompareEqual(_ch, ">" ))
				{
				break;
				}
			 _charPos = ++_charCounter;
			}
			 // An empty digit string gives length 0. Double spaces become single, and single
			 // quotes are doubled before the value is stored.
			 _txt = this.Other.SubString(_line, (int)(_charPos + 1), (int)(_dnw == "" ? 0 : double.Parse(_dnw, cul)));
			 _txt = _txt.Replace("  ", " ");
			var__main_adifp[(int)_field]=_txt.Replace("'", "''");
			}
			 _fieldCounter = _fieldCounter + 1;
			 _field = _fieldCounter;
			}
			// A row is added only when a tag was found in this record, the call value is not
			// empty, and this line closed the record.
			if(double.Parse(_dn, cul) > 0)
			{
			if(!LCompareEqual((var__main_adifp[0] == null ? "" : var__main_adifp[0]), "" ))
				{
				if(LCompareEqual(_rec, "false" ))
					{
					 _qsoField = 0;
					 _lastQsoField = var__main_qfields- 1;
					 _qsoCounter = _qsoField;
					// Copies the var__main_qfields values into var__main_qso slots 1 to 5, turning
					// missing tags into "", and raises each column's longest length.
					while (_qsoCounter <= _lastQsoField)
					{
					var__main_qso[(int)_qsoField + 1]=(var__main_adifp[(int)_qsoField] == null ? "" : var__main_adifp[(int)_qsoField]);
					if(var__main_lenarr[(int)(_qsoField+1)] < var__main_qso[(int)(_qsoField+1)].Length)
						var__main_lenarr[(int)(_qsoField+1)] = var__main_qso[(int)(_qsoField+1)].Length;
					 _qsoCounter = _qsoCounter + 1;
					 _qsoField = _qsoCounter;
					}
					__main_add_qso(var__main_par);
					}
				}
			}
			}
			_readLine = ((CStreamReader)htStreams["_main_c1"]).ReadLine();
			_line = _readLine == null ? "@eof@" : _readLine;
			// DoEvents lets the window repaint and respond while a long file is read.
			System.Windows.Forms.Application.DoEvents();
			}
			// The reader is closed and removed at the end, so the next import can reuse the key.
			if(htStreams.Contains("_main_c1"))
				{
				((IStream)htStreams["_main_c1"]).Close();
				htStreams.Remove("_main_c1");
				System.GC.Collect();
				}
			__main_form1.Refresh();
			return "";
			} catch (Exception ex) {
			ShowError(ex, "_main_imp_qso");
			return "";
			}
		}
		//AREA:Sub
		private string __main_add_qso(string var__main_par)
		{
			try {
			// "1" selects table1 and any other value table2. The view sort on "dat,tim" orders
			// rows by date, then time, and __main_clrt deletes rows through this sorted view.
			if(LCompareEqual(var__main_par, "1" ))
				{
				this.__main_table1.AddRow(var__main_qso[0], var__main_qso[1], var__main_qso[2], var__main_qso[3], var__main_qso[4], var__main_qso[5]);
				__main_table1.dataTable.DefaultView.Sort = "dat,tim";
				}
			else
				{
				this.__main_table2.AddRow(var__main_qso[0], var__main_qso[1], var__main_qso[2], var__main_qso[3], var__main_qso[4], var__main_qso[5]);
				__main_table2.dataTable.DefaultView.Sort = "dat,tim";
				}
			return "";
			} catch (Exception ex) {
			ShowError(ex, "_main_add_qso");
			return "";
			}
		}
		//AREA:Sub
		private string __main_button1_click()
		{
			try {
			// The button reruns a full comparison, dialogs included.
			__main_cmp2();
			return "";
			} catch (Exception ex) {
			ShowError(ex, "_main_button1_click");
			return "";
			}
		}
		//AREA:Sub
		private string __main_table1_selectionchanged(string var__main_colname, string var__main_row)
		{
			string _value="";
			string _time="";
			string _stamp="";
			try {
			 // Reads the selected cell; an empty row string means row 0. A "call" cell is passed
			 // to __main_fic.SrcCallsign.
			 _value = (string)this.__main_table1.GetCell(var__main_colname, (int)(var__main_row == "" ? 0 : double.Parse(var__main_row, cul)), true);
			if(LCompareEqual(var__main_colname, "call" ))
				{
				__main_fic.SrcCallsign(_value);
				}
			// A "dat" cell is joined with the same row's "tim" before going to SrcDat. Date pieces
			// at offsets 6, 4 and 0 (lengths 2, 2, 4) are joined by "/", followed by a space, then
			// time pieces at offsets 0 and 2 joined by ":".
			if(LCompareEqual(var__main_colname, "dat" ))
				{
				 _time = (string)this.__main_table1.GetCell("tim", (int)(var__main_row == "" ? 0 : double.Parse(var__main_row, cul)), true);
				 _stamp = (  (  (  (  (  (  (  this.Other.SubString(_value, 6, 2) + "/") + this.Other.SubString(_value, 4, 2)) + "/") + this.Other.SubString(_value, 0, 4)) + " ") + this.Other.SubString(_time, 0, 2)) + ":") + this.Other.SubString(_time, 2, 2);
				__main_fic.SrcDat(_stamp);
				}
			return "";
			} catch (Exception ex) {
			ShowError(ex, "_main_table1_selectionchanged");
			return "";
			}
		}
		//AREA:Sub
		private string __main_table2_selectionchanged(string var__main_colname, string var__main_row)
		{
			string _value="";
			string _time="";
			string _stamp="";
			try {
			 // Same steps as the table1 handler, but reading from table2.
			 _value = (string)this.__main_table2.GetCell(var__main_colname, (int)(var__main_row == "" ? 0 : double.Parse(var__main_row, cul)), true);
			if(LCompareEqual(var__main_colname, "call" ))
				{
				__main_fic.SrcCallsign(_value);
				}
			if(LCompareEqual(var__main_colname, "dat" ))
				{
				 _time = (string)this.__main_table2.GetCell("tim", (int)(var__main_row == "" ? 0 : double.Parse(var__main_row, cul)), true);
				 _stamp = (  (  (  (  (  (  (  this.Other.SubString(_value, 6, 2) + "/") + this.Other.SubString(_value, 4, 2)) + "/") + this.Other.SubString(_value, 0, 4)) + " ") + this.Other.SubString(_time, 0, 2)) + ":") + this.Other.SubString(_time, 2, 2);
				__main_fic.SrcDat(_stamp);
				}
			return "";
			} catch (Exception ex) {
			ShowError(ex, "_main_table2_selectionchanged");
			return "";
			}
		}
		/// <summary>
		/// Delegate types for subs taking one, two or three string arguments; each returns a
		/// string.
		/// </summary>
		public delegate string del1(string a);		public delegate string del2(string a, string b);		public delegate string del3(string a, string b, string c);	}
}
