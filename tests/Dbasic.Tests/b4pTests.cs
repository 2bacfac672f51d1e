/*
 * Drives the program end to end: each test starts it through Run, feeds file paths to its Open
 * dialogs from a queue, and checks the window's controls once it waits for the user. Run starts
 * the program on its own STA thread, with a WinForms timer that clicks one dialog button every 50
 * ms. When no dialog is open, no answers remain and the program holds no open streams, the timer
 * runs the test's check on the UI thread and then closes the main form. Tests then look at the
 * button texts clicked and at the console output captured from the program. Controls are reached
 * through htControls by their runtime names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

// Runs the program as its Main starts it, on two small ADIF files, answering its dialogs as a user would.
public class b4pTests
{
	/// <summary>
	/// UA1AAA is here twice and in File2 once, so one copy stays in Rows1; K1AB differs from File2
	/// only in band, so it stays in both files; the R2ABC record runs across a line break.
	/// </summary>
	static string File1 = "<ADIF_VER:5>3.1.0\r\n<PROGRAMID:4>eQSL\r\n<EOH>\r\n"
		+ "<Bad date> <CALL:6>UA1AAA <QSO_DATE:8>20240102 <TIME_ON:4>1234 <MODE:3>SSB <BAND:3>20M <EOR>\r\n"
		+ "<No match> <CALL:5>R2ABC <QSO_DATE:8>20240101\r\n<TIME_ON:4>0900 <MODE:2>CW <BAND:3>40M <EOR>\r\n"
		+ "<Bad date> <CALL:6>UA1AAA <QSO_DATE:8>20240102 <TIME_ON:4>1234 <MODE:3>SSB <BAND:3>20M <EOR>\r\n"
		+ "<No match> <CALL:4>K1AB <QSO_DATE:8>20240101 <TIME_ON:4>0800 <MODE:3>FT8 <BAND:3>20M <EOR>\r\n";
	static string File2 = "<EOH>\r\n"
		+ "<Bad date> <CALL:6>UA1AAA <QSO_DATE:8>20240102 <TIME_ON:4>1234 <MODE:3>SSB <BAND:3>20M <EOR>\r\n"
		+ "<No match> <CALL:4>K1AB <QSO_DATE:8>20240101 <TIME_ON:4>0800 <MODE:3>FT8 <BAND:3>40M <EOR>\r\n"
		+ "<Busted call> <CALL:5>DL1XX <QSO_DATE:8>20231231 <TIME_ON:4>2359 <MODE:3>SSB <BAND:3>80M <EOR>\r\n";
	/// <summary>
	/// Expected rows are in date and time order, and the first field is the text in the record's
	/// leading angle brackets.
	/// </summary>
	static string Rows1 = "No match,K1AB,20240101,0800,FT8,20M;No match,R2ABC,20240101,0900,CW,40M;Bad date,UA1AAA,20240102,1234,SSB,20M;";
	static string Rows2 = "Busted call,DL1XX,20231231,2359,SSB,80M;No match,K1AB,20240101,0800,FT8,40M;";

	/// <summary>
	/// Button texts in the order the timer clicked them.
	/// </summary>
	List<string> clicked = new List<string>();
	/// <summary>
	/// The last program instance the timer saw, for tests whose check is null.
	/// </summary>
	b4p program;

	static string Adif(string name, string text)
	{
		string path = Path.Combine(Path.GetTempPath(), name);
		File.WriteAllText(path, text);
		return path;
	}

	/// <summary>
	/// Searches nested controls depth first for the first button with that text, and returns null
	/// if there is none.
	/// </summary>
	static Button Find(Control parent, string text)
	{
		foreach (Control control in parent.Controls)
		{
			if (control is Button && control.Text == text)
				return (Button)control;
			Button inner = Find(control, text);
			if (inner != null)
				return inner;
		}
		return null;
	}

	static CEnhancedTable Table(b4p b, string name)
	{
		return (CEnhancedTable)b.htControls[name];
	}

	/// <summary>
	/// Joins the rows in the order the view shows them, cells separated by commas and each row
	/// ended by a semicolon.
	/// </summary>
	static string Rows(CEnhancedTable table)
	{
		string rows = "";
		for (int row = 0; row < table.dataTable.DefaultView.Count; row++)
			rows += string.Join(",", table.dataTable.DefaultView[row].Row.ItemArray) + ";";
		return rows;
	}

	// Answers each Open dialog with the next of answers (null or none left: Cancel) and each message box with No or OK,
	// noting the buttons clicked; once the window waits for the user, runs check and closes the window.
	// Returns what the program printed.
	string Run(Queue<string> answers, Action<b4p> check)
	{
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Exception error = null;
		bool done = false;
		Thread thread = new Thread(delegate ()
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// Read from the thread's "b4p" data slot, because the constructor below has not
				// returned yet.
				b4p b = program = (b4p)Thread.GetData(Thread.GetNamedDataSlot("b4p"));
				foreach (Form form in Application.OpenForms)
					if (!(form is CEnhancedForm))
					{
						// A message box shows No or OK; any other form is taken for the Open
						// dialog, and the answer is typed into its focused field.
						Button button = Find(form, "No") ?? Find(form, "OK");
						if (button == null)
						{
							string answer = answers.Count > 0 ? answers.Dequeue() : null;
							if (answer != null)
								form.ActiveControl.Text = answer;
							button = Find(form, answer == null ? "Cancel" : "Open");
						}
						clicked.Add(button.Text);
						button.PerformClick();
						// One click per tick, so the next tick sees the forms as that click left
						// them.
						return;
					}
				// The program counts as busy while answers remain to be given or it still holds
				// open streams.
				if (done || answers.Count > 0 || b.htStreams.Count > 0)
					return;
				done = true;
				// Out of the tick, so that the timer answers the dialogs that check may open.
				b.mainForm.BeginInvoke(new MethodInvoker(delegate
				{
					try { check(b); } catch (Exception e) { error = e; }
					b.mainForm.Close();
				}));
			};
			timer.Start();
			// Returns only when the program ends; Stop then runs, and the Join below waits for
			// that.
			new b4p(new string[0]);
			timer.Stop();
		});
		thread.IsBackground = true;
		// Windows Forms dialogs need a single-threaded apartment.
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		Assert.True(thread.Join(30000), "the program did not end");
		if (error != null)
			throw new Exception(error.Message, error);
		// If done is false, check never ran; a null check, as in the error test, does not need the
		// window to wait.
		Assert.True(done || check == null, "the window never waited for the user");
		return output.ToString();
	}

	[Fact]
	public void StartShowsTheWindowAndCancelLoadsNothing()
	{
		Run(new Queue<string>(new string[] { null }), delegate (b4p b)
		{
			Form form = (Form)b.htControls["__main_form1"];
			Assert.True(form.Visible);
			Assert.Equal("  eQSL - работа над ошибками", form.Text);
			Assert.Equal(new System.Drawing.Size(800, 548), form.ClientSize);
			Assert.Equal("СРАВНИМ ЕЩЁ РАЗОЧЕК", ((Button)b.htControls["__main_button1"]).Text);
			Assert.Equal("ADIF |*.adi", ((OpenFileDialog)b.htControls["__main_opendialog1"]).Filter);
			foreach (string name in new string[] { "__main_table1", "__main_table2" })
			{
				string columns = "";
				foreach (DataGridColumnStyle column in Table(b, name).TableStyles[0].GridColumnStyles)
					columns += column.HeaderText + ",";
				Assert.Equal("reason,call,dat,tim,mode,band,", columns);
				Assert.Equal("", Rows(Table(b, name)));
			}
			Assert.Equal("", ((Label)b.htControls["__main_label1"]).Text);
		});
		Assert.Equal(new string[] { "Cancel" }, clicked);
	}

	[Fact]
	public void CompareRemovesTheRecordsInBothFiles()
	{
		string file1 = Adif("one.adi", File1), file2 = Adif("two.adi", File2);
		Run(new Queue<string>(new string[] { file1, file2 }), delegate (b4p b)
		{
			Assert.Equal(file1, ((Label)b.htControls["__main_label1"]).Text);
			Assert.Equal(file2, ((Label)b.htControls["__main_label2"]).Text);
			Assert.Equal(Rows1, Rows(Table(b, "__main_table1")));
			Assert.Equal(Rows2, Rows(Table(b, "__main_table2")));
			string widths = "";
			foreach (DataGridColumnStyle column in Table(b, "__main_table2").TableStyles[0].GridColumnStyles)
				widths += column.Width + ",";
			Assert.Equal("97,60,75,45,37,100,", widths);
			// 3 rows: (3 + 1) * 9 * 2 + 15 = 87 high; the controls below move up by 250 - 87.
			Assert.Equal(87, Table(b, "__main_table1").Height);
			// 2 rows: (2 + 1) * 18 + 15 = 69.
			Assert.Equal(69, Table(b, "__main_table2").Height);
			Assert.Equal(109, ((Control)b.htControls["__main_button1"]).Top);
			Assert.Equal(132, Table(b, "__main_table2").Top);
		});
		Assert.Equal(new string[] { "Open", "Open" }, clicked);
	}

	[Fact]
	public void ParserKeepsTheDeclaredLengthsAndSkipsTheRest()
	{
		string text = "Report of <ADIF_VER:5>3.1.0 <EOH>\r\n"
			+ "no tag on this line\r\n"
			+ "<No band> <CALL:4>UA1AAAA <QSO_DATE:8>20240102 <TIME_ON:6>123456 <MODE:3>SSB <EOR>\r\n";
		Run(new Queue<string>(new string[] { Adif("three.adi", text), Adif("four.adi", "<EOH>\r\n") }), delegate (b4p b)
		{
			// CALL:4 keeps UA1A out of UA1AAAA, TIME_ON:6 keeps all six digits, and a missing BAND
			// leaves an empty cell; the text before <EOH> and the line without tags add no row.
			Assert.Equal("No band,UA1A,20240102,123456,SSB,;", Rows(Table(b, "__main_table1")));
		});
	}

	[Fact]
	public void ButtonComparesTwoNewFiles()
	{
		string file1 = Adif("one.adi", File1), file2 = Adif("two.adi", File2);
		Queue<string> answers = new Queue<string>(new string[] { file1, file2 });
		Run(answers, delegate (b4p b)
		{
			answers.Enqueue(file2);
			answers.Enqueue(file1);
			((Button)b.htControls["__main_button1"]).PerformClick();
			Assert.Equal(file2, ((Label)b.htControls["__main_label1"]).Text);
			Assert.Equal(Rows2, Rows(Table(b, "__main_table1")));
			Assert.Equal(Rows1, Rows(Table(b, "__main_table2")));
			Assert.Equal(69, Table(b, "__main_table1").Height);
			// Table1 now has 2 rows, 18 pixels fewer than with 3, so the button sits at 109 - 18 =
			// 91.
			Assert.Equal(91, ((Control)b.htControls["__main_button1"]).Top);
		});
		Assert.Equal(new string[] { "Open", "Open", "Open", "Open" }, clicked);
	}

	[Fact]
	public void ErrorInASubAsksAndNoEndsTheProgram()
	{
		// CALL:20 asks for more text than the record holds, and the message box for the error is
		// answered No.
		Run(new Queue<string>(new string[] { Adif("bad.adi", "<EOH>\r\n<CALL:20>UA1AAA <EOR>\r\n") }), null);
		Assert.Equal(new string[] { "Open", "No" }, clicked.GetRange(0, 2));
		Assert.DoesNotContain("OK", clicked);
		Assert.True(program.mainForm.IsDisposed);
	}

	[Fact]
	public void ClickOnACallOrDateHandsItToTheLogSearch()
	{
		string printed = Run(new Queue<string>(new string[] { Adif("one.adi", File1), Adif("two.adi", File2) }), delegate (b4p b)
		{
			// DataGridCell takes the row, then the column: row 1 in the call column is R2ABC;
			// column 4 is the mode, and the output shows no search for it.
			Table(b, "__main_table1").CurrentCell = new DataGridCell(1, 1);
			Table(b, "__main_table1").CurrentCell = new DataGridCell(1, 4);
			Table(b, "__main_table2").CurrentCell = new DataGridCell(0, 2);
		});
		// The date search joins the record's date and time, 20231231 and 2359.
		Assert.Equal("search callsign: R2ABC\nsearch date: 31/12/2023 23:59\n", printed.Replace("\r", ""));
	}
}
