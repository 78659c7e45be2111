using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

using System.Drawing;

namespace TeachBoardEditor.Model
{
    /// <summary>
    /// Helpers for block files. The extension lists come from EditorCommon, separated by '|'.
    /// Entries are compared with the lowercased Path.GetExtension result, so they must include the
    /// leading dot and be lowercase.
    /// </summary>
    static class FileManager
    {
        /// <summary>
        /// 모든 블록 리소스 정보를 리스트 형태로 리턴한다.
        /// </summary>
        /// <param name="dir">경로</param>
        /// <returns>블록리소스구조체 리스트</returns>
        public static List<ItemFactor> GetBlockContents(string dir)
        {
            List<ItemFactor> val = new List<ItemFactor>();
            string[] imageTypeArray = EditorCommon.EnableImageType.Split('|');
            string[] soundTypeArray = EditorCommon.EnableSoundType.Split('|');
            string drawType = EditorCommon.EnableDrawType;

            // 드로잉 확장자 파일을 검출한다.
            foreach (var dirIter in Directory.EnumerateFiles(dir, "*" + drawType))
            {
                // Taken from the file itself. When the pattern's extension has three characters,
                // Windows also returns files whose longer extension starts with it.
                string drType = Path.GetExtension(dirIter);
                string name = Path.GetFileNameWithoutExtension(dirIter);
                // "name.*" catches every file with this base name, so any extra file with the same
                // name causes the block to be skipped.
                string[] findExType = Directory.GetFiles(dir, name + ".*");

                // 같은 이름의 다른 파일이 검출될 가능성도 있어서 파일 개수를 체크한다.
                if (findExType.Length != 3)
                    continue;

                // With exactly three files, two images or two sounds leave the other type empty,
                // and the block is dropped.
                string imType = string.Empty;
                string soType = string.Empty;
                foreach (var extIter in findExType)
                {
                    string ext = Path.GetExtension(extIter).ToLower();

                    if (imageTypeArray.Contains(ext))
                        imType = ext;
                    if (soundTypeArray.Contains(ext))
                        soType = ext;
                }

                // 파일 타입 체크 후 구조체 추가
                if (!(string.IsNullOrEmpty(imType) || string.IsNullOrEmpty(soType)))
                    val.Add(new ItemFactor(name, imType, soType, drType));
            }

            return val;
        }

        /// <summary>
        /// Returns the default ItemFactor unless exactly three files share this name and they are
        /// one image, one sound and one drawing; callers must check for that. Unlike
        /// GetBlockContents, the drawing extension must equal EnableDrawType.
        /// </summary>
        public static ItemFactor GetBlockContent(string dir, string name)
        {
            // 확장자를 포함한 모든 파일 타입을 조사한다.
            string[] existFileInfo = Directory.GetFiles(dir, name + ".*");

            // 블록 파일은 항상 3개다.
            if (existFileInfo.Length != 3)
                return default(ItemFactor);

            // 각 파일타입을 체크한다.
            string[] imageTypeArray = EditorCommon.EnableImageType.Split('|');
            string[] soundTypeArray = EditorCommon.EnableSoundType.Split('|');
            string imageType = string.Empty;
            string soundType = string.Empty;
            string drawType = string.Empty;

            foreach (var iter in existFileInfo)
            {
                string ext = Path.GetExtension(iter).ToLower();

                if (imageTypeArray.Contains(ext))
                    imageType = ext;
                if (soundTypeArray.Contains(ext))
                    soundType = ext;
                if (EditorCommon.EnableDrawType.Equals(ext))
                    drawType = ext;
            }

            // 타입이 일치한지 체크 후 구조체 리턴
            if (!(!string.IsNullOrEmpty(imageType) && !string.IsNullOrEmpty(soundType)) || string.IsNullOrEmpty(drawType))
                return default(ItemFactor);
            return new ItemFactor(name, imageType, soundType, drawType);
        }

        /// <summary>
        /// 파일 확장자 정보로 리소스 종류를 체크한다.
        /// </summary>
        /// <param name="name">파일명(확장자 포함)</param>
        /// <returns>리소스 종류</returns>
        public static ItemType GetItemType(string name)
        {
            string[] imageTypeArray = EditorCommon.EnableImageType.Split('|');
            string[] soundTypeArray = EditorCommon.EnableSoundType.Split('|');

            string ext = Path.GetExtension(name).ToLower();

            // Image is checked first, so an extension present in both lists counts as Image.
            if (imageTypeArray.Contains(ext))
                return ItemType.Image;
            else if (soundTypeArray.Contains(ext))
                return ItemType.Sound;
            else if (EditorCommon.EnableDrawType.Equals(ext))
                return ItemType.Draw;

            return ItemType.Other;
        }

        /// <summary>
        /// 작업 경로에서 새 블록번호를 구한다.
        /// </summary>
        /// <param name="dir">작업경로</param>
        /// <returns>새 블록번호</returns>
        public static int GetNewBlockNumber(string dir)
        {
            int number = 1;
            // Returns the lowest free number and reuses gaps. Example: with 0001, 0002 and 0004
            // present, it returns 3. Past 9999 the name grows to five digits. Each probe lists the
            // directory again.
            while (Directory.EnumerateFiles(dir, string.Format("{0:0000}", number) + ".*").Count() > 0)
                number++;
            return number;
        }

        /// <summary>
        /// 파일이 존재하는지 체크한다.
        /// </summary>
        /// <param name="name">파일명(확장자 포함)</param>
        /// <param name="dir">경우에 따라서는 빈값이 올 수 있다.</param>
        /// <returns>true / false</returns>
        internal static bool CheckFileExists(string name, string dir)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            // 전체 이름의 경로 정보가 입력된 경우는 디폴트 값 유지
            string path = name;
            // An empty dir means name already holds the path, either full or relative to the
            // current directory.
            if (!string.IsNullOrEmpty(dir))     // 파일명만 작성된 경우
                path = Path.Combine(dir, name);
            return File.Exists(path);
        }

        /// <summary>
        /// 파일을 선택하는 대화상자를 출력한다.
        /// </summary>
        /// <param name="title">창 타이틀</param>
        /// <param name="filter">필터 설정</param>
        /// <returns>파일 경로</returns>
        internal static string SelectFile(string title, string filter = "")
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = title;
            if (!string.IsNullOrEmpty(filter))
                dialog.Filter = filter;
            dialog.InitialDirectory = EditorCommon.DesktopOutput;
            // Puts the process's current directory back after the dialog closes.
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.FileName;
            // An empty string means the dialog was cancelled. SaveAsFile and SelectDirectory
            // follow the same rule.
            return string.Empty;
        }

        /// <summary>
        /// 파일 저장 위치 선정 대화상자를 출력한다.
        /// </summary>
        /// <param name="title">대화상자 타이틀</param>
        /// <param name="name">기본 파일이름(이름+확장자)</param>
        /// <param name="filter">필터 설정</param>
        /// <returns>파일 경로</returns>
        internal static string SaveAsFile(string title, string name, string filter = "")
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = title;
            if (!string.IsNullOrEmpty(filter))
                dialog.Filter = filter;
            dialog.InitialDirectory = EditorCommon.DesktopOutput;
            dialog.FileName = name;

            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.FileName;
            return string.Empty;
        }

        /// <summary>
        /// 디렉토리가 없을 때 생성한다
        /// </summary>
        /// <param name="dir">생성할 디렉토리</param>
        /// <returns>생성 결과</returns>
        internal static bool CreateDirectory(string dir)
        {
            // 디렉토리가 존재하면 생성할 필요가 없음.
            if (Directory.Exists(dir))
                return true;

            // 디렉토리를 생성하고 생성 결과를 리턴한다.
            return Directory.CreateDirectory(dir).Exists;
        }

        /// <summary>
        /// 시스템 탐색기의 폴더를 검색한다.
        /// </summary>
        /// <param name="dir">경로</param>
        internal static bool OpenDirectory(string dir)
        {
            if (!Directory.Exists(dir))
                return false;

            try
            {
                // On .NET Framework, a folder path passed here is opened by the shell.
                System.Diagnostics.Process.Start(dir);
                return true;
            }
            catch (Exception eMessage)
            {
                Console.WriteLine(eMessage.Message);
                return false;
            }
        }

        /// <summary>
        /// 디렉토리 선택 대화상자 생성
        /// </summary>
        /// <param name="desc">타이틀 설정</param>
        /// <returns>선택된 디렉토리 경로</returns>
        internal static string SelectDirectory(string desc)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = desc;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return dialog.SelectedPath;
            }
            return string.Empty;
        }

        /// <summary>
        /// 파일 이름으로 사용할 수 없는 문자가 입력되는지 체크
        /// </summary>
        /// <param name="name">문자열</param>
        /// <returns>True : 사용할 수 없는 문자 있음.</returns>
        internal static bool CheckUnavailableFile(string name)
        {
            // Null or empty counts as having no bad characters, so emptiness must be checked
            // separately.
            if (string.IsNullOrEmpty(name))
                return false;

            // Spaces are rejected in addition to Path.GetInvalidFileNameChars.
            if (name.Contains(" "))
                return true;

            return Path.GetInvalidFileNameChars().ToList().Exists(unuse => { return name.Contains(unuse); });
        }

        /// <summary>
        /// 파일 속성 적용
        /// </summary>
        /// <param name="path">경로</param>
        /// <param name="att">속성 정보</param>
        /// <returns>결과</returns>
        internal static bool GrantFileAttributes(string path, FileAttributes att)
        {
            try
            {
                FileAttributes attributes = File.GetAttributes(path);
                // When att holds several flags, HasFlag is true only if all of them are set. The
                // OR below keeps the attributes the file already has.
                if (attributes.HasFlag(att))
                {
                    return true;
                }
                File.SetAttributes(path, attributes | att);
                return true;
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// 오로지 그림파일로만 출력해낸다.
        /// </summary>
        /// <param name="path">저장할 경로</param>
        /// <param name="image">그릴 이미지</param>
        /// <returns>성공 여부</returns>
        internal static bool OutputImageFile(string path, BitmapSource image)
        {
            try
            {
                // 그림 인코더 작성
                // 경로에 있는 확장자 타입에 따라 JPEG, 혹은 PNG 결정
                // 디폴트는 JPEG
                string[] imageTypes = EditorCommon.EnableImageType.Split('|');
                // type becomes the index of the first entry that ends the lowercased path. Indexes
                // 0 and 1 give JPEG at quality 100, and any later index gives PNG. A path matching
                // no entry gets the list length, which also gives PNG when the list has two or
                // more entries.
                int type = 0;
                foreach (var typeStr in imageTypes)
                {
                    if (path.ToLower().EndsWith(typeStr))
                        break;
                    type++;
                }

                BitmapEncoder encoder;
                if (type < 2)
                {
                    encoder = new JpegBitmapEncoder();
                    (encoder as JpegBitmapEncoder).QualityLevel = 100;
                }
                else
                {
                    encoder = new PngBitmapEncoder();
                }

                // FileMode.Create truncates an existing file before encoding, so a failed encode
                // can leave a partial file.
                using (FileStream strm = new FileStream(path, FileMode.Create))
                {
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    encoder.Save(strm);
                }
                return true;
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// 오로지 그림파일로만 출력해낸다.
        /// </summary>
        /// <param name="path">저장할 경로</param>
        /// <param name="image">그릴 이미지</param>
        /// <param name="encoder">출력할 인코더 정보</param>
        /// <returns>성공 여부</returns>
        internal static bool OutputImageFile(string path, BitmapSource image, BitmapEncoder encoder)
        {
            try
            {                
                // A frame is added to the given encoder and the encoder is saved. A BitmapEncoder
                // can be saved only once, so each call needs a new encoder.
                using (FileStream strm = new FileStream(path, FileMode.Create))
                {
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    encoder.Save(strm);
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// 지정된 파일의 아이콘을 리턴한다.
        /// </summary>
        /// <param name="name">파일명</param>
        /// <param name="dir">경로</param>
        internal static Icon GetExeIcon(string name, string dir)
        {
            try
            {
                // Any failure, including a missing file, gives null.
                return Icon.ExtractAssociatedIcon(Path.Combine(dir, name));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
