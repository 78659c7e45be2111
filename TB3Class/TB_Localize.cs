/*
 * Reads one section of a UTF-8 language file into memory and answers text lookups by type letter
 * and number, together with box captions and font settings. Load picks the file through
 * LanguageFileGet and collects the keys of the requested section and of Common into new
 * dictionaries, which replace the fields at the end. Section texts are then read through
 * TextSearch and captions through CaptionGet. The string overload of MessageSearch shows a WPF box
 * and wraps its answer in MessageAnswer. The enum overload and the other getters only return text
 * or defaults. After Dispoase the lookups return their not-found values until Load runs again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/**
 * @file      TB_Localize.cs
 * @brief     メッセージ・表示文字列のローカライズ
 *
 * Texts come from <exe dir>\Language\<culture>.lng (en-US.lng when the culture has no file).
 * The file is plain text (UTF-8), one section per code:
 *   [Common]   Caption.E / Caption.M ... = box titles
 *   [3001]     <letter><number>=text    E error, M question, C control, S status, T production bar, D dialog
 *              F<number>=font name,font size
 * Lines starting with ';' are comments, "\n" in a text is a line break and {0} takes the insert.
 */
namespace TB3_Class
{
    // メッセージの種類（文字は .lng のキーの先頭文字）
    public enum MessageTypes
    {
        /// <summary>
        /// The order matters: the value indexes TYPE_LETTERS, so Error (0) maps to "E" and Dialog
        /// (5) to "D". A new member needs its letter added at the same position.
        /// </summary>
        Error,      // E
        Message,    // M
        Control,    // C
        Status,     // S
        ToolTip,    // T
        Dialog,     // D
    }

    // 文字列検索の結果（default(MessageResult) = 見つからない）
    public struct MessageResult
    {
        /// <summary>
        /// In the default value every string field is null, and a found text is never null, so a
        /// null MessageBody marks a failed lookup.
        /// </summary>
        public string Header;
        public MessageTypes Type;
        public int Index;
        public string MessageTitle;
        public string MessageBody;
    }

    // メッセージボックスの応答。値は System.Windows.MessageBoxResult と同じ（OK = 1, Cancel = 2）。
    // WPF の型をシグネチャに持たないので、WPF のない環境でも呼び出し側のメソッドが読み込める。
    public struct MessageAnswer
    {
        public const int OK = 1;
        public const int Cancel = 2;

        public int Value;

        public MessageAnswer(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Lets a caller assign the answer straight to a MessageBoxResult; the int is cast as it
        /// is, so 1 becomes OK and 2 becomes Cancel.
        /// </summary>
        public static implicit operator System.Windows.MessageBoxResult(MessageAnswer answer)
        {
            return (System.Windows.MessageBoxResult)answer.Value;
        }
    }

    public class TB_Localize
    {
        private const string LANGUAGE_FOLDER = "Language";
        private const string LANGUAGE_EXTENSION = ".lng";
        private const string DEFAULT_CULTURE = "en-US";    // LCID 1033
        private const string COMMON_SECTION = "Common";
        private const string DEFAULT_CAPTION = "TeachBoard";
        private const string DEFAULT_FONT_NAME = "Segoe UI";
        private const double DEFAULT_FONT_SIZE = 12;

        private static readonly string[] TYPE_LETTERS = { "E", "M", "C", "S", "T", "D" };    // MessageTypes の順

        private string header = "";
        private Dictionary<string, string> messageTable = new Dictionary<string, string>();    // キー: E0, C12, F3 ...
        private Dictionary<string, string> commonTable = new Dictionary<string, string>();     // キー: Caption.E ...

        // コンストラクタ（Load で読み込む）
        public TB_Localize()
        {
        }

        // コンストラクタ（セクションコードを読み込む）
        public TB_Localize(string header) : this()
        {
            // The result of Load is ignored here; if the section is missing, the tables stay empty
            // and every lookup returns its default.
            Load(header, -1);
        }

        // 言語ファイルからセクションを読み込む（lcid -1 = 現在の UI カルチャ）
        // セクションが見つかったら true。例外は投げない。
        public bool Load(string header, int lcid = -1)
        {
            // Local tables are filled and assigned only at the end. Even after an exception, the
            // fields receive whatever was read up to that point.
            Dictionary<string, string> messages = new Dictionary<string, string>();
            Dictionary<string, string> common = new Dictionary<string, string>();
            bool found = false;

            // The header is kept even when no file is found, because the placeholder text in
            // MessageSearch shows it.
            this.header = header ?? "";
            try
            {
                string fileName = LanguageFileGet(lcid);
                if (fileName != null)
                {
                    string section = null;
                    foreach (string rawLine in File.ReadAllLines(fileName, Encoding.UTF8))
                    {
                        // Trimming the whole line drops indentation and trailing spaces, but a
                        // space right after '=' stays: "E1= Hello " gives " Hello".
                        string line = rawLine.Trim();
                        if (line.Length == 0 || line.StartsWith(";"))
                        {
                            continue;
                        }
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            // Section names are trimmed and compared exactly and case-sensitively,
                            // so "[ 3001 ]" matches header "3001". If a section appears twice, its
                            // keys are merged and later lines win.
                            section = line.Substring(1, line.Length - 2).Trim();
                            if (section == this.header)
                            {
                                found = true;
                            }
                            continue;
                        }
                        int separator = line.IndexOf('=');
                        // Lines with no '=' (-1) or an empty key ('=' at 0) are skipped. Only the
                        // first '=' splits, so a value may itself contain '='.
                        if (separator <= 0)
                        {
                            continue;
                        }
                        string key = line.Substring(0, separator).Trim();
                        // The two characters backslash and n become a real line break.
                        string value = line.Substring(separator + 1).Replace("\\n", "\n");
                        // Lines before any section header have a null section and are dropped.
                        // Because the header check comes first, a requested header of "Common"
                        // fills messageTable and leaves commonTable empty.
                        if (section == this.header)
                        {
                            messages[key] = value;
                        }
                        else if (section == COMMON_SECTION)
                        {
                            common[key] = value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                found = false;
            }

            messageTable = messages;
            commonTable = common;
            return found;
        }

        // 言語ファイルのパス（カルチャのファイルがなければ en-US.lng、どちらもなければ null）
        private static string LanguageFileGet(int lcid)
        {
            // The folder is found next to the executable, not in the working directory.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LANGUAGE_FOLDER);
            string cultureName = DEFAULT_CULTURE;
            try
            {
                // An LCID that GetCultureInfo rejects throws, and the catch falls back to en-US.
                // With lcid 1033 the file is Language\en-US.lng.
                cultureName = (lcid == -1) ? CultureInfo.CurrentUICulture.Name : CultureInfo.GetCultureInfo(lcid).Name;
            }
            catch (Exception)
            {
                cultureName = DEFAULT_CULTURE;
            }

            string fileName = Path.Combine(folder, cultureName + LANGUAGE_EXTENSION);
            // The invariant culture has an empty name, so the length check sends it to the en-US
            // file.
            if (cultureName.Length > 0 && File.Exists(fileName))
            {
                return fileName;
            }
            fileName = Path.Combine(folder, DEFAULT_CULTURE + LANGUAGE_EXTENSION);
            return File.Exists(fileName) ? fileName : null;
        }

        // 文字列の検索（見つからなければ null）。insert は {0} に入る。
        private string TextSearch(string type, int number, string insert)
        {
            Dictionary<string, string> messages = messageTable;
            string text;
            // The key is the letter plus the number in invariant digits: "E" and 12 give "E12".
            if (messages == null || !messages.TryGetValue(type + number.ToString(CultureInfo.InvariantCulture), out text))
            {
                return null;
            }
            if (insert != null)
            {
                // Every "{0}" is replaced by plain text substitution, not string.Format, so other
                // braces in the text are left alone and cannot throw.
                text = text.Replace("{0}", insert);
            }
            return text;
        }

        // ボックスのタイトル
        private string CaptionGet(string type)
        {
            Dictionary<string, string> common = commonTable;
            string caption;
            if (common != null && common.TryGetValue("Caption." + type, out caption))
            {
                return caption;
            }
            return DEFAULT_CAPTION;
        }

        // メッセージボックスの表示
        // type "M" = 質問（okCancel が true なら OK/Cancel）、"E" = エラー（OK）
        public MessageAnswer MessageSearch(string type, int number, string insert = null, bool okCancel = true)
        {
            string text = TextSearch(type, number, insert);
            if (text == null)
            {
                // 文字列がなくても確認を飛ばさない
                text = "[" + header + "] " + type + number.ToString(CultureInfo.InvariantCulture);
            }
            // Only "M" counts as a question. Any other letter shows an error icon with OK alone,
            // and okCancel is then ignored.
            bool question = (type == "M");
            try
            {
                return new MessageAnswer(MessageBoxShow(text, CaptionGet(type), question && okCancel, question));
            }
            catch (Exception e)
            {
                // 表示できない場合（WPF のない環境など）: 質問は Cancel、それ以外は OK
                Console.WriteLine(text);
                Console.WriteLine(e.Message);
                return new MessageAnswer((question && okCancel) ? MessageAnswer.Cancel : MessageAnswer.OK);
            }
        }

        // ボックスの表示（WPF）。戻り値は MessageBoxResult の値。
        private static int MessageBoxShow(string text, string caption, bool okCancel, bool question)
        {
            // The MessageBoxResult is returned as its int, which lines up with MessageAnswer.OK
            // (1) and MessageAnswer.Cancel (2).
            return (int)System.Windows.MessageBox.Show(text, caption,
                okCancel ? System.Windows.MessageBoxButton.OKCancel : System.Windows.MessageBoxButton.OK,
                question ? System.Windows.MessageBoxImage.Question : System.Windows.MessageBoxImage.Error);
        }

        // 文字列の検索（ボックスなし）。見つからなければ default(MessageResult)。
        public MessageResult MessageSearch(MessageTypes type, int number, string insert)
        {
            string letter = TYPE_LETTERS[(int)type];
            // An empty insert is treated like none here, so "{0}" stays in the text. The string
            // overload would instead replace it with "".
            string text = TextSearch(letter, number, string.IsNullOrEmpty(insert) ? null : insert);
            if (text == null)
            {
                return default(MessageResult);
            }
            MessageResult result = new MessageResult();
            result.Header = header;
            result.Type = type;
            result.Index = number;
            // The caption comes from the same letter; Dialog looks up "Caption.D".
            result.MessageTitle = CaptionGet(letter);
            result.MessageBody = text;
            return result;
        }

        // コントロール・ステータスの文字列（見つからなければ ""）
        public string StatusAndControlMessageSearch(string type, int number, string insert = null)
        {
            return TextSearch(type, number, insert) ?? "";
        }

        // コントロールのフォント名（F<n>=名前,サイズ）
        public string FontNameGet(int number)
        {
            string font = TextSearch("F", number, null);
            if (font != null)
            {
                // "Meiryo,14" gives "Meiryo". A value such as ",14" has an empty name and falls
                // back to Segoe UI.
                string name = font.Split(',')[0].Trim();
                if (name.Length > 0)
                {
                    return name;
                }
            }
            return DEFAULT_FONT_NAME;
        }

        // コントロールのフォントサイズ
        public double FontSizeGet(int number)
        {
            string font = TextSearch("F", number, null);
            double size;
            // The size is the text after the first comma, parsed with the invariant culture so
            // "10.5" reads the same under any locale. A value with no comma, no number or a size
            // of 0 or less gives 12.
            if (font != null && font.IndexOf(',') >= 0
                && double.TryParse(font.Substring(font.IndexOf(',') + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out size)
                && size > 0)
            {
                return size;
            }
            return DEFAULT_FONT_SIZE;
        }

        // 解放（各クラスのデストラクタから呼ばれる。何度呼ばれても例外を投げない）
        public void Dispoase()
        {
            // TextSearch and CaptionGet both check for null, so later lookups return their
            // defaults instead of throwing, and a later Load fills the tables again.
            messageTable = null;
            commonTable = null;
        }
    }
}
