using NLog;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using static MineRel.MainWindowViewModel;


namespace MineRel
{
    /// <summary>
    /// タスク内容
    /// </summary>
    public enum TaskName
    {
        /// <summary>デバイス検知タスク（接続・切断）</summary>
        DETECT_DEVICES = 0,
        /// <summary>メイン画面更新タスク</summary>
        UPDATE_MAIN_WINDOW,
        /// <summary>接続確認スキップフラグトグルタスク</summary>
        SET_SKIPFLG_CHECK,
        /// <summary>終了前処理タスク</summary>
        EXIT
    }

    /// <summary>
    /// 実行処理
    /// </summary>
    public enum ExecProcess
    {
        /// <summary>強制解除</summary>
        FORCE_RELEASE = 0,
        /// <summary>終了前処理</summary>
        CLOSING,
        /// <summary>接続確認スキップ</summary>
        CHECK_SKIP
    }

    /// <summary>
    /// 更新処理実行状態
    /// </summary>
    public enum UpdateExecStatus
    {
        /// <summary>未実施</summary>
        None = 0,
        /// <summary>実行中</summary>
        Executing,
        /// <summary>完了</summary>
        Completed,
        /// <summary>失敗</summary>
        Failed
    }

    /// <summary>
    /// 切替先のタブ
    /// </summary>
    public enum TabType
    {
        /// <summary>Homeタブ</summary>
        Home = 0,
        /// <summary>Connectタブ</summary>
        Connection = 1,
        /// <summary>Buzzerタブ</summary>
        Buzzer = 2,
        /// <summary>GSensorタブ</summary>
        GSensor = 3,
        /// <summary>SDカードタブ</summary>
        SDCard = 4,
        /// <summary>Infoタブ</summary>
        Info = 5,
        /// <summary>Colorタブ</summary>
        Color = 6,
        /// <summary>Debugタブ</summary>
        Debug = 7,
        /// <summary>Updateタブ</summary>
        Update = 8,
        /// <summary>Maintenanceタブ</summary>
        Maintenance = 9
    }

    /// <summary>
    /// 非同期タスクメソッド名
    /// </summary>
    public enum SyncExecTaskName
    {
        /// <summary>接続状態監視タスク</summary>
        CHECK_CONNECT = 0,
        /// <summary>タブ切り替えタスク</summary>
        CHANGE_TAB,
        /// <summary>解除ボタン押下タスク</summary>
        CLICK_RELEASE_BUTTON,
        /// <summary>強制解除メニュー押下タスク</summary>
        FORCE_RELEASE,
        /// <summary>終了メニュー実行タスク</summary>
        EXIT
    }
    
    /// <summary>
    /// バズのマルチベース
    /// </summary>
    public enum BuzzerFrequencyLevel
    {
        /// <summary>無効値</summary>
        InvalidFrequency = -1,
        /// <summary>高（フラット入力）</summary>
        High = 0,
        /// <summary>中（M-Bass入力）</summary>
        Middle,
        /// <summary>低（S-Bass入力）</summary>
        Low
    }

    /// <summary>
    /// ブザーパターン
    /// </summary>
    public enum BuzzerPattern
    {
        /// <summary>無効値</summary>
        InvalidPattern = -1,
        /// <summary>連続</summary>
        Continuous = 0,
        /// <summary>断続</summary>
        Intermitted
    }

    /// <summary>
    /// ブザーパターン-断続の種類
    /// </summary>
    public enum BuzzerPatternIntermittedKind
    {
        /// <summary>断続-種類1</summary>
        IntermittedKind1 = 1,
        /// <summary>断続-種類2</summary>
        IntermittedKind2 = 2
    }

    /// <summary>
    /// Gセンサーの計測周波数値
    /// </summary>
    public enum GSensorMeasurementFrequencyLevel
    {
        /// <summary>1Hz</summary>
        FREQUENCY_1Hz = 1,
        /// <summary>10Hz</summary>
        FREQUENCY_10Hz,
        /// <summary>25Hz</summary>
        FREQUENCY_25Hz,
        /// <summary>50Hz （大阪仕様 Default値）</summary>
        FREQUENCY_50Hz,
        /// <summary>100Hz（東京仕様 Default値）</summary>
        FREQUENCY_100Hz,
        /// <summary>200Hz</summary>
        FREQUENCY_200Hz,
        /// <summary>400Hz</summary>
        FREQUENCY_400Hz,
        /// <summary>1kHz or 5kHz</summary>
        FREQUENCY_1kHN5kL = 9
    }

    /// <summary>
    /// Gセンサーの測定周波数解像度設定
    /// </summary>
    public enum GSensorMeasurementResolutionLevel
    {
        /// <summary>低解像度を使用する（Default）</summary>
        normal = 0,
        /// <summary>高解像度を使用する</summary>
        High,
        /// <summary>低解像度を使用する</summary>
        Low
    }

    /// <summary>
    /// ハイパスフィルタ設定
    /// </summary>
    public enum GSensorMeasurementHPFFrequencyLevel
    {
        /// <summary>ハイパスフィルタ無効（Default）</summary>
        MAX = 0,
        /// <summary>ハイパスフィルター約0.25Hz（10Hz測定時）</summary>
        High,
        /// <summary>ハイパスフィルター約0.5Hz（10Hz測定時）</summary>
        Middle,
        /// <summary>ハイパスフィルター約1Hz（10Hz測定時）</summary>
        Low
    }

    /// <summary>
    /// スリープからの復帰時のハイパスフィルタ
    /// </summary>
    public enum GSensorWakeUpHPFFrequencyLevel
    {
        /// <summary>WakeUpモードのハイパスフィルタ無効化（Default）</summary>
        MAX = 0,
        /// <summary>WakeUpモードのハイパスフィルタ ―0.25Hz（10Hz測定時）</summary>
        High,
        /// <summary>WakeUpモードのハイパスフィルタ ―0.5Hz（10Hz測定時）</summary>
        Middle,
        /// <summary>WakeUpモードのハイパスフィルタ 1Hz（10Hz測定時）</summary>
        Low
    }
    
    /// <summary>
    /// 無線LAN-搭載地域
    /// </summary>
    public enum WiFiRegionKind
    {
        /// <summary>北米</summary>
        NORTH_AMERICA = 1,
        /// <summary>欧州</summary>
        EUROPE = 2,
        /// <summary>日本</summary>
        JAPAN = 3,
        /// <summary>中国</summary>
        CHINA = 4
    }

    /// <summary>
    /// 接続種別
    /// </summary>
    public enum ConnectInterface
    {
        /// <summary>USB通信</summary>
        USB = 0,
        /// <summary>WIFI_Infra通信</summary>
        WIFI,
        /// <summary>Bluetooth通信</summary>
        BLUETOOTH,
        /// <summary>デフォルト値</summary>
        DEFAULT = 9
    }

    /// <summary>
    /// ファーム更新ファイル識別子
    /// </summary>
    public enum UpdateFileType
    {
        /// <summary>接続確認用識別子</summary>
        FIRM = 1,
        /// <summary>通信ファイルタイプ</summary>
        WIFI = 3,
        /// <summary>BOOTファイル</summary>
        BOOT = 6
    }

    /// <summary>
    /// 更新状態
    /// </summary>
    public enum UpdateStatus
    {
        /// <summary>
        /// Normal       : ステータスメッセージ無し
        /// Update       : ”Upddateing...”
        /// Done         : “Done”
        /// Failed       : “Failed”
        /// </summary>

        /// <summary>通常・ステータスメッセージ無し</summary>
        Normal = 0,
        /// <summary>更新中</summary>
        Update,
        /// <summary>更新完了</summary>
        Done,
        /// <summary>更新失敗</summary>
        Failed
    }

    /// <summary>
    /// 接続種別
    /// </summary>
    public enum ConnectKind
    {
        /// <summary>WiFI Infra通信</summary>
        WiFiInfra = 0,
        /// <summary>WiFI P2P通信</summary>
        WiFiPTP,
        /// <summary>Bluetooth通信</summary>
        Bluetooth,
        /// <summary>その他通信</summary>
        Other,
        /// <summary>スキャン中</summary>
        Scan
    }

    /// <summary>
    /// フォーマット状態
    /// </summary>
    public enum FormatState
    {
        /// <summary>アイドル</summary>
        Idle = 0,
        /// <summary>フォーマット中</summary>
        Formatting,
        /// <summary>フォーマット成功</summary>
        Success,
        /// <summary>フォーマット失敗</summary>
        Failed,
        /// <summary>フォーマット処理中タイムアウト</summary>
        Timeout
    }
}
