/*
 * Rebuilds TeachBoard files from a TeachBoardFileReader's raw bytes and section positions, where
 * each section's Offset points at its payload, with a 4-byte length just before it and its tag
 * before that. SetEditData streams a new file section by section, copying some parts verbatim and
 * writing a new final screen, password, validity period, chapter text and block sequence, then
 * saves it under the same file name in the export directory. The static Set methods instead splice
 * new password and/or period blocks into a byte copy and write it to a settings subfolder beside
 * the file. The private helpers build the length-prefixed blocks that both paths write.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Globalization;
using TeachBoard.Data;
using TeachBoard.Decode;
using static TeachBoard.Encode.TeachBoardFileConverter;

namespace TeachBoard.Encode {
	public class TeachBoardFileEditor: HeaderCode {

		/// <summary>
		/// Filled by SetEditData and closed at its end, so it cannot be read afterwards.
		/// </summary>
		public MemoryStream EditStream { get; private set; }

		public string Password { get; set; }

		public DateTime? StartPeriod { get; set; }

		public DateTime?EndPeriod { get; set; }

		public ObservableCollection<string> ChapterBlock { get; set; }

		public MemoryStream FinalStream { get; set; }

		/// <summary>
		/// A file path for the final screen image; when set it is used instead of FinalStream.
		/// </summary>
		public string FinalScreen { get; set; }

		public ObservableCollection<bool> PauseBlock { get; set; }


		public TeachBoardFileEditor() {
			Password = null;
			StartPeriod = null;
			EndPeriod = null;
			ChapterBlock = null;
			FinalStream = null;
			FinalScreen = null;
			PauseBlock = null;
		}


		/// <summary>
		/// PauseBlock must be set before calling, and BlockSequences needs at least as many
		/// entries, because assembleSequence walks PauseBlock by index.
		/// </summary>
		public void SetEditData(TeachBoardFileReader tbreader, string exportdir) {
			int offset = 0;
			int readlen = 0;
			var encoder = FileCommons.TB_ENCODE;

			tbreader.RawStream.Position = 0;

			EditStream = new MemoryStream();
			try {
				// Disposing this reader also closes tbreader.RawStream, since it is not opened
				// with leaveOpen, while the writer leaves EditStream open so it can be saved
				// below.
				using (BinaryReader reader = new BinaryReader(tbreader.RawStream, encoder))
				using (BinaryWriter writer = new BinaryWriter(EditStream, encoder, true)) {
					// 最終画面位置取得
					readlen = (int)tbreader.tbTurkishHelp.Offset + tbreader.tbTurkishHelp.Length;
					// SchoolSet files carry 8 more bytes after that section, which are copied with
					// it.
					if (tbreader.SystemEdition == SystemEditionTypes.SchoolSet) {
						readlen += 8;
					}

					// 最終画面とり出し
					byte[] viewdata = new byte[readlen];
					reader.BaseStream.Position = offset;
					reader.Read(viewdata, 0, readlen);

					writer.Write(viewdata);
					writer.Write(encoder.GetBytes(TB_ENDSCREEN));

					// A 0 flag byte is followed by a 4-byte length and the image bytes, while 0xFF
					// alone marks no final screen.
					if(!string.IsNullOrEmpty(FinalScreen)) {
						writer.Write((byte)0);
						viewdata = File.ReadAllBytes(FinalScreen);
						writer.Write(viewdata.Length);
						writer.Write(viewdata);
					} else if (FinalStream != null) {
						writer.Write((byte)0);
						viewdata = FinalStream.ToArray();
						writer.Write(viewdata.Length);
						writer.Write(viewdata);
					} else {
						writer.Write((byte)0xFF);
					}


					// 基準色位置取得
					offset = (int)tbreader.tbReferenceColor.Offset - 4 - TB_REFERENCECOLOR.Length;
					readlen = tbreader.tbReferenceColor.Length + 4 + TB_REFERENCECOLOR.Length; 

					// 基準色
					viewdata = new byte[readlen];
					reader.BaseStream.Position = offset;
					reader.Read(viewdata, 0, readlen);
					writer.Write(viewdata);
					writer.Write(encoder.GetBytes(TB_PASSWORD));

					if (!string.IsNullOrEmpty(Password)) {
						writer.Write(assemblePasswords(Password));
					} else {
						// Writing the int 0 gives a 4-byte zero length, an empty password block.
						writer.Write(0);
					}

					// パスワード＆有効期間の前プロトコル取得
					offset = (int)tbreader.tbUnusedPeriod.Offset - 4 - TB_UNUSEDPERIOD.Length;
					readlen = tbreader.tbUnusedPeriod.Length + 4 + TB_UNUSEDPERIOD.Length;
					viewdata = new byte[readlen];

					reader.BaseStream.Position = offset;
					reader.Read(viewdata, 0, readlen);
					writer.Write(viewdata);
					writer.Write(encoder.GetBytes(TB_VALIDITYPERIOD));

					// 有効期限取得
					if (StartPeriod!=null && EndPeriod!=null) {
						// Dates are formatted with the invariant culture so the text stays
						// "yyyy/MM/dd" under any locale; a period is written only when both ends
						// are set.
						writer.Write(assembleValidityPeriod(new string[] { ((DateTime)StartPeriod).Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), ((DateTime)EndPeriod).Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) }));
					} else {
						writer.Write(0);
					}

					// 章テキスト
					writer.Write(encoder.GetBytes(TB_CHAPTER));
					if (ChapterBlock != null && ChapterBlock.Count>0) {
						var txt = assembleChapter(ChapterBlock, PauseBlock);
						if (!string.IsNullOrEmpty(txt)) {
							var chaptertext = encoder.GetBytes(txt);
							writer.Write(chaptertext.Length);
							writer.Write(chaptertext);
						}else {
							writer.Write(0);
						}
					}else {
						writer.Write(0);
					}

					// ブロックシーケンス
					var block = assembleSequence(tbreader.BlockSequences, PauseBlock);
					var blockseqtxt = encoder.GetBytes(block);

					// The declared length is one more than the text bytes, and the tail copy below
					// starts one byte past the end of the old block sequence section.
					writer.Write(blockseqtxt.Length + 1);
					writer.Write(blockseqtxt);
					writer.Write(TB_EOF);

					var fastpen = tbreader.FastFacts ? 1 : 0;
					writer.Write((byte)fastpen);
						
						
					// 残りの音声データ取得
					offset = (int)tbreader.tbBlockSequence.Offset + tbreader.tbBlockSequence.Length + 1;
					readlen = (int)(tbreader.Length - offset);
					viewdata = new byte[readlen];
					reader.BaseStream.Position = offset;
					reader.Read(viewdata, 0, readlen);
					writer.Write(viewdata);
				}
			} catch (Exception e) {
				Console.WriteLine(e.Message);
				throw e;
			}

			var outfile = Path.Combine(exportdir, Path.GetFileName(tbreader.ReadPath));
			using (var outstream = new FileStream(outfile, FileMode.Create)) {
				EditStream.WriteTo(outstream);
			}
			EditStream.Close();
			EditStream.Dispose();
		}


		/// <summary>
		/// Runs a password step when a new password is given or the file is already protected (a
		/// null pass then writes an empty block), and likewise for the period. Always returns true.
		/// </summary>
		public static bool SetAll(TeachBoardFileReader tbFile, string[] period, string pass, string filePath ="") {
			var Offset = 0;

			var data = tbFile.RawStream.ToArray();
			if (pass!=null || tbFile.PasswordProtected) {
				var passarray = assemblePasswords(pass);
				// The replaced range begins at the 4-byte length prefix, because the new block
				// carries its own length.
				data = FileDataReplaceRange(data, passarray, (int)tbFile.tbPasswords.Offset - 4 + Offset, (int)tbFile.tbPasswords.Offset + tbFile.tbPasswords.Length + Offset);
				var before = 4 + tbFile.tbPasswords.Length;
				// The file size changes by the new length minus the old length prefix and payload,
				// and that shift moves the next section's position; an old 14-byte block replaced
				// by 13 bytes gives Offset -1.
				Offset += passarray.Length - before;
			}
			if (period!=null || tbFile.ValidityPeriod) {
				var periodarray = assembleValidityPeriod(period);
				data = FileDataReplaceRange(data, periodarray, (int)tbFile.tbValidityPeriod.Offset - 4 + Offset, (int)tbFile.tbValidityPeriod.Offset + tbFile.tbValidityPeriod.Length + Offset);
				var before = 4 + tbFile.tbValidityPeriod.Length;
				Offset += periodarray.Length - before;
			}
			
			if(string.IsNullOrEmpty(filePath)) {
				filePath = tbFile.ReadPath;
			}

			FileOutput(Path.Combine(Path.GetDirectoryName(filePath), FileCommons.TB_OUTSETTING), Path.GetFileName(tbFile.ReadPath), data);

			return true;
		}


		public static bool SetPasswords(TeachBoardFileReader tbFile, string pass, string filePath = "") {
			// Returns true without writing when there is no password to set or clear.
			if (pass==null && !tbFile.PasswordProtected) {
				return true;
			}

			var passarray = assemblePasswords(pass);
			var data = FileDataReplaceRange(tbFile.RawStream.ToArray(), passarray, (int)tbFile.tbPasswords.Offset - 4, (int)tbFile.tbPasswords.Offset + tbFile.tbPasswords.Length);
			if (string.IsNullOrEmpty(filePath)) {
				filePath = tbFile.ReadPath;
			}

			FileOutput(Path.Combine(Path.GetDirectoryName(filePath), FileCommons.TB_OUTPASSWORD), Path.GetFileName(tbFile.ReadPath), data);

			return true;
		}


		public static bool SetValidityPeriod(TeachBoardFileReader tbFile, string[] period, string filePath = "") {
			if (period==null && !tbFile.ValidityPeriod) {
				return true;
			}

			var periodarray = assembleValidityPeriod(period);
			var data = FileDataReplaceRange(tbFile.RawStream.ToArray(), periodarray, (int)tbFile.tbValidityPeriod.Offset - 4, (int)tbFile.tbValidityPeriod.Offset + tbFile.tbValidityPeriod.Length);
			if (string.IsNullOrEmpty(filePath)) {
				filePath = tbFile.ReadPath;
			}

			FileOutput(Path.Combine(Path.GetDirectoryName(filePath), FileCommons.TB_OUTPERIOD), Path.GetFileName(tbFile.ReadPath), data);

			return true;
		}



		/// <summary>
		/// Keeps bytes before prevIdx and from postIdx on; 20 bytes, prevIdx 5, postIdx 9 and 3 new
		/// bytes give 5+3+11 = 19.
		/// </summary>
		private static byte[] FileDataReplaceRange(byte[] filadata, byte[] replacedata, int prevIdx, int postIdx) {
			byte[] prev = filadata.Take(prevIdx).ToArray();
			var post = filadata.Skip(postIdx).ToArray();

			return prev.Concat(replacedata).Concat(post).ToArray();
		}


		private static void FileOutput(string dir, string file, byte[] data) {
			if (!Directory.Exists(dir)) {
				Directory.CreateDirectory(dir);
			}

			File.WriteAllBytes(Path.Combine(dir, file), data);
		}


		/// <summary>
		/// A null pass gives a zero length, and 8 bytes from PasswordsDataCreating give length 9, a
		/// byte 8 and the 8 bytes, 13 in all.
		/// </summary>
		private static byte[] assemblePasswords(string pass) {
			if(pass == null) {
				return BitConverter.GetBytes(0);
			}

			var passtypebit = TeachBoardFileConverter.PasswordsDataCreating(FileCommons.TB_ENCODE.GetBytes(pass));
			var passtype = new byte[] { (byte)passtypebit.Length };
			return BitConverter.GetBytes(passtypebit.Length + 1).Concat(passtype).Concat(passtypebit).ToArray();
		}


		/// <summary>
		/// Needs two entries. Encoded strings of 10 bytes each give an outer length of 28 and 32
		/// bytes in all.
		/// </summary>
		private static byte[] assembleValidityPeriod(string[] period) {
			if(period == null) {
				return BitConverter.GetBytes(0);
			}

			var startperiod = FileCommons.TB_ENCODE.GetBytes(period[0]);
			var sLength = BitConverter.GetBytes(startperiod.Length);

			var endperiod = FileCommons.TB_ENCODE.GetBytes(period[1]);
			var eLength = BitConverter.GetBytes(endperiod.Length);

			return BitConverter.GetBytes(startperiod.Length+sLength.Length+endperiod.Length+eLength.Length).Concat(sLength).Concat(startperiod).Concat(eLength).Concat(endperiod).ToArray();
		}



		/// <summary>
		/// Empty names are skipped, so section numbers count only the kept chapters while Index
		/// keeps the original position; ["A","","C"] gives [0] with Index base+0, [1] with base+2,
		/// then Count=2. pauseList must have an entry for each chapter.
		/// </summary>
		private string assembleChapter(ObservableCollection<string>chapterList, ObservableCollection<bool>pauseList) {
			int idx = 0;
			List<string> chapters = new List<string>();

			for (int i = 0; i < chapterList.Count; i++) {
				if (!string.IsNullOrEmpty(chapterList[i])) {
					int value = (pauseList[i]?PAUSE_NUMBER:USUALLY_NUMBER)+i;
					chapters.Add($"[{idx.ToString()}]{Environment.NewLine}Name={chapterList[i]}{Environment.NewLine}Index={value}{Environment.NewLine}");
					idx++;
				}
			}
			if(chapters.Count>0) {
				// Count is read before this trailer is added, so it counts only chapter sections.
				chapters.Add("[Chapter]" + Environment.NewLine + string.Format("Count={0}", chapters.Count) + Environment.NewLine);
				return string.Join("", chapters.ToArray());
			}else return string.Empty ;
		}

		private string assembleSequence( UsuallySequence[] sequence, ObservableCollection<bool>pauseList) {
			List<string> sequences = new List<string>();

			for(int i=0;i<pauseList.Count;i++) {
				// Uses the same number that assembleChapter gives position i, followed by the
				// background, drawing and sound names, one per line.
				int value = (pauseList[i] ? PAUSE_NUMBER : USUALLY_NUMBER) + i;
				sequences.Add($"{value}{Environment.NewLine}{sequence[i].BackgroundName}{Environment.NewLine}{sequence[i].DrawingName}{Environment.NewLine}{sequence[i].SoundName}{Environment.NewLine}");
			}

			return string.Join("", sequences.ToArray());
		}
	}
}
