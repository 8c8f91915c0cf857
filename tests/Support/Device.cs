using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Linq;
using System.Windows.Forms;

namespace CallSMSBlocker.Tests
{
	/// <summary>
	/// A fresh stand-in device and registry for each test, and the program's window built from
	/// behind the beta check.
	/// </summary>
	public static class Device
	{
		/// <summary>
		/// The program's folder, with the device's commands beside it.
		/// </summary>
		public static readonly string Program = Path.GetDirectoryName(typeof(Form1).Assembly.Location);

		public static readonly string Root = Path.Combine(Path.GetTempPath(), "csb-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);

		/// <summary>
		/// The window's thread posts to itself, as under Application.Run, while the window runs
		/// (OpenWindow, WaitFor); in between, the test runner keeps its own context.
		/// </summary>
		static SynchronizationContext window;

		static Device()
		{
			WindowsFormsSynchronizationContext.AutoInstall = false;
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
		}

		/// <summary>
		/// Empties the device's folder, the lists folder and the program's settings.
		/// </summary>
		public static void Reset()
		{
			string folder = Path.Combine(Root, "device");
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("CSB_DEVICE_DIR", folder);
			string lists = Path.Combine(Program, "lists");
			if (Directory.Exists(lists)) Directory.Delete(lists, true);
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Ralbevan", false);
			Resources.LoadResource.Language = "en";
		}

		public static string File(string relative)
		{
			return Path.Combine(Environment.GetEnvironmentVariable("CSB_DEVICE_DIR"), relative);
		}

		public static string Lists
		{
			get { return Path.Combine(Program, "lists"); }
		}

		/// <summary>
		/// A Form1 made without its constructor: the fields get their declared initial values
		/// (bBeta false), then Form1's own InitializeComponent and SetUpComponent run, and the
		/// window is shown as Application.Run shows it.
		/// </summary>
		public static Form1 OpenWindow()
		{
			window = new WindowsFormsSynchronizationContext();
			Form1 form = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
			typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
			Set(form, "m_ExitToApp", false);
			Set(form, "cCallMgr", new Filter.CallFilter());
			Set(form, "cSMSMgr", new Filter.SMSFilter());
			Set(form, "notifyicon", new NotifyIconClient.NotifyIcon());
			Set(form, "oStartup", new Utility.clsAutoStart());
			Set(form, "bBeta", false);
			Set(form, "tmpTxtBox", null);
			Set(form, "storepath", "");
			Set(form, "b_startintray", false);
			InWindow(delegate
			{
				Invoke(form, "InitializeComponent");
				Invoke(form, "SetUpComponent");
				form.Show();
				Application.DoEvents();
			});
			return form;
		}

		/// <summary>
		/// Ends the window as Exit does.
		/// </summary>
		public static void Exit(Form1 form)
		{
			Invoke(form, "mnuFileExit_Click", null, EventArgs.Empty);
			form.Dispose();
		}

		public static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
		}

		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		public static object Invoke(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
		}

		/// <summary>
		/// Runs the window's messages until the condition holds or the time is up.
		/// </summary>
		public static bool WaitFor(Func<bool> condition, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.Now > end) return false;
				InWindow(Application.DoEvents);
				Thread.Sleep(50);
			}
			return true;
		}

		static void InWindow(Action action)
		{
			SynchronizationContext previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(window);
			try { action(); }
			finally { SynchronizationContext.SetSynchronizationContext(previous); }
		}

		/// <summary>
		/// Runs open, which shows modal windows: each window that opens from then on is handed to the next
		/// answer, from its own message loop, and each message box is closed. Returns the
		/// message boxes' texts.
		/// </summary>
		public static List<string> Modal(Action open, params Action<Form>[] answers)
		{
			List<string> messages = new List<string>();
			HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			int next = 0;
			var timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>()))
				{
					if (f is Form1 || !f.Visible || !seen.Add(f)) continue;
					if (f.GetType().Name == "MessageBoxForm")
					{
						messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
						f.Close();
					}
					else if (next < answers.Length)
					{
						Action<Form> answer = answers[next++];
						Form window = f;
						f.BeginInvoke((MethodInvoker)delegate { answer(window); });
					}
				}
			};
			timer.Start();
			try { open(); }
			finally { timer.Stop(); timer.Dispose(); }
			return messages;
		}

		/// <summary>
		/// Runs one of the device's commands (ring, deliver-sms).
		/// </summary>
		public static void Command(string name, params string[] args)
		{
			var start = new System.Diagnostics.ProcessStartInfo(Path.Combine(Program, name));
			start.UseShellExecute = false;
			start.Arguments = string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\""));
			start.EnvironmentVariables["CSB_DEVICE_DIR"] = Environment.GetEnvironmentVariable("CSB_DEVICE_DIR");
			using (var p = System.Diagnostics.Process.Start(start)) p.WaitForExit();
		}
	}
}
