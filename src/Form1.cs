/*
 * Drives device firmware updates from a WinForms window. The user picks a bootloader image (.uet)
 * or a main package (.elm, opened as a zip and extracted to a temp folder), and each flash button
 * sends one image to the device at the entered IP address. The bootloader and main images go over
 * TFTP after an HTTP reboot request with Basic auth, while the MPFS and STM images go as multipart
 * POSTs to their own HTTP endpoints. Each flash button's Tag holds the running transfer or
 * context, so clicking it again offers to cancel instead of starting a second upload. Progress and
 * elapsed time appear on each stage's bar and label.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Tftp.Net;

namespace Pellano.Pic.Firmware.Updater
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// One dialog serves both pickers; each picker sets its own filter and starting folder
		/// before showing it.
		/// </summary>
		OpenFileDialog openFileDialog;

		/// <summary>
		/// Folder of the running assembly, used as the dialog's fallback starting folder.
		/// </summary>
		private static string APP_DIR = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

		/// <summary>
		/// Paths inside the temp extraction folder, set by btnSelectMainImage_Click and read by the
		/// stage 1–3 click handlers; each is empty when the package lacked that file or no package
		/// was loaded.
		/// </summary>
		string _mainImageFileName ;
		string _mpfsImageFileName ;
		string _stmImageFileName ;

		public Form1()
		{
			InitializeComponent();

			// The designer leaves "ERROR" in all four status labels. Blanking them here lets the
			// later " OK" or " ERROR" suffixes start from an empty label or a timer text.
			lblFlashBootupStatus.Text = string.Empty;
			lblFlashMainStatus.Text = string.Empty;
			lblFlashMpfsStatus.Text = string.Empty;
			lblFlashStmStatus.Text = string.Empty;

			openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = APP_DIR;
			// RestoreDirectory makes the dialog put the process's current directory back after it
			// closes.
			openFileDialog.RestoreDirectory = true;
			openFileDialog.CheckFileExists = true;
		}

		private void btnSelectBootupImage_Click(object sender, EventArgs e)
		{
			openFileDialog.Filter = "boot image files (*.uet)|*.uet";
			openFileDialog.FilterIndex = 0;
			// If the text box holds a path that GetDirectoryName rejects, the catch falls back to
			// APP_DIR.
			try
			{
				openFileDialog.InitialDirectory = Path.GetDirectoryName(edtBootupFileName.Text);
			}
			catch
			{
				openFileDialog.InitialDirectory = APP_DIR;
			}

			// Clears the previous result so it does not appear next to a newly chosen file.
			lblFlashBootupStatus.Text = string.Empty;
			barFlashBootupStatus.Value = 0;

			// Cancelling the dialog disables the flash button even when an earlier path is still
			// in the text box.
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				edtBootupFileName.Text = openFileDialog.FileName.Trim();
				btnFlashBootup.Enabled = true;
			}
			else
			{
				btnFlashBootup.Enabled = false;
			}
		}

		private void btnSelectMainImage_Click(object sender, EventArgs e)
		{
			// All three paths are cleared before the dialog opens, so a cancelled or failed
			// selection leaves every stage disabled by the checks at the end.
			_mainImageFileName = string.Empty;
			_mpfsImageFileName = string.Empty;
			_stmImageFileName = string.Empty;

			openFileDialog.Filter = "main image files (*.elm)|*.elm";
			openFileDialog.FilterIndex = 0;
			try
			{
				openFileDialog.InitialDirectory = Path.GetDirectoryName(edtMainFileName.Text);
			}
			catch
			{
				openFileDialog.InitialDirectory = APP_DIR;
			}

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				edtMainFileName.Text = openFileDialog.FileName.Trim();

				try
				{
					// The .elm file is read as a zip archive, and its whole content goes into a
					// new randomly named folder under the temp path. Because every selection gets
					// a fresh folder, files from an earlier package are never matched.
					using (ZipArchive archive = ZipFile.OpenRead(edtMainFileName.Text))
					{
						string tempWorkPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()); // создаем временную папку для работы с файлом
						archive.ExtractToDirectory(tempWorkPath);

						// Only the top level is searched, and FirstOrDefault returns null when
						// nothing matches. For example, a package holding main_a.uet and
						// mpfs_b.bin but no stm*.uet enables stages 1 and 2 only.
						_mainImageFileName = Directory.GetFiles(tempWorkPath, "main*.uet", SearchOption.TopDirectoryOnly).FirstOrDefault();
						_mpfsImageFileName = Directory.GetFiles(tempWorkPath, "mpfs*.bin", SearchOption.TopDirectoryOnly).FirstOrDefault();
						_stmImageFileName = Directory.GetFiles(tempWorkPath, "stm*.uet", SearchOption.TopDirectoryOnly).FirstOrDefault();
					}
				}
				catch (Exception ex)
				{
					// An open or extract error happens before the searches, so the paths stay
					// empty and the checks below disable every stage.
					MessageBox.Show("Ошибка:\r\n" + ex.Message);
				}
			}
			// These checks run whether or not the dialog was confirmed. All buttons are enabled
			// first, then each stage without a file is disabled and its null path is turned into
			// an empty string.
			btnFlashMain.Enabled = true;
			btnFlashMpfs.Enabled = true;
			btnFlashStm.Enabled = true;
		
			if(String.IsNullOrEmpty(_mainImageFileName))
			{
				_mainImageFileName = string.Empty;
				btnFlashMain.Enabled = false;
			}
			if (String.IsNullOrEmpty(_mpfsImageFileName))
			{
				_mpfsImageFileName = string.Empty;
				btnFlashMpfs.Enabled = false;
			}
			if (String.IsNullOrEmpty(_stmImageFileName))
			{
				_stmImageFileName = string.Empty;
				btnFlashStm.Enabled = false;
			}
		}
		/// <summary>
		/// The bootloader path is read from the text box, so a path typed by hand works as well as
		/// one chosen in the dialog.
		/// </summary>
		private void btnFlashBootup_Click(object sender, EventArgs e)
		{
			IPAddress deviceIP;
			string fileNameToLoad = edtBootupFileName.Text.Trim();

			// Only a literal IP address passes TryParse, so a host name is rejected before any
			// network call is made.
			if (!IPAddress.TryParse(edtDeviceIp.Text, out deviceIP))
			{
				MessageBox.Show("Задан некорректный ip-адрес устройства");
				return;
			}
			FlashImageOverTftp(deviceIP, edtWebAdminLogin.Text.Trim(), edtWebAdminPasswd.Text.Trim(), fileNameToLoad, btnFlashBootup, lblFlashBootupStatus, barFlashBootupStatus);
		}

		/// <summary>
		/// Stage 1 sends the main image from the package through the same reboot-then-TFTP path as
		/// the bootloader.
		/// </summary>
		private void btnFlashMain_Click(object sender, EventArgs e)
		{
			IPAddress deviceIP;

			if (!IPAddress.TryParse(edtDeviceIp.Text, out deviceIP))
			{
				MessageBox.Show("Задан некорректный ip-адрес устройства");
				return;
			}
			FlashImageOverTftp(deviceIP, edtWebAdminLogin.Text.Trim(), edtWebAdminPasswd.Text.Trim(), _mainImageFileName, btnFlashMain, lblFlashMainStatus, barFlashMainStatus);
		}

		/// <summary>
		/// Stage 2 sends the MPFS binary from the package as an HTTP multipart upload.
		/// </summary>
		private void btnFlashMpfs_Click(object sender, EventArgs e)
		{
			IPAddress deviceIP;

			if (!IPAddress.TryParse(edtDeviceIp.Text, out deviceIP))
			{
				MessageBox.Show("Задан некорректный ip-адрес устройства");
				return;
			}
			FlashMpfsOverHttp(deviceIP, edtWebAdminLogin.Text.Trim(), edtWebAdminPasswd.Text.Trim(), _mpfsImageFileName, btnFlashMpfs, lblFlashMpfsStatus, barFlashMpfsStatus);
		}

		/// <summary>
		/// Stage 3 sends the STM image from the package and reads a JSON result code back.
		/// </summary>
		private void btnFlashStm_Click(object sender, EventArgs e)
		{
			IPAddress deviceIP;

			if (!IPAddress.TryParse(edtDeviceIp.Text, out deviceIP))
			{
				MessageBox.Show("Задан некорректный ip-адрес устройства");
				return;
			}
			FlashStmOverHttp(deviceIP, edtWebAdminLogin.Text.Trim(), edtWebAdminPasswd.Text.Trim(), _stmImageFileName, btnFlashStm, lblFlashStmStatus, barFlashStmStatus);
		}

		/// <summary>
		/// TFTP events and timer callbacks run off the UI thread. Invoke runs the action on the UI
		/// thread and blocks the caller until it finishes. On the UI thread itself, the action runs
		/// directly.
		/// </summary>
		private void AutoInvoke(Action action)
		{
			if (InvokeRequired)
			{
				Invoke(action);
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// Either cancels the transfer stored in btn.Tag or starts a new one: it sends a reboot
		/// request, then begins a TFTP upload. It returns as soon as Start is called, and the event
		/// handlers below do everything after that.
		/// </summary>
		private void FlashImageOverTftp(IPAddress ip, string webLogin, string webPassword, string imageFileName, Button btn, Label lbl, ProgressBar bar)
		{
			ITftpTransfer transfer = null;
			FlashContext context = null;

			if (btn != null)
			{
				transfer = btn.Tag as ITftpTransfer;

				if (transfer != null)
				{
					context = transfer.UserContext as FlashContext;

					// Only a transfer that reports it has started leads to the cancel prompt. Any
					// other transfer falls through, and a new upload begins below.
					if (transfer.WasStarted)
					{
						if (MessageBox.Show("Процесс прошивки не завершен! Прервать?", "Отмена прошивки", MessageBoxButtons.YesNo) == DialogResult.Yes)
						{
							try
							{
								// Errors from Cancel are swallowed so that the button, bar and
								// label are reset in any case.
								transfer.Cancel(new TftpErrorPacket(1, "Отменено пользователем"));
							}
							catch
							{
							}

							// The same reset also happens in OnDisposing, which transfer.Dispose
							// below may raise.
							btn.Tag = null;
							btn.Text = context.BtnDefaultText;

							if (context.Bar != null)
							{
								context.Bar.Value = 0;
							}

							if (context.Lbl != null)
							{
								context.Lbl.Text = "CANCELED";
							}

							transfer.Dispose();
						}
						// The method returns whether or not the user confirms, so a click during a
						// running transfer never starts a second upload.
						return;
					}
				}
			}

			try
			{
				context = new FlashContext();
				context.Btn = btn;
				context.BtnDefaultText = btn.Text;
				context.Lbl = lbl;
				context.Bar = bar;

				// выполняем команду на перезагрузку чипа (чтобы tftp-загрузчик был запущен)
				using (HttpClient httpClient = new HttpClient())
				{
					httpClient.Timeout = TimeSpan.FromMinutes(20);

					// GET to /api/sys/reboot.bin, with credentials sent as ASCII "login:password"
					// in base64. For example, login "a" and password "b" give "a:b", which becomes
					// "YTpi".
					HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), string.Format("http://{0}/api/sys/reboot.bin", ip));
					request.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
					request.Headers.TryAddWithoutValidation("Pragma", "no-cache");
					string authorization = Convert.ToBase64String(Encoding.ASCII.GetBytes(webLogin + ":" + webPassword));
					request.Headers.TryAddWithoutValidation("Authorization", "Basic " + authorization);

					// The token ends the wait after 3000 ms, well before the 20-minute client
					// timeout. Any failure or timeout is caught and ignored, and the upload goes
					// ahead.
					var token = new CancellationTokenSource(3000);
					try
					{
						httpClient.SendAsync(request, token.Token).Wait();
					}
					catch
					{
						// ошибка - нормально от того что не получен ответ
					}

				}

				// The stream opened here is passed to Start, and its Length becomes ExpectedSize,
				// which later sets the progress bar maximum.
				FileStream image = File.Open(imageFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				TftpClient client = new TftpClient(ip);

				// прошивка
				transfer = client.Upload(Path.GetFileName(imageFileName));
				// Each packet is retried up to 10 times with a 2-second timeout. The transfer uses
				// octet (binary) mode and 512-byte blocks.
				transfer.RetryCount = 10;
				transfer.RetryTimeout = new TimeSpan(0, 0, 2);
				transfer.TransferMode = TftpTransferMode.octet;
				transfer.BlockSize = 512;
				transfer.ExpectedSize = image.Length;
				transfer.UserContext = context;
				// Storing the transfer in btn.Tag here is what turns the next click into a cancel.
				// The bar is measured in bytes to match TransferredBytes in OnProgress, and a
				// one-second timer rewrites the label with the elapsed time.
				transfer.OnStart += (forTransfer) =>
				{
					AutoInvoke(() =>
					{
						if (btn != null)
						{
							btn.Tag = transfer;
							btn.Text = "Отменить";
						}
						if (lbl != null)
						{
							lbl.Text = "00:00";
						}
						if (bar != null)
						{
							bar.Value = 0;
							bar.Maximum = (int)transfer.ExpectedSize;
						}
						context.StartTime = DateTime.Now;
						context.Timer = new System.Threading.Timer((arg) =>
						{
							AutoInvoke(() =>
							{
								FlashContext ctx = arg as FlashContext;

								TimeSpan dt = DateTime.Now.Subtract(ctx.StartTime);
								// Only the Minutes and Seconds parts are shown, so 1 h 2 min 5 s
								// displays as 02:05.
								string time = string.Format("{0:d2}:{1:d2}", dt.Minutes, dt.Seconds);

								if (lbl != null)
								{
									lbl.Text = time;
								}
							});
						}, context, 1000, 1000);
					});
				};
				transfer.OnProgress += (forTransfer, progress) =>
				{
					AutoInvoke(() =>
					{
						if (bar != null)
						{
							bar.Value = (int)progress.TransferredBytes;
						}
					});
				};
				// Stops the timer and appends to the elapsed time, so the label reads, for
				// example, "01:23 ERROR".
				transfer.OnError += (forTransfer, error) =>
				{
					AutoInvoke(() =>
					{
						context.Timer?.Dispose();
						context.Timer = null;
						if (lbl != null)
						{
							lbl.Text += " ERROR";
						}
						MessageBox.Show("Прошивка не удалась:\r\n" + error.ToString());
					});
				};
				// Appends " OK" to the elapsed time. The button text and Tag are restored only in
				// OnDisposing.
				transfer.OnFinished += (forTransfer) =>
				{
					AutoInvoke(() =>
					{
						context.Timer?.Dispose();
						context.Timer = null;
						if (lbl != null)
						{
							lbl.Text += " OK";
						}
					});
				};
				// Clears the Tag and restores the button caption, so the next click starts a new
				// upload.
				transfer.OnDisposing += (forTransfer) =>
				{
					AutoInvoke(() =>
					{
						context.Timer?.Dispose();
						context.Timer = null;
						if (btn != null)
						{
							btn.Tag = null;
							btn.Text = context.BtnDefaultText;
						}
					});
				};
				// Start returns at once; progress and completion arrive through the events above.
				transfer.Start(image);
			}
			catch (Exception ex)
			{
				// Reached when the reboot setup, the file open (for example, a missing file) or
				// the transfer setup throws. It resets the bar, restores the button and disposes
				// any transfer already created.
				if (bar != null)
				{
					bar.Value = 0;
				}
				if (lbl != null)
				{
					lbl.Text += " ERROR";
				}
				if (btn != null)
				{
					btn.Text = context?.BtnDefaultText;
				}
				if (transfer != null)
				{
					transfer.Dispose();
				}
				MessageBox.Show("Прошивка не удалась:\r\n" + ex.Message);
			}
		}

        /// <summary>
        /// Works on the UI thread. It first checks for a running upload to cancel. Otherwise it
        /// POSTs the file to /mpfsupload and loops once per second until the request task
        /// completes. Success is judged from the response body. The outer catch reports exceptions,
        /// including the one for a missing file name.
        /// </summary>
        private async void FlashMpfsOverHttp(IPAddress ip, string webLogin, string webPassword, string fileName, Button btn, Label lbl, ProgressBar bar)
        {
            try
            {
                var context = btn.Tag as FlashMpfsContext;
                // A context in the Tag whose task is not complete means an upload is in progress.
                // That click arrives while the first call is still looping inside DoEvents; the
                // first call keeps its own context and ends through its own finally.
                if (context != null && !context.Task.IsCompleted)
                {
                    if (MessageBox.Show("Процесс прошивки образа mpfs еще не завершен, в случае его отмены часть функционала устройства будет недоступна! Отменить?", "Отмена прошивки mpfs", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        try
                        {
                            context.Token.Cancel();
                        }
                        catch
                        {
                            // ошибка при отмене 
                        }

                        try
                        {
                            context.HttpClient.Dispose();
                        }
                        catch
                        {

                        }
                            

                        btn.Tag = null;
                        btn.Text = context.BtnDefaultText;

                        if (bar != null)
                        {
                            bar.Value = 0;
                        }

                        if (lbl != null)
                        {
                            lbl.Text = "Отмена";
                        }
                    }
                    return;
                }

                
                // An empty path is thrown to the outer catch, which appends " ERROR" and shows the
                // message.
                if (String.IsNullOrEmpty(fileName))
                {
                    throw new Exception("Не выбран файл образа MPFS");
                }
                try
                {
                    context = new FlashMpfsContext();
                    context.BtnDefaultText = btn.Text;
                    btn.Text = "Отмена";
                    btn.Tag = context;

                    // The bar counts seconds from an initial maximum of 60. The loop raises the
                    // maximum whenever the value reaches it, so a 75-pass upload ends with value
                    // and maximum both at 75, and the label shows 01:15.
                    bar.Maximum = 60;
                    bar.Value = 0;
                    lbl.Text = "00:00";

                    context.HttpClient = new System.Net.Http.HttpClient();
                    context.HttpClient.Timeout = TimeSpan.FromMinutes(20);

                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), string.Format("http://{0}/mpfsupload", ip));
                    request.Headers.TryAddWithoutValidation("Connection", "keep-alive");
                    request.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
                    request.Headers.TryAddWithoutValidation("Pragma", "no-cache");
                    string authorization = Convert.ToBase64String(Encoding.ASCII.GetBytes(webLogin + ":" + webPassword));
                    request.Headers.TryAddWithoutValidation("Authorization", "Basic " + authorization);

                    MultipartFormDataContent multiform = new MultipartFormDataContent();
                    // The whole file is loaded into memory and sent as the form part "data" under
                    // its bare file name.
                    multiform.Add(new ByteArrayContent(File.ReadAllBytes(fileName)), "data", Path.GetFileName(fileName));
                    request.Content = multiform;

                    context.Token = new CancellationTokenSource();
                    // The request is started but not awaited; the loop below polls it.
                    context.Task = context.HttpClient.SendAsync(request, context.Token.Token);
                    // Each pass advances the bar, shows mm:ss, and pumps messages so clicks
                    // (including cancel) are handled. It then waits up to 1000 ms. WhenAny over a
                    // single task completes once that task ends in any state, so Wait returns true
                    // without throwing even on fault or cancel.
                    do
                    {
                        if (bar.Maximum == bar.Value)
                        {
                            bar.Maximum++;
                        }
                        bar.Value++;
                        int minutes = bar.Value / 60;
                        int seconds = bar.Value % 60;
                        lbl.Text = string.Format("{0:d2}:{1:d2}", minutes, seconds);
                        Application.DoEvents();
                    } while (!Task.WhenAny(context.Task).Wait(1000));

                    // The bar is filled on completion whatever the outcome.
                    bar.Value = bar.Maximum;
                    Application.DoEvents();

                    // Faulted and Canceled are checked before Result is read, so Result is read
                    // only when the send produced a response.
                    if (context.Task.IsFaulted)
                    {
                        lbl.Text += " FAULT";
                        MessageBox.Show("Прошивка не удалась:\r\n" + context.Task.Exception.Message);
                        return;
                    }
                    if (context.Task.IsCanceled)
                    {
                        lbl.Text += " CANCELED";
                        return;
                    }

                    HttpResponseMessage response = context.Task.Result;
                    // For a 2xx status the body is checked for the phrase. Any other status shows
                    // its number and reason, for example "401 Unauthorized".
                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();
                        // Success is judged by this phrase in the body.
                        if (content.Contains("MPFS Update Successful"))
                        {
                            lbl.Text += " OK";
                        }
                        else
                        {
                            lbl.Text += " ERROR";
                            MessageBox.Show("Прошивка не удалась");
                        }
                    }
                    else
                    {
                        lbl.Text += " ERROR";
                        MessageBox.Show("Прошивка не удалась:\r\n" + (int)response.StatusCode + " " + response.ReasonPhrase);
                    }
                }
                finally
                {
                    // Runs on every exit from the inner try, including the early returns,
                    // restoring the button and disposing the client.
                    btn.Text = context.BtnDefaultText;
                    btn.Tag = null;
                    context.HttpClient?.Dispose();
                }
            }
            catch (Exception ex)
            {
                lbl.Text += " ERROR";
                MessageBox.Show("Ошибка:\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as FlashMpfsOverHttp but posts to /fwupload, sizes the bar from
        /// the image length, and reads a JSON result code. Unlike the MPFS path, it replaces label
        /// text instead of appending to it.
        /// </summary>
        private async void FlashStmOverHttp(IPAddress ip, string webLogin, string webPassword, string fileName, Button btn, Label lbl, ProgressBar bar)
        {
            try
            {
                var context = btn.Tag as FlashStmContext;
                if (context != null && !context.Task.IsCompleted)
                {
                    if (MessageBox.Show("Процесс прошивки STM еще не завершен, в случае его отмены часть функционала устройства будет недоступна! Отменить?", "Отмена прошивки mpfs", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        try
                        {
                            context.Token.Cancel();
                        }
                        catch
                        {
                            // ошибка при отмене 
                        }

                        try
                        {
                            context.HttpClient.Dispose();
                        }
                        catch
                        {

                        }

                        btn.Tag = null;
                        btn.Text = context.BtnDefaultText;

                        if (bar != null)
                        {
                            bar.Value = 0;
                        }

                        if (lbl != null)
                        {
                            lbl.Text = "Отмена";
                        }
                    }
                    return;
                }


                if (String.IsNullOrEmpty(fileName))
                {
                    throw new Exception("Не выбран файл прошивки STM");
                }
                try
                {
                    // The file is read before the button changes, so a read error reaches the
                    // outer catch with the button untouched.
                    byte[] stmImage = System.IO.File.ReadAllBytes(fileName);

                    context = new FlashStmContext();
                    context.BtnDefaultText = btn.Text;
                    btn.Text = "Отмена";
                    btn.Tag = context;

                    // For example, a 71,680-byte image gives 71680 / 1024 = 70, then 70 * 7 = 490.
                    // An image under 1024 bytes gives 0, so the first tick raises the maximum to
                    // 1.
                    bar.Maximum = stmImage.Length / 1024 * 7; // грубо - 1024 байт редактировки за семь секунд
                    // The per-second loop below extends the maximum whenever the estimate runs
                    // out, just as in the MPFS path.
                    bar.Value = 0;
                    lbl.Text = "00:00";

                    context.HttpClient = new System.Net.Http.HttpClient();
                    context.HttpClient.Timeout = TimeSpan.FromMinutes(20);

                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), string.Format("http://{0}/fwupload", ip));
                    request.Headers.TryAddWithoutValidation("Connection", "keep-alive");
                    request.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
                    request.Headers.TryAddWithoutValidation("Pragma", "no-cache");
                    string authorization = Convert.ToBase64String(Encoding.ASCII.GetBytes(webLogin + ":" + webPassword));
                    request.Headers.TryAddWithoutValidation("Authorization", "Basic " + authorization);
                    
                    MultipartFormDataContent multiform = new MultipartFormDataContent();
                    multiform.Add(new ByteArrayContent(stmImage), "data", Path.GetFileName(fileName));
                    request.Content = multiform;

                    context.Token = new CancellationTokenSource();
                    context.Task = context.HttpClient.SendAsync(request, context.Token.Token);
                    do
                    {
                        if (bar.Maximum == bar.Value)
                        {
                            bar.Maximum++;
                        }
                        bar.Value++;
                        int minutes = bar.Value / 60;
                        int seconds = bar.Value % 60;
                        lbl.Text = string.Format("{0:d2}:{1:d2}", minutes, seconds);
                        Application.DoEvents();
                    } while (!Task.WhenAny(context.Task).Wait(1000));

                    bar.Value = bar.Maximum;
                    Application.DoEvents();

                    if (context.Task.IsFaulted)
                    {
                        // Replacing the text here drops the elapsed time from the label.
                        lbl.Text = "FAULT";
                        MessageBox.Show("Прошивка не удалась:\r\n" + context.Task.Exception.Message);
                        return;
                    }
                    if (context.Task.IsCanceled)
                    {
                        lbl.Text = "CANCEL";
                        return;
                    }

                    // The body is parsed as JSON whatever the HTTP status. A missing "error" field
                    // leaves 0 and counts as success. A non-zero value is cast to the enum: 9
                    // shows as STM_BOOTLOADER_NOT_CONNECTED, and an undefined value such as 40
                    // prints as "40".
                    HttpResponseMessage response = context.Task.Result;
                    StmUpdateResultCodes resCode = StmUpdateResultCodes.NONE;
                    try
                    {
                        JsonResult result = JsonConvert.DeserializeObject<JsonResult>(await response.Content.ReadAsStringAsync());
                        if(result.error != 0)
                        {
                            resCode = (StmUpdateResultCodes)result.error;
                        }
                        if (resCode == StmUpdateResultCodes.NONE)
                        {
                            lbl.Text = "OK";
                        }
                        else
                        {
                            lbl.Text = "ERROR";
                            MessageBox.Show(String.Format("Прошивка не удалась. Ошибка ({0}): {1}.", result.error, resCode.ToString()));
                        }
                    }
                    catch (Exception)
                    {
                        // Reached when the body is not valid JSON or parses to null, which makes
                        // result.error throw.
                        lbl.Text = "ERROR";
                        MessageBox.Show("Прошивка возможно не удалась. Получен некорректный ответ от устройства");
                    }

                }
                finally
                {
                    btn.Text = context.BtnDefaultText;
                    btn.Tag = null;
                    context.HttpClient?.Dispose();
                }
            }
            catch (Exception ex)
            {
                lbl.Text = "ERROR";
                MessageBox.Show("Ошибка:\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Shared by the OnStart handler, the timer and the event handlers, both through closures
        /// and through transfer.UserContext. Timer is null whenever no elapsed-time ticks are
        /// running.
        /// </summary>
        private class FlashContext
		{
			public System.Threading.Timer Timer;
			public DateTime StartTime;
			public Button Btn;
			public Label Lbl;
			public ProgressBar Bar;
			public string BtnDefaultText;
		}

        /// <summary>
        /// Lives in the MPFS button's Tag while an upload runs. An incomplete Task marks the upload
        /// as running, and the cancel branch uses Token and HttpClient.
        /// </summary>
        private class FlashMpfsContext
        {
            public Task<HttpResponseMessage> Task;
            public CancellationTokenSource Token;
            public string BtnDefaultText;
            public HttpClient HttpClient;
        }

        /// <summary>
        /// A separate type from FlashMpfsContext, so the "as" cast in FlashStmOverHttp matches only
        /// contexts stored by that method.
        /// </summary>
        private class FlashStmContext
        {
            public Task<HttpResponseMessage> Task;
            public CancellationTokenSource Token;
            public string BtnDefaultText;
            public HttpClient HttpClient;
        }

        /// <summary>
        /// Shape of the device's JSON reply. Only error is read; Required.Default lets field be
        /// absent or null.
        /// </summary>
        public class JsonResult
        {
            [JsonProperty]
            public int error;
            [JsonProperty(Required = Required.Default)]
            public string field;
        }

        /// <summary>
        /// Sends up to 10 echo requests, each with a 120 ms timeout and the don't-fragment flag
        /// set, and stops at the first success. Because Ping.Send is synchronous, the window blocks
        /// for at most about 1.2 s plus send overhead.
        /// </summary>
        private void btnPing_Click(object sender, EventArgs e)
		{
			IPAddress deviceIP;

			if (!IPAddress.TryParse(edtDeviceIp.Text, out deviceIP))
			{
				MessageBox.Show("Задан некорректный ip-адрес устройства");
				return;
			}

			Ping pingSender = new Ping();
			PingOptions options = new PingOptions();
			options.DontFragment = true;
			string data = "1234567890987654321qwertyuiopas";
			byte[] buffer = Encoding.ASCII.GetBytes(data);
			int timeout = 120;
			for (int i = 0; i < 10; i++)
			{
				PingReply reply = pingSender.Send(deviceIP, timeout, buffer, options);
				if (reply.Status == IPStatus.Success)
				{
					MessageBox.Show("Устройство доступно");
					return;
				}
			}

			MessageBox.Show("Устройство не отвечает");
		}

		/// <summary>
		/// Values are implicit, counting from NONE = 0 in declaration order, and the device's
		/// result code is cast straight to this enum. Inserting or reordering a member shifts every
		/// later value.
		/// </summary>
		private enum StmUpdateResultCodes : int
		{
			/// <summary>Нет ошибок.</summary>
			NONE = 0,

			/// <summary>Неверный идентификатор прошивки в префиксе.</summary>
			IMAGE_INVALID_HEADER_PREFIX,

			/// <summary>Неверная модель устройства в заголовке образа прошивки.</summary>
			IMAGE_INVALID_DEVICE_MODEL,

			/// <summary>Неверная ревизия оборудования в заголовке образа прошивки.</summary>
			IMAGE_INVALID_HW_REVISION,

			/// <summary>Неверный тип образа прошивки.</summary>
			IMAGE_INVALID_TYPE,

			/// <summary>Ошибка чтения данных из сокета сетевого соединения.</summary>
			TCP_READ_ERROR,

			/// <summary>Не удалось записать данные в eeporm.</summary>
			XEE_WRITE_ERROR,

			/// <summary>Не удалось прочитать данные из eeprom.</summary>
			XEE_READ_ERROR,

			/// <summary>Некорректные данные, записанные в eeprom.</summary>
			XEE_VALIDATE_ERROR,

			/// <summary>STM загрузчик не подключен.</summary>
			STM_BOOTLOADER_NOT_CONNECTED,

			/// <summary>Неверный идентификатор устройства STM.</summary>
			INVALID_ID,

			/// <summary>Ошибка при получении доступных команд STM загрузчика.</summary>
			GET_COMMANDS_ERROR,

			/// <summary>Ошибка при удаление защиты чтения памяти STM.</summary>
			STM_READOUT_UNPROTECT_ERROR,

			/// <summary>Ошибка при ожидании синхронизации памяти STM после отключения защиты чтения памяти.</summary>
			STM_READOUT_UNPROTECT_SYNC_ERROR,

			/// <summary>Ошибка при удалении защиты записи памяти STM.</summary>
			STM_WRITE_UNPROTECT_ERROR,

			/// <summary>Ошибка при ожидании синхронизации памяти STM после отключения защиты записи памяти.</summary>
			STM_WRITE_UNPROTECT_SYNC_ERROR,

			/// <summary>Ошибка очистки памяти STM.</summary>
			STM_MEM_ERASE,

			/// <summary>Неверный размер образа прошивки STM.</summary>
			IMAGE_INVALID_DATA_LEN,

			/// <summary>Ошибка записи образа прошивки STM.</summary>
			STM_IMAGE_WRITE_ERROR,

			/// <summary>Ошибка валидации записаного в память STM образа прошивки.</summary>
			STM_IMAGE_VALIDATE_ERROR,

			/// <summary>Неверный начальный адрес образа прошивки STM.</summary>
			IMAGE_INVALID_START_ADDR,

			/// <summary>Неизвестная команда образа прошивки.</summary>
			IMAGE_UNKNOWN_CMD,

			/// <summary>Длина командного блока образа прошивки неверна.</summary>
			IMAGE_CMD_INVALID_LEN,

			/// <summary>Неверное контрольная сумма командного блока образа прошивки.</summary>
			IMAGE_CMD_INVALID_CRC
		}
	}
}
