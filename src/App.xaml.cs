/*
 * Reads command-line switches at application startup: "-m" raises the static IsMinimizeWindow
 * flag, and "/d" signals a named event opened by name, flags MainWindow.IsNeedShutdown and shuts
 * the application down before any further argument is read.
 */
using System;
using System.Threading;
using System.Windows;

namespace MineRel
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        public static bool terminateMode = false;

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

        private readonly string      OWN_EVENTHANDLE_STR = "ALVERO010_Toolbox";

        public static bool      IsMinimizeWindow { get; set; }

        /// <summary>
        /// Arguments are checked in order, so a "-m" placed after "/d" is never seen, because the
        /// "/d" branch returns.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            foreach (string arg in e.Args)
            {
                if(arg.Equals( "-m"))
                {
                    IsMinimizeWindow = true;
                }

                if(arg.Equals( "/d" ))
                {
                    try
                    {
                        // この状態でイベントを Set した場合、無視される可能性あり
                        EventWaitHandle    OwnEventHandle = EventWaitHandle.OpenExisting(OWN_EVENTHANDLE_STR);
                        // OpenExisting throws when no event of that name exists, and the catch
                        // below logs that instead of failing startup.
                        OwnEventHandle.Set();

                        ALVEROLogManager.WriteLogDebug("App;  Exec with /d, set signal.");
                    }
                    catch (Exception )
                    {
                        ALVEROLogManager.WriteLogDebug("App;  Exec with /d, No EventHandle.");
                    }

                    // この状態で Shutdown した場合、グローバルから参照した初期化前のフィールド値が渡る可能性あり
                    MineRel.MainWindow.IsNeedShutdown = true;
                    Application.Current.Shutdown();
                    return;
                }
            }
        }
    }
}
