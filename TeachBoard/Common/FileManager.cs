/*
 * Wraps the WinForms open-file and folder-browser dialogs for the app and builds each file filter
 * from a caption plus one of the pattern strings in FileCommons. It also has a helper that finds
 * an unused file name by adding a numbered suffix. Every method is static, opens its dialog
 * modally and returns only after the user closes it.
 */
using System;
using System.Windows.Forms;
using System.IO;

using TeachBoard.Data;

namespace TeachBoard.Common
{
    /// <summary>
    /// ファイルの操作を行うクラス
    /// </summary>
    public static class FileManager
    {
        #region SelectFile プロパティ(FilenameSelect)

        /// <summary>
        /// ファイルを選択します。
        /// </summary>
        /// <param name="title">ファイルの選択画面に表示される題名</param>
        /// <param name="filter">表示するファイルフィルタ</param>
        /// <param name="caption">表示名</param>
        /// <returns>完結したファイル名</returns>
        public static string SelectFile(string title, FilterTypes filter, string caption)
        {
            OpenFileDialog filedialog = new OpenFileDialog();
            filedialog.Title = title;

            // A null or empty caption falls back to FileCommons.TBNAME. The Contents filter then
            // reads "TeachBoard (*.TBO;...)|*.TBO;...", with the label before the bar and the
            // patterns after it.
            if (string.IsNullOrEmpty(caption))
            {
                caption = FileCommons.TBNAME;
            }

            switch (filter)
            {
                case FilterTypes.Contents:
                    filedialog.Filter = caption + " " + FileCommons.TB_FILTERFILE;
                    break;
                case FilterTypes.LContents:
                    filedialog.Filter = caption + " " + FileCommons.TBL_FILTERFILE;
                    break;
                case FilterTypes.GContents:
                    filedialog.Filter = caption + " " + FileCommons.TBG_FILTERFILE;
                    break;
                case FilterTypes.Package:
                    filedialog.Filter = caption + " " + FileCommons.TB_FILTERPACK;
                    break;
                case FilterTypes.Full:
                    filedialog.Filter = caption + " " + FileCommons.TB_FILTERFULL;
                    break;
                // Any other FilterTypes value leaves Filter at its default empty value, so no
                // file-type list is set.
                default:
                    break;
            }

            filedialog.Multiselect = false;

            // Cancelling or closing the dialog gives string.Empty rather than null, so callers
            // test for an empty string.
            if (filedialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return filedialog.FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// 選択した複数のファイルをまとめて返す
        /// </summary>
        /// <param name="title">ファイルの選択画面に表示される題名</param>
        /// <param name="filter">表示するファイルフィルタ</param>
        /// <param name="caption">表示名</param>
        /// <returns>完結したファイル名配列</returns>
        public static string[] SelectFiles(string title, FilterTypes filter, string caption)
        {
            OpenFileDialog filedialog = new OpenFileDialog();
            filedialog.Title = title;

            if (string.IsNullOrEmpty(caption))
            {
                caption = FileCommons.TBNAME;
            }

            // Only Contents, Package and Full are mapped here. LContents and GContents fall
            // through to default and get no filter, unlike in SelectFile.
            switch (filter)
            {
                case FilterTypes.Contents:
                    filedialog.Filter = caption + " " + FileCommons.TB_FILTERFILE;
                    break;
                case FilterTypes.Package:
                    filedialog.Filter = caption + " " + FileCommons.TB_FILTERPACK;
                    break;
                case FilterTypes.Full:
                    filedialog.Filter = caption + " " + FileCommons.TB_FILTERFULL;
                    break;
                default:
                    break;
            }

            filedialog.Multiselect = true;

            if (filedialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return filedialog.FileNames;
            }

            // Unlike SelectFile, a cancelled dialog gives null here, not an empty value.
            return null;
        }

        #endregion

        #region GetOutputFilePath メソッド

        /// <summary>
        /// ファイルの出力先を選択します。
        /// </summary>
        /// <param name="description">選択メッセージ</param>
        /// <param name="rootPath">起動時のルート出力Path</param>
        /// <returns>ユーザが選択した出力先Path</returns>
        public static string GetOutputFilePath(string description, string rootPath = "")
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = description;
            // With the default empty rootPath the dialog opens at its own starting folder. OK
            // returns the folder the user picked, and Cancel returns string.Empty.
            dialog.SelectedPath = rootPath;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dialog.SelectedPath;
            }

            return string.Empty;
        }

        #endregion

        #region NameSuffixNumber メソッド

        /// <summary>
        /// 指定されたファイル名に連番でカッコ付き数字を接尾辞として付加する
        /// </summary>
        /// <param name="fullPath">フルPath</param>
        /// <returns>連番が付加されたフルPath</returns>
        public static string NameSuffixNumber(string fullPath)
        {
            int count = 0;
            // The path is split once up front: dir for recombining, basename with the extension
            // and basenametrim without it. The difference between the last two is the extension
            // that is kept after the suffix.
            string dir = Path.GetDirectoryName(fullPath);
            string basename = Path.GetFileName(fullPath);
            string basenametrim = Path.GetFileNameWithoutExtension(fullPath);
            string newfilepath = fullPath;
            // 新規に作成されたFilenameに連番でカッコ付き数字を接尾辞として付加する
            do {
                // The original path is tried first, then "name (1)", "name (2)" and so on. For
                // example, if report.tbo and report (1).tbo both exist, report (2).tbo is
                // returned.
                if (!File.Exists(newfilepath))
                {
                    return newfilepath;
                }
                count++;
                // 内部では従来通り、カッコで囲まれる前のベースのファイル名を使用する
                string nameSuffixNumber = string.Format("{0} ({1})", basenametrim, count);
                // カッコ付き数字はファイル名のみに付加し、Pathには付加しないよう制御する
                string newname = nameSuffixNumber + basename.Substring(basenametrim.Length);
                newfilepath = Path.Combine(dir, newname);
            } while(count <= 9999);

            // The loop tests the original name and suffixes 1 through 9999. When count reaches
            // 10000 the loop exits before testing that name and returns the unchanged fullPath.
            return fullPath;
        }

        #endregion

    }//FileManager

}//Common
