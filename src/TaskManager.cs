/*
 * Runs the tool box's background work as long-lived tasks fed by three static bounded queues, each
 * holding up to 300 items. MainTask handles device detection, main window updates and the skip
 * flag. SyncExecTask runs connection checks, tab changes and device releases one at a time.
 * WindowStateTask applies tool box state changes under a priority rule. A fourth task, started
 * separately through StartCheckConectTasks, queues a connection check every CHECK_CONNECT_INTERVAL
 * ms. Any thread may call the static Push methods. Poll blocks each consumer until work arrives,
 * so StopAllTask also queues exit items besides clearing the continue flags.
 */
using System;
using System.Threading.Tasks;

namespace MineRel
{
    public class TaskManager
    {
        /// <summary>
        /// 接続チェックの間隔[ms]を変更する。
        /// </summary>
        public static int CHECK_CONNECT_INTERVAL
        {   set
            {
                // Logs the old and new interval. The periodic task reads the property on every
                // cycle, so a change applies once its current sleep ends.
                ALVEROLogManager.WriteLogDebug(string.Format("TaskManager;  Change CHECK_CONNECT_INTERVAL >> {0} to {1}", _CHECK_CONNECT_INTERVAL, value));
                _CHECK_CONNECT_INTERVAL = value;
            }
            get
            {
                return _CHECK_CONNECT_INTERVAL;
            }
        }


        /// <summary>
        /// 非同期的なタスク
        /// </summary>
        static ToolBoxQueue<Tuple<TaskName, Object>> MainTaskQueue = new ToolBoxQueue<Tuple<TaskName, Object>>(300);

        /// <summary>
        /// 同期的な実施を要するタスク
        /// </summary>
        static ToolBoxQueue<Tuple<SyncExecTaskName, Object>> SyncExecTaskQueue = new ToolBoxQueue<Tuple<SyncExecTaskName, Object>>(300);

        /// <summary>
        /// メインウィンドウを切替えるタスク
        /// </summary>
        static ToolBoxQueue<Tuple<ToolBoxModel.TOOL_BOX_STATE, int, bool>> WindowStateTaskQueue { get; set; } = new ToolBoxQueue<Tuple<ToolBoxModel.TOOL_BOX_STATE, int, bool>>(300);



        /// <summary>
        /// Defaults to 3000 ms between connection-check requests.
        /// </summary>
        static int _CHECK_CONNECT_INTERVAL { get; set; } = 3000;

        /// <summary>
        /// Target of every queued request; all four loops call into it from background threads.
        /// </summary>
        private ToolBoxModel Model { get; set; }
        private Task MainTask { get; set; }
        private Task SyncExecTask { get; set; }
        private Task WindowStateTask { get; set; }
        private Task PeriodicCheckConnectSignalTask { get; set; }

        /// <summary>
        /// Each loop checks its flag only between items, and Poll blocks while its queue is empty.
        /// Clearing a flag alone therefore does not stop a waiting loop, so StopAllTask also queues
        /// an exit item.
        /// </summary>
        private bool IsContinueCheckConnect { get; set; } = true;
        private bool IsContinueWindowStateTask { get; set; } = true;
        private bool IsContinueMainTask { get; set; } = true;
        private bool IsContinueSyncExecTask { get; set; } = true;


        #region タスクキューに登録
        /// <summary>
        /// ツールボックス画面遷移待ち行列にタスクを登録する
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="option"></param>
        public static void PushToolBoxQueue(TaskName taskName, Object option)
        {
            // Feeds MainTaskQueue; Put blocks the caller while 300 items are already waiting.
            if (MainTaskQueue != null)
            {
                MainTaskQueue.Put(new Tuple<TaskName, object>(taskName, option));
            }
        }
        /// <summary>
        /// option defaults to null, which FORCE_RELEASE reads as the current connection interface.
        /// </summary>
        public static void PushSyncExecTaskQueue(SyncExecTaskName taskName, Object option = null)
        {
            if (SyncExecTaskQueue != null)
            {
                SyncExecTaskQueue.Put(new Tuple<SyncExecTaskName, object>(taskName, option));
            }
        }
        /// <summary>
        /// A high priority holds the window state until a request with isReset true is accepted;
        /// see the window state loop.
        /// </summary>
        public static void PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE toolbox_state, int priority, bool isReset = false)
        {
            
            if (WindowStateTaskQueue != null)
            {
                WindowStateTaskQueue.Put(new Tuple<ToolBoxModel.TOOL_BOX_STATE, int, bool>(toolbox_state, priority, isReset));
            }
        }
        #endregion

        /// <summary>
        /// Priority of the last accepted window state. It starts at 0, so the first request with a
        /// priority of 0 or more is accepted.
        /// </summary>
        private int _RecentPriority { get; set; }
        private int RecentPriority
        {
            get
            {
                return _RecentPriority;
            }
            set
            {
                // Logs only when the priority actually changes.
                if(_RecentPriority!= value)
                {
                    ALVEROLogManager.WriteLogDebug(string.Format("ToolBoxState;  Priority changed >> {0} to {1}", _RecentPriority, value.ToString()));
                }
                _RecentPriority = value;
            }
        }

        /// <summary>
        /// Starts the three queue loops here; the periodic connection check waits for
        /// StartCheckConectTasks.
        /// </summary>
        public TaskManager(ToolBoxModel model)
        {
            ALVEROLogManager.WriteLogInfo("TaskManager;  start");
            Model = model;

            // キューの起動
            StartMainTask();
            StartSyncExecTask();
            StartWindowStateTask();
        }

        /// <summary>
        /// 接続タスクを起動
        /// </summary>
        public void StartCheckConectTasks()
        {
            // 定期的な接続信号
            StartPeriodicCheckConnectSignal();
        }

        private void StartWindowStateTask()
        {
            // Returns early while the previous loop is still running, so a repeated call then does
            // not start a second consumer of the same queue.
            if (WindowStateTask != null && WindowStateTask.Status == TaskStatus.Running) return;
            IsContinueWindowStateTask = true;
            WindowStateTask = Task.Factory.StartNew(() =>
            {
                ALVEROLogManager.WriteLogDebug("WindowStateTask;  Start");
                while (IsContinueWindowStateTask)
                {
                    var res = WindowStateTaskQueue.Poll();
                    ToolBoxModel.TOOL_BOX_STATE state = res.Item1;
                    int priority = res.Item2;
                    bool isReset = res.Item3;
                    // Exit is applied whatever the priority, and it ends the loop.
                    if (state == ToolBoxModel.TOOL_BOX_STATE.Exit)
                    {
                        Model.ToolBoxState = state;
                        break;
                    }


                    // Worked case: with RecentPriority 5, a request at 3 is refused and its reset
                    // dropped, one at 5 is accepted, and one at 7 with isReset true is accepted
                    // and then drops RecentPriority back to 0.
                    if (RecentPriority <= priority)
                    {
                        Model.ToolBoxState = state;
                        RecentPriority = priority;
                    }
                    else
                    {
                        ALVEROLogManager.WriteLogDebug("ToolBoxState change;  not allow ("+state.ToString()+" by "+ priority.ToString()+")");
                        // A refused request cannot release a priority held by an earlier one.
                        isReset = false;
                    }

                    // 優先度を解除
                    if (isReset)
                    {
                        RecentPriority = 0;
                    }
                }
                ALVEROLogManager.WriteLogDebug("WindowStateTask;  Exit");
            });
        }

        /// <summary>
        /// 周期的に通信OKという信号を接続確認キューに挿入
        /// </summary>
        private void StartPeriodicCheckConnectSignal()
        {
            if (PeriodicCheckConnectSignalTask != null && PeriodicCheckConnectSignalTask.Status == TaskStatus.Running) return;
            PeriodicCheckConnectSignalTask = Task.Factory.StartNew(() =>
            {
                ALVEROLogManager.WriteLogDebug("PeriodicCheckConnectSignalTask;  Start");
                while (IsContinueCheckConnect)
                {
                    // Skips the push while a check is already active, so requests do not pile up
                    // behind a slow check.
                    if (ToolBoxModel.IsActiveCheckConnect == false) // 並列して実行されている接続確認が無ければ
                    {
                        PushSyncExecTaskQueue(SyncExecTaskName.CHECK_CONNECT, null);
                    }
                    System.Threading.Thread.Sleep(CHECK_CONNECT_INTERVAL);
                }
                ALVEROLogManager.WriteLogDebug("PeriodicCheckConnectSignalTask;  Exit");
            });
        }

        /// <summary>
        /// 同期的タスクのスレッドを起動
        /// </summary>
        private void StartSyncExecTask()
        {
            if (SyncExecTask != null && SyncExecTask.Status == TaskStatus.Running) return;
            IsContinueSyncExecTask = true;
            SyncExecTask = Task.Factory.StartNew(() =>
            {
                ALVEROLogManager.WriteLogDebug("SyncExecTask;  Start");
                while (IsContinueSyncExecTask)
                {
                    var res = SyncExecTaskQueue.Poll();
                    SyncExecTaskName taskName = res.Item1;
                    Object option = res.Item2;
                    ALVEROLogManager.WriteLogDebug(string.Format("SyncExecTask;  Call {0} [{1}]", taskName,option));

                    // 終了タスク
                    if (taskName == SyncExecTaskName.EXIT) break;

                    // Requests from this queue run one at a time in queue order on this thread, so
                    // a connection check, a tab change and a release from it never overlap.
                    switch (taskName)
                    {
                        case SyncExecTaskName.CHECK_CONNECT:
                            Model.CheckConnectDevice();
                            break;
                        case SyncExecTaskName.CHANGE_TAB:
                            // option must be a TabType. Any other value makes the cast throw, and
                            // nothing here catches it, so the loop ends.
                            Model.ExecChangeTabSelect((TabType)option);
                            break;
                        case SyncExecTaskName.CLICK_RELEASE_BUTTON:
                            Model.ConnectState.ReleaseConnectedDevice((ConnectInterface)option);
                            break;
                        case SyncExecTaskName.FORCE_RELEASE:
                            // A null option releases whatever interface ConnectState currently
                            // holds.
                            if (option == null)
                            {
                                Model.ConnectState.ReleaseConnectedDevice(Model.ConnectState.ConnectInterface);
                            }
                            else
                            {
                                Model.ConnectState.ReleaseConnectedDevice((ConnectInterface)option);
                            }
                            break;

                    }
                }
                ALVEROLogManager.WriteLogDebug("SyncExecTask;  Exit");
            });
        }

        /// <summary>
        /// メインタスクのスレッドを起動
        /// </summary>
        private void StartMainTask()
        {
            if (MainTask != null && MainTask.Status == TaskStatus.Running) return;
            IsContinueMainTask = true;
            MainTask = Task.Factory.StartNew(() =>
            {
                ALVEROLogManager.WriteLogDebug("MainTask;  Start");
                while (IsContinueMainTask)
                {
                    var res = MainTaskQueue.Poll();
                    TaskName taskName = res.Item1;
                    Object option = res.Item2;
                    ALVEROLogManager.WriteLogDebug(string.Format("MainTask;  Call {0} [{1}]", taskName, option));

                    // 終了タスク
                    if (taskName == TaskName.EXIT) break;

                    // Names without a case here are logged and then dropped.
                    switch (taskName)
                    {
                        case TaskName.DETECT_DEVICES:
                            // A null option runs detection without an argument; otherwise option
                            // must be an int.
                            if (option != null)
                            {
                                Model.ConnectState.ExecDetectDevice((int)option);
                            }
                            else
                            {
                                Model.ConnectState.ExecDetectDevice();
                            }
                            break;
                        case TaskName.UPDATE_MAIN_WINDOW:
                            Model.UpdateMainWindow();
                            break;
                        case TaskName.SET_SKIPFLG_CHECK:
                            // option must be a Boolean; null or any other type makes the unboxing
                            // throw.
                            Model.SetSkipCheckConnect((Boolean)option);
                            break;

                    }
                }
                ALVEROLogManager.WriteLogDebug("MainTask;  Exit");
            });
        }

        /// <summary>
        /// スレッドを終了する
        /// </summary>
        public void StopAllTask()
        {
            ALVEROLogManager.WriteLogDebug("StopAllTask;  Start");
            // The EXIT item wakes MainTask if it is blocked in Poll; items queued earlier still
            // run before it.
            PushToolBoxQueue(TaskName.EXIT, null);

            // Exit ends the window loop whatever RecentPriority holds.
            PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.Exit, 9, true);

            IsContinueMainTask = false;
            IsContinueCheckConnect = false;
            IsContinueWindowStateTask = false;
            IsContinueSyncExecTask = false;

            // The tasks are awaited in turn. The periodic task can take up to one
            // CHECK_CONNECT_INTERVAL to notice its flag, since it sleeps between pushes.
            if (MainTask != null)
            {
                MainTask.Wait();
                ALVEROLogManager.WriteLogDebug("StopAllTask;  MainTask Exit");
            }
            if(PeriodicCheckConnectSignalTask != null)
            {
                PeriodicCheckConnectSignalTask.Wait();
                ALVEROLogManager.WriteLogDebug("StopAllTask;  PeriodicCheckConnectSignalTask Exit");
            }
            if (SyncExecTask != null)
            {
                // EXIT goes to the sync queue only after the periodic task has stopped, so that
                // task queues no more CHECK_CONNECT requests behind it. Requests queued earlier
                // run first.
                PushSyncExecTaskQueue(SyncExecTaskName.EXIT, null);
                SyncExecTask.Wait();
                ALVEROLogManager.WriteLogDebug("StopAllTask;  SyncExecTask Exit");
            }
            if (WindowStateTask != null)
            {
                WindowStateTask.Wait();
                ALVEROLogManager.WriteLogDebug("StopAllTask;  WindowStateTask Exit");
            }
            ALVEROLogManager.WriteLogDebug("StopAllTask;  Exit");
        }



    }
}
