/*
 * Lets the WPF UI repaint and handle input during long work on its own thread: DoEvents runs a
 * nested dispatcher frame that a Background-priority callback ends, so queued higher-priority work
 * runs first.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace TradeClient.Utils
{
    public class UIHelper : Application
    {
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        //加这句是为了让前台UI不会锁死，而会自己做刷新  
        public static void DoEvents()
        {
            DispatcherFrame nestedFrame = new DispatcherFrame();

            DispatcherOperation exitOp = Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background,
                exitFrameCallback, nestedFrame);

            Dispatcher.PushFrame(nestedFrame);
            // If the frame ended before the exit callback ran, abort the callback so it does not
            // fire later.
            if (exitOp.Status != DispatcherOperationStatus.Completed)
            {
                exitOp.Abort();
            }
        }

        private static Object ExitFrame(Object state)
        {
            DispatcherFrame frame = state as DispatcherFrame;
            frame.Continue = false;
            return null;
        }
    }
}
