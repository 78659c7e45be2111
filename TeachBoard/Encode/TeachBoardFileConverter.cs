/*
 * Packs a list of slide resources (image, drawing, sound, optional chapter name and pause flag)
 * into one binary TBO-LN or TBO-MN file. Callers add resources, then call Convert, which returns
 * at once and does the work on a background task. That task writes a header describing chapters
 * and play order, then each slide's payloads, into a memory stream, and copies the stream to
 * OutputPath. Progress and completion events are marshalled to the scheduler captured when the
 * object was built. The converter's fields are shared with the background task, so resources
 * should not be changed while a conversion is running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using TeachBoard.Common;
using TeachBoard.Common.Image;
using TeachBoard.Common.Sound;
using TeachBoard.Data;

namespace TeachBoard.Encode
{
    /// <summary>
    /// TBO형식의 파일을 변환합니다.
    /// </summary>
    public class TeachBoardFileConverter : HeaderCode, IDisposable
    {
        /// <summary>
        /// Five parallel lists that share one index per slide. AddResource, RemoveAtResource and
        /// ClearResources always change all five together, so their counts stay equal.
        /// </summary>
        private List<string> imageList;
        private List<string> drawList;
        private List<string> soundList;
        private List<string> chapterList;
        private List<bool> pauseList;
        /// <summary>
        /// Captured in the constructor from the calling thread's synchronization context. Every
        /// event raised during encoding is queued here, so handlers run on that thread, usually the
        /// UI thread.
        /// </summary>
        private TaskScheduler uitaskScheduler;
        /// <summary>
        /// Index of the slide being written. It is set by the Convert loop and read by
        /// ConvertingCallback to turn sound-conversion progress into a fractional slide count.
        /// </summary>
        private int blockNumber;
        private bool disposed;

        /// <summary>
        /// 파일의 에디션. SchoolSet(에디션 "04","05") 파일은 반복·속도 재생 정보(lpf, qsf)를 가집니다.
        /// </summary>
        public enum SystemEditionTypes
        {
            Standard,
            SchoolSet
        }

        public event EventHandler<EncodeElapsedEventArgs> EncodeElapsed; // 진행시 이벤트
        public event EventHandler<EncodeCompletionEventArgs> EncodeCompletion; // 진행완료 이벤트

        public string OutputPath { get; private set; } // 출력 경로
        public ConvertType ExtType { get; private set; } // 출력 형식
        public string Passwords { get; private set; } // 암호
        /// <summary>
        /// Counts only the image list, which matches the other lists because they are always
        /// changed together.
        /// </summary>
        public int ResourcesCount { get { return imageList.Count; } } // 컨텐츠 개수

        //확장자 정보
        private Dictionary<ConvertType, string> ExtensionTable = new Dictionary<ConvertType, string>(){
            { ConvertType.TBOLN, "TBO-LN"},
            { ConvertType.TBOMN, "TBO-MN"}
        };

        //사운드 형식 정보
        private Dictionary<string, SoundTypes> SoundTable = new Dictionary<string, SoundTypes>(){
            {".wav", SoundTypes.Wave},
            {".wave", SoundTypes.Wave},
            {".mp3", SoundTypes.Mp3},
        };

        //비트레이트 정보
        private Dictionary<ConvertType, int> BitrateTable = new Dictionary<ConvertType, int>(){
            {ConvertType.TBOLN, 64},
            {ConvertType.TBOMN, 16},
        };

        //protected 메서드
        protected virtual void OnEncodeElapsed(EncodeElapsedEventArgs e) => EncodeElapsed?.Invoke(this, e);
        protected virtual void OnEncodeCompletion(EncodeCompletionEventArgs e) => EncodeCompletion?.Invoke(this, e);

        /// <summary>
        /// TBO형식의 파일 변환 객체를 생성합니다.
        /// </summary>
        /// <param name="output">출력 경로</param>
        /// <param name="type">출력 형식</param>
        /// <param name="pass">암호</param>
        public TeachBoardFileConverter(string output, ConvertType type, string pass = "")
        {
            // Path.ChangeExtension supplies the dot, so "lesson.pptx" becomes "lesson.TBO-LN". A
            // type with no entry in ExtensionTable throws KeyNotFoundException here.
            string ext = Path.ChangeExtension(output, ExtensionTable[type]); //확장자가 다를경우 바로 붙임

            OutputPath = FileManager.NameSuffixNumber(ext); //파일 중복 방지
            ExtType = type;
            Passwords = pass;
            imageList = new List<string>();
            drawList = new List<string>();
            soundList = new List<string>();
            chapterList = new List<string>();
            pauseList = new List<bool>();
            // FromCurrentSynchronizationContext throws InvalidOperationException on a thread
            // without a synchronization context, so the converter must be constructed on such a
            // thread, such as a WPF UI thread.
            uitaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        /// <summary>
        /// 리소스 파일을 추가합니다.
        /// </summary>
        /// <param name="imagePath">이미지 경로</param>
        /// <param name="drawPath">드로잉 경로</param>
        /// <param name="soundPath">사운드 경로</param>
        /// <param name="chapter">메인 슬라이드 유무</param>
        /// <param name="pause">상호작용 유무</param>
        public void AddResource(string imagePath, string drawPath, string soundPath, string chapter = "", bool pause = false)
        {
            imageList.Add(imagePath);
            drawList.Add(drawPath);
            soundList.Add(soundPath);
            chapterList.Add(chapter);
            pauseList.Add(pause);
        }

        /// <summary>
        /// 입력된 위치의 리소스 파일을 삭제합니다.
        /// </summary>
        /// <param name="idx">삭제할 위치</param>
        public void RemoveAtResource(int idx)
        {
            // An index at or past the end is ignored silently. A negative index still reaches
            // RemoveAt and throws.
            if (idx < ResourcesCount)
            {
                imageList.RemoveAt(idx);
                drawList.RemoveAt(idx);
                soundList.RemoveAt(idx);
                chapterList.RemoveAt(idx);
                pauseList.RemoveAt(idx);
            }
        }

        /// <summary>
        /// 모든 리소스 파일을 삭제합니다.
        /// </summary>
        public void ClearResources()
        {
            imageList.Clear();
            drawList.Clear();
            soundList.Clear();
            chapterList.Clear();
            pauseList.Clear();
        }

        /// <summary>
        /// 변환을 시작합니다.
        /// </summary>
        public void Convert()
        {
            // Validation runs on the caller's thread, so a bad setup throws here instead of being
            // reported through EncodeCompletion.
            if (!IntegrityPresence())
            {
                throw new TeachBoardEncodeException("Unable to start the conversion process.");
            }

            int maxCount = 0;
            // The outer task runs on the default scheduler, off the UI thread. Convert returns
            // before encoding finishes, and the result arrives only through EncodeCompletion.
            Task.Factory.StartNew(() => //취소 토큰 등록을 하면 명령줄에서 경고가 발생해서 뺌.
            {
                using (MemoryStream ms = new MemoryStream())
                {
#pragma warning disable IDE0063 // using 문을 단순화합니다.
                    using (BinaryWriter bw = new BinaryWriter(ms, FileCommons.TB_ENCODE))
#pragma warning restore IDE0063 // using 문을 단순화합니다.
                    {
                        // Each event is posted to the UI scheduler and awaited with Wait. The
                        // worker pauses until handlers finish, which keeps events in order. It
                        // also makes it safe for the lambdas to capture the loop variable i and
                        // the running byte count.
                        Task.Factory.StartNew(() =>
                        {
                            OnEncodeElapsed(new EncodeElapsedEventArgs(EncodeState.Start));
                        }, CancellationToken.None, TaskCreationOptions.None, uitaskScheduler).Wait();

                        try
                        {
                            // The header needs the whole resource list up front, because its
                            // chapter and sequence blocks list every slide before any payload is
                            // written.
                            HeaderWriting(bw);
                            maxCount = ResourcesCount;
                            Task.Factory.StartNew(() =>
                            {
                                OnEncodeElapsed(new EncodeElapsedEventArgs(EncodeState.Import, 0.0, maxCount));
                            }, CancellationToken.None, TaskCreationOptions.None, uitaskScheduler).Wait();

                            for (int i = 0; i < ResourcesCount; i++)
                            {
                                blockNumber = i;

                                ResourceWriting(bw, i);
                                Task.Factory.StartNew(() =>
                                {
                                    OnEncodeElapsed(new EncodeElapsedEventArgs(EncodeState.Import, i + 1, maxCount));
                                }, CancellationToken.None, TaskCreationOptions.None, uitaskScheduler).Wait();
                            }

                            // Rewinds the fully built memory stream so the copy below starts at
                            // its first byte.
                            ms.Position = 0;

#pragma warning disable IDE0063 // using 문을 단순화합니다.
                            using (FileStream fs = new FileStream(OutputPath, FileMode.Create, FileAccess.Write))
#pragma warning restore IDE0063 // using 문을 단순화합니다.
                            {
                                byte[] buffer = new byte[8192];
                                long value = 0;
                                long maxbytes = ms.Length;

                                int readbytes;
                                // Copies in 8192-byte chunks and reports Export progress as bytes
                                // written out of ms.Length. For example, a 20000-byte stream gives
                                // reports at 8192, 16384 and 20000.
                                while ((readbytes = ms.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fs.Write(buffer, 0, readbytes);
                                    value += readbytes;
                                    Task.Factory.StartNew(() =>
                                    {
                                        OnEncodeElapsed(new EncodeElapsedEventArgs(EncodeState.Export, value, maxbytes));
                                    }, CancellationToken.None, TaskCreationOptions.None, uitaskScheduler).Wait();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The original exception is kept as InnerException. The continuation
                            // below sees this wrapper as a fault.
                            throw new TeachBoardEncodeException("Encoding Failure", ex);
                        }
                    }
                }
            }).ContinueWith(t =>
            {
                // 인코딩 작업이 실패하면 Complete가 아닌 Failure로 알립니다.
                if (t.IsFaulted)
                {
                    // A faulted task's exception is read here, which also observes it. A failure
                    // is reported through EncodeCompletion rather than thrown to the caller.
                    Console.WriteLine("Encoding Failed..." + t.Exception.GetBaseException().Message);
                    OnEncodeCompletion(new EncodeCompletionEventArgs(EncodeState.Failure, OutputPath));
                    return;
                }
                Console.WriteLine("Encoding Finished...OK");
                OnEncodeCompletion(new EncodeCompletionEventArgs(EncodeState.Complete, OutputPath));
            }, uitaskScheduler);
        }

        //파일 정합성 검사
        private bool IntegrityPresence()
        {
            // Path.GetDirectoryName returns an empty string for a bare file name, and
            // Directory.Exists then returns false, so the output path needs a directory part.
            if (!Directory.Exists(Path.GetDirectoryName(OutputPath))) { return false; }
            if (!(imageList.Count > 0 && drawList.Count > 0 && soundList.Count > 0)) { return false; }
            if (!(imageList.Count == drawList.Count && drawList.Count == soundList.Count)) { return false; }

            return true;
        }

        //헤더 메서드
        private void HeaderWriting(BinaryWriter bw)
        {
            Encoding encode = FileCommons.TB_ENCODE;

            // The block order here fixes the header layout. Each named block is written as its
            // marker bytes followed by a 4-byte little-endian length or value from
            // BinaryWriter.Write(int).
            bw.Write(encode.GetBytes(TB_SYSTEM));
            bw.Write(encode.GetBytes(TB_EDITIONS[1]));
            bw.Write(encode.GetBytes(TB_PLAYERIDS[1]));
            bw.Write(encode.GetBytes(TB_DATAIDS[1]));

            bw.Write(TB_LANGUAGE.Length); //언어 표시 블록
            bw.Write(encode.GetBytes(TB_LANGUAGE));
            bw.Write(0);

            bw.Write(TB_REFERURL.Length); //참조 URL 표시 블록
            bw.Write(TB_REFERURL);
            bw.Write(4);
            bw.Write(0);
            // The ENGLISH and TURKISH resource strings are written as length-prefixed encoded byte
            // runs after the reference URL block.
            byte[] s = encode.GetBytes(Properties.Resources.ENGLISH);
            bw.Write(s.Length);
            bw.Write(s);
            s = encode.GetBytes(Properties.Resources.TURKISH);
            bw.Write(s.Length);
            bw.Write(s);
            s = null;

            bw.Write(encode.GetBytes(TB_ENDSCREEN)); //종료 화면 표시 블록
            bw.Write((byte)255);

            bw.Write(encode.GetBytes(TB_REFERENCECOLOR)); //참조 색상 블록
            bw.Write(TB_URLCOLOR.Length);
            bw.Write(encode.GetBytes(TB_URLCOLOR));

            bw.Write(encode.GetBytes(TB_PASSWORD)); //암호 블록
            if (string.IsNullOrEmpty(Passwords))
            {
                bw.Write(0);
            }
            else
            {
                // The length written is len + 1 because the block holds a one-byte length followed
                // by the transformed password bytes.
                byte[] pass = PasswordsDataCreating(encode.GetBytes(Passwords));
                int len = pass.Length;
                bw.Write(len + 1);
                bw.Write((byte)len);
                bw.Write(pass);
            }

            bw.Write(encode.GetBytes(TB_UNUSEDPERIOD)); //사용 기간 블록
            bw.Write(0);

            bw.Write(encode.GetBytes(TB_VALIDITYPERIOD)); //유효 기간 블록 
            bw.Write(0);

            bw.Write(encode.GetBytes(TB_CHAPTER)); //목차 블록
            // An empty result means no slide has a chapter name, and the block is then written
            // with length 0.
            string chapdata = ChapterDataCreating();
            if (string.IsNullOrEmpty(chapdata))
            {
                bw.Write(0);
            }
            else
            {
                byte[] chapbuf = encode.GetBytes(chapdata);
                bw.Write(chapbuf.Length);
                bw.Write(chapbuf);
            }

            // The sequence text lists block numbers and file names in the same order that Convert
            // writes the payloads, one ResourceWriting call per index.
            string sequence = SequenceDataCreating(); //순서 블록
            byte[] seqBuf = encode.GetBytes(sequence);
            bw.Write(seqBuf.Length + 1);
            bw.Write(seqBuf);

            bw.Write(TB_EOF);
            bw.Write((byte)0);
        }

        //암호 데이터
        internal static byte[] PasswordsDataCreating(byte[] words)
        {
            // Each byte gets 31 plus a position offset added. For example, byte 0 gets 32 and byte
            // 1 gets 35. Past index 7 no case matches, so diff keeps its last value, 6, and every
            // later byte gets 37. The input array is changed in place and returned.
            int length = words.Count();
            int diff = 0;

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0: diff = 1; break;
                    case 1: diff = 4; break;
                    case 2: diff = -2; break;
                    case 3: diff = 2; break;
                    case 4: diff = 1; break;
                    case 5: diff = -1; break;
                    case 6: diff = -4; break;
                    case 7: diff = 6; break;
                }

                byte data = (byte)(31 + diff);
                words[i] = (byte)(words[i] + data);
            }

            return words;
        }

        //챕터 데이터
        private string ChapterDataCreating()
        {
            // idx numbers only the named chapters, so sections are numbered 0, 1, 2 with no gaps
            // even when unnamed slides sit between them.
            int idx = 0;
            List<string> chapterBuffer = new List<string>();
            for (int i = 0; i < chapterList.Count; i++)
            {
                if (!string.IsNullOrEmpty(chapterList[i]))
                {
                    // For example, names "A" at slide 0 and "B" at slide 2, both not paused, give
                    // [0] Name=A Index=USUALLY_NUMBER+0, then [1] Name=B Index=USUALLY_NUMBER+2.
                    chapterBuffer.Add($"[{idx}]{Environment.NewLine}Name={chapterList[i]}{Environment.NewLine}Index={GetBlockNumber(i)}" +
                                      $"{Environment.NewLine}");
                    idx++;
                }
            }

            if (chapterBuffer.Count > 0)  //목록 전체에서 메인 슬라이드가 1개 이상일때 [Chapter] 항목을 추가
            {
                // The [Chapter] summary goes after the sections, and its Count is read before this
                // entry is added, so it equals the number of named slides.
                chapterBuffer.Add($"[Chapter]{Environment.NewLine}Count={chapterBuffer.Count}{Environment.NewLine}");
                return string.Join("", chapterBuffer.ToArray());
            }

            return string.Empty;
        }

        //순서 데이터
        private string SequenceDataCreating()
        {
            List<string> sequenceBuffer = new List<string>();
            for (int i = 0; i < ResourcesCount; i++)
            {
                // Names are rewritten to match what ResourceWriting stores: PNG images are stored
                // as JPEG and non-MP3 sounds as MP3. Only the file name is kept, and the directory
                // is dropped.
                string img = imageList[i];
                if (ImageTypePng(img))
                {
                    img = Path.ChangeExtension(img, ".jpg");
                }
                string sound = soundList[i];
                if (SoundTypeWave(sound))
                {
                    sound = Path.ChangeExtension(sound, ".mp3");
                }

                // Each slide contributes four lines: block number, image name, drawing name and
                // sound name.
                sequenceBuffer.Add($"{GetBlockNumber(i)}{Environment.NewLine}{Path.GetFileName(img)}{Environment.NewLine}" +
                                   $"{Path.GetFileName(drawList[i])}{Environment.NewLine}{Path.GetFileName(sound)}{Environment.NewLine}");
            }

            return string.Join("", sequenceBuffer.ToArray());
        }

        private bool ImageTypePng(string img)
        {
            if (Path.GetExtension(img).ToLower().Equals(".png"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any extension other than .mp3, in any letter case, counts as wave and is sent through
        /// the MP3 conversion.
        /// </summary>
        private bool SoundTypeWave(string sound)
        {
            if (Path.GetExtension(sound).ToLower().Equals(".mp3"))
            {
                return false;
            }

            return true;
        }

        //블록 넘버 가져오기
        private int GetBlockNumber(int idx)
        {
            // Paused slides are numbered from PAUSE_NUMBER and others from USUALLY_NUMBER. Both
            // add the slide index, so the player can tell the two kinds apart by range.
            if (pauseList[idx])
            {
                return PAUSE_NUMBER + idx;
            }

            return USUALLY_NUMBER + idx;
        }

        //리소스 쓰기
        private void ResourceWriting(BinaryWriter bw, int index)
        {
            byte[] image;
            if (ImageTypePng(imageList[index]))
            {
                image = PngToJpeg(imageList[index]);
            }
            else
            {
                image = File.ReadAllBytes(imageList[index]);
            }
            // Each payload is a 4-byte length followed by its bytes. The order is image, drawing,
            // sound.
            bw.Write(image.Length);
            bw.Write(image);

            byte[] draw = File.ReadAllBytes(drawList[index]);
            bw.Write(draw.Length);
            bw.Write(draw);

            byte[] sound;
            if (SoundTypeWave(soundList[index]))
            {
                // The bitrate depends on the output type, 64 for TBO-LN and 16 for TBO-MN.
                // ConvertingCallback reports progress within this slide while the conversion runs.
                sound = FormatConverter.WavetoMp3(File.ReadAllBytes(soundList[index]), BitrateTable[ExtType], ConvertingCallback);
            }
            else
            {
                sound = File.ReadAllBytes(soundList[index]);
            }

            bw.Write(sound.Length);
            bw.Write(sound);
        }

        //PNG를 JPEG로 변환 (WPF 인코더는 이 메서드 안에만 둠: 나머지 ResourceWriting은 WPF 없이 실행됨)
        private byte[] PngToJpeg(string path)
        {
            // The encoder is set to the highest JPEG quality level, 100.
            JpegBitmapEncoder jpgEnc = new JpegBitmapEncoder();
            jpgEnc.QualityLevel = 100;
            return ImageEncoder.EncodeImage(File.ReadAllBytes(path), jpgEnc);
        }

        /// <summary>
        /// 파일 포맷 변환 진행시 업데이트 이벤트를 받습니다.
        /// </summary>
        public void ConvertingCallback(long current, long length)
        {
            // Reports progress as blockNumber plus the fraction done. For example, slide 2 at 500
            // of 1000 bytes reports 2.5 out of ResourcesCount. Like the other progress reports, it
            // blocks until the UI handler has run.
            Task.Factory.StartNew(() =>
            {
                OnEncodeElapsed(new EncodeElapsedEventArgs(EncodeState.Import, blockNumber + (double)current / length, ResourcesCount));
            }, CancellationToken.None, TaskCreationOptions.None, uitaskScheduler).Wait();
        }

        //리소스 해제
        private void Dispose(bool disposing)
        {
            // The disposed flag turns repeat calls into no-ops.
            if (!disposed)
            {
                if (disposing)
                {
                    // Empties every resource list. A converter used after Dispose has no
                    // resources, so Convert fails validation.
                    ClearResources();
                    GC.Collect();
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            // 이 코드를 변경하지 마세요. 'Dispose(bool disposing)' 메서드에 정리 코드를 입력합니다.
            Dispose(disposing: true);
            // Dispose(true) has already done all the cleanup, so no finalization is needed.
            GC.SuppressFinalize(this);
        }
    }
}
