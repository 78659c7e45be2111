/*
 * Finds complete blocks in a block directory, turns a block name back into its file paths, and
 * reads one block's files from chosen paths. TBSysManager.GetBlockList lists the directory's
 * background, drawing and sound files and keeps each name for which all three exist, returning
 * TBBlock objects. TBBlock.GetResource then rebuilds full paths for such a block in a
 * TBBlockResource. A block is either plain, with its files sharing one name, or default, where
 * each file name carries a type prefix before the shared name. TBOBlockReader works apart from the
 * directory: SetResource checks three given paths, and its getters read those files as bytes,
 * streams or decoded drawing records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using System.Collections.ObjectModel;
// The drawing replay (TeachBoardDrawReproducer_DWB) takes the TeachBoard library's PenMoveData.
using PenMoveData = TeachBoard.Data.PenMoveData;

namespace TB3_System.LORSARIX
{
    public class TBBlock
    {
        /// <summary>
        /// Prefixes that go before a default block's name; GetBlockList strips whichever of them a
        /// found file name starts with, testing CG first, then Mouse, then Sound.
        /// </summary>
        public static readonly string CDATA_BGHEADER = "CG";
        public static readonly string CDATA_MDHEADER = "Mouse";
        public static readonly string CDATA_RSHEADER = "Sound";

        /// <summary>
        /// GetBlockList matches these extensions without regard to case, while GetResource appends
        /// them exactly as written.
        /// </summary>
        public static readonly string CDATA_BGEXT = ".JPG";
        public static readonly string CDATA_MDEXT = ".PMD";
        public static readonly string CDATA_RSEXT = ".MP3";

        /// <summary>
        /// These name further image files that GetResource derives but GetBlockList never requires
        /// to exist.
        /// </summary>
        public static readonly string CDATA_THEXT = ".JPGN";
        public static readonly string CDATA_SUEXT = ".BMP";

        public static readonly string CDATA_THTPEXT = "-TP.JPGN";
        public static readonly string CDATA_SUTPEXT = "-TP.BMP";

        public string BlockDirectory { get; private set; }
        public bool IsDefault { get; private set; }
        public string BlockName { get; private set; }


        public TBBlock(string dir, string name, bool isdef)
        {
            BlockDirectory = dir;
            BlockName = name;
            IsDefault = isdef;
        }

        /// <summary>
        /// Only the in-memory name changes, and IsDefault is cleared, so later GetResource calls
        /// build names without prefixes; no file on disk is renamed here.
        /// </summary>
        public void Rename(string newname)
        {
            BlockName = newname;
            IsDefault = false;
        }



        /// <summary>
        /// Builds seven paths in BlockDirectory from BlockName and does not check that the files
        /// exist. Example: a default block "01" gives CG01.JPG, Mouse01.PMD, Sound01.MP3,
        /// CG01.JPGN, CG01.BMP, CG01-TP.JPGN and CG01-TP.BMP.
        /// </summary>
        public TBBlockResource GetResource()
        {
            string bgname = BlockName + CDATA_BGEXT;
            string mdname = BlockName + CDATA_MDEXT;
            string rsname = BlockName + CDATA_RSEXT;

            string bgthum = BlockName + CDATA_THEXT;
            string bgsubt = BlockName + CDATA_SUEXT;


            string bgtp_jpg = BlockName + CDATA_THTPEXT;
            string bgtp_bmp = BlockName + CDATA_SUTPEXT;


            if (IsDefault)
            {
                bgname = CDATA_BGHEADER + bgname;
                mdname = CDATA_MDHEADER + mdname;
                rsname = CDATA_RSHEADER + rsname;

                // Each of the four extra image names takes the CG prefix, not the Mouse or Sound
                // prefix.
                bgthum = CDATA_BGHEADER + bgthum;
                bgsubt = CDATA_BGHEADER + bgsubt;


                bgtp_jpg = CDATA_BGHEADER + bgtp_jpg;
                bgtp_bmp = CDATA_BGHEADER + bgtp_bmp;

            }

            string bgpath = Path.Combine(BlockDirectory, bgname);
            string mdpath = Path.Combine(BlockDirectory, mdname);
            string rspath = Path.Combine(BlockDirectory, rsname);

            string thpath = Path.Combine(BlockDirectory, bgthum);
            string supath = Path.Combine(BlockDirectory, bgsubt);



            string tjpath = Path.Combine(BlockDirectory, bgtp_jpg);
            string tbpath = Path.Combine(BlockDirectory, bgtp_bmp);


            TBBlockResource resource = new TBBlockResource()
            {
                Background = bgpath,
                MouseDrawing = mdpath,
                RecordSound = rspath,
                DrawBack_JPGN = thpath,
                DrawBack_BMP = supath,
                DrawBack_TPJPGN = tjpath,
                DrawBack_TPBMP = tbpath,

            };


            return resource;
        }

        /// <summary>
        /// Builds the same seven paths in this block's directory for any given name, ignoring
        /// BlockName and IsDefault, so no prefix is ever added; "01" gives 01.JPG, not CG01.JPG.
        /// </summary>
        public TBBlockResource GetResource(string blkname)
        {
            string bgname = blkname + CDATA_BGEXT;
            string mdname = blkname + CDATA_MDEXT;
            string rsname = blkname + CDATA_RSEXT;


            string bgthum = blkname + CDATA_THEXT;
            string bgsubt = blkname + CDATA_SUEXT;



            string bgtp_jpg = blkname + CDATA_THTPEXT;
            string bgtp_bmp = blkname + CDATA_SUTPEXT;



            string bgpath = Path.Combine(BlockDirectory, bgname);
            string mdpath = Path.Combine(BlockDirectory, mdname);
            string rspath = Path.Combine(BlockDirectory, rsname);
            string thpath = Path.Combine(BlockDirectory, bgthum);
            string supath = Path.Combine(BlockDirectory, bgsubt);





            string tjpath = Path.Combine(BlockDirectory, bgtp_jpg);
            string tbpath = Path.Combine(BlockDirectory, bgtp_bmp);


            TBBlockResource resource = new TBBlockResource()
            {
                Background = bgpath,
                MouseDrawing = mdpath,
                RecordSound = rspath,

                DrawBack_JPGN = thpath,
                DrawBack_BMP = supath,
                DrawBack_TPJPGN = tjpath,
                DrawBack_TPBMP = tbpath,

            };


            return resource;
        }
    }

    /// <summary>
    /// Being a struct, it is copied on assignment, and a default instance has every path null.
    /// </summary>
    public struct TBBlockResource
    {
        public string Background { get; set; }
        public string MouseDrawing { get; set; }
        public string RecordSound { get; set; }

        public string DrawBack_JPGN { get; set; }
        public string DrawBack_BMP { get; set; }

        public string DrawBack_TPJPGN { get; set; }
        public string DrawBack_TPBMP { get; set; }
    }

    //오프라인블록(ex:씽크블럭 파일)리더
    public class TBOBlockReader
    {
        /// <summary>
        /// Listed in lower case because CheckResource lowercases each extension before comparing.
        /// </summary>
        public static readonly ReadOnlyCollection<string> TB_IEXTENSIONS = Array.AsReadOnly(
                             new string[] { ".jpg", ".jpeg", ".png" });
        public static readonly ReadOnlyCollection<string> TB_AEXTENSIONS = Array.AsReadOnly(
                             new string[] { ".mp3", ".wav", ".wave" });

        public static readonly string TB_DEXTENSION = ".pmd";

        public string BackgroundPath { get; private set; }
        public string DrawingPath { get; private set; }
        public string AudioPath { get; private set; }

        /// <summary>
        /// With empty paths every getter returns null, and GetDrawingTime returns 0, until
        /// SetResource succeeds.
        /// </summary>
        public TBOBlockReader()
        {
            BackgroundPath = string.Empty;
            DrawingPath = string.Empty;
            AudioPath = string.Empty;
        }

        /// <summary>
        /// Stores the three paths only if all of them pass CheckResource; on false, any previously
        /// stored paths stay as they were.
        /// </summary>
        public bool SetResource(string bkpath, string dwpath, string aupath)
        {
            if (CheckResource(bkpath, dwpath, aupath) == false) return false;

            BackgroundPath = bkpath;
            DrawingPath = dwpath;
            AudioPath = aupath;

            return true;
        }

        private bool CheckResource(string bkpath, string dwpath, string aupath)
        {
            // One missing file rejects all three before any extension is examined.
            if (!File.Exists(bkpath) || !File.Exists(dwpath) || !File.Exists(aupath))
                return false;

            string extension = string.Empty;

            // The extension includes the dot: "photo.JPEG" gives ".jpeg", which passes, while a
            // name with no extension gives "" and fails.
            extension = Path.GetExtension(bkpath).ToLower();
            if (TB_IEXTENSIONS.Contains(extension) == false)
                return false;

            extension = Path.GetExtension(dwpath).ToLower();
            if (TB_DEXTENSION.Equals(extension) == false)
                return false;

            extension = Path.GetExtension(aupath).ToLower();
            if (TB_AEXTENSIONS.Contains(extension) == false)
                return false;

            return true;

        }

        /// <summary>
        /// The whole file is read into memory first, so the returned stream does not hold the file
        /// open.
        /// </summary>
        public Stream GetBackgroundResource()
        {
            if (string.IsNullOrEmpty(BackgroundPath) || !File.Exists(BackgroundPath))
                return null;

            return new MemoryStream(GetBackgroundData());
        }

        /// <summary>
        /// Returns null when no path is set or the file is gone; otherwise decodes every whole
        /// record in the file.
        /// </summary>
        public IList<PenMoveData> GetDrawingResource()
        {
            if (string.IsNullOrEmpty(DrawingPath) || !File.Exists(DrawingPath))
                return null;

            return DeserializePMD(GetDrawingData());
        }

        public Stream GetAudioResource()
        {
            if (string.IsNullOrEmpty(AudioPath) || !File.Exists(AudioPath))
                return null;

            return new MemoryStream(GetAudioData());
        }

        /// <summary>
        /// Each call rereads the file from disk, and existence is checked again because the file
        /// may be removed after SetResource.
        /// </summary>
        public byte[] GetBackgroundData()
        {
            if (string.IsNullOrEmpty(BackgroundPath) || !File.Exists(BackgroundPath))
                return null;

            return File.ReadAllBytes(BackgroundPath);
        }

        public byte[] GetDrawingData()
        {
            if (string.IsNullOrEmpty(DrawingPath) || !File.Exists(DrawingPath))
                return null;

            return File.ReadAllBytes(DrawingPath);
        }

        public byte[] GetAudioData()
        {
            if (string.IsNullOrEmpty(AudioPath) || !File.Exists(AudioPath))
                return null;

            return File.ReadAllBytes(AudioPath);
        }

        /// <summary>
        /// Derived from the file size alone, not from record contents.
        /// </summary>
        public TimeSpan GetDrawingDuration()
        {
            return TimeSpan.FromMilliseconds(GetDrawingTime());
        }

        /// <summary>
        /// Each 12-byte record stands for 10 ms after a 4-byte header. For example, a 124-byte file
        /// gives (124-4)/12 = 10 records, which is 100 ms. It is 0 when no valid path is set or the
        /// file has since gone.
        /// </summary>
        public int GetDrawingTime()
        {
            byte[] drawdata = GetDrawingData();
            if (drawdata == null) return 0;
            // Integer division drops a partial trailing record, so any file under 16 bytes yields
            // 0 ms.
            return ((drawdata.Length - 4) / 12) * 10;
        }

        /// <summary>
        /// Skips the 4-byte header without using its value, then reads (length-4)/12 records, each
        /// three little-endian Int32 values passed in file order to the PenMoveData constructor.
        /// Bytes after the last whole record are ignored, and data shorter than 4 bytes makes the
        /// first ReadInt32 throw EndOfStreamException.
        /// </summary>
        internal static IList<PenMoveData> DeserializePMD(byte[] drawdata)
        {
            List<PenMoveData> pmdlist = new List<PenMoveData>();

            using (var memstream = new MemoryStream(drawdata))
            using (var binreader = new BinaryReader(memstream, Encoding.ASCII))
            {
                binreader.ReadInt32();

                // This is the same record count GetDrawingTime uses, so the list length times 10
                // ms equals the reported duration.
                long datasize = (memstream.Length - 4) / 12;

                for (int i = 0; i < datasize; i++)
                {
                    PenMoveData pmd = new PenMoveData(
                        binreader.ReadInt32(),
                        binreader.ReadInt32(),
                        binreader.ReadInt32());

                    pmdlist.Add(pmd);
                }

                return pmdlist;
            }
        }

    }


    //블록 디렉토리에 있는 파일을 리스팅하는 시스템 매니저
    internal class TBSysManager
    {


        /// <summary>
        /// Returns null, not an empty list, when any of the three file kinds is absent, because the
        /// shortest list is then empty.
        /// </summary>
        public static IList<TBBlock> GetBlockList(string blockpath)
        {
            IList<string> bglist = GetBackgroundList(blockpath);
            IList<string> mdlist = GetMouseDrawList(blockpath);
            IList<string> rslist = GetRecordSoundList(blockpath);

            // Walks the shortest list because every complete block needs one file of each kind; on
            // a tie, OrderBy keeps array order, so backgrounds come before drawings.
            IList<string> smlist = new[] { bglist, mdlist, rslist }.OrderBy(list => list.Count).First();

            if (smlist == null || smlist.Count == 0) return null;

            List<TBBlock> blocklist = new List<TBBlock>();

            for (int i = 0; i < smlist.Count; i++)
            {

                string fname = Path.GetFileNameWithoutExtension(smlist[i]);


                // Names are compared case-sensitively here, although the extension filter ignores
                // case.
                if (bglist.Any(bgf => fname.Equals(Path.GetFileNameWithoutExtension(bgf))) &&
                    mdlist.Any(mdf => fname.Equals(Path.GetFileNameWithoutExtension(mdf))) &&
                    rslist.Any(rsf => fname.Equals(Path.GetFileNameWithoutExtension(rsf))))
                {
                    blocklist.Add(new TBBlock(blockpath, fname, false));

                    continue;
                }


                // Example: for "Sound01.MP3", "Sound01" has no plain match, so the prefix is
                // stripped to "01", and the block is added as default only if CG01, Mouse01 and
                // Sound01 all exist. Names starting with none of the prefixes are skipped.
                if (fname.StartsWith(TBBlock.CDATA_BGHEADER))
                {
                    fname = fname.Substring(TBBlock.CDATA_BGHEADER.Length);
                }
                else if (fname.StartsWith(TBBlock.CDATA_MDHEADER))
                {
                    fname = fname.Substring(TBBlock.CDATA_MDHEADER.Length);
                }
                else if (fname.StartsWith(TBBlock.CDATA_RSHEADER))
                {
                    fname = fname.Substring(TBBlock.CDATA_RSHEADER.Length);
                }
                else continue;

                if (bglist.Any(bgf => (TBBlock.CDATA_BGHEADER + fname).Equals(Path.GetFileNameWithoutExtension(bgf))) &&
                    mdlist.Any(mdf => (TBBlock.CDATA_MDHEADER + fname).Equals(Path.GetFileNameWithoutExtension(mdf))) &&
                    rslist.Any(rsf => (TBBlock.CDATA_RSHEADER + fname).Equals(Path.GetFileNameWithoutExtension(rsf))))
                {


                    blocklist.Add(new TBBlock(blockpath, fname, true));
                }

            }

            return blocklist;
        }

        /// <summary>
        /// Returns full paths of top-level files ending in .JPG in any case;
        /// Directory.EnumerateFiles throws if the directory does not exist.
        /// </summary>
        internal static IList<string> GetBackgroundList(string blockpath)
        {
            return (from sf in Directory.EnumerateFiles(blockpath, "*", SearchOption.TopDirectoryOnly)
                    where sf.EndsWith(TBBlock.CDATA_BGEXT, StringComparison.OrdinalIgnoreCase)
                    select sf).ToList();
        }

        /// <summary>
        /// Same filter as GetBackgroundList, but for .PMD files.
        /// </summary>
        internal static IList<string> GetMouseDrawList(string blockpath)
        {
            return (from sf in Directory.EnumerateFiles(blockpath, "*", SearchOption.TopDirectoryOnly)
                    where sf.EndsWith(TBBlock.CDATA_MDEXT, StringComparison.OrdinalIgnoreCase)
                    select sf).ToList();
        }

        /// <summary>
        /// Same filter as GetBackgroundList, but for .MP3 files.
        /// </summary>
        internal static IList<string> GetRecordSoundList(string blockpath)
        {
            return (from sf in Directory.EnumerateFiles(blockpath, "*", SearchOption.TopDirectoryOnly)
                    where sf.EndsWith(TBBlock.CDATA_RSEXT, StringComparison.OrdinalIgnoreCase)
                    select sf).ToList();
        }



    }
}
