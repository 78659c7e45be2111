/*
 * Holds the application's mode, edition and feature flags, and deletes working and startup data
 * under the executable's folder. Both delete methods turn an optional path to keep into a full
 * path with FullPathGet and compare full paths without regard to case. On any exception they print
 * it to the console and return false. LogFile appends one timestamped line per call under the
 * System folder and swallows its own errors, so logging never stops the caller.
 */
using System;
using System.IO;

/**
 * @file      TB_Base.cs
 * @brief     アプリケーションの状態と一時データ・システムデータの削除、ログ
 */
namespace TB3_Class
{
    public class TB_Base
    {
        private const string TEMP_FOLDER = "Temp";                      // 作業データ（<exe dir>\Temp）
        private const string SYSTEM_FOLDER = "System";                  // システムデータ（<exe dir>\System）
        private const string LOG_FILENAME = "TB3_System.log";           // ログファイル（System フォルダ）
        private static readonly string[] SYSTEM_DATA_FILES = { "ai", "app.ico" };   // 起動状態のファイル（System\Data は対象外）

        // 制作モード（0 = 未選択, 1 = ノーマル, 2 = 録画, 3 = プレゼンテーション）
        public int productionMode { get; set; }
        // エディション（1 = 録画時間制限, 2 = 録画不可, 3 = カウントアップ）。ライセンスから設定されるまでは 2
        public int editionCode { get; set; } = 2;
        // プレゼンテーションモードでブロック移動中
        public bool presenModeBlockMoveCheck { get; set; }
        // 生産性バーの機能フラグ（1 = 有効）
        public int[] productionModeFunctionFlagList { get; set; } = new int[] { 1, 1, 1, 1, 1, 1, 1, 1 };
        // トップメニューの機能フラグ（1 = 有効）：ノーマル, 録画, プレゼンテーション, 編集, 設定
        public int[] mainFunctionFlagList { get; set; } = new int[] { 1, 1, 1, 1, 1 };

        // テンポラリーデータの削除（keepPath 以外。"" ならすべて）
        public bool TemporaryDataDelete(string keepPath)
        {
            try
            {
                // BaseDirectory is the executable's folder, so this is the same Temp folder that
                // TB_BlockManage uses as its work folder.
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TEMP_FOLDER);
                if (!Directory.Exists(folder))
                {
                    // A folder that does not exist counts as already empty, so the call succeeds.
                    return true;
                }
                // keep is null when the argument is null or empty, and then every file and folder
                // under Temp is removed.
                string keep = FullPathGet(keepPath);
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    // Files are walked at every depth, so a kept file deep inside a subfolder
                    // survives while the files next to it are deleted.
                    if (keep == null || !string.Equals(Path.GetFullPath(file), keep, StringComparison.OrdinalIgnoreCase))
                    {
                        // File.Delete throws on read-only files, so the attribute is reset first.
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                }
                foreach (string directory in Directory.GetDirectories(folder))
                {
                    // A top-level folder is spared only when the kept file lies inside it. The
                    // added separator stops a folder "A" from matching a kept file under "AB".
                    // Example: keeping Temp\A\x.bmp spares A and deletes B with everything in it.
                    if (keep == null || !keep.StartsWith(Path.GetFullPath(directory) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        Directory.Delete(directory, true);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // The first failure ends both loops, so the files and folders after it stay.
                return false;
            }
        }

        // システムデータの削除（keepPath 以外。"" ならすべて）
        public bool SystemDataDelete(string keepPath)
        {
            try
            {
                string keep = FullPathGet(keepPath);
                foreach (string name in SYSTEM_DATA_FILES)
                {
                    // Each name is made a full path so that it compares the same way as keep.
                    string file = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SYSTEM_FOLDER, name));
                    if (File.Exists(file) && (keep == null || !string.Equals(file, keep, StringComparison.OrdinalIgnoreCase)))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        // ログの書き込み（日時付きで追記）
        public void LogFile(string message)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SYSTEM_FOLDER);
                // CreateDirectory does nothing when the folder exists, so the first log line also
                // creates the System folder.
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, LOG_FILENAME),
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
            catch (Exception e)
            {
                // Failures are only printed and never reach the caller.
                Console.WriteLine(e);
            }
        }

        // 比較用のフルパス（空なら null）。呼び出し側は "\" 区切りで渡す。
        private static string FullPathGet(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // Relative and absolute forms of the same file become the same full path, so they
            // compare equal.
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
