using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace Pellano.Pic.Firmware.Updater.Tests
{
	public class UpdaterTests : IClassFixture<DeviceFixture>
	{
		private readonly DeviceFixture _device;
		private static readonly Random Random = new Random();

		public UpdaterTests(DeviceFixture device)
		{
			_device = device;
		}

		/// <summary>
		/// Random bytes with the prefix's characters, each cast to one byte, written over the
		/// start: Image(3000, "MPFS") gives 'M','P','F','S' followed by 2996 random bytes.
		/// </summary>
		private static byte[] Image(int length, string prefix = "")
		{
			byte[] image = new byte[length];
			Random.NextBytes(image);
			prefix.Select(c => (byte)c).ToArray().CopyTo(image, 0);
			return image;
		}

		private byte[] Stored(string name)
		{
			return File.ReadAllBytes(Path.Combine(_device.Folder, name));
		}

		[Fact]
		public void WindowOpensWithTextsAndIconFromResources()
		{
			FormDriver.Run(d =>
			{
				Assert.Contains("*.uet", d.Get<Label>("label6").Text);
				Assert.Contains("*.elm", d.Get<Label>("label9").Text);
				Assert.Equal(16, d.Form.Icon.Width);
			});
		}

		[Fact]
		public void PingAnswersForTheDeviceAndRefusesAnEmptyAddress()
		{
			FormDriver.Run(d =>
			{
				d.Click("btnPing");
				d.Get<TextBox>("edtDeviceIp").Text = "";
				d.Click("btnPing");
				Assert.Equal(new[] { "Устройство доступно", "Задан некорректный ip-адрес устройства" }, d.Messages);
			});
		}

		[Fact]
		public void ChoosingABootloaderImageEnablesItsButton()
		{
			FormDriver.Run(d =>
			{
				string image = FormDriver.TempFile("boot.uet", Image(10));
				d.Choose("btnSelectBootupImage", image);
				Assert.Equal(image, d.Get<TextBox>("edtBootupFileName").Text);
				Assert.True(d.Get<Button>("btnFlashBootup").Enabled);

				d.Choose("btnSelectBootupImage", null);
				Assert.False(d.Get<Button>("btnFlashBootup").Enabled);
			});
		}

		[Fact]
		public void ChoosingAPackageEnablesTheStagesOfTheImagesItHolds()
		{
			FormDriver.Run(d =>
			{
				d.Choose("btnSelectMainImage", FormDriver.Package(new Dictionary<string, byte[]> { { "main1.uet", Image(10) }, { "mpfs1.bin", Image(10) }, { "stm1.uet", Image(10) } }));
				Assert.True(d.Get<Button>("btnFlashMain").Enabled && d.Get<Button>("btnFlashMpfs").Enabled && d.Get<Button>("btnFlashStm").Enabled);

				d.Choose("btnSelectMainImage", FormDriver.Package(new Dictionary<string, byte[]> { { "main1.uet", Image(10) }, { "mpfs1.bin", Image(10) } }));
				Assert.True(d.Get<Button>("btnFlashMain").Enabled && d.Get<Button>("btnFlashMpfs").Enabled);
				Assert.False(d.Get<Button>("btnFlashStm").Enabled);

				// An .elm file that is not a zip is expected to disable every stage and show
				// exactly one message starting with "Ошибка:"; Assert.Single fails on zero
				// messages as well as on several.
				d.Choose("btnSelectMainImage", FormDriver.TempFile("broken.elm", Image(10)));
				Assert.False(d.Get<Button>("btnFlashMain").Enabled || d.Get<Button>("btnFlashMpfs").Enabled || d.Get<Button>("btnFlashStm").Enabled);
				Assert.StartsWith("Ошибка:", Assert.Single(d.Messages));
			});
		}

		/// <summary>Flashes over TFTP, twice: a press after an upload has ended starts a new one.</summary>
		[Fact]
		public void BootloaderIsFlashedOverTftp()
		{
			FormDriver.Run(d =>
			{
				byte[] image = Image(512 * 20);
				d.Choose("btnSelectBootupImage", FormDriver.TempFile("boot1.uet", image));
				Label label = d.Get<Label>("lblFlashBootupStatus");
				Button button = d.Get<Button>("btnFlashBootup");
				for (int i = 0; i < 2; i++)
				{
					File.Delete(Path.Combine(_device.Folder, "boot1.uet"));
					d.Click("btnFlashBootup");
					d.WaitFor(() => File.Exists(Path.Combine(_device.Folder, "boot1.uet")) && label.Text.EndsWith(" OK") && button.Text == "Обновить");
					Assert.Matches(@"^\d\d:\d\d OK$", label.Text);
					Assert.Equal(image.Length, d.Get<ProgressBar>("barFlashBootupStatus").Value);
					Assert.Equal(image, Stored("boot1.uet"));
				}
				Assert.Empty(d.Messages);
			});
		}

		[Fact]
		public void SecondPressCancelsARunningUpload()
		{
			FormDriver.Run(d =>
			{
				// 8 << 20 is 8,388,608 bytes, or 16384 blocks, so the upload is still running at
				// the second press.
				d.Choose("btnSelectBootupImage", FormDriver.TempFile("large.uet", Image(8 << 20)));
				Button button = d.Get<Button>("btnFlashBootup");
				d.Click("btnFlashBootup");
				d.WaitFor(() => button.Text == "Отменить");

				d.Reply = DialogResult.Yes;
				d.Click("btnFlashBootup");
				// Checked right after the click, so the confirmation and the cancellation are
				// expected to complete within it.
				Assert.Equal(new[] { "Процесс прошивки не завершен! Прервать?" }, d.Messages);
				Assert.Equal("CANCELED", d.Get<Label>("lblFlashBootupStatus").Text);
				Assert.Equal("Обновить", button.Text);
				Assert.False(File.Exists(Path.Combine(_device.Folder, "large.uet")));
			});
		}

		/// <summary>
		/// A device at 127.0.0.2 that takes the HTTP upload and never answers, so that the second
		/// press comes while the first one waits.
		/// </summary>
		[Fact]
		public void SecondPressCancelsARunningHttpUpload()
		{
			// The listener accepts connections into its backlog but never reads or answers them.
			TcpListener silentDevice = new TcpListener(IPAddress.Parse("127.0.0.2"), 80);
			silentDevice.Start();
			try
			{
				FormDriver.Run(d =>
				{
					d.Get<TextBox>("edtDeviceIp").Text = "127.0.0.2";
					d.Choose("btnSelectMainImage", FormDriver.Package(new Dictionary<string, byte[]> { { "mpfs4.bin", Image(10, "MPFS") }, { "stm4.uet", Image(10) } }));
					d.Reply = DialogResult.Yes;
					foreach (string stage in new[] { "Mpfs", "Stm" })
					{
						// The timer stops itself at its first tick, giving exactly one second
						// press after 1.5 s; because the assertion follows the first Click, that
						// click is expected to keep pumping messages until the cancellation ends
						// it.
						System.Windows.Forms.Timer secondPress = new System.Windows.Forms.Timer { Interval = 1500 };
						secondPress.Tick += (sender, e) =>
						{
							secondPress.Stop();
							d.Click("btnFlash" + stage);
						};
						secondPress.Start();
						d.Click("btnFlash" + stage);
						Assert.StartsWith("Обновить. Этап", d.Get<Button>("btnFlash" + stage).Text);
					}
					Assert.Equal("Отмена CANCELED", d.Get<Label>("lblFlashMpfsStatus").Text);
					Assert.Equal("CANCEL", d.Get<Label>("lblFlashStmStatus").Text);
					Assert.Equal(2, d.Messages.Count);
					Assert.All(d.Messages, message => Assert.EndsWith("Отменить?", message));
				});
			}
			finally
			{
				silentDevice.Stop();
			}
		}

		[Fact]
		public void Stage1FlashesTheMainImageOverTftp()
		{
			FormDriver.Run(d =>
			{
				byte[] image = Image(1000);
				d.Choose("btnSelectMainImage", FormDriver.Package(new Dictionary<string, byte[]> { { "main2.uet", image } }));
				Label label = d.Get<Label>("lblFlashMainStatus");
				d.Click("btnFlashMain");
				d.WaitFor(() => label.Text.EndsWith(" OK") && d.Get<Button>("btnFlashMain").Text == "Обновить. Этап 1");
				Assert.Matches(@"^\d\d:\d\d OK$", label.Text);
				Assert.Equal(image, Stored("main2.uet"));
			});
		}

		[Fact]
		public void Stage2FlashesTheMpfsImageOverHttp()
		{
			FormDriver.Run(d =>
			{
				byte[] image = Image(3000, "MPFS");
				d.Choose("btnSelectMainImage", FormDriver.Package(new Dictionary<string, byte[]> { { "mpfs2.bin", image } }));
				Label label = d.Get<Label>("lblFlashMpfsStatus");
				d.Click("btnFlashMpfs");
				d.WaitFor(() => label.Text.EndsWith(" OK"));
				Assert.Matches(@"^\d\d:\d\d OK$", label.Text);
				Assert.Equal("Обновить. Этап 2", d.Get<Button>("btnFlashMpfs").Text);
				Assert.Equal(image, Stored("mpfs2.bin"));
			});
		}

		[Fact]
		public void Stage3FlashesTheStmImageOverHttp()
		{
			FormDriver.Run(d =>
			{
				byte[] image = Image(3000);
				d.Choose("btnSelectMainImage", FormDriver.Package(new Dictionary<string, byte[]> { { "stm2.uet", image } }));
				Label label = d.Get<Label>("lblFlashStmStatus");
				d.Click("btnFlashStm");
				// Stage 3 is expected to show a bare "OK", without the time prefix of stages 1 and
				// 2.
				d.WaitFor(() => label.Text == "OK");
				// Integer division: 3000 / 1024 is 2, and times 7 gives an expected maximum of 14.
				Assert.Equal(3000 / 1024 * 7, d.Get<ProgressBar>("barFlashStmStatus").Maximum);
				Assert.Equal("Обновить. Этап 3", d.Get<Button>("btnFlashStm").Text);
				Assert.Equal(image, Stored("stm2.uet"));
			});
		}

		[Fact]
		public void RejectedHttpImagesAreReportedAsErrors()
		{
			FormDriver.Run(d =>
			{
				d.Choose("btnSelectMainImage", FormDriver.Package(new Dictionary<string, byte[]> { { "mpfs3.bin", Image(3000, "NOPE") }, { "stm3.uet", new byte[0] } }));
				Label mpfs = d.Get<Label>("lblFlashMpfsStatus");
				d.Click("btnFlashMpfs");
				d.WaitFor(() => mpfs.Text.EndsWith(" ERROR"));
				Label stm = d.Get<Label>("lblFlashStmStatus");
				d.Click("btnFlashStm");
				d.WaitFor(() => stm.Text == "ERROR");

				d.Get<TextBox>("edtWebAdminPasswd").Text = "wrong";
				d.Click("btnFlashMpfs");
				d.WaitFor(() => d.Messages.Count == 3);
				Assert.Matches(@"^\d\d:\d\d ERROR$", mpfs.Text);
				Assert.Equal(new[] { "Прошивка не удалась", "Прошивка не удалась. Ошибка (17): IMAGE_INVALID_DATA_LEN.", "Прошивка не удалась:\r\n401 Unauthorized" }, d.Messages);
			});
		}
	}
}
