/*
 * Holds the RIFF, fmt and data chunk fields read from a WAV file header, with a computed play
 * time, as plain public fields with no checks.
 */
namespace TeachBoard.Common.Sound
{
    /// <summary>
    /// WAVヘッダー情報 (WaveFileReader.GetWaveHeaderInfo)
    /// </summary>
    public class WaveHeaderObj
    {
        public string riffHeader;
        public int fileSize;
        public string waveHeader;
        public string fmtChank;
        public int fmtChankSize;
        public short formatID;
        public short channel;
        public int sampleRate;
        public int bytePerSec;
        public short blockSize;
        public short bitPerSample;
        public string dataChank;
        public int dataChankSize;

        /// <summary>
        /// 再生時間(ms)。RIFF/WAVEでない場合は0
        /// </summary>
        public int PlayTimeMs;
    }//WaveHeaderObj

}//Common.Sound
