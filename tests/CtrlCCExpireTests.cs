/*
 * Drives a CtrlCCExpire on a shown Form and checks its text, Value, ValueChanged count, empty
 * state and drop-down popup. xUnit builds a new instance for each test, so every test starts with
 * a fresh host and a zero counter, and Dispose closes the host. Type enters text through the inner
 * box and moves the focus away, Raise calls protected Control handlers by reflection, and
 * ClickButton answers the modal popup from a timer, since ShowDialog does not return until the
 * popup closes.
 */
using System;                   // DateTime,EventArgs,Exception
using System.Globalization;     // CultureInfo
using System.Reflection;        // BindingFlags
using System.Windows.Forms;     // Form,Button,Control,ListBox,Timer,KeyEventArgs,MouseEventArgs
using Library;                  // CtrlCCExpire
using Xunit;

// One X display and one message loop: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
	{

	public class CtrlCCExpireTests : IDisposable
		{

		//
		// The host: a shown Form with the control and a button to move the focus to
		//

		Form host;
		Button other;
		CtrlCCExpire expire;
		Control box;
		int changed;

		public CtrlCCExpireTests()
			{
			host				= new Form();
			expire				= new CtrlCCExpire();
			expire.SetBounds(10, 10, 100, 21);
			expire.ValueChanged	+= delegate { changed++; };
			other				= new Button();
			other.SetBounds(10, 40, 80, 23);
			host.Controls.Add(expire);
			host.Controls.Add(other);
			host.Show();
			// Pumps pending messages so the shown form is laid out before any test reads it.
			Application.DoEvents();
			// The control's first child is the box the tests type into and read.
			box					= expire.Controls[0];
			}

		public void Dispose()
			{ host.Dispose(); }

		void Type(string text)
			{
			box.Focus();
			box.Text = text;
			// Moving the focus to the button makes the box lose it, and DoEvents delivers those
			// focus messages before the caller asserts.
			other.Focus();
			Application.DoEvents();
			}

		/// <summary>
		/// Name must be a protected instance method of Control with a single EventArgs-type
		/// parameter, such as OnKeyDown.
		/// </summary>
		void Raise(Control control, string name, EventArgs e)
			{ typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e }); }

		//
		// Jobs
		//

		[Fact]
		public void CreatedShowsThisMonth()
			{
			Assert.Equal(DateTime.Today.ToString("MM'/'yy", CultureInfo.InvariantCulture), box.Text);
			Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), expire.Value);
			}

		[Fact]
		public void TypedTextIsParsedWhenLeft()
			{
			Type("3/27");
			Assert.Equal(new DateTime(2027, 3, 1), expire.Value);
			Assert.Equal("03/27", box.Text);
			Assert.Equal(1, changed);

			// Rejected text puts back the last good text and raises no ValueChanged.
			Type("hello");
			Assert.Equal("03/27", box.Text);
			Assert.Equal(1, changed);

			// Setting Text on the control parses at once, with no focus change needed.
			expire.Text = "0428";
			Assert.Equal(new DateTime(2028, 4, 1), expire.Value);
			Assert.Equal("04/28", expire.Text);
			Assert.Equal(2, changed);
			}

		[Fact]
		public void ValueIsClampedToTheYears()
			{
			// With the range 2000..2049 that the two-digit year test restores, 1999 becomes
			// January 2000 and 2060 becomes December 2049.
			expire.Value = new DateTime(1999, 5, 17);
			Assert.Equal("01/00", box.Text);
			Assert.Equal(1, changed);
			expire.Value = new DateTime(2060, 5, 17);
			Assert.Equal("12/49", box.Text);
			Assert.Equal(2, changed);
			}

		[Fact]
		public void EmptyStateNeedsAllowNull()
			{
			// Assert.Throws matches the exact type, so a subclass of Exception would fail this
			// check.
			Assert.Throws<Exception>(() => expire.NullValue = true);

			expire.AllowNull = true;
			Type("  ");
			Assert.True(expire.NullValue);
			Assert.Equal("", box.Text);
			Assert.Equal(1, changed);

			// Turning AllowNull off while empty fills in a value and counts as a second change.
			expire.AllowNull = false;
			Assert.False(expire.NullValue);
			Assert.Equal(CreditCardDate.ToString(expire.Value), box.Text);
			Assert.Equal(2, changed);
			}

		[Fact]
		public void MuteBlanksTheTextAndKeepsTheValue()
			{
			expire.Value = new DateTime(2030, 6, 1);
			expire.Mute = true;
			Assert.Equal("", box.Text);
			Assert.Equal(new DateTime(2030, 6, 1), expire.Value);
			expire.Mute = false;
			Assert.Equal("06/30", box.Text);
			}

		[Fact]
		public void KeyInTheBoxReachesTheControl()
			{
			Keys pressed = Keys.None;
			expire.KeyDown += delegate(object sender, KeyEventArgs e) { pressed = e.KeyCode; };
			Raise(box, "OnKeyDown", new KeyEventArgs(Keys.F4));
			Assert.Equal(Keys.F4, pressed);
			}

		[Fact]
		public void DropDownButtonChoosesMonthAndYear()
			{
			expire.Value = new DateTime(2030, 6, 1);
			changed = 0;

			// Index 10 is November, and index 33 is 2033 when the year list starts at 2000.
			Assert.Equal(DialogResult.OK, ClickButton(delegate(PopupMonthYear popup) {
				((ListBox) popup.Controls["ListMonth"]).SelectedIndex = 10;
				((ListBox) popup.Controls["ListYear"]).SelectedIndex = 33;
				((Button) popup.AcceptButton).PerformClick();
				}));
			Assert.Equal(new DateTime(2033, 11, 1), expire.Value);
			Assert.Equal(1, changed);

			// Cancel leaves the value as it was and raises no event.
			Assert.Equal(DialogResult.Cancel, ClickButton(delegate(PopupMonthYear popup) {
				((ListBox) popup.Controls["ListMonth"]).SelectedIndex = 0;
				((Button) popup.CancelButton).PerformClick();
				}));
			Assert.Equal(new DateTime(2033, 11, 1), expire.Value);
			Assert.Equal(1, changed);
			}

		// Presses and releases the drop-down button; a timer answers the popup while it is open.
		DialogResult ClickButton(Action<PopupMonthYear> answer)
			{
			DialogResult result = DialogResult.None;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				// Polls the owned forms every 100 ms; the timer stops before answering, so the
				// answer runs only once.
				foreach(Form form in host.OwnedForms) {
					if(form is PopupMonthYear && form.Visible) {
						timer.Stop();
						answer((PopupMonthYear) form);
						result = form.DialogResult;
						}
					}
				};
			timer.Start();
			// The point lies half a scroll bar width from the right edge, 5 pixels down, where the
			// drop-down button is expected; if no popup opens, result stays None.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, expire.ClientSize.Width - SystemInformation.VerticalScrollBarWidth / 2, 5, 0);
			Raise(expire, "OnMouseDown", e);
			Raise(expire, "OnMouseUp", e);
			timer.Dispose();
			return result;
			}

		//
		// CreditCardDate.Parse, through the Text setter
		//

		[Fact]
		public void TextAcceptsLooseForms()
			{
			string[] texts = { "3/27", "03-2027", " 3 . 27 ", "0327" };
			foreach(string text in texts) {
				expire.Value = new DateTime(2040, 1, 1);
				expire.Text = text;
				Assert.Equal(new DateTime(2027, 3, 1), expire.Value);
				}

			// A two-digit year is the one in MinYear..MaxYear that ends in those digits.
			CtrlCCExpire.MinYear = 2030;
			CtrlCCExpire.MaxYear = 2129;
			try {
				// "27" becomes 2027, which is below 2030, so 100 is added: 2127, within 2129.
				expire.Text = "3/27";
				Assert.Equal(new DateTime(2127, 3, 1), expire.Value);
				}
			finally {
				CtrlCCExpire.MinYear = 2000;
				CtrlCCExpire.MaxYear = 2049;
				}
			}

		[Fact]
		public void TextRejectsWhatIsNoExpiry()
			{
			// "12/99" gives 2099 and "12/2050" exceeds 2049; the others fail on month range, a
			// lone part not four digits long, a three-digit year or month, a non-digit, or three
			// parts.
			string[] texts = { "12/99", "12/2050", "13/27", "0/27", "3/", "03270", "3/027", "123/27", "ab/27", "3/2x", "3/27/1" };
			expire.Value = new DateTime(2040, 1, 1);
			changed = 0;
			foreach(string text in texts) {
				expire.Text = text;
				Assert.Equal("01/40", box.Text);
				}
			Assert.Equal(0, changed);
			}
		}
	}
