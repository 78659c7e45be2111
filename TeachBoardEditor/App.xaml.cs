/*
 * Runs the editor as a single instance and handles its exit and crashes. OnStartup attaches the
 * event handlers and takes a mutex named by the assembly GUID. When another process already owns
 * it, processes with this executable's name go to ProcessManager.ActiveProcess and this one shuts
 * down without calling base.OnStartup, so no window is created. Otherwise Application_Startup
 * records the executable folder, picks a culture and shows MainWindow. The static mutex is
 * released or closed on exit, and also after an unhandled exception has been written to a report
 * file.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Runtime.InteropServices;

using TeachBoardEditor.Model;


namespace TeachBoardEditor
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
		private static Mutex tbeMutex;
		private static string tbeKey;

		public static string AppCurrent { get; private set; }
        public static CultureInfo AppCulture { get; private set; }
	
		
		protected override void OnStartup( StartupEventArgs e )
        {
            // Application.OnStartup raises Startup, so Application_Startup runs only on the branch
            // below that calls base.OnStartup.
            Startup += Application_Startup;
            Exit += Application_Exit;
            DispatcherUnhandledException += Application_DispatcherUnhandledException;

            // The generated Main has already loaded app.xaml through InitializeComponent; a second
            // LoadComponent would add its resources again and throw, so only the guarded call stays.
            InitializeComponent();

			
			// The key is this assembly's own GUID attribute, so every copy of this program, and no
			// other program, computes the same name.
			tbeKey = (Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(GuidAttribute)) as GuidAttribute).Value;
			// With initiallyOwned true, the process that creates the mutex owns it at once. In a
			// second process the name already exists and ownership is not granted, which
			// StartInstance then detects.
			tbeMutex = new Mutex( true, tbeKey );


			if (StartInstance())
			{
				ProcessActive();
				Shutdown();
			}
			else
			{
                base.OnStartup(e);
            }
        }
     

        private void Application_Startup(object sender, StartupEventArgs e)
		{
			AppCurrent = Path.GetDirectoryName(Path.GetFullPath(Environment.GetCommandLineArgs()[0]));
            AppCulture = CultureInfo.CurrentCulture;
            if (!IsExistLanguage(AppCulture))
            {
                // No .lng file matches the system culture, so the fixed LCID 1033 is used. A
                // culture given on the command line still overrides it and is not checked against
                // the Language folder.
                AppCulture = CultureInfo.GetCultureInfo(1033);
            }

            // The first argument that resolves to a culture wins. Digits are read as an LCID and
            // anything else as a culture name; an argument that does not resolve throws, is
            // skipped, and the next one is tried.
            foreach( var arg in e.Args )
            {
                try
                {
                    int lcid = 0;
                    if( int.TryParse( arg, out lcid ) )
                    {
                        AppCulture = CultureInfo.GetCultureInfo( lcid );
                    }
                    else
                    {
                        AppCulture = CultureInfo.GetCultureInfo( arg );
                    }
                } catch (Exception)
                {
                    continue;
                }
                break;
            }

			this.MainWindow = new MainWindow();
			this.MainWindow.Show();
		}
        private static bool IsExistLanguage( CultureInfo cinfo )
        {
            // Directory.GetFiles throws if the Language folder is missing beside the executable. A
            // file name such as ja-JP.lng is read as a culture name and compared by LCID; names
            // that are not cultures are skipped.
            var files = Directory.GetFiles( Path.Combine( AppCurrent, "Language" ), "*.lng", SearchOption.TopDirectoryOnly );
            for (int i = 0; i < files.Length; ++i )
            {
                string filename = Path.GetFileNameWithoutExtension( files[i] );
                try
                {
                    CultureInfo cInfo = CultureInfo.GetCultureInfo( filename );
                    if (cinfo.LCID == cInfo.LCID) return true;
                } catch( Exception )
                {
                    continue;
                }
            }
            return false;
        }


		public static bool StartInstance()
		{
			bool result = false;
			try
			{
				// A zero timeout never blocks. The creating thread already owns the mutex, so the
				// wait succeeds and the result is false; when another process owns it, the wait
				// fails and true means an instance is already running.
				result = !tbeMutex.WaitOne(TimeSpan.Zero, true);
			}

			catch (AbandonedMutexException)
			{
				// An abandoned mutex is acquired by this thread anyway, so it is kept for the
				// process lifetime and the result stays false.
			}

			catch (Exception)
			{
				tbeMutex.Close();
			}
			return result;
		}

		public static void CloseInstance(int code = 0)
		{
			if (tbeMutex == null) return;
			// Only exit code 0 releases ownership before the handle is closed. A release that
			// throws, as in a process that never owned the mutex, is only written to the console.
			if (code == 0)
			{
				try
				{
					tbeMutex.ReleaseMutex();
				}
				catch (Exception e)
				{
					System.Console.WriteLine(e);
				}
				
			}
			tbeMutex.Close();
		}


		private void ProcessActive()
		{
			var process = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName));

			for (int i = 0; i < process.Length; i++)
			{
				ProcessManager.ActiveProcess(process[i]);
			}
		}
		
		private bool HideProcessKill()
		{
			bool result = false;

			var process = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName));
			foreach (var proc in process)
			{
				if (proc.Id == Process.GetCurrentProcess().Id)
					continue;

				if (proc.MainWindowHandle.Equals(IntPtr.Zero))
				{
					proc.Kill();
					result = true;
				}
			}

			return result;
		}


		private void Application_Exit(object sender, ExitEventArgs e)
		{
			CloseInstance(e.ApplicationExitCode);
		}

		private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			Console.WriteLine(e.Exception.Message);

			try
			{
				// e.Handled stays false, so WPF still treats the exception as unhandled after the
				// report. Any failure while writing it is swallowed.
				string dmpPath = GetDumpPath();
				if (CreateDumpPath(dmpPath))
				{
					File.WriteAllText(dmpPath, e.Exception.ToString());
				}

				CloseInstance();
			}
			catch (Exception)
			{

			}
		}

		private bool CreateDumpPath(string dmpPath)
		{
			string dirPath = Path.GetDirectoryName(dmpPath);
			if (Directory.Exists(dirPath))
				return true;

			try
			{
				Directory.CreateDirectory(dirPath);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private string GetDumpPath()
		{
			string app = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			var assm = Assembly.GetExecutingAssembly();
			var title = assm.GetCustomAttribute(typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute;
			var product = assm.GetCustomAttribute(typeof(AssemblyProductAttribute)) as AssemblyProductAttribute;
			var company = assm.GetCustomAttribute(typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute;

			// The yyyyMMddHHmmss stamp resolves to the second, so a second crash within the same
			// second overwrites the first report.
			string fileName = string.Format("UnhandledException_{0}.dmp", DateTime.Now.ToString("yyyyMMddHHmmss"));

			// Without a company attribute the company folder is left out; a missing product or
			// title still throws, and the caller swallows that and no report is written.
			return Path.Combine(app, company?.Company ?? string.Empty, product.Product, title.Title, fileName);
		}




    }
}
