/*
 * A composite WinForms control that edits a card expiry month and year, made of a borderless inner
 * text box and a drop-down button painted beside it. my_value and null_value hold the real state,
 * and Redraw copies them into the text box as formatted text. Typed text is parsed only when focus
 * leaves the box after an edit. A button click opens PopupMonthYear on the nearest Form ancestor,
 * and the result is written back through Value. DisplayLayout runs on resize and font change and
 * sets hot_text and hot_push, which painting and the mouse handlers read.
 */
using System;                   // DateTime,EventArgs,Exception
using System.Windows.Forms;     // Control,Keys,TextBox,PaintEventArgs,Application,TextBoxRenderer,MouseEventArgs,Form
                                // ControlPaint,SystemInformation
using System.Drawing;           // Font,Color,Rectangle,Point,Bitmap,Graphics

namespace Library
	{

	// ************************************************************************
	// <summary>Control that contains an edit for expiration credit card</summary>
	// ************************************************************************

	public class CtrlCCExpire : Control
		{

		//
		// Properties
		//

		private CtrlTextExp TextExp;
		/// <summary>
		/// These are static, so they are shared by every instance; they bound the Value setter,
		/// ParseText and the popup's year range.
		/// </summary>
		public static int MinYear = 2000;
		public static int MaxYear = 2049;

		//
		// Members
		//

		private			bool input_dirty;
		/// <summary>
		/// DisplayLayout sets these; they stay empty until the first layout, so until then no mouse
		/// position can hit the button.
		/// </summary>
		private	Rectangle	hot_text;
		private	Rectangle	hot_push;
		/// <summary>
		/// state_mouse marks a press that began on the button; state_push marks whether the button
		/// is drawn pressed, so dragging off and back toggles only state_push.
		/// </summary>
		private	bool		state_mouse;
		private	bool		state_push;
		private		bool		allow_null;
		/// <summary>
		/// Only setters that check allow_null set this, so it is true only while allow_null is
		/// true.
		/// </summary>
		private		bool		null_value;
		private		DateTime my_value;
		/// <summary>
		/// When set, the text shows blank while my_value keeps its value.
		/// </summary>
		private		bool		my_mute;

		//
		// Constructor
		//

		public CtrlCCExpire(

			)
			{
			// The container stays out of the tab order so focus lands on the inner box; the public
			// TabStop below forwards to it.
			base.TabStop = false;
			Paint += new PaintEventHandler(Ctrl_Paint);
			Resize += new EventHandler(Ctrl_Resize);
			FontChanged += new EventHandler(Ctrl_FontChanged);
			MouseMove += new MouseEventHandler(Ctrl_MouseMove);
			MouseDown += new MouseEventHandler(Ctrl_MouseDown);
			MouseUp += new MouseEventHandler(Ctrl_MouseUp);
			MouseLeave += new EventHandler(Ctrl_MouseLeave);
			GotFocus += new EventHandler(Ctrl_GotFocus);

			//
			// Main Editbox
			//

			TextExp					= new CtrlTextExp();
			TextExp.Name			= "TextExp";
			TextExp.TabIndex		= 0;
			TextExp.TabStop			= true;
			TextExp.Location		= Point.Empty;
			// The box has zero size until the first Resize calls DisplayLayout.
			TextExp.Size			= Size.Empty;
			TextExp.Font			= Font;
			TextExp.BorderStyle		= BorderStyle.None;
			TextExp.Visible			= true;
			TextExp.TextChanged		+= new EventHandler(Text_Changed);
			TextExp.Enter			+= new EventHandler(Text_Enter);
			TextExp.Leave			+= new EventHandler(Text_Leave);
			TextExp.KeyDown			+= new KeyEventHandler(Text_KeyDown);

			Controls.Add(TextExp);

			//
			// Initialize
			//

			input_dirty		= false;
			hot_text		= Rectangle.Empty;
			hot_push		= Rectangle.Empty;
			state_mouse		= false;
			state_push		= false;
			allow_null		= false;
			null_value		= false;
			// This is assigned directly rather than through Value, so construction raises no
			// ValueChanged and skips the MinYear/MaxYear clamp.
			my_value		= CreditCardDate.Normalize(DateTime.Today);
			my_mute			= false;

			Redraw();
			}

		//
		// Interface
		//

		public bool TabStop
			{
			set { TextExp.TabStop = value; }
			get { return TextExp.TabStop; }
			}

		public string Text
			{
			get { return TextExp.Text; }
			// Reading Text returns the box contents, which may hold unparsed edits; assigning it
			// parses as if the user had typed it.
			set { ParseText(value);    }
			}

		public bool AllowNull
			{
			// Turning AllowNull on changes no value; turning it off while null clears the null
			// state and raises ValueChanged.
			set { if(allow_null != value) { allow_null = value; if(null_value) { null_value = false; Redraw(); if(ValueChanged != null) ValueChanged(this, new EventArgs()); } } }
			get { return allow_null; }
			}

		public bool NullValue
			{
			set {
				// Only setting true is rejected here; setting false while nulls are disallowed
				// does nothing.
				if(allow_null == false) {
					if(value) {
						throw new Exception("Library.CtrlCCExpire - Null value is not allowed");
						}
					}
				else {
					if(null_value != value) {
						null_value = value;
						Redraw();
						if(ValueChanged != null) ValueChanged(this, new EventArgs());
						}
					}
				}
			get { return null_value; }
			}

		public DateTime Value
			{
			get { return my_value; }
			set {
				// Out-of-range input is clamped to the end of the range: with MaxYear 2049, a 2060
				// date becomes Normalize(2049, 12).
				DateTime minValue = CreditCardDate.Normalize(MinYear, 1);
				DateTime maxValue = CreditCardDate.Normalize(MaxYear, 12);
				DateTime val1 = CreditCardDate.Normalize(value);
				if(val1 < minValue) val1 = minValue;
				if(val1 > maxValue) val1 = maxValue;
				bool change = false;
				if(my_value != val1) { my_value = val1; change = true; }
				// Setting any value leaves the null state, even when the date itself is unchanged.
				if(null_value) { null_value = false; change = true; }
				if(change) { Redraw(); if(ValueChanged != null) ValueChanged(this, new EventArgs()); }
				}
			}

		public bool Mute
			{
			set { if(my_mute != value) { my_mute = value; Redraw(); } }
			get { return my_mute; }
			}

		public event EventHandler ValueChanged;

		//
		// Event handlers
		//

		void Ctrl_Paint(object sender, PaintEventArgs e)
			{
			int cx					= ClientSize.Width;
			int cy					= ClientSize.Height;
			// Drawing goes to an off-screen bitmap first and is then copied in one call, which
			// avoids flicker.
			Bitmap image			= new Bitmap(cx, cy);
			Graphics graphics		= Graphics.FromImage(image);

			if(Application.RenderWithVisualStyles) {
				if(Enabled) {
					TextBoxRenderer.DrawTextBox(graphics, ClientRectangle, System.Windows.Forms.VisualStyles.TextBoxState.Normal);
					}
				else {
					ControlPaint.DrawBorder(graphics, ClientRectangle, Color.FromKnownColor(KnownColor.InactiveCaption), ButtonBorderStyle.Solid);
					}
				}
			else {
				ControlPaint.DrawBorder3D(graphics, 0, 0, cx, cy, Border3DStyle.Sunken, Border3DSide.All);

				Color fill = Color.FromKnownColor(KnownColor.Control);
				if(Enabled) fill = Color.FromKnownColor(KnownColor.Window);

				SolidBrush backBrush = new SolidBrush(fill);
				// In classic style only the text area is filled, because the combo button covers
				// the rest.
				graphics.FillRectangle(backBrush, hot_text);
				backBrush.Dispose();
				}

			if(Application.RenderWithVisualStyles) {
				System.Windows.Forms.VisualStyles.ComboBoxState buttonState = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
				if(Enabled) {
					if(state_push) {
						buttonState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
						}
					else {
						buttonState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
						}
					}
				ComboBoxRenderer.DrawDropDownButton(graphics, hot_push, buttonState);
				}
			else {
				ButtonState buttonState = ButtonState.Inactive;
				if(Enabled) {
					if(state_push) {
						buttonState = ButtonState.Pushed;
						}
					else {
						buttonState = ButtonState.Normal;
						}
					}
				ControlPaint.DrawComboButton(graphics, hot_push, buttonState);
				}

			graphics.Dispose();
			e.Graphics.DrawImage(image, 0, 0);
			image.Dispose();
			}

		void Ctrl_Resize(object sender, EventArgs e)
			{ if(ClientSize.IsEmpty == false) DisplayLayout(); }

		void Ctrl_FontChanged(object sender, EventArgs e)
			{ TextExp.Font = Font; DisplayLayout(); }

		void Ctrl_MouseMove(object sender, MouseEventArgs e)
			{
			if(state_mouse) {
				if(hot_push.Contains(e.X, e.Y)) {
					if(state_push == false) { state_push = true; DisplayDraw(); return; }
					}
				else if(state_push) { state_push = false; DisplayDraw(); }
				}
			}

		void Ctrl_MouseDown(object sender, MouseEventArgs e)
			{
			if(hot_push.Contains(e.X, e.Y)) {
				state_mouse = true;
				state_push = true;
				DisplayDraw();
				}
			// Any click, on the button or elsewhere, gives focus to the inner box.
			TextExp.Focus();
			}

		void Ctrl_MouseUp(object sender, MouseEventArgs e)
			{
			if(state_mouse) {
				state_mouse = false;
				if(state_push) {
					state_push = false;
					DisplayDraw();
					if(hot_push.Contains(e.X, e.Y)) {
						// The popup needs an owning Form; if no ancestor is a Form, the click does
						// nothing.
						for(Control control = Parent; control != null; control = control.Parent) {
							if(control is Form) {
								PopupMonthYear popup = new PopupMonthYear((Form) control, Font.Size);
								DateTime date1 = Value;
								int month = date1.Month;
								int year = date1.Year;
								// Month and year are passed by ref, and only an OK result applies
								// them.
								if(popup.User(Cursor.Position.X, Cursor.Position.Y, MinYear, MaxYear, ref month, ref year) == DialogResult.OK) {
									Value = CreditCardDate.Normalize(year, month);
									}
								TextExp.Focus();
								return;
								}
							}
						}
					}
				}
			}

		void Ctrl_MouseLeave(object sender, EventArgs e)
			{ if(state_push) { state_push = false; DisplayDraw();} }

		void Ctrl_GotFocus(object sender, EventArgs e)
			{ TextExp.Focus(); }

		void Text_Enter(object sender, EventArgs e)
			{ input_dirty = false; }

		void Text_Changed(object sender, EventArgs e)
			{ input_dirty = true; }

		void Text_Leave(object sender, EventArgs e)
			{ if(input_dirty) { input_dirty = false; ParseText(TextExp.Text); } }
		
		void Text_KeyDown(object sender, KeyEventArgs e)
			{ OnKeyDown(e); }

		//
		// Delegates
		//

		void DisplayDraw()
			{ Invalidate(false); Update();}

		void DisplayLayout()
			{
			int wbar	= SystemInformation.VerticalScrollBarWidth;
			// Example: a font height of 13, border 1 and scrollbar width 17 give hedit 19, hpad 21
			// and wpad 19; at width 100, cx is 81, the box is 77×13 at (3,4), and the button is
			// 17×19 at (82,1).
			int hedit	= Font.Height + 6;

			int xborder = SystemInformation.BorderSize.Width;
			int yborder = SystemInformation.BorderSize.Height;

			int wpad	= xborder + wbar + xborder;
			int hpad	= yborder + hedit + yborder;

			// The height is always forced to fit the font, and the width is kept at least wpad+4;
			// this assignment can raise Resize and re-enter this method.
			ClientSize = new Size(System.Math.Max(wpad+4, ClientSize.Width), hpad);

			int cx = ClientSize.Width  - wpad;
			int cy = hedit;

			if(cx > 0) {
				int cx1 = cx - 4;
				int cy1 = Font.Height;

				// The 4-pixel margin is split evenly on both sides, and the height is centered
				// within hedit.
				TextExp.SetBounds(xborder + (cx-cx1)/2, yborder + (cy-cy1)/2, cx1, cy1); TextExp.Show();
				}
			else {
				TextExp.Hide(); TextExp.SetBounds(0,0,0,0);
				}

			hot_text = new Rectangle(xborder,       yborder, cx,   cy      );
			hot_push = new Rectangle(xborder + cx,  yborder, wbar, hedit   );

			DisplayDraw();
			}

		void ParseText(string t)
			{
			bool change = false;

			// Blank text means null only when allowed; otherwise the value stays and Redraw
			// restores its text.
			if(t.Trim().Length == 0) { // Text is empty (null)
				if(allow_null && null_value == false) { null_value = true; change = true; }
				}
			else {
				DateTime val1 = my_value;
				DateTime date1 = CreditCardDate.Parse(t, MinYear, MaxYear);
				// A result with zero ticks is treated as a failed parse, so the previous value is
				// kept.
				if(date1.Ticks > 0) val1 = date1;
				if(my_value != val1) { my_value = val1; change = true; }
				if(null_value) { null_value = false; change = true; }
				}
			// Redraw always runs, so rejected or loosely typed input is replaced by the formatted
			// value.
			Redraw();
			if(change && ValueChanged != null) ValueChanged(this, new EventArgs());
			}

		void Redraw()
			{
			string val1 = string.Empty;
			if(my_mute == false && null_value == false) val1 = CreditCardDate.ToString(my_value);
			// Writing only on a difference avoids an extra TextChanged and keeps the user's
			// selection; after a write, all the text is selected.
			if(TextExp.Text != val1) {
				TextExp.Text = val1;
				TextExp.SelectAll();
				}
			}

		//
		// Class CtrlTextExp - TextBox with additional keys treatment
		//

		class CtrlTextExp : TextBox
			{

			/// <summary>
			/// When set, these make Tab, Shift+Tab, Enter and Escape input keys for the box instead
			/// of dialog navigation; this code only ever sets them to false.
			/// </summary>
			public	bool	KeepTab;
			public	bool	KeepEnter;
			public	bool	KeepEscape;

			protected override bool IsInputKey(Keys keyData)
				{
				switch(keyData) {
					case Keys.Tab			:
					case Keys.Shift | Keys.Tab	: return KeepTab    ? true : base.IsInputKey(keyData);
					case Keys.Enter			: return KeepEnter  ? true : base.IsInputKey(keyData);
					case Keys.Escape	    : return KeepEscape ? true : base.IsInputKey(keyData);
					}
				return base.IsInputKey(keyData);
				}

			public CtrlTextExp()
				: base()
				{
				KeepTab    = false;
				KeepEnter  = false;
				KeepEscape = false;
				}
			}
		}
	}
