using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TeachBoard.Common.Sound;
using TeachBoardEditor.ViewModel;

namespace TeachBoardEditor.Model
{
    /// <summary>
    /// Block 타입
    /// 각 증감간 PropertyChanged==null 체크
    /// Launch시간 감안해서 스레드 적용
    /// </summary>
    public class ExBlockItem : INotifyPropertyChanged
    {
        #region # Used Variable

        /// <summary>
        /// Filled by SetItemText in array order: edit, pause, chapter.
        /// </summary>
        private string _exedit;
        private string _expause;
        private string _exchapter;

        private BitmapImage _thumbdrawing;
        private string _filename;
        private bool _editsign;
        private bool _stopsign;
        private bool _chaptersign;
        private string _chaptername;

        #endregion


        #region # Property

        public string ExEdit { get { return _exedit; } set { _exedit = value; RaisePropertyChanged(nameof(ExEdit)); } }
        public string ExPause { get { return _expause; } set { _expause = value; RaisePropertyChanged(nameof(ExPause)); } }
        public string ExChapter { get { return _exchapter; } set { _exchapter = value; RaisePropertyChanged(nameof(ExChapter)); } }
        /// <summary> 그리기영역 뷰에서 사용할 ImageSource 값 </summary>
        public BitmapImage ThumbImage { get; private set; }
        /// <summary> 블록영역 뷰에서 사용할 ImageSource 값 </summary>
        public BitmapImage ThumbDrawing { get { return _thumbdrawing; } private set { _thumbdrawing = value; RaisePropertyChanged(nameof(ThumbDrawing)); } }
        /// <summary> 썸네일 가로 크기 </summary>
        public int ThumbWidth { get; private set; }
        /// <summary> 썸네일 세로 크기 </summary>
        public int ThumbHeight { get; private set; }
        /// <summary> 블록 파일명 </summary>
        public string FileName
        {
            get { return _filename; }
            set
            {
                _filename = value;
                RaisePropertyChanged(nameof(FileName));

                // Renames the three resource files on disk whenever all of them exist. The new
                // name is stored and announced before the move, so if a move throws, the property
                // already holds the new name.
                if (IsAllResource())
                    ReplaceAllResource(value);
            }
        }
        /// <summary> 텍스트 편집 진행 여부 </summary>
        public bool EditSign { get { return _editsign; } set { _editsign = value; RaisePropertyChanged(nameof(EditSign)); } }
        /// <summary> 정지 모션 여부 </summary>
        public bool StopSign { get { return _stopsign; } set { _stopsign = value; RaisePropertyChanged(nameof(StopSign)); } }
        /// <summary> 단원 마크 유무 </summary>
        public bool ChapterSign { get { return _chaptersign; } set { _chaptersign = value; RaisePropertyChanged(nameof(ChapterSign)); } }
        /// <summary> 이미지 리소스 경로 </summary>
        public string ImagePath { get; private set; }
        /// <summary> 사운드 리소스 경로 </summary>
        public string SoundPath { get; private set; }
        /// <summary> 드로잉 리소스 경로 </summary>
        public string DrawPath { get; private set; }
        /// <summary> 사운드 플레이타임(ms) </summary>
        public double PlayTimeMillis { get; private set; }
        /// <summary> 사운드 플레이타임 </summary>
        public string PlayTime { get; private set; }
        /// <summary> 리소스 파일 총 크기(바이트)</summary>
        public long FileSizeByte { get; private set; }
        /// <summary> 리소스 파일 총 크기 </summary>
        public string FileSize { get; private set; }
        /// <summary> 최종 수정일 </summary>
        public DateTime DateModified { get; private set; }
        /// <summary> 단원 이름 </summary>
        public string ChapterName { get { return _chaptername; } set { _chaptername = value; RaisePropertyChanged(nameof(ChapterName)); } }

        #endregion


        #region # PropertyChanged 준비

        /// <summary>
        /// 속성 변경알림을 위한 인터페이스 구현
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Nothing is raised while no handler is attached, which is the case during construction.
        /// </summary>
        internal void RaisePropertyChanged(params string[] names)
        {
            if (this.PropertyChanged != null)
                foreach (string p in names)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(p));                

        }

        #endregion


        #region # 클래스 생성자 및 오버라이딩 메서드

        /// <summary>
        /// 생성자
        /// 전체 블록 생성 시 사용
        /// </summary>
        /// <param name="dir">데이터 경로</param>
        /// <param name="item">ItemFactor 구조체</param>
        public ExBlockItem(string dir, ItemFactor item, string[] itemTexts)
        {
            // This must stay before the paths are set. While ImagePath, SoundPath and DrawPath are
            // still null, IsAllResource returns false, so the setter renames nothing here.
            FileName = item.Name;
            ThumbWidth = EditorCommon.FixedThumbWidth;
            ThumbHeight = EditorCommon.FixedThumbHeight;

            ImagePath = Path.Combine(dir, item.Name + item.ImageType);
            SoundPath = Path.Combine(dir, item.Name + item.SoundType);
            DrawPath = Path.Combine(dir, item.Name + item.DrawType);

            ThumbImage = ImageExchanger.GetResizeBitmap(ImagePath, EditorCommon.FixedThumbWidth, EditorCommon.FixedThumbHeight);

            // All three files are expected to exist. File.ReadAllBytes and FileInfo.Length throw
            // if one is missing, and the constructor does not catch it.
            PlayTimeMillis = GetPlayTime(item.SoundType);
            FileSizeByte = GetFileSize();
            PlayTime = PlayTimeConversion(PlayTimeMillis);
            FileSize = FileSizeConversion(FileSizeByte);
            DateModified = File.GetLastWriteTime(DrawPath);
            SetItemText(itemTexts);
            // Runs last because the background task receives this instance, so the paths must
            // already be set.
            SetThumbDrawing();

            // 저장시 편집 여부 판단을 위해 최초 로딩하는 ExBlockItem은 EditSign을 항상 false로 한다.
        }

        /// <summary>
        /// 디버깅 시 Unit명 리턴
        /// </summary>
        /// <returns>유닛 파일명</returns>
        public override string ToString()
        {
            return FileName;
        }

        #endregion


        #region # Method

       

        /// <summary>
        /// 블록 카드에 설정될 Drawng BitmapImage를 비동기적으로 가져온다.
        /// </summary>
        private void SetThumbDrawing()
        {
            // The continuation runs on a thread-pool thread, so ThumbDrawing and its
            // PropertyChanged are raised off the UI thread. A null drawing result leaves
            // ThumbDrawing unset.
            Task.Factory.StartNew(() => ResourcePlayer.FullDrawing(this)).
                ContinueWith(drawRes =>
                {
                    if (drawRes.Result != null)
                        ThumbDrawing = ImageExchanger.GetResizeBitmap(drawRes.Result, EditorCommon.FixedThumbWidth, EditorCommon.FixedThumbHeight);
                });
        }

        /// <summary>
        /// 리소스 재생 시간을 구한다
        /// </summary>
        /// <param name="ext">확장자 타입</param>
        /// <returns>재생 시간</returns>
        private double GetPlayTime(string ext)
        {
            // Only the first entry of EnableSoundType is read as MP3. Any other extension is read
            // as a WAVE header. In both cases the whole file is loaded into memory.
            var soundTypeArr = EditorCommon.EnableSoundType.Split('|');
            if (ext.Equals(soundTypeArr[0]))
            {
                byte[] mp3Bytes = File.ReadAllBytes(SoundPath);
                return Mp3FileReader.GetMp3DurationTime(mp3Bytes, mp3Bytes.Length);
            }

            return WaveFileReader.GetWaveHeaderInfo(File.ReadAllBytes(SoundPath)).PlayTimeMs;
        }

        /// <summary>
        /// 시간을 문자열로 변환한다
        /// </summary>
        /// <param name="time">시간</param>
        /// <returns>문자열</returns>
        internal static string PlayTimeConversion(double time)
        {
            // Example: 83,500 ms gives "00:01:23". Fractional seconds are dropped, and "hh" shows
            // only the hours part, so whole days do not appear.
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(time);
            return timeSpan.ToString(@"hh\:mm\:ss");
        }

        /// <summary>
        /// 파일 사이즈를 구한다.
        /// </summary>
        /// <returns>파일 크기</returns>
        private long GetFileSize()
        {
            FileInfo imageFileInfo = new FileInfo(ImagePath);
            FileInfo soundFileInfo = new FileInfo(SoundPath);
            FileInfo drawFileInfo = new FileInfo(DrawPath);

            // The sum of the image, sound and drawing file sizes.
            return imageFileInfo.Length + soundFileInfo.Length + drawFileInfo.Length;
        }

        /// <summary>
        /// Byte단위의 파일 사이즈를 MB/KB/Byte 형태로 변환한다.
        /// </summary>
        /// <param name="size">파일 크기</param>
        /// <returns>문자열</returns>
        internal static string FileSizeConversion(long size)
        {
            // Uses 1024-based units with one decimal in the current culture. Example: 1,572,864
            // gives "1.5 MB", 2,048 gives "2.0 KB" and 512 gives "512 B".
            const int MBSize = 1024 * 1024;
            const int KBSize = 1024;
            double refSize = size / (double)MBSize;

            if (refSize >= 1)
            {
                return string.Format("{0:f1} MB", refSize);
            }

            refSize = size / (double)KBSize;
            if (refSize >= 1)
            {
                return string.Format("{0:f1} KB", refSize);
            }
            return string.Format("{0} B", size);
        }

        private void SetItemText(string[] itemTexts)
        {
            // A null or short array is tolerated. Texts before the missing index are kept and the
            // rest stay null; for example, two entries set ExEdit and ExPause only.
            try
            {
                ExEdit = itemTexts[0];
                ExPause = itemTexts[1];
                ExChapter = itemTexts[2];
            }
            catch (Exception)
            {
            }
            
        }

        #endregion

        #region # 파일 관리 메서드
        /// <summary>
        /// True only when the image, drawing and sound files all exist.
        /// </summary>
        public bool IsAllResource()
        {
            if (File.Exists(ImagePath) && File.Exists(DrawPath) && File.Exists(SoundPath))
                return true;

            return false;
        }

        public void ReplaceAllResource(string newName)
        {
            // Compared case-sensitively with the image file's name only. Each file keeps its own
            // directory and extension.
            if (!newName.Equals(Path.GetFileNameWithoutExtension(ImagePath)))
            {
                string origin = string.Empty;
                string ext = string.Empty;
                string dest = string.Empty;
                string dir = Path.GetDirectoryName(ImagePath);

                ext = Path.GetExtension(ImagePath);
                dest = Path.Combine(dir, newName + ext);
                // The moves run one at a time. If one throws, for example because the target
                // exists, the earlier files are already renamed and only their paths are updated.
                File.Move(ImagePath, dest);
                ImagePath = dest;

                dir = Path.GetDirectoryName(SoundPath);
                ext = Path.GetExtension(SoundPath);
                dest = Path.Combine(dir, newName + ext);
                File.Move(SoundPath, dest);
                SoundPath = dest;

                dir = Path.GetDirectoryName(DrawPath);
                ext = Path.GetExtension(DrawPath);
                dest = Path.Combine(dir, newName + ext);
                File.Move(DrawPath, dest);
                DrawPath = dest;
            }
        }

        public bool RemoveAllResource()
        {
            try
            {
                // File.Delete does not throw for a missing file, so absent files still count as
                // success. An exception stops the remaining deletes, and the earlier files are
                // already gone.
                File.Delete(ImagePath);
                File.Delete(SoundPath);
                File.Delete(DrawPath);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 얕은 복사를 해준다.
        /// 새로 뽑는 건 리소스 파일명만 전혀 상관이 없다
        /// 참조 형식은 같은 인스턴스를 사용한다.
        /// </summary>
        /// <returns>ExBlockItem</returns>
        public ExBlockItem ShallowCopy()
        {
            // The PropertyChanged backing field is copied too, so the copy notifies the original's
            // subscribers. Setting FileName on the copy moves the files on disk but leaves the
            // original's paths unchanged.
            return MemberwiseClone() as ExBlockItem;
        }
        #endregion
    }
}
