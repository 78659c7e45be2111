/*
 * Runs the application's startup, exit and crash handling around a named mutex that lets only one
 * copy run. Startup records the exe location and arguments. It then opens MainWindow, or, when
 * another copy holds the mutex, ends that copy's processes and retries two seconds later. If no
 * such process is found, it deletes two files under System, reports the error and exits with code
 * 1. Exit and unhandled dispatcher exceptions both reset the cursor and release or close the mutex
 * through KillInstance, and a crash also writes the exception text to a timestamped file under the
 * user's application data folder.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;

namespace TB3_System
{
  /// <summary>
  /// App.xaml の相互作用ロジック
  /// </summary>
  ///
  public partial class App : Application
  {
    //block edit情報の取得
    public static string ExePath { get; private set; }
    public static string ExeFile { get; private set; }

    public static TB3_Class.TB_Base tbBase { get; set; }

    /// <summary>
    /// Read by the crash handler, which asks it to delete temporary data only when it has been
    /// assigned.
    /// </summary>
    public static TB3_Class.TB_BlockManage tbBlockManage { get; set; }

    public static string[] CommandLineArgs { get; private set; }

    /// <summary>
    /// Replaced by StartInstance and released or closed by KillInstance; it stays open for the life
    /// of the process.
    /// </summary>
    private static System.Threading.Mutex _instanceMutex = null;
    private static string MyApplicationKey = "TB3_System";

    //システムAD起動
    internal static bool SysAdMode { get; set; } = false;

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      // Argument 0 of the process command line is the exe path, so the full path is split into
      // folder and file name.
      string path = System.IO.Path.GetFullPath(System.Environment.GetCommandLineArgs()[0]);
      ExePath = System.IO.Path.GetDirectoryName(path);
      ExeFile = System.IO.Path.GetFileName(path);

      // On the timer retry e is null, so the arguments stored by the first call are kept.
      if (e != null)
        CommandLineArgs = e.Args;

      //２重設定確認
      if (StartInstance())
      {
        // AppProcessKill returns false only when no other process with this name is found, so the
        // mutex holder could not be ended.
        if (!AppProcessKill())
        {
          File.Delete(AppDomain.CurrentDomain.BaseDirectory + @"System\ai");
          File.Delete(AppDomain.CurrentDomain.BaseDirectory + @"System\app.ico");
          System.Console.WriteLine("error.");
          MessageBox.Show("Cannot start multiple TeachBoard production systems.", "Error");
          App.Current.Shutdown(1);
        }
        else
        {
          // The delay gives the ended process time to exit before the mutex is tried again; the
          // retry runs the same startup with null arguments.
          System.Windows.Threading.DispatcherTimer recTimer = new System.Windows.Threading.DispatcherTimer();
          //2s後に起動処理
          recTimer.Interval = TimeSpan.FromSeconds(2);
          recTimer.Tick += new EventHandler(recTimer_Tick);
          recTimer.Start();
        }
      }
      else
      {
        new MainWindow().Show();
      }
    }

    private void recTimer_Tick(object sender, EventArgs e)
    {
      ((DispatcherTimer)sender).Stop();
      // Stopping the timer first makes each timer fire only once.
      Application_Startup(null, null);
    }

    /// <summary>
    /// アプリケーションの2重起動防止処理
    /// </summary>
    /// <returns></returns>
    public static bool StartInstance()
    {
      // Mutexオブジェクトを作成する
      if (_instanceMutex != null)
        _instanceMutex.Close();
      // With initiallyOwned true, a newly created mutex already belongs to this thread. When
      // another process created it first, ownership is not granted, and the zero-timeout WaitOne
      // below decides: true (owned or acquired) becomes false, meaning no other copy runs.
      _instanceMutex = new System.Threading.Mutex(true, MyApplicationKey);

      try
      {
        // Mutexの所有権を要求する
        return !_instanceMutex.WaitOne(TimeSpan.Zero, true);
      }
      catch (System.Threading.AbandonedMutexException)
      {
        // An abandoned mutex means the previous owner exited without releasing it; this copy now
        // holds it, so it keeps it and startup continues as a first instance.
        return false;
      }
      catch (Exception)
      {
        // エラー発生、強制終了
        _instanceMutex.Close();
        return false;
      }
    }

    public static void KillInstance(int code = 0)
    {
      // Nothing to release when StartInstance was never called.
      if (_instanceMutex == null)
        return;

      //アプリ1回目終了時
      if (code == 0)
      {
        // Reached only for exit code 0. A nonzero code, such as the 1 used when a second copy is
        // refused, only closes the handle, because that path never gained ownership.
        try
        {
          // Mutexを解放する
          _instanceMutex.ReleaseMutex();
        }
        catch (Exception e)
        {
          // The error is only written to the console, so Close below still runs.
          Console.WriteLine(e);
        }
      }
      _instanceMutex.Close();
    }

    private bool AppProcessKill()
    {
      bool chk = false;
      // The name is taken from the AppDomain friendly name without its extension, so every process
      // started from the same exe name matches; this one is skipped.
      Process[] _ps = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName));
      // Comparing ids keeps the loop from ending this process.
      int currentId = Process.GetCurrentProcess().Id;

      for (int i = 0; i < _ps.Length; i++)
      {
        if (_ps[i].Id == currentId)
          continue;
        _ps[i].Kill();
        // chk turns true once any other process is ended, which tells startup to retry rather than
        // quit.
        chk = true;
      }

      return chk;
    }

    private void Application_Exit(object sender, ExitEventArgs e)
    {
      Mouse.OverrideCursor = null;

      // The exit code decides whether ownership is released or only the handle closed.
      KillInstance(e.ApplicationExitCode);
    }

    //プロセスのUnhandled Exception
    private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
      string dmpPath = "";
      try
      {
        // Any failure here, including a missing assembly attribute in GetDumpPath, falls into the
        // empty catch so the handler itself does not throw.
        dmpPath = GetDumpPath();
        if (CreateDumpPath(dmpPath))
        {
          File.WriteAllText(dmpPath, e.Exception.ToString());
        }

        if (tbBlockManage != null)
        {
          // Temporary data is removed before the mutex is released.
          tbBlockManage.TemporaryDataDelete(false);
        }

        Mouse.OverrideCursor = null;
        // Code 0 releases the mutex so a new copy can start without finding it held.
        KillInstance(0);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// dmpファイルを置くフォルダを用意する
    /// </summary>
    private bool CreateDumpPath(string dmpPath)
    {
      string dmpDir = Path.GetDirectoryName(dmpPath);
      // An existing folder needs no work; a failed creation returns false so the caller skips
      // writing the file.
      if (Directory.Exists(dmpDir))
      {
        return true;
      }
      else
      {
        try
        {
          Directory.CreateDirectory(dmpDir);
          return true;
        }
        catch (Exception)
        {
          return false;
        }
      }
    }

    /// <summary>
    /// dmpファイルのパスを返す
    /// %AppData%\(会社名)\(製品名)\(アセンブリ名)\UnhandledException_yyyyMMddHHmmss.dmp
    /// </summary>
    private string GetDumpPath()
    {
      string appData = Environment.GetFolderPath(
                      Environment.SpecialFolder.ApplicationData);

      System.Reflection.Assembly asm =
          System.Reflection.Assembly.GetExecutingAssembly();

      System.Reflection.AssemblyTitleAttribute title =
          System.Attribute.GetCustomAttribute(
              asm, typeof(System.Reflection.AssemblyTitleAttribute))
          as System.Reflection.AssemblyTitleAttribute;

      System.Reflection.AssemblyProductAttribute product =
          System.Attribute.GetCustomAttribute(
              asm, typeof(System.Reflection.AssemblyProductAttribute))
          as System.Reflection.AssemblyProductAttribute;

      System.Reflection.AssemblyCompanyAttribute company =
          System.Attribute.GetCustomAttribute(
              asm, typeof(System.Reflection.AssemblyCompanyAttribute))
          as System.Reflection.AssemblyCompanyAttribute;

      // The stamp has second resolution, so two crashes in the same second give the same path and
      // WriteAllText replaces the earlier text.
      return Path.Combine(
                  appData,
                  company.Company,
                  product.Product,
                  title.Title,
                  string.Format("UnhandledException_{0}.dmp",
                      DateTime.Now.ToString("yyyyMMddHHmmss")));
    }
  }
}
