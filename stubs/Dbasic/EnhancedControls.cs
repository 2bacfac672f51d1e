// Stands in for the Basic4ppc desktop runtime (its controls, Dbasic.EnhancedControls): written from what b4p.cs calls.
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
	public interface IEnhancedControl
	{
		void AddRunTimeEvent(string eventName, string subName);
	}

	public class CEnhancedObject
	{
		b4p b4p;
		public Hashtable htShemotAzamim = new Hashtable();

		public CEnhancedObject(b4p b4p)
		{
			this.b4p = b4p;
		}
		// Calls the program's sub of that name, when it has one.
		public static void RaiseEvent(b4p b4p, string subName, params object[] args)
		{
			if (b4p.htSubs[subName] != null)
				((Delegate)b4p.htSubs[subName]).DynamicInvoke(args);
		}
		public void AddRunTimeEvent(object control, string name, string eventName, string subName)
		{
			control.GetType().GetEvent(eventName).AddEventHandler(control, new EventHandler(delegate { RaiseEvent(b4p, subName); }));
		}
	}

	public class CEnhancedForm : Form
	{
		b4p b4p;
		public string name;
		public Graphics graphics;

		public CEnhancedForm(b4p b4p)
		{
			this.b4p = b4p;
			ClientSize = new Size(b4p.screenX, b4p.screenY);
			BackgroundImage = new Bitmap(b4p.screenX, b4p.screenY);
			graphics = Graphics.FromImage(BackgroundImage);
			// Closing the main form ends the program.
			FormClosed += delegate { if (this == b4p.mainForm) b4p.CloseProgram(); };
		}
		public void AddEvents()
		{
			FormClosed += delegate { CEnhancedObject.RaiseEvent(b4p, name + "_close"); };
		}
		public void show()
		{
			b4p.shownForm = this;
			if (b4p.mainForm == null)
				b4p.mainForm = this;
			Show();
		}
	}

	public class CEnhancedLabel : Label
	{
		public string name;

		public CEnhancedLabel(b4p b4p)
		{
		}
		public bool MyEnabled
		{
			set { Enabled = value; }
		}
		public bool Transparent
		{
			set { if (value) BackColor = Color.Transparent; }
		}
	}

	public class CEnhancedButton : Button
	{
		b4p b4p;
		public string name;

		public CEnhancedButton(b4p b4p)
		{
			this.b4p = b4p;
		}
		public void AddEvents()
		{
			Click += delegate { CEnhancedObject.RaiseEvent(b4p, name + "_click"); };
		}
		// Mono leaves the text out of a button as low as 20; the runtime shows it.
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor);
		}
	}

	public class CEnhancedTable : DataGrid
	{
		b4p b4p;
		public string name;
		public DataTable dataTable;

		public CEnhancedTable(b4p b4p, string name)
		{
			this.b4p = b4p;
			this.name = name;
			dataTable = new DataTable(name);
			dataTable.DefaultView.AllowNew = false;
			CaptionVisible = false;
			TableStyles.Add(new DataGridTableStyle());
			TableStyles[0].MappingName = name;
			// Mono's DataGrid trips over a change of the list it shows: show the list anew before the grid hears of it.
			dataTable.DefaultView.ListChanged += delegate
			{
				DataSource = null;
				DataSource = dataTable.DefaultView;
			};
			DataSource = dataTable.DefaultView;
		}
		public Color propColor
		{
			set { TableStyles[0].BackColor = value; }
		}
		public void AddCol(Type type, string colName, int width, bool flag)
		{
			DataGridTextBoxColumn column = new DataGridTextBoxColumn();
			column.MappingName = colName;
			column.HeaderText = colName;
			column.Width = width;
			// The style first: Mono fills a shown table's style that lacks columns with its own.
			TableStyles[0].GridColumnStyles.Add(column);
			dataTable.Columns.Add(colName, type);
		}
		public void AddRow(params object[] cells)
		{
			dataTable.Rows.Add(cells);
		}
		public object GetCell(string colName, int row, bool flag)
		{
			return dataTable.DefaultView[row][colName];
		}
		public void AddEvents()
		{
			CurrentCellChanged += delegate { CEnhancedObject.RaiseEvent(b4p, name + "_selectionchanged", TableStyles[0].GridColumnStyles[CurrentCell.ColumnNumber].MappingName, CurrentCell.RowNumber.ToString()); };
		}
	}
}
