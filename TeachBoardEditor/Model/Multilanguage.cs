/*
 * Loads localized UI text and messages. Message lookups create a TB_Localize, load it by header
 * and LCID, query MessageSearch, then call Dispoase. Translation maps a LanguageType to a fixed
 * relative XML file and deserializes it into EditorElements through Inports. CurrentType changes
 * only when that load succeeds. Exports serializes a small sample structure to XML.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using TB3_Class;

namespace TeachBoardEditor.Model
{
    public enum LanguageType
    {
        [Description("English")]
        English = 0,

        [Description("Turkish")]
        Turkish = 1
    }

    public struct LanguageStyle
    {
        public string id;
        public string value;

        public override string ToString()
        {
            return this.value;
        }
    }

    public class MainWindowElements
    {
        public LanguageStyle Title;
    }

    public static class Multilanguage
    {
        #region プロパティ

        public static LanguageType CurrentType { get; private set; }

        #endregion

        #region 公開メソッド

        public static MessageResult GetLangMessage(MessageTypes type, string header, int index, int lcid = -1, string sub = "")
        {
            TB_Localize tbl = new TB_Localize();
            // If loading fails, the result is default(MessageResult), the same value
            // GetAllLangMessage treats as "no message".
            if (!tbl.Load(header, lcid))
            {
                // 読み込みに失敗したら
                return default(MessageResult);
            }

            MessageResult result = tbl.MessageSearch(type, index, string.Empty);
            tbl.Dispoase();

            return result;
        }

        public static List<MessageResult> GetAllLangMessage(MessageTypes type, string header, int lcid = -1)
        {
            List<MessageResult> results = new List<MessageResult>();
            TB_Localize tbl = new TB_Localize();
            if (!tbl.Load(header, lcid))
            {
                // 読み込みに失敗したら
                return results;
            }

            // Indices are read in order from 0 until the first default result or index 10000, so a
            // gap at index n hides every later message.
            int index = 0;
            do
            {
                MessageResult res = tbl.MessageSearch(type, index, string.Empty);

                if (res.Equals(default(MessageResult)))
                {
                    break;
                }

                results.Add(res);
            } while (++index < 10000);

            tbl.Dispoase();

            return results;
        }

        #endregion

        public static EditorElements Translation(LanguageType type)
        {
            string filePath = String.Empty;

            switch (type)
            {
                case LanguageType.English:
                // An unknown enum value falls back to the English file.
                default:
                    filePath = "Editor.en-US";
                    break;
                case LanguageType.Turkish:
                    filePath = "Editor.tr-TR";
                    break;
            }

            EditorElements result = Inports(filePath);

            // On failure, the previous CurrentType is kept, so it always names the last language
            // that loaded successfully.
            if (result != null)
            {
                CurrentType = type;
            }

            return result;
        }

        #region XML関連

        public static EditorElements Inports(string langPath)
        {
            // Returns null, without an exception, for an empty path or a file that does not exist.
            if (String.IsNullOrEmpty(langPath) || !File.Exists(langPath))
                return null;

            try
            {
                using (StreamReader xml_sr = new StreamReader(langPath, new UTF8Encoding(false)))
                {
                    var serializer = new XmlSerializer(typeof(EditorElements));
                    return serializer.Deserialize(xml_sr) as EditorElements;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        public static void Exports()
        {
            // MainWindowElements holds a struct field, so the assignments to Title.id and
            // Title.value change the instance's own copy.
            MainWindowElements mw = new MainWindowElements();
            mw.Title.id = "0001";
            mw.Title.value = "Main Window";

            EditorElements elements = new EditorElements();
            elements.MainWindow = mw;

            // Writes test.xml, relative to the working directory, overwriting it, as UTF-8 without
            // a byte-order mark.
            using (StreamWriter xml_sw = new StreamWriter("test.xml", false, new UTF8Encoding(false)))
            {
                var serializer = new XmlSerializer(typeof(EditorElements));
                serializer.Serialize(xml_sw, elements);
            }
        }

        #endregion
    }
}
