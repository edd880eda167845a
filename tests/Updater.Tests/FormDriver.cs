using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Pellano.Pic.DeviceStandIn;

namespace Pellano.Pic.Firmware.Updater.Tests
{
	/// <summary>
	/// The device stand-in on 127.0.0.1, shared by the tests, with a folder of its own.
	/// </summary>
	public sealed class DeviceFixture : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private readonly Device _device;

		public DeviceFixture()
		{
			Directory.CreateDirectory(Folder);
			_device = new Device(Folder, "admin", "admin");
			_device.Start();
		}

		public void Dispose()
		{
			_device.Stop();
		}
	}

	/// <summary>
	/// Shows a real Form1 on a thread of its own and drives it through its buttons. A timer answers
	/// the message boxes and the file dialog from inside their modal loops.
	/// </summary>
	public sealed class FormDriver
	{
		public readonly Form1 Form;
		public readonly List<string> Messages = new List<string>();
		public DialogResult Reply = DialogResult.Cancel;
		private string _fileToChoose;
		private readonly HashSet<Form> _answered = new HashSet<Form>();

		private FormDriver(Form1 form)
		{
			Form = form;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (sender, e) => AnswerDialogs();
			timer.Start();
		}

		public static void Run(Action<FormDriver> test)
		{
			Exception failure = null;
			Thread thread = new Thread(() =>
			{
				try
				{
					using (Form1 form = new Form1())
					{
						form.Show();
						FormDriver driver = new FormDriver(form);
						driver.Get<TextBox>("edtDeviceIp").Text = "127.0.0.1";
						test(driver);
					}
				}
				catch (Exception ex)
				{
					failure = ex;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (failure != null)
			{
				ExceptionDispatchInfo.Capture(failure).Throw();
			}
		}

		public T Get<T>(string name)
		{
			return (T)Field(Form, typeof(Form1), name);
		}

		/// <summary>Clicks a button, on its tab as a user would.</summary>
		public void Click(string button)
		{
			Button control = Get<Button>(button);
			if (control.Parent is TabPage tab)
			{
				Get<TabControl>("tabControl1").SelectedTab = tab;
			}
			control.PerformClick();
		}

		/// <summary>Clicks a "..." button and picks the file in its dialog; null cancels it.</summary>
		public void Choose(string button, string path)
		{
			_fileToChoose = path;
			Click(button);
		}

		/// <summary>Pumps the form's messages until the condition holds, for a minute at most.</summary>
		public void WaitFor(Func<bool> condition)
		{
			DateTime until = DateTime.Now.AddMinutes(1);
			while (!condition())
			{
				Xunit.Assert.True(DateTime.Now < until, "timed out; " + string.Join(" | ", Messages));
				Application.DoEvents();
				Thread.Sleep(1);
			}
		}

		private void AnswerDialogs()
		{
			foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
			{
				if (open.GetType().Name == "MessageBoxForm" && _answered.Add(open))
				{
					Messages.Add((string)Field(open, open.GetType(), "msgbox_text"));
					if (Reply == DialogResult.Cancel)
					{
						open.Close();
					}
					else
					{
						open.DialogResult = Reply;
					}
				}
			}
			OpenFileDialog dialog = Get<OpenFileDialog>("openFileDialog");
			if (((Form)Field(dialog, typeof(CommonDialog), "form")).Visible)
			{
				if (_fileToChoose == null)
				{
					((Button)Field(dialog, typeof(FileDialog), "cancelButton")).PerformClick();
					return;
				}
				((ComboBox)Field(dialog, typeof(FileDialog), "fileNameComboBox")).Text = _fileToChoose;
				_fileToChoose = null;
				((Button)Field(dialog, typeof(FileDialog), "openSaveButton")).PerformClick();
			}
		}

		private static object Field(object target, Type type, string name)
		{
			return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		public static string TempFile(string name, byte[] content)
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, content);
			return path;
		}

		/// <summary>A main firmware package: a zip with the .elm extension holding the given images.</summary>
		public static string Package(Dictionary<string, byte[]> images)
		{
			string path = TempFile("firmware.elm", new byte[0]);
			File.Delete(path);
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				foreach (KeyValuePair<string, byte[]> image in images)
				{
					using (Stream entry = zip.CreateEntry(image.Key).Open())
					{
						entry.Write(image.Value, 0, image.Value.Length);
					}
				}
			}
			return path;
		}
	}
}
