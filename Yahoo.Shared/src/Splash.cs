using System.Drawing;
using System.Windows.Forms;

namespace Yahoo.Shared
{
	/// <summary>
	/// A borderless, topmost picture centred on the screen, shown and painted at once (no message
	/// loop runs yet) until Close is called. It is a Windows Forms window so that the first WPF
	/// window of the application stays its MainWindow.
	/// </summary>
	public class Splash : Form
	{
		private const int WS_EX_TOPMOST = 0x8;

		public Splash(Bitmap bitmap)
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			BackgroundImage = bitmap;
			ClientSize = bitmap.Size;
			Show();
			Refresh();
		}

		/// <summary>
		/// Topmost through the window style: the TopMost property would activate the window.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= WS_EX_TOPMOST;
				return cp;
			}
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>
		/// May be called more than once.
		/// </summary>
		public new void Close()
		{
			if (!IsDisposed) {
				base.Close();
			}
		}
	}
}
