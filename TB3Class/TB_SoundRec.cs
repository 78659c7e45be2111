/*
 * Records microphone input with NAudio's WaveIn at 44.1 kHz mono. It writes the samples to VD.WAV
 * under the store path only while save mode is on, and posts the selected capture device's peak
 * level to a WPF ProgressBar through the constructing thread's synchronization context. Rec
 * creates the capture once and opens the writer when asked to save. Stop requests the stop and
 * pumps messages until the RecordingStopped handler has closed the writer, disposed the capture
 * and raised the completion flag. A bound slider sets the selected device's master volume while a
 * capture exists. MyThread separately releases waiters on its event three seconds into exec.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Controls;
using NAudio.Wave;
using NAudio.CoreAudioApi;

namespace TB3_Class
{
    /// <summary>
    /// exec blocks its caller for about 13 seconds; threads waiting on mre are released after the
    /// first 3 and the event stays set afterwards.
    /// </summary>
    public class MyThread
    {
        public ManualResetEvent mre;
        public MyThread()
        {
            mre = new ManualResetEvent(false);

        }
        public void exec()
        {
            // Resetting first means a second call to exec holds waiters again for its first 3
            // seconds.
            mre.Reset();
            Thread.Sleep(3000); // 3秒処理
            mre.Set();
            Thread.Sleep(10000); // 10秒処理
        }
    }
    /**
     * 音声データの録音に関するライブラリ
     */
    public class TB_SoundRec
    {
        private Slider volumeSliderProperty;
        private ProgressBar levelMeterProperty;
        private readonly SynchronizationContext synchronizationContext;
        public WasapiCapture wasapiCapture;
        public WaveIn waveCapture; //録音装置
        private WaveFileWriter waveFileWriter; //ファイル保存用
        private string _voiceDataStorePath;   //音声データの一時ファイル保管先
        private bool saveModeFlag; //録音モード状態
        public bool IsRecording { get; set; } //録音中フラグ
        private bool recordingStopCheckFlag;
        private MMDevice selectedInputDeviceProperty;        
        private TB_Localize tbLocalize;

        public Slider volumeSlider
        {
            set
            {
                // The handler follows the slider, so only the slider given last changes the volume.
                if (volumeSliderProperty != null)
                {
                    volumeSliderProperty.ValueChanged -= VolumeSlider_ValueChanged;
                }
                volumeSliderProperty = value;
                if (volumeSliderProperty != null)
                {
                    volumeSliderProperty.ValueChanged += VolumeSlider_ValueChanged;
                }
            }
        }

        private double volumeValueProperty = -1;
        public double volumeValue
        {
            get
            {
                return this.volumeValueProperty;
            }
            set
            {
                this.volumeValueProperty = value;
            }
        }

        public ProgressBar levelMeter
        {
            get
            {
                return levelMeterProperty;
            }
            set
            {
                levelMeterProperty = value;
            }
        }

        //音声データの一時ファイル保管先のプロパティ
        public string VoiceDataStorePath
        {
            get
            {
                return this._voiceDataStorePath;
            }
            set
            {
                this._voiceDataStorePath = value;
            }
        }

        public IEnumerable<MMDevice> captureDevices { get; private set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TB_SoundRec(string storePath)
        {
            tbLocalize = new TB_Localize("3010");

            //音声データの一時ファイル保管先を設定
            VoiceDataStorePath = storePath;

            // Meter updates are posted to this context, so the instance has to be built on the
            // thread that owns the ProgressBar.
            synchronizationContext = SynchronizationContext.Current;

            try
            {
                //IEnumrable<MMDevice>の用意
                MMDeviceEnumerator captureDevicesEnumerator = new MMDeviceEnumerator();
                // ToArray takes a snapshot of the devices active at construction; devices plugged
                // in later are not listed.
                captureDevices = captureDevicesEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();

                //既定の入力デバイスを初期利用のデバイスとして用意
                MMDevice defaultDevice = captureDevicesEnumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
                // Matching by ID makes the selection one of the instances in captureDevices; if
                // the default is not among them the selection is null.
                selectedInputDeviceProperty = captureDevices.FirstOrDefault(c => c.ID == defaultDevice.ID);
            }
            catch (Exception e)
            {
                // Any enumeration failure, including having no default capture device, surfaces as
                // a single COMException carrying the cause.
                throw new COMException("Input Device Nothing", e);
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~TB_SoundRec()
        {
            // Stop waits through the message loop, which the finalizer thread does not run, so the
            // stop is only requested here.
            IsRecording = false;
            waveCapture?.StopRecording();
            tbLocalize.Dispoase();
        }

        /// <summary>
        /// 録音関数
        /// </summary>
        /// <param name="flag"></param>
        public bool Rec(bool flag)
        {
            //録音モード状態（保管前はfalse）
            saveModeFlag = flag;

            try
            {
                //録音中でないとき
                if(waveCapture == null)
                {
                    // A capture is created only when none exists, so calling Rec again while
                    // recording only changes saveModeFlag; e.g. Rec(false) then Rec(true) keeps
                    // the same capture and starts writing from that point.
                    waveCapture = new WaveIn();
                    waveCapture.WaveFormat = new WaveFormat(44100, 1);
                    waveCapture.DataAvailable += waveCapture_DataAvailable;
                    waveCapture.RecordingStopped += waveCapture_RecordingStopped;
                    IsRecording = true;
                    //録音開始
                    waveCapture.StartRecording();
                }

                // An open writer keeps appending; a new one is made only in save mode. The path is
                // concatenated directly, so VoiceDataStorePath needs its trailing separator.
                if(waveFileWriter == null)
                {
                    //録音保存状態なら一時保存ファイルを生成
                    if (saveModeFlag)
                    {
                        //新規保存
                        waveFileWriter = new WaveFileWriter($"{VoiceDataStorePath}VD.WAV", waveCapture.WaveFormat);
                    }
                }
            }
            catch(Exception e)
            {
                //オーディオ再生・レコーダーの初期化ができませんでした
                Console.WriteLine(e);
                // On failure a localized error message is shown and false returned; a capture
                // assigned before the failure stays in the field.
                tbLocalize.MessageSearch("E", 0, null, false);
                return false;
            }
            return true;
        }
        
        public WaveFileWriter GetWaveFileWriter()
        {
            return waveFileWriter;
        }

        /// <summary>
        /// 録音停止＆メモリ開放
        /// </summary>
        public void Stop()
        {
            // Cleared first so DataAvailable stops writing to the file even before the device has
            // stopped.
            IsRecording = false;
            if (waveCapture != null)
            {
                recordingStopCheckFlag = false; //録音停止フラグを下げる

                //録音停止を要求し、停止後にメモリ開放を行う
                waveCapture.StopRecording();

                //処理要求後、処理が終わるまでループ
                while (!recordingStopCheckFlag)
                {
                    // RecordingStopped arrives through the message loop, so pumping it here is
                    // what lets recordingStopCheckFlag become true; without it this loop would not
                    // end.
                    System.Windows.Forms.Application.DoEvents();
                }              
            }
        }

        /// <summary>
        /// メモリ開放後の処理
        /// </summary>
        private void waveCapture_RecordingStopped(object sender, StoppedEventArgs e)
        {
            //録音保存状態なら一時保存ファイルを開放
            // An open writer is released too when Rec(false) has switched the recording to
            // monitoring only, so the next Rec(true) starts a new file.
            if (saveModeFlag || waveFileWriter != null)
            {
                // Cleared so the next capture writes nothing until Rec(true) is called again.
                saveModeFlag = false;
                if(waveFileWriter != null)
                {
                    waveFileWriter.Dispose(); //ファイルストリームを閉じる
                    waveFileWriter = null;
                }
            }

            //メモリ開放
            if(waveCapture != null)
            {
                waveCapture.Dispose();
                waveCapture = null;
            }

            // Raised only after both releases, so Stop returns once the writer and the capture are
            // gone.
            recordingStopCheckFlag = true;//録音停止フラグを上げる
        }

        //録音ファイルの消去
        public bool EraseDrawDataRange(long start, long end = 0)
        {
            //変な量の時は終了
            if(start > end && end != 0)
            {
                // A start beyond a nonzero end is rejected without touching the file.
                return false;
            }

            long dataLen = waveFileWriter.Length;

            //指定された範囲のデータを削除
            dataLen = (long)(dataLen * (double)start / (double)end);
            waveFileWriter.SetLength(dataLen);

            return true;
        }

        /// <summary>
        /// 録音データの処理
        /// </summary>
        private void waveCapture_DataAvailable(object sender, WaveInEventArgs e)
        {
            // Both flags must hold: after Stop clears IsRecording, buffers still arriving only
            // feed the meter.
            if (saveModeFlag && IsRecording)
            {
                //ファイル保存
                if (waveFileWriter != null)
                {
                    waveFileWriter.Write(e.Buffer, 0, e.BytesRecorded);
                    // Flushing after each buffer keeps the file on disk current with what has been
                    // captured.
                    waveFileWriter.Flush();
                }
            }
            UpdatePeakMeter(); // ProgressBarを更新
        }

        /// <summary>
        /// WaveInのDataAvailableイベントハンドラのなかでプログレスバーを更新する．
        /// この処理は録音を行ってるスレッドから呼ばれる点に注意．
        /// </summary>
        private void UpdatePeakMeter()
        {
            // The handler runs on the recording thread, so the update is posted to the UI context.
            // The peak (0 to 1) is scaled to 0 to 100, e.g. 0.237 becomes 24.
            synchronizationContext.Post(_ =>
            {
                levelMeterProperty.Value =
                Math.Round(selectedInputDeviceProperty.AudioMeterInformation.MasterPeakValue * 100);
            },
            state: null);
        }

        public MMDevice selectedInputDevice
            {
            get
            {
                return this.selectedInputDeviceProperty;
            }
            set
            {
                // Only the field changes: the meter and the volume slider follow the new device,
                // while a running WaveIn is not switched.
                if (this.selectedInputDeviceProperty != value)
                {
                    this.selectedInputDeviceProperty = value;
                }
            }
        }


        /// <summary>
        /// マスターボリュームを変更した場合の挙動
        /// </summary>
        private void VolumeSlider_ValueChanged(object sender, EventArgs e)
        {
            if (waveCapture != null)
            {
                // MasterVolumeLevelScalar takes 0.0 to 1.0, so the slider's range has to match.
                // Changes made while no capture exists are ignored.
                this.selectedInputDeviceProperty.AudioEndpointVolume.MasterVolumeLevelScalar =
                    (float)(sender as Slider).Value;
            }
        }
    }

}
