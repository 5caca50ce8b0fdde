/*
 * Shows the application's about box. The constructor fills the version text from the running
 * assembly's version and the acknowledgement text from the embedded license resource. Once the
 * native window exists, the minimize and maximize buttons are removed from its style, so the close
 * button is the only way out.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Runtime;
using System.Runtime.InteropServices;
using System.Reflection;

namespace PDCViewer
{
	/// <summary>
	/// AboutWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class AboutWindow : Window
	{
		// Win32
		private const int GWL_STYLE = -16;			// ウィンドウスタイル
		private const int WS_MINIMIZEBOX = 0x20000;	// ウィンドウスタイルに設定する最小ボタン
		private const int WS_MAXIMIZEBOX = 0x10000;	// ウィンドウスタイルに設定する最大化ボタン

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		static extern int GetWindowLong(IntPtr hWnd, int nIndex);	// ウィンドウ情報取得

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// Runs after the Win32 handle exists, so GetWindowLong and SetWindowLong act on a real
		/// window. Clearing both box bits from GWL_STYLE stops the title bar from offering minimize
		/// or maximize.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			//ウィンドウハンドルを取得する。
			IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			int style = GetWindowLong(hwnd, GWL_STYLE);
	
			// 最小、最大化ボタンを除外
			style = style & ~WS_MINIMIZEBOX;
			style = style & ~WS_MAXIMIZEBOX;
			SetWindowLong(hwnd, GWL_STYLE, style);
		}

		public AboutWindow()
		{
			InitializeComponent();

			Assembly asm = Assembly.GetExecutingAssembly();
			txVersion.Text = asm.GetName().Version.ToString();

			string license = Properties.Resources.license;
			txAck.Text = license;
		}

		private void btClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
