/*
 * Builds a small modal tool window with a list of months 01..12, a list of years, and OK and
 * Cancel buttons, all sized from the font height, and lets a caller pick a month and year from it.
 * The constructor lays out the controls once. User refills the year list on each call, preselects
 * the given month and year, shows the window at a screen point and writes the choice back only
 * when OK closes it.
 */
using System;                   // Math
using System.Windows.Forms;     // Form,ListBox,Button,DialogResult,FormBorderStyle,FormStartPosition,
                                // SystemInformation
using System.Drawing;           // Font,Point,Size

namespace Library
	{

	// ************************************************************************
	// <summary>Popup window to choose the month and the year of an expiration</summary>
	// ************************************************************************

	public class PopupMonthYear : Form
		{

		//
		// Members
		//

		private ListBox		ListMonth;
		private ListBox		ListYear;
		private Button		PushOK;
		private Button		PushCancel;

		//
		// Constructor
		//

		public PopupMonthYear(
			Form	owner,
			float	fontSize
			)
			{
			Owner				= owner;
			ShowInTaskbar		= false;
			// Manual placement lets the Location set in User take effect.
			StartPosition		= FormStartPosition.Manual;
			FormBorderStyle		= FormBorderStyle.FixedToolWindow;
			MinimizeBox			= false;
			MaximizeBox			= false;
			// Font is set before its Height is read below, so every size that follows scales with
			// fontSize.
			Font				= new Font(Font.FontFamily, fontSize);

			int hfont	= Font.Height;
			// With a 16-pixel font height, each list is 64 pixels plus a scroll bar wide and 128
			// pixels tall, and pad is 8.
			int wlist	= 4 * hfont + SystemInformation.VerticalScrollBarWidth;
			int hlist	= 8 * hfont;
			int wpush	= wlist;
			int hpush	= hfont + 10;
			int pad		= hfont / 2;

			//
			// Lists
			//

			ListMonth					= new ListBox();
			ListMonth.Name				= "ListMonth";
			ListMonth.TabIndex			= 0;
			ListMonth.IntegralHeight	= false;
			ListMonth.SetBounds(pad, pad, wlist, hlist);
			for(int month = 1; month <= 12; month++) ListMonth.Items.Add(month.ToString("00"));

			ListYear					= new ListBox();
			ListYear.Name				= "ListYear";
			ListYear.TabIndex			= 1;
			ListYear.IntegralHeight		= false;
			ListYear.SetBounds(pad + wlist + pad, pad, wlist, hlist);

			//
			// Buttons
			//

			PushOK						= new Button();
			PushOK.Name					= "PushOK";
			PushOK.TabIndex				= 2;
			PushOK.Text					= "OK";
			PushOK.DialogResult			= DialogResult.OK;
			PushOK.SetBounds(pad, pad + hlist + pad, wpush, hpush);

			PushCancel					= new Button();
			PushCancel.Name				= "PushCancel";
			PushCancel.TabIndex			= 3;
			PushCancel.Text				= "Cancel";
			PushCancel.DialogResult		= DialogResult.Cancel;
			PushCancel.SetBounds(pad + wlist + pad, pad + hlist + pad, wpush, hpush);

			Controls.Add(ListMonth);
			Controls.Add(ListYear);
			Controls.Add(PushOK);
			Controls.Add(PushCancel);

			// Enter and Esc press these buttons, and their DialogResult values close the modal
			// window with OK or Cancel.
			AcceptButton	= PushOK;
			CancelButton	= PushCancel;
			// Three pads and two columns wide, three pads plus a list and a button tall, so the
			// bounds above fill it exactly.
			ClientSize		= new Size(pad + wlist + pad + wlist + pad, pad + hlist + pad + hpush + pad);
			}

		//
		// Interface
		//

		/// <summary>
		/// Shows the popup modally with its top-left corner at screen point (x, y). Month and year
		/// change only on OK.
		/// </summary>
		public DialogResult User(int x, int y, int minYear, int maxYear, ref int month, ref int year)
			{
			ListYear.Items.Clear();
			for(int year1 = minYear; year1 <= maxYear; year1++) ListYear.Items.Add(year1.ToString());

			// Month must be 1..12 to select one of the twelve rows.
			ListMonth.SelectedIndex	= month - 1;
			// The year is clamped into the list before becoming an index: with 2000..2049, year
			// 2060 selects row 49.
			ListYear.SelectedIndex	= Math.Min(Math.Max(year, minYear), maxYear) - minYear;
			Location				= new Point(x, y);

			DialogResult result = ShowDialog(Owner);
			if(result == DialogResult.OK) {
				month	= ListMonth.SelectedIndex + 1;
				// Inverts the index mapping above; on Cancel the ref arguments keep what the
				// caller passed.
				year	= minYear + ListYear.SelectedIndex;
				}
			return result;
			}
		}
	}
