using System;                   // EventArgs,STAThread
using System.Windows.Forms;     // Application,Form,Label,Button
using System.Drawing;           // Point,Size
using Library;                  // CtrlCCExpire

namespace Example
	{

	// ************************************************************************
	// <summary>A Form holding one CtrlCCExpire and a Label that shows its value</summary>
	// ************************************************************************

	static class Program
		{
		static CtrlCCExpire Expire;
		static Label LabelValue;

		[STAThread]
		static void Main()
			{
			Form form			= new Form();
			form.Text			= "CtrlCCExpire";
			form.ClientSize		= new Size(240, 110);

			Expire				= new CtrlCCExpire();
			Expire.Location		= new Point(10, 10);
			Expire.Size			= new Size(100, 21);
			Expire.AllowNull	= true;
			Expire.ValueChanged	+= new EventHandler(Expire_ValueChanged);

			LabelValue			= new Label();
			LabelValue.Location	= new Point(10, 45);
			LabelValue.Size		= new Size(220, 20);

			// The box parses its text when the focus leaves it: Tab or a click moves it here.
			Button push			= new Button();
			push.Text			= "OK";
			push.Location		= new Point(10, 75);

			form.Controls.Add(Expire);
			form.Controls.Add(LabelValue);
			form.Controls.Add(push);

			Expire_ValueChanged(Expire, EventArgs.Empty);
			Application.Run(form);
			}

		static void Expire_ValueChanged(object sender, EventArgs e)
			{
			if(Expire.NullValue) LabelValue.Text = "Value: empty";
			else LabelValue.Text = "Value: month " + Expire.Value.Month + ", year " + Expire.Value.Year;
			}
		}
	}
