/*
 * Keeps a license record in a hidden file on the root of the drive the application runs from, and
 * activates, confirms or releases a key against a server. The file holds the key, a yyyyMMdd limit
 * date and a type code as raw encoded bytes with no separators or length prefixes, so reading
 * depends on the fixed field widths in UAM_Comon. CreateLicenseFile has to run before
 * WriteLicenseFile, which refuses to create the file itself. Activation checks the server and
 * posts the key on a background task, stores the parsed reply in serverLicense, then raises
 * Success or Failure on the scheduler of the calling thread.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Text;
using System.Globalization;

namespace TB3_Class
{
	public class TB_UAM : IDisposable
	{
		public string LicensePath { get; set; }

		/// <summary>
		/// Set only by the background task in Activation and read by its continuation to build the
		/// success arguments; it stays null until a confirm or register reply parses, and Dispose
		/// clears it.
		/// </summary>
		LicenseFactors serverLicense = null;
		public event EventHandler<ActivationSuccessArgs> Success;
		public event EventHandler<ActivationFailureArgs> Failure;
		//イベント発生
		protected virtual void OnActivationSuccess(ActivationSuccessArgs e)
		{
			// Raising the event without this check would throw a NullReferenceException when
			// nothing is subscribed.
			if (Success != null)
				Success(this, e);
		}

		protected virtual void OnActivationFailure(ActivationFailureArgs e)
		{
			if (Failure != null)
				Failure(this, e);
		}

		//正式サーバーライセンス区分　*********************************************************
		Dictionary<string, LicenseType> LicenseTable = new Dictionary<string, LicenseType>()
		{
			{ "1", LicenseType.Product },
			{ "2", LicenseType.Trial }
		};

		/// <summary>
		/// Inverse of LicenseTable, used by WriteLicenseFile; a type missing here throws
		/// KeyNotFoundException there, which ends as a false return.
		/// </summary>
		Dictionary<LicenseType, string> LicenseInvTable = new Dictionary<LicenseType, string>()
		{
			{ LicenseType.Product, "1" },
			{ LicenseType.Trial, "2" }
		};

		//***********************************************************************************

		public TB_UAM()
		{
			// Uses only the drive root of the base directory, so an application in C:\App\Bin
			// stores its license at C:\ plus the folder and file name.
			LicensePath = Path.Combine(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory), UAM_Comon.LICENSE_FOLDER, UAM_Comon.LICENSE_FILENAME);
		}

		//ライセンスフアイルの存在確認
		public bool ExistLicenseFile()
		{
			return File.Exists(LicensePath);
		}

		// ライセンスファイルの作成
		public bool CreateLicenseFile()
		{
			//ディレクトリを作成
			string fileDir = Path.GetDirectoryName(LicensePath);
			// Any I/O or permission error in these steps returns false; File.Create empties a
			// license file that already exists.
			try
			{
				if (!Directory.Exists(fileDir))
				{
					Directory.CreateDirectory(fileDir);
				}
				FileAttributes atr = File.GetAttributes(fileDir);
				// HasFlag with the combined value is true only if both bits are set; SetAttributes
				// replaces the whole attribute set rather than adding to it.
				if (!atr.HasFlag((FileAttributes.Hidden | FileAttributes.System)))
				{
					File.SetAttributes(fileDir, FileAttributes.Hidden | FileAttributes.System);
				}

				// ファイルを作成する
				File.Create(LicensePath).Close();
				atr = File.GetAttributes(LicensePath);
				if (!atr.HasFlag(FileAttributes.Hidden))
				{
					File.SetAttributes(LicensePath, FileAttributes.Hidden);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}

		// ライセンスファイルの削除
		public bool DeleteLicenseFile()
		{
			try
			{
				// A missing file counts as a successful delete.
				if (File.Exists(LicensePath))
				{
					File.Delete(LicensePath);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		//ライセンスファイルをLicencefactor形式で書き込み
		public bool WriteLicenseFile(LicenseFactors license)
		{
			// Returns false instead of creating the file, so CreateLicenseFile must have been
			// called first.
			if (!ExistLicenseFile())
			{
				return false;
			}
			else
			{
				try
				{
					System.Text.Encoding enc = System.Text.Encoding.GetEncoding(UAM_Comon.LICENSE_ENCODE);
					// Truncate needs an existing file and drops its old content before the new
					// fields are written.
					using (FileStream fs = new FileStream(LicensePath, FileMode.Truncate))
					{

						// Write(byte[]) writes raw bytes with no length prefix, so the key must
						// encode to exactly LICENCE_KEYNUM bytes for ReadLicenseFile to split the
						// fields back correctly.
						using (BinaryWriter bw = new BinaryWriter(fs, enc))
						{
							//キー書き込み
							bw.Write(enc.GetBytes(license.Key));

							//有効期限書き込み
							bw.Write(enc.GetBytes(license.Limit.ToString("yyyyMMdd")));

							//ライセンス書き込み
							bw.Write(enc.GetBytes(LicenseInvTable[license.Type]));
						}
					}
					return true;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					return false;
				}
			}
		}

		//ライセンスファイルをLicencefactor形式で読み込み
		public LicenseFactors ReadLicenseFile()
		{
			LicenseFactors license = new LicenseFactors();
			// Returns null both for a missing file and for any read or parse failure, so callers
			// cannot tell the two apart.
			if (!ExistLicenseFile())
			{
				return null;
			}
			else
			{
				try
				{
					System.Text.Encoding enc = System.Text.Encoding.GetEncoding(UAM_Comon.LICENSE_ENCODE);
					using (FileStream fs = new FileStream(LicensePath, FileMode.Open))
					{
						using (BinaryReader br = new BinaryReader(fs, enc))
						{
							//各バイト配列を読み込み
							byte[] keybyte = br.ReadBytes(UAM_Comon.LICENCE_KEYNUM);
							// ReadBytes returns fewer bytes at end of stream, so a short file
							// makes the date parse throw and the method return null.
							byte[] datebyte = br.ReadBytes(UAM_Comon.LICENCE_DATENUM);
							byte[] typebyte = br.ReadBytes(UAM_Comon.LICENCE_TYPENUM);

							//各項目をセット
							license.Key = enc.GetString(keybyte);
							string dateStr = enc.GetString(datebyte);
							license.Limit = DateTime.ParseExact(dateStr, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
							string licenseStr = enc.GetString(typebyte);
							//ライセンス区分におかしな文字列が入っていた対策
							try
							{
								// An unknown code such as "9" makes the lookup throw, and the
								// record is kept as Trial instead of being rejected.
								license.Type = LicenseTable[licenseStr];

							}
							catch (Exception)
							{
								license.Type = TB3_Class.LicenseType.Trial;
							}
						}
					}
					return license;
				}
				catch (Exception)
				{
					return null;
				}

			}

		}

		//サーバーの存在チェック
		public static bool NetworkConnection()
		{
			// Makes POSTs send their body without waiting for a 100-Continue reply; the setting is
			// process-wide, not per request.
			ServicePointManager.Expect100Continue = false;
			try
			{
				//接続先のURL
				string url = UAM_Comon.URL_SERVER;

				//HttpWebRequestの作成
				System.Net.HttpWebRequest webReq =
					(System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
				// GetResponse throws WebException on timeout or an error status, so those cases
				// end in the catch and return false.
				webReq.Timeout = 5000;
				webReq.Credentials = CredentialCache.DefaultNetworkCredentials;

				//HttpWebResponseを取得
				using (System.Net.HttpWebResponse res =
					(System.Net.HttpWebResponse)webReq.GetResponse())
				{
					if (res.StatusCode == System.Net.HttpStatusCode.OK)
					{
						return true;
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		//サーバーの存在チェック
		public bool NetworkConnection(ActivationType type)
		{
			// An unlisted type leaves the URL empty, so WebRequest.Create throws and the method
			// returns false.
			string upURL = string.Empty;
			switch (type)
			{
				case ActivationType.Register:
					upURL = UAM_Comon.URL_REGISTER;
					break;
				case ActivationType.Confirm:
					upURL = UAM_Comon.URL_CONFIRM;
					break;
				case ActivationType.Release:
					upURL = UAM_Comon.URL_RELEASE;
					break;
				default:
					break;
			}

			ServicePointManager.Expect100Continue = false;

			try
			{
				//HttpWebRequestの作成
				System.Net.HttpWebRequest webReq =
					(System.Net.HttpWebRequest)System.Net.WebRequest.Create(upURL);
				webReq.Timeout = 5000;
				webReq.Credentials = CredentialCache.DefaultNetworkCredentials;

				//HttpWebResponseを取得
				using (System.Net.HttpWebResponse res =
					(System.Net.HttpWebResponse)webReq.GetResponse())
				{
					if (res.StatusCode == System.Net.HttpStatusCode.OK)
					{
						return true;
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		//ライセンス登録（非同期処理）
		public void Activation(ActivationType type, string license)
		{

			// These locals are captured by both lambdas: the task writes them and the
			// continuation, which starts after it ends, reads them.
			string sysmsg = string.Empty;
			bool islimitover = false;
			// Captured on the calling thread so the events fire there; this throws if that thread
			// has no synchronization context.
			TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();

			Task.Factory.StartNew<bool>(() =>
			{
				string upURL = string.Empty;
				switch (type)
				{
					case ActivationType.Register:
						upURL = UAM_Comon.URL_REGISTER;
						break;
					case ActivationType.Confirm:
						upURL = UAM_Comon.URL_CONFIRM;
						break;
					case ActivationType.Release:
						upURL = UAM_Comon.URL_RELEASE;
						break;
					default:
						break;
				}

				ServicePointManager.Expect100Continue = false;

				try
				{
					//HttpWebRequestの作成
					System.Net.HttpWebRequest webReq =
						(System.Net.HttpWebRequest)System.Net.WebRequest.Create(upURL);
					webReq.Timeout = 5000;
					webReq.Credentials = CredentialCache.DefaultNetworkCredentials;

					//HttpWebResponseを取得
					System.Net.HttpWebResponse res = (System.Net.HttpWebResponse)webReq.GetResponse();

					// A reachability probe of the same URL, done before the key is posted.
					if (res.StatusCode != System.Net.HttpStatusCode.OK)
					{
						sysmsg = "Response status code is not OK";
						return false;
					}
					res.Close();

				}
				catch (Exception ex)
				{
					sysmsg = ex.Message;
					return false;
				}

				string responseString = string.Empty;

				try
				{
					using (WebClient wc = new WebClient())
					{
						NameValueCollection postCollectioon = new NameValueCollection();
						postCollectioon.Add(UAM_Comon.UPLOAD_NAME, license);
						// Posts the key as a form-encoded field named by UPLOAD_NAME.
						byte[] resbyte = wc.UploadValues(upURL, postCollectioon);

						//getバイト配列からトリムを実施 → 文字列に変換
						responseString = Encoding.UTF8.GetString(resbyte).TrimEnd();

					}
				}
				catch (Exception ex)
				{
					//server側で返したエラーがWebExceptionで帰ってくるので
					Console.WriteLine(ex);
					sysmsg = ex.Message;
					return false;

				}

				// A release reply is only a boolean text; Boolean.TryParse ignores case, and
				// anything unparsable counts as failure.
				if (type == ActivationType.Release)
				{
					bool res = false;
					if (Boolean.TryParse(responseString, out res))
					{
						return res;
					}
					else
					{
						return false;
					}
				}

				//制限数オーバー処理
				if (responseString.Equals("limit"))
				{
					islimitover = true;
					return false;
				}

				//サーバーから帰ってきた表示が不正な場合
				else if (responseString.Length < UAM_Comon.LICENCE_DATENUM)
				{
					sysmsg = "Server registration error";
					return false;
				}

				//serverlicenceの作成
				else
				{
					try
					{
						serverLicense = new LicenseFactors();
						// Expected form is date:typecode:number, e.g. "yyyyMMdd:1:3" gives Type
						// Product and Number 3; a missing part throws and the raw reply becomes
						// the failure message.
						string[] serverStrs = responseString.Split(':');
						serverLicense.Key = license;
						serverLicense.Limit = DateTime.ParseExact(serverStrs[0], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
						serverLicense.Type = LicenseTable[serverStrs[1]];
						serverLicense.Number = int.Parse(serverStrs[2]);

					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.Message);
						sysmsg = responseString;
						return false;
					}
					return true;
				}

			}).ContinueWith(res =>
			{
				//処理が成功したかどうかは戻り値で判断
				if (res.Result)
				{
					// serverLicense is the instance the task just built, since each run assigns a
					// new one before returning true.
					OnActivationSuccess(new ActivationSuccessArgs(serverLicense, type));
				}
				else
				{
					OnActivationFailure(new ActivationFailureArgs(type, islimitover, sysmsg));
				}
			},
				scheduler);
		}

		//メイラー立ち上げ処理
		public void StartupMeiler(string key)
		{
			//キーをコードに変換
			string keycode = KeytoCode(key);

			// Opens the default mail handler through a mailto URI, with the grouped key appended
			// to the body.
			System.Diagnostics.Process.Start("mailto:" + UAM_Comon.MAILTO_ADDRESS + "?&subject=" + UAM_Comon.MAILTO_SUBJECT + "&body=" + UAM_Comon.MAILTO_BODY + keycode);

		}


		private string KeytoCode(string key)
		{
			// Inserts a dash after every four characters: "ABCDEFGHIJKL" becomes "ABCD-EFGHIJKL"
			// at i=4, then "ABCD-EFGH-IJKL" at i=9, and stops at i=14, so no trailing dash.
			for (int i = 4; i < key.Length; i += 5)
			{
				key = key.Insert(i, "-");
			}
			return key;
		}


		private bool disposed = false;
		/// <summary>
		/// Later calls do nothing; disposing only drops the serverLicense reference.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					serverLicense = null;
				}
				this.disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
