using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TB3_Class
{
    public class TB_Sequence
    {
        /// <summary>
        /// Holds the sequence records as a flat list in which every four consecutive strings form
        /// one record, written and read as four text lines.
        /// </summary>
        List<string> sequenceDataList;
        TB_Localize tbLocalize;

        public List<string> sequenceData
        {
            get { return sequenceDataList; }
            set { sequenceDataList = value; }
        }

        /// <summary>
        /// The caller's list is kept by reference, so SequenceFileLoad appends into that same list
        /// and the caller sees the new lines.
        /// </summary>
        public TB_Sequence(List<string> tempSequenceDataList)
        {
            tbLocalize = new TB_Localize("3008");

            sequenceDataList = tempSequenceDataList;
        }

        ~TB_Sequence()
        {
            sequenceDataList = null;
            tbLocalize.Dispoase();
        }

        /// <summary>
        /// Writes the list as Shift-JIS text, then reopens the file to append a single 0x00 byte
        /// that SequenceFileLoad uses as its end marker; returns false after reporting through
        /// tbLocalize if either step throws.
        /// </summary>
        public bool SequenceDataCreate(string fileName)
        {
            using (System.IO.FileStream fileStreamWriter = new System.IO.FileStream(fileName,FileMode.Create, FileAccess.Write, FileShare.Write))
            // Shift-JIS, as TB_Decode writes the file.
            using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(fileStreamWriter, System.Text.Encoding.GetEncoding("shift_jis")))
            {
                //Write 다음 EndOfFile을 쓰자.
                try
                {
                    // Integer division drops any trailing partial record: with 10 strings, 10 / 4
                    // = 2 passes write the first 8 and skip the last 2.
                    for (int i = 0; i < sequenceDataList.Count() / 4; i++)
                    {
                        streamWriter.WriteLine(sequenceDataList[i * 4]);
                        streamWriter.WriteLine(sequenceDataList[i * 4 + 1]);
                        streamWriter.WriteLine(sequenceDataList[i * 4 + 2]);
                        streamWriter.WriteLine(sequenceDataList[i * 4 + 3]);
                    }
                }
                catch (Exception)
                {
                    tbLocalize.MessageSearch("E", (int)TB3_Class.EnumMessage.PARAMETER_FILE_SAVE_FAIL);
                    return false;
                }
            }

            // The text writer has been disposed and flushed by now, so opening with FileMode.Open
            // and seeking to the end places the marker after the last text line.
            using (System.IO.FileStream fileStreamBinary = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.Write))
            using (System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(fileStreamBinary))
            {
                //바이너리로 EOF를 붙인다.
                try
                {
                    binaryWriter.Seek(0, SeekOrigin.End);
                    binaryWriter.Write((byte)0x00);
                }
                catch (Exception)
                {
                    tbLocalize.MessageSearch("E", (int)TB3_Class.EnumMessage.PARAMETER_FILE_SAVE_FAIL);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Appends the file's lines to sequenceDataList without clearing it first, so loading twice
        /// into one list duplicates the records.
        /// </summary>
        public bool SequenceFileLoad(string fileName)
        {
            if (File.Exists(fileName))
            {
                using (System.IO.FileStream fileStreamReader = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                // Shift-JIS, as TB_Decode writes the file.
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(fileStreamReader, System.Text.Encoding.GetEncoding("shift_jis")))
                {
                    try
                    {
                        // Each pass reads one four-line record; if the file ends partway through a
                        // record, ReadLine returns null and those nulls are added to the list.
                        while (!streamReader.EndOfStream)
                        {
                            string tempLine = streamReader.ReadLine();
                            sequenceDataList.Add(tempLine);

                            tempLine = streamReader.ReadLine();
                            sequenceDataList.Add(tempLine);

                            tempLine = streamReader.ReadLine();
                            sequenceDataList.Add(tempLine);

                            tempLine = streamReader.ReadLine();
                            sequenceDataList.Add(tempLine);

                            //EOF를 찾으면 읽기를 종료한다.
                            if (streamReader.Peek() == 0x00)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        tbLocalize.MessageSearch("E", (int)TB3_Class.EnumMessage.PARAMETER_FILE_LOAD_FAIL);
                        return false;
                    }
                }
                // Reached when the end of the stream or the marker stops the loop.
                return true;
            }
            else
            {
                // A missing file reports its own message and returns false without touching the
                // list.
                tbLocalize.MessageSearch("E", (int)TB3_Class.EnumMessage.NOT_FOUND_PARAMETER_FILE);
                return false;
            }
        }
    }
}
