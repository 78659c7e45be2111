/*
 * Builds content files with the TeachBoardTestData helper and checks them byte by byte with
 * TeachBoardFileReader. One group encodes blocks through the converter and reads the result back.
 * Another rewrites it with TeachBoardFileEditor, either through SetEditData into a chosen folder
 * or through SetAll into the TB_OUTSETTING folder, and a third hand-builds a Windows-style file
 * from an encoded one. The rest covers the reader's exceptions, FileManager's numbering of
 * duplicate names and the reading of drawing records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using TeachBoard.Common;
using TeachBoard.Common.Sound;
using TeachBoard.Data;
using TeachBoard.Decode;
using TeachBoard.Encode;
using Xunit;

namespace TeachBoard.Tests.Library
{
    /// <summary>Encode, read and edit a content file; the reader's error paths.</summary>
    public class TeachBoardFileTests
    {
        /// <summary>Block chunks (image, drawing, sound per block) after the sequence and the FastFacts byte.</summary>
        private static List<byte[]> Chunks(TeachBoardFileReader r)
        {
            var data = r.RawStream.ToArray();
            // The block chunks start one byte past the end of the sequence text, skipping the
            // FastFacts byte; a sequence at offset 200 with length 40 puts the first length at
            // 241.
            int pos = (int)r.tbBlockSequence.Offset + r.tbBlockSequence.Length + 1;
            var ret = new List<byte[]>();
            while (pos < data.Length)
            {
                // Each chunk is a 4-byte length, read by BitConverter in the machine's byte order,
                // followed by that many bytes; the loop runs to the end of the file, so two blocks
                // yield six chunks.
                int len = BitConverter.ToInt32(data, pos);
                ret.Add(data.Skip(pos + 4).Take(len).ToArray());
                pos += 4 + len;
            }
            return ret;
        }

        private static string Text(TeachBoardFileReader r, HeaderPointer p)
            => Encoding.ASCII.GetString(r.RawStream.ToArray(), (int)p.Offset, p.Length);

        private static void AssertSequence(TeachBoardFileReader r, params int[] numbers)
        {
            // Only the block numbers differ between the files tested; the two blocks' file names
            // are the same in all of them.
            Assert.Equal(numbers, r.BlockSequences.Select(s => s.Number));
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, r.BlockSequences.Select(s => s.BackgroundName));
            Assert.Equal(new[] { "a.pmd", "b.pmd" }, r.BlockSequences.Select(s => s.DrawingName));
            Assert.Equal(new[] { "a.mp3", "b.mp3" }, r.BlockSequences.Select(s => s.SoundName));
        }

        [Fact]
        public void ConverterEncodesBlocksAndReaderReadsThemBack()
        {
            using (var d = new TeachBoardTestData())
            {
                var states = new List<EncodeState>();
                var done = d.Encode(states);

                Assert.Equal(EncodeState.Complete, done.State);
                // The output is written next to the inputs, with the TBO-LN extension.
                Assert.Equal(Path.Combine(d.Dir, "lesson.TBO-LN"), done.OutcomePath);
                Assert.Equal(EncodeState.Start, states.First());
                Assert.Contains(EncodeState.Export, states);

                var r = new TeachBoardFileReader(done.OutcomePath);
                AssertSequence(r, 100, 301);
                Assert.True(r.PasswordProtected);
                Assert.False(r.ValidityPeriod);
                Assert.False(r.FastFacts);
                // Encoding writes a Standard edition file; the CRLF test below builds a SchoolSet
                // one by hand.
                Assert.Equal(TeachBoardFileConverter.SystemEditionTypes.Standard, r.SystemEdition);
                // Password bytes: count 3, each byte + 31 + (1, 4, -2).
                Assert.Equal(new byte[] { 3, (byte)('a' + 32), (byte)('b' + 35), (byte)('c' + 29) },
                    r.RawStream.ToArray().Skip((int)r.tbPasswords.Offset).Take(r.tbPasswords.Length));

                var chunks = Chunks(r);
                // Two blocks with three chunks each, in image, drawing, sound order.
                Assert.Equal(6, chunks.Count);
                Assert.Equal(d.JpegA, chunks[0]);
                Assert.Equal(d.PmdA, chunks[1]);
                Assert.Equal(FormatConverter.WavetoMp3(d.WavA, 64), chunks[2]); // WAV encoded at the TBO-LN rate
                Assert.Equal(d.JpegB, chunks[3]);
                Assert.Equal(d.PmdB, chunks[4]);
                // Block B's sound was supplied as MP3 and is stored unchanged, unlike block A's
                // WAV.
                Assert.Equal(d.Mp3B, chunks[5]);
            }
        }

        [Fact]
        public void ConverterReportsFailureWhenEncodingFails()
        {
            using (var d = new TeachBoardTestData())
            {
                var done = d.Encode(missingSound: true);

                Assert.Equal(EncodeState.Failure, done.State);
                // A failed encode leaves no output file behind.
                Assert.False(File.Exists(done.OutcomePath));
                // Without resources the conversion does not start, with the public exception type.
                TeachBoardTestData.WithUiContext(pump =>
                    Assert.Throws<TeachBoardEncodeException>(() => new TeachBoardFileConverter(Path.Combine(d.Dir, "x"), ConvertType.TBOMN).Convert()));
            }
        }

        [Fact]
        public void EditorRewritesPasswordPeriodPausesAndEndScreen()
        {
            using (var d = new TeachBoardTestData())
            {
                var src = new TeachBoardFileReader(d.Encode().OutcomePath);
                var editor = new TeachBoardFileEditor
                {
                    Password = "secret",
                    StartPeriod = new DateTime(2030, 1, 1),
                    EndPeriod = new DateTime(2030, 12, 31),
                    ChapterBlock = new ObservableCollection<string> { "", "Two" },
                    PauseBlock = new ObservableCollection<bool> { false, false },
                    FinalStream = new MemoryStream(d.JpegB),
                };
                // The same reader serves twice: RawStream hands out a fresh stream each time.
                foreach (var sub in new[] { "out1", "out2" })
                {
                    var dir = Directory.CreateDirectory(Path.Combine(d.Dir, sub)).FullName;
                    // Each pass writes into its own folder from the same reader, and both outputs
                    // must pass the same checks.
                    editor.SetEditData(src, dir);

                    var r = new TeachBoardFileReader(Path.Combine(dir, "lesson.TBO-LN"));
                    // After editing, the blocks read as 100 and 101 instead of the encoded 100 and
                    // 301, while the file names stay.
                    AssertSequence(r, 100, 101);
                    Assert.True(r.PasswordProtected);
                    // Seven bytes: the count byte plus the six characters of "secret".
                    Assert.Equal(7, r.tbPasswords.Length);
                    Assert.True(r.ValidityPeriod);
                    // The period field ends with the end date in yyyy/MM/dd form.
                    Assert.EndsWith("2030/12/31", Text(r, r.tbValidityPeriod));
                    // The edit changes only header fields: every block chunk is copied byte for
                    // byte.
                    Assert.Equal(Chunks(src), Chunks(r));
                }
            }
        }

        [Fact]
        public void SetAllReplacesPasswordAndAddsPeriod()
        {
            using (var d = new TeachBoardTestData())
            {
                var src = new TeachBoardFileReader(d.Encode().OutcomePath);

                Assert.True(TeachBoardFileEditor.SetAll(src, new[] { "2031/02/03", "2031/04/05" }, "longer1"));

                // SetAll writes to the TB_OUTSETTING folder under the source's folder and keeps
                // the file name.
                var r = new TeachBoardFileReader(Path.Combine(d.Dir, FileCommons.TB_OUTSETTING, "lesson.TBO-LN"));
                // Eight bytes: the count byte plus seven for "longer1", longer than the
                // three-character password it replaces.
                Assert.Equal(8, r.tbPasswords.Length);
                Assert.True(r.ValidityPeriod);
                Assert.EndsWith("2031/04/05", Text(r, r.tbValidityPeriod));
                // Unlike SetEditData above, SetAll keeps the encoded block numbers 100 and 301.
                AssertSequence(r, 100, 301);
                Assert.Equal(Chunks(src), Chunks(r));
            }
        }

        [Fact]
        public void ReaderAcceptsCrLfSequenceAndSchoolSetEdition()
        {
            using (var d = new TeachBoardTestData())
            {
                var src = new TeachBoardFileReader(d.Encode().OutcomePath);
                var data = src.RawStream.ToArray();
                // As written on Windows: CRLF in the sequence text; edition "04" with the lpf/qsf flags.
                int seq = (int)src.tbBlockSequence.Offset, turk = (int)(src.tbTurkishHelp.Offset + src.tbTurkishHelp.Length);
                // The trailing 0 is dropped, and turning CRLF into LF before LF into CRLF keeps an
                // existing CRLF from becoming CR CR LF.
                var text = Encoding.ASCII.GetString(data, seq, src.tbBlockSequence.Length - 1).Replace("\r\n", "\n").Replace("\n", "\r\n");
                var seqBytes = Encoding.ASCII.GetBytes(text + "\0");
                // Bytes 0 to 9 stay, "04" replaces bytes 10 and 11, then come the header up to the
                // Turkish help and the 8 inserted flag bytes. The rest up to the old length field
                // follows, then the new length and text, then everything after the old sequence,
                // so the chunks are unchanged.
                var built = data.Take(10).Concat(Encoding.ASCII.GetBytes("04")).Concat(data.Skip(12).Take(turk - 12))
                    .Concat(Encoding.ASCII.GetBytes("lpf\u0001qsf\0"))
                    .Concat(data.Skip(turk).Take(seq - 4 - turk)).Concat(BitConverter.GetBytes(seqBytes.Length)).Concat(seqBytes)
                    .Concat(data.Skip(seq + src.tbBlockSequence.Length)).ToArray();

                var r = new TeachBoardFileReader(d.Write("win.TBO-LN", built));
                Assert.Equal(TeachBoardFileConverter.SystemEditionTypes.SchoolSet, r.SystemEdition);
                AssertSequence(r, 100, 301);
                // The longer sequence and the flag bytes shift the chunks, yet Chunks finds the
                // same bytes because it follows the reader's offsets.
                Assert.Equal(Chunks(src), Chunks(r));

                // The editor keeps the 8 flag bytes of a SchoolSet file.
                var dir = Directory.CreateDirectory(Path.Combine(d.Dir, "out")).FullName;
                // Only PauseBlock is set, so no password is written; the edited file keeps its
                // source's name.
                new TeachBoardFileEditor { PauseBlock = new ObservableCollection<bool> { false, true } }.SetEditData(r, dir);
                var edited = new TeachBoardFileReader(Path.Combine(dir, "win.TBO-LN"));
                Assert.Equal(TeachBoardFileConverter.SystemEditionTypes.SchoolSet, edited.SystemEdition);
                Assert.False(edited.PasswordProtected);
                Assert.Equal(Chunks(src), Chunks(edited));
            }
        }

        [Fact]
        public void ReaderRejectsForeignTruncatedAndMissingFiles()
        {
            using (var d = new TeachBoardTestData())
            {
                var good = File.ReadAllBytes(d.Encode().OutcomePath);
                var english = global::TeachBoard.Properties.Resources.ResourceManager;

                // A JPEG's bytes are not a content file; the message is the English FileRead02
                // text from the resources.
                var foreign = Assert.Throws<TeachBoardDecodeException>(() => new TeachBoardFileReader(d.Write("x.TBO-LN", d.JpegA)));
                Assert.Equal(english.GetString("FileRead02_en"), foreign.Message);

                // One byte short of a good file gives the FileRead03 text instead.
                var cut = Assert.Throws<TeachBoardDecodeException>(() => new TeachBoardFileReader(d.Write("cut.TBO-LN", good.Take(good.Length - 1).ToArray())));
                Assert.Equal(english.GetString("FileRead03_en"), cut.Message);

                var missing = Assert.Throws<TeachBoardDecodeException>(() => new TeachBoardFileReader(Path.Combine(d.Dir, "none.TBO-LN")));
                // A missing file is wrapped, with the FileNotFoundException kept as the inner
                // exception.
                Assert.IsType<FileNotFoundException>(missing.InnerException);
            }
        }

        [Fact]
        public void NameSuffixNumberNumbersOnlyTheBaseName()
        {
            using (var d = new TeachBoardTestData())
            {
                // A one-letter base name that also occurs in the extension.
                string first = d.Write("L.TBO-LN", new byte[1]);
                // The number goes before the extension, and the L inside TBO-LN is left alone.
                Assert.Equal(Path.Combine(d.Dir, "L (1).TBO-LN"), FileManager.NameSuffixNumber(first));
                d.Write("L (1).TBO-LN", new byte[1]);
                // Once L (1) exists the next free number is 2, though the call still passes the
                // original name.
                Assert.Equal(Path.Combine(d.Dir, "L (2).TBO-LN"), FileManager.NameSuffixNumber(first));
            }
        }

        [Fact]
        public void GetDrawingResourceReadsPmdRecords()
        {
            using (var d = new TeachBoardTestData())
            {
                // Pmd takes one array per record, here (1, 2, 9) and (-3, 400, -1030), so negative
                // and larger values must read back intact.
                var pmd = TeachBoardFileReader.GetDrawingResource(d.Write("a.pmd", TeachBoardTestData.Pmd(new[] { 1, 2, 9 }, new[] { -3, 400, -1030 })));

                Assert.Equal(new[] { new PenMoveData(1, 2, 9), new PenMoveData(-3, 400, -1030) }, pmd);
                // A file without records gives an empty result, but a missing file or one only 2
                // bytes long throws TeachBoardDecodeException.
                Assert.Empty(TeachBoardFileReader.GetDrawingResource(d.Write("empty.pmd", TeachBoardTestData.Pmd())));
                Assert.Throws<TeachBoardDecodeException>(() => TeachBoardFileReader.GetDrawingResource(Path.Combine(d.Dir, "none.pmd")));
                Assert.Throws<TeachBoardDecodeException>(() => TeachBoardFileReader.GetDrawingResource(d.Write("short.pmd", new byte[2])));
            }
        }
    }
}
