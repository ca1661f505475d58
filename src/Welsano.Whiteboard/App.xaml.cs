/*
 * Starts the WPF application as a single instance. At startup, if any other running process's name
 * contains the application's name, the whole process exits at once. Otherwise handlers for
 * unhandled exceptions on the UI dispatcher and the app domain are attached, and the main window
 * is created. HasSameProcess scans every process and excludes the current one by id.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace Welsano.Whiteboard
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // The Startup event is wired here so that the single-instance check runs before any
            // window exists.
            this.Startup += App_Startup;
        }
        private void App_Startup(object sender, StartupEventArgs e)
        {
            if (HasSameProcess("Welsano.Whiteboard"))
            {
                // Exit code 0 ends the process immediately, bypassing the WPF shutdown path, so a
                // second instance does nothing further.
                Environment.Exit(0);
            }
            // Handlers are attached only after the instance check has passed.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            MainWindow mainWindow = new MainWindow();
        }
        /// <summary>
        /// 捕获UI线程异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                StringBuilder sbErrorMessage = new StringBuilder();

                sbErrorMessage.Append("UI线程未捕获异常处理事件:");

                // Marking the exception handled stops WPF from treating it as fatal, so the
                // application keeps running.
                e.Handled = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// 捕获非UI线程异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                StringBuilder sbErrorMessage = new StringBuilder();

                // IsTerminating is true when the runtime will end the process after this event;
                // the handler cannot prevent that.
                if (e.IsTerminating)
                {
                    sbErrorMessage.Append("非UI线程发生致命错误");
                }

                sbErrorMessage.Append("非UI线程异常：");
                // ExceptionObject is typed as object, so a non-Exception value is appended through
                // its string form.
                if (e.ExceptionObject is Exception)
                    sbErrorMessage.Append(((Exception)e.ExceptionObject).Message);
                else
                    sbErrorMessage.Append(e.ExceptionObject);

            }
            catch
            {

            }
        }
        /// <summary>
        /// 判断进程单开
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static bool HasSameProcess(string processName)
        {
            bool hasSameProcess;//将有相同的名也放进去，包括本身通过下面判断：
            System.Diagnostics.Process[] allProcesses = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process process in allProcesses)
            {
                // This is a substring match: "Welsano.Whiteboard.vshost" also matches. Comparing
                // ids keeps the running instance from counting itself.
                if (process.ProcessName.Contains(processName) && process.Id != System.Diagnostics.Process.GetCurrentProcess().Id)
                //程序名不为空并且和传来的progressname相同,但是不是同一应用程序
                {
                    try
                    {
                        hasSameProcess = true;
                    }
                    catch (InvalidOperationException e)
                    {
                        Console.WriteLine(e.Message);
                        continue;
                        //获取超过错误异常跳过本次循环
                    }
                    return hasSameProcess;
                }
            }
            // Reached only when no other matching process was found.
            hasSameProcess = false;
            return hasSameProcess;
        }
    }
}
