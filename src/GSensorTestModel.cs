/*
 * Runs an interactive click test of the device's G-sensor. Run calls GSensorTestSTOP first,
 * records the OrigValue of seven G-sensor setting handles and calls WriteBack on each, then calls
 * GSensorTestSTART with the sensitivity byte. It then starts a background loop that polls the
 * sensor every 100 ms and raises IsClick when a click is counted. Stop sets a cancel flag that the
 * loop checks; the loop then calls GSensorTestSTOP and writes the recorded originals back. A
 * failure during setup sets a flag that callers read through GetErrorFlg, and IsClick
 * notifications reach the UI thread through ModelBase.
 */
using System;
using System.Threading.Tasks;

namespace MineRel
{
    public class GSensorTestModel : ModelBase
    {
        /// <summary>
        /// The background polling loop started by Run; Stop waits on it.
        /// </summary>
        private Task task;
        /// <summary>
        /// Set by Stop and checked once per loop cycle; Run clears it before it starts a new loop.
        /// </summary>
        private Boolean cancel;

        /// <summary>
        /// Backing store of IsClick; assigning it directly raises no PropertyChanged.
        /// </summary>
        public Boolean _IsClick { get; set; }

        private ALVERO010Model ALVERO010Model { get; }
        private E2PROMManager E2PROMManager { get; }
        private ALVEROConnectManager ALVEROConnectManager { get; }

        /// <summary>
        /// Set to true by each failure path in Run and read through GetErrorFlg; nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool resultErrorFlg;

        /// <summary>
        /// Each handle is bound by the constructor to one G-sensor offset. It is written with
        /// WriteBack before the test and written again from the Origin copies below afterwards.
        /// </summary>
        private E2PROMUnitByte _GSensorSensitive;
        private E2PROMUnitByte _GSensorWekeUpHPFOn;
        private E2PROMUnitByte _GSensorWakeUpHPFFrequencyState;
        private E2PROMUnitByte _GSensorMeasurementResolutionState;
        private E2PROMUnitByte _GSensorMeasurementHPFOn;
        private E2PROMUnitByte _GSensorMeasurementHPFFrequencyState;
        private E2PROMUnitByte _GSensorMeasurementFrequencyState;

        /// <summary>
        /// Copies of each handle's OrigValue, taken before the test.
        /// GSensorSettingBackToTheOriginal writes these back.
        /// </summary>
        private byte _GSensorSensitiveOrigin { get; set; }
        private byte _GSensorWekeUpHPFOnOrigin { get; set; }
        private byte _GSensorWakeUpHPFFrequencyStateOrigin { get; set; }
        private byte _GSensorMeasurementResolutionStateOrigin { get; set; }
        private byte _GSensorMeasurementHPFOnOrigin { get; set; }
        private byte _GSensorMeasurementHPFFrequencyStateOrigin { get; set; }
        private byte _GSensorMeasurementFrequencyStateOrigin { get; set; }

        /// <summary>
        /// The seven setting handles are created once here, so backup and restore address the same
        /// offsets.
        /// </summary>
        public GSensorTestModel(ALVERO010Model alvero010Model, E2PROMManager e2promManager, ALVEROConnectManager connectManager)
        {
            ALVERO010Model = alvero010Model;
            E2PROMManager = e2promManager;
            ALVEROConnectManager = connectManager;

            _GSensorSensitive = E2PROMManager.FactoryByte(E2PROMConstants.G_SENSOR_CLICK_OFFSET);
            _GSensorWekeUpHPFOn = E2PROMManager.FactoryByte(E2PROMConstants.G_SENSOR_WAKEUP_HPF_OFFSET);
            _GSensorWakeUpHPFFrequencyState = E2PROMManager.FactoryByte(E2PROMConstants.G_SENSOR_WAKEUP_HPF_FREQUENCY_OFFSET);
            _GSensorMeasurementResolutionState = E2PROMManager.FactoryByte(E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_OFFSET);
            _GSensorMeasurementHPFOn = E2PROMManager.FactoryByte(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_OFFSET);
            _GSensorMeasurementHPFFrequencyState = E2PROMManager.FactoryByte(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_FREQUENCY_OFFSET);
            _GSensorMeasurementFrequencyState = E2PROMManager.FactoryByte(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET);
        }

        /// <summary>
        /// Set by the test loop on a background thread; OnPropertyChanged dispatches the
        /// notification to the UI thread.
        /// </summary>
        public Boolean IsClick
        {
            get { return _IsClick; }
            set
            {
                _IsClick = value;
                OnPropertyChanged("IsClick");
            }
        }

        /// <summary>
        /// Must run before GSensorSettingBackToTheOriginal, which writes back the Origin copies
        /// taken here; calling it a second time replaces those copies.
        /// </summary>
        private void GSensorSettingBackupAndOverwrite()
        {
            // GSensor設定のバックアップ
            _GSensorSensitiveOrigin = _GSensorSensitive.OrigValue;
            _GSensorWekeUpHPFOnOrigin = _GSensorWekeUpHPFOn.OrigValue;
            _GSensorWakeUpHPFFrequencyStateOrigin = _GSensorWakeUpHPFFrequencyState.OrigValue;
            _GSensorMeasurementResolutionStateOrigin = _GSensorMeasurementResolutionState.OrigValue;
            _GSensorMeasurementHPFOnOrigin = _GSensorMeasurementHPFOn.OrigValue;
            _GSensorMeasurementHPFFrequencyStateOrigin = _GSensorMeasurementHPFFrequencyState.OrigValue;
            _GSensorMeasurementFrequencyStateOrigin = _GSensorMeasurementFrequencyState.OrigValue;

            // バックアップのデータを上書き
            _GSensorSensitive.WriteBack();
            _GSensorWekeUpHPFOn.WriteBack();
            _GSensorWakeUpHPFFrequencyState.WriteBack();
            _GSensorMeasurementResolutionState.WriteBack();
            _GSensorMeasurementHPFOn.WriteBack();
            _GSensorMeasurementHPFFrequencyState.WriteBack();
            _GSensorMeasurementFrequencyState.WriteBack();
        }

        /// <summary>
        /// Writes the recorded originals through WriteBack while leaving each handle's Value as it
        /// was. It saves the current Values, swaps in the originals, calls WriteBack on all seven,
        /// then puts the saved Values back. WriteBack has to sit between the two swaps, because it
        /// is called while Value holds the original.
        /// </summary>
        private void GSensorSettingBackToTheOriginal()
        {
            // 設定書き換え前の状態を保存
            byte valGSensorSensitiveBefore = _GSensorSensitive.Value;
            byte valGSensorWekeUpHPFOnBefore = _GSensorWekeUpHPFOn.Value;
            byte valGSensorWakeUpHPFFrequencyStateBefore = _GSensorWakeUpHPFFrequencyState.Value;
            byte valGSensorMeasurementResolutionStateBefore = _GSensorMeasurementResolutionState.Value;
            byte valGSensorMeasurementHPFOnBefore = _GSensorMeasurementHPFOn.Value;
            byte valGSensorMeasurementHPFFrequencyStateBefore = _GSensorMeasurementHPFFrequencyState.Value;
            byte valGSensorMeasurementFrequencyStateBefore = _GSensorMeasurementFrequencyState.Value;

            // 一時書き換え
            _GSensorSensitive.Value = _GSensorSensitiveOrigin;
            _GSensorWekeUpHPFOn.Value = _GSensorWekeUpHPFOnOrigin;
            _GSensorWakeUpHPFFrequencyState.Value = _GSensorWakeUpHPFFrequencyStateOrigin;
            _GSensorMeasurementResolutionState.Value = _GSensorMeasurementResolutionStateOrigin;
            _GSensorMeasurementHPFOn.Value = _GSensorMeasurementHPFOnOrigin;
            _GSensorMeasurementHPFFrequencyState.Value = _GSensorMeasurementHPFFrequencyStateOrigin;
            _GSensorMeasurementFrequencyState.Value = _GSensorMeasurementFrequencyStateOrigin;

            // メモリキャッシュにデータ送信
            _GSensorSensitive.WriteBack();
            _GSensorWekeUpHPFOn.WriteBack();
            _GSensorWakeUpHPFFrequencyState.WriteBack();
            _GSensorMeasurementResolutionState.WriteBack();
            _GSensorMeasurementHPFOn.WriteBack();
            _GSensorMeasurementHPFFrequencyState.WriteBack();
            _GSensorMeasurementFrequencyState.WriteBack();

            // 設定書き換え前の状態に戻す
            _GSensorSensitive.Value = valGSensorSensitiveBefore;
            _GSensorWekeUpHPFOn.Value = valGSensorWekeUpHPFOnBefore;
            _GSensorWakeUpHPFFrequencyState.Value = valGSensorWakeUpHPFFrequencyStateBefore;
            _GSensorMeasurementResolutionState.Value = valGSensorMeasurementResolutionStateBefore;
            _GSensorMeasurementHPFOn.Value = valGSensorMeasurementHPFOnBefore;
            _GSensorMeasurementHPFFrequencyState.Value = valGSensorMeasurementHPFFrequencyStateBefore;
            _GSensorMeasurementFrequencyState.Value = valGSensorMeasurementFrequencyStateBefore;
        }

        /// <summary>
        /// タスクを使用したG-SENSORのテスト開始
        /// </summary>
        public void Run()
        {
            ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Run");
            uint ret = 0;
            uint click = 0;
            // Filled by reference by GSensorTestREAD; the loop inspects only the click count.
            uint[] sensorRaw = new uint[6];

            // 停止中のタスクがあるならば
            ret = ALVEROConnectManager.GSensorTestSTOP();
            // A nonzero result here aborts before any setting is touched, so nothing needs
            // restoring.
            if (ret != 0)
            {
                ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Failed to check +B");
                resultErrorFlg = true;
                return;
            }

            // 設定書き換え
            try
            {
                GSensorSettingBackupAndOverwrite();
            }
            catch (Exception)
            {
                // A failed device write leaves the test unstarted, as a failed command does.
                ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Failed to write the test settings");
                resultErrorFlg = true;
                return;
            }

            System.Threading.Thread.Sleep(100);

            // テストコマンド送信
            ret = ALVEROConnectManager.GSensorTestSTART(_GSensorSensitive.Value);
            // On this failure the overwritten settings are restored.
            if (ret != 0)
            {
                ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Failed to check +B");
                resultErrorFlg = true;
                GSensorSettingBackToTheOriginal();
                return;
            }

            // Cancel is reset before the task starts, so a Stop issued right after Run is kept.
            this.cancel = false;
            // クリックえおチェック
            task = Task.Factory.StartNew(() =>
            {
                ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Start test thread");

                // Each cycle sleeps 100 ms, leaves if the device is no longer CONNECTED or cancel
                // is set, clears a raised IsClick, then reads the click count. A click keeps
                // IsClick true for about 600 ms: the 500 ms sleep after setting it, plus the next
                // cycle's 100 ms sleep before the reset.
                while (true)
                {
                    // タスクスイッチ
                    System.Threading.Thread.Sleep(100);

                    // 画面を閉じたら
                    if (ALVERO010Model.State != ALVERO010Model.STATE.CONNECTED)
                    {
                        // Returning here skips the stop command and the settings restore below,
                        // unlike the cancel path.
                        return;
                    }

                    // 中断ボタンを押下した時に終了
                    if (cancel)
                    {
                        // Uses break, not return, so the stop command and restore after the loop
                        // still run.
                        break;
                    }

                    // クリック状態のリセット
                    if (IsClick)
                    {
                        IsClick = false;
                    }

                    // G-SENSORの値を取得 0x809003B4:G-SENSOR pickUpTimer clear.
                    ret = ALVEROConnectManager.GSensorTestREAD(ref click, ref sensorRaw);
                    // A failed read is only logged, and polling goes on in the next cycle.
                    if (ret == 0)
                    {
                        if (0 < click) // しきい値超えたらバンド
                        {
                            ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Clicked");
                            IsClick = true;
                            click = 0;
                            System.Threading.Thread.Sleep(500);
                        }
                    }
                    else
                    {
                        ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Read error");
                    }
                }

                // After the loop, the stop command is sent before the settings are restored, and
                // both run on this background thread.
                ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Stop test thread");

                // 測定終了の命令
                ALVEROConnectManager.GSensorTestSTOP();

                // 設定を元に戻す
                GSensorSettingBackToTheOriginal();

                return;
            });
        }

        /// <summary>
        /// テストモードを停止する
        /// </summary>
        public void Stop()
        {
            ALVEROLogManager.WriteLogDebug("GSensorTestModel;  Stop");
            // 画面を閉じたら
            if (ALVERO010Model.State != ALVERO010Model.STATE.CONNECTED)
            {
                // When the device is no longer connected, cancel is not set; the loop then leaves
                // through its own state check.
                return;
            }

            // Set before the wait so the loop sees it within one 100 ms cycle.
            cancel = true;
            // Waits at most 1000 ms. If the loop is inside its 500 ms click pause and then runs
            // the stop and restore calls, Stop can return before the task ends.
            task.Wait(1000);
        }

        /// <summary>
        /// Reports whether Run hit a failure; once set, the flag stays true for the life of this
        /// object.
        /// </summary>
        public Boolean GetErrorFlg()
        {
            return resultErrorFlg;
        }
    }
}
