/*
 * Drives CommandQueue with small command subclasses and checks state changes, events and
 * threading. Most facts go through RunAsync, which enqueues the commands, opens the queue and
 * blocks until QueueEmpty fires, so the asserts after the using block see finished commands. The
 * sync-mode facts call TrySetSycnThreadMode before Enqueue, so each command runs inside the
 * Enqueue call. The facts show these rules: a command waits in WaitState until it runs, a throwing
 * command ends in ErrorState without stopping the queue, cancelling aborts the running command,
 * and a CloseCommandQueue result ends the worker and discards the commands waiting behind it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Quest.Compare.General.Sys;
using Quest.Compare.General.SysInterfaces;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 1: run commands on a queue.</summary>
    public class CommandQueueTests
    {
        /// <summary>
        /// Wraps a delegate as the body of a ProgressiveCommand, so each fact supplies its own work
        /// and result; aoCmdData passes straight to the base as the command data.
        /// </summary>
        private class WorkCommand : ProgressiveCommand
        {
            private readonly Func<ExecuteResult> m_funcWork;

            public WorkCommand(Func<ExecuteResult> funcWork, params object[] aoCmdData) : base(aoCmdData)
            {
                m_funcWork = funcWork;
            }

            protected override ExecuteResult CommandExecution(ICommandQueue icmdqueue)
            {
                return m_funcWork();
            }
        }

        private static void RunAsync(CommandQueue cmdqueue, params ILogicalCommand[] ailogicalcmd)
        {
            // The handler is attached before the commands are enqueued and the queue opened, so a
            // QueueEmpty raised during the run is seen; the ten-second wait turns a hung worker
            // into a failed assertion rather than a stuck run.
            ManualResetEvent eventEmpty = new ManualResetEvent(false);
            cmdqueue.QueueEmpty += delegate { eventEmpty.Set(); };
            foreach (ILogicalCommand ilogicalcmd in ailogicalcmd)
                cmdqueue.Enqueue(ilogicalcmd);
            cmdqueue.Open();
            Assert.True(eventEmpty.WaitOne(10000));
        }

        [Fact]
        public void RunCommandsOnAQueue()
        {
            List<string> lstRun = new List<string>();
            // Records IsBackground, so the expected "first:True" shows the worker runs commands on
            // a background thread.
            WorkCommand cmdFirst = new WorkCommand(() => { lstRun.Add("first:" + Thread.CurrentThread.IsBackground); return ExecuteResult.CommandSuccessful; });
            // Sits between two succeeding commands; "last" still running shows that an exception
            // does not stop the queue.
            WorkCommand cmdFailing = new WorkCommand(() => { throw new InvalidOperationException("boom"); });
            WorkCommand cmdLast = new WorkCommand(() => { lstRun.Add("last"); return ExecuteResult.CommandSuccessful; });
            List<string> lstEvents = new List<string>();
            cmdFailing.Start += (s, e) => lstEvents.Add("start");
            // Stop carries the exception and a canceled flag; the expected "stop:boom:False" shows
            // an error is reported as not canceled.
            cmdFailing.Stop += (s, e) => lstEvents.Add("stop:" + e.ErrorException.Message + ":" + e.CmdCanceled);

            using (CommandQueue cmdqueue = new CommandQueue("worker"))
            {
                Assert.IsType<WaitState>(cmdFirst.GetState());
                RunAsync(cmdqueue, cmdFirst, cmdFailing, cmdLast);
            }

            Assert.Equal(new[] { "first:True", "last" }, lstRun);
            Assert.IsType<SuccessState>(cmdFirst.GetState());
            Assert.IsType<ErrorState>(cmdFailing.GetState());
            Assert.Equal("boom", cmdFailing.GetException().Message);
            Assert.Equal(new[] { "start", "stop:boom:False" }, lstEvents);
        }

        /// <summary>
        /// Derives from LogicalCommand rather than ProgressiveCommand, checking that a thrown
        /// exception ends in ErrorState for this base as well.
        /// </summary>
        private class PlainCommand : LogicalCommand
        {
            protected override ExecuteResult CommandExecution(ICommandQueue icmdqueue)
            {
                throw new InvalidOperationException("plain");
            }
        }

        [Fact]
        public void PlainCommandThatThrowsEndsInErrorState()
        {
            PlainCommand cmd = new PlainCommand();
            using (CommandQueue cmdqueue = new CommandQueue())
            {
                RunAsync(cmdqueue, cmd);
            }

            Assert.IsType<ErrorState>(cmd.GetState());
        }

        [Fact]
        public void SetStateKeepsAStateThatIsNotSafe()
        {
            ILogicalState ilogicalstate = LogicalState.GetIntstanse();
            WorkCommand cmd = new WorkCommand(() => ExecuteResult.CommandSuccessful);
            // SetState returns the state it keeps; both a WorkCommand and a SafeCommand return the
            // very instance passed in, and GetState gives it back.
            Assert.Same(ilogicalstate, cmd.SetState(ilogicalstate));
            Assert.Same(ilogicalstate, cmd.GetState());
            SafeCommand safecmd = new SafeCommand();
            Assert.Same(ilogicalstate, safecmd.SetState(ilogicalstate));
        }

        [Fact]
        public void SyncModeRunsAtOnceOnTheCallersThread()
        {
            int nThread = 0;
            // The thread ID is captured for comparison with the test's own thread; the null second
            // data item feeds the check below.
            WorkCommand cmd = new WorkCommand(() => { nThread = Thread.CurrentThread.ManagedThreadId; return ExecuteResult.CommandSuccessful; }, "a", null);
            WorkCommand cmdFailing = new WorkCommand(() => { throw new InvalidOperationException("sync"); });
            using (CommandQueue cmdqueue = new CommandQueue())
            {
                // Once sync mode is set, Enqueue runs the command before returning, so the asserts
                // that follow can read its results at once.
                Assert.True(cmdqueue.TrySetSycnThreadMode());
                cmdqueue.Enqueue(cmd);
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, nThread);
                Assert.Same(cmd, cmdqueue.LastExecutedCommand);
                Assert.IsType<SuccessState>(cmd.GetState());
                // Null command data becomes a placeholder object before the command runs.
                Assert.Equal("a", cmd.GetCommandData()[0]);
                Assert.NotNull(cmd.GetCommandData()[1]);

                // In sync mode a thrown exception is still caught and recorded as ErrorState
                // instead of leaving Enqueue.
                cmdqueue.Enqueue(cmdFailing);
                Assert.IsType<ErrorState>(cmdFailing.GetState());
                Assert.Equal("sync", cmdFailing.GetException().Message);

                // Enqueue takes any object but rejects one that is not a command.
                Assert.Throws<ArgumentException>(() => cmdqueue.Enqueue("not a command"));

                // A close result in sync mode closes the queue at once.
                cmdqueue.Enqueue(new WorkCommand(() => ExecuteResult.CloseCommandQueue));
                // After closing, CommandThread is null, and LastExecutedCommand still names
                // cmdFailing, so the command that closed the queue is not recorded there.
                Assert.Null(cmdqueue.CommandThread);
                Assert.Same(cmdFailing, cmdqueue.LastExecutedCommand);
            }
        }

        [Fact]
        public void ProgressiveCommandRaisesExecutingWithProgress()
        {
            WorkCommand cmd = new WorkCommand(() => ExecuteResult.CommandSuccessful, "arg");
            // With an index interval of 2 to 9 and a step interval of 1 to 4, Executing fires
            // twice: first with the interval starts (2/1) and then with their ends (9/4), each
            // time carrying the command data "arg".
            cmd.GetProgress().SetIndexInterval(new Interval(2, 9));
            cmd.GetProgress().SetStepInterval(new Interval(1, 4));
            List<string> lstProgress = new List<string>();
            cmd.Executing += (s, e) => lstProgress.Add(e.Progress.GetCurrentIndex() + "/" + e.Progress.GetCurrentStep() + ":" + e.CommandArgs[0]);
            ICommandProgress icommandprogressAtStart = null;
            cmd.Start += (s, e) => icommandprogressAtStart = e.Progress;

            using (CommandQueue cmdqueue = new CommandQueue())
            {
                RunAsync(cmdqueue, cmd);
            }

            Assert.Equal(new[] { "2/1:arg", "9/4:arg" }, lstProgress);
            // Start hands out the command's own progress object.
            Assert.Same(cmd.GetProgress(), icommandprogressAtStart);
        }

        [Fact]
        public void FailedProgressiveCommandKeepsItsProgress()
        {
            // A Failed result leaves the progress at the index interval's start, 3 rather than 7,
            // yet the state is SuccessState, unlike a thrown exception.
            WorkCommand cmd = new WorkCommand(() => ExecuteResult.Failed);
            cmd.GetProgress().SetIndexInterval(new Interval(3, 7));
            using (CommandQueue cmdqueue = new CommandQueue())
            {
                Assert.True(cmdqueue.TrySetSycnThreadMode());
                cmdqueue.Enqueue(cmd);
            }

            Assert.Equal(3, cmd.GetProgress().GetCurrentIndex());
            Assert.IsType<SuccessState>(cmd.GetState());
        }

        [Fact]
        public void CancelCurrentCommandAbortsItAndTheQueueGoesOn()
        {
            ManualResetEvent eventRunning = new ManualResetEvent(false);
            // eventRunning lets the test cancel only once this command is executing; the 30-second
            // sleep keeps it running far longer than the test waits, so only cancellation ends it
            // early.
            WorkCommand cmdLong = new WorkCommand(() => { eventRunning.Set(); Thread.Sleep(30000); return ExecuteResult.CommandSuccessful; });
            bool bNextRan = false;
            WorkCommand cmdNext = new WorkCommand(() => { bNextRan = true; return ExecuteResult.CommandSuccessful; });
            bool bCanceledInStop = false;
            cmdLong.Stop += (s, e) => bCanceledInStop = e.CmdCanceled;

            using (CommandQueue cmdqueue = new CommandQueue())
            {
                ManualResetEvent eventEmpty = new ManualResetEvent(false);
                cmdqueue.QueueEmpty += delegate { eventEmpty.Set(); };
                cmdqueue.Open();
                cmdqueue.Enqueue(cmdLong);
                cmdqueue.Enqueue(cmdNext);
                Assert.True(eventRunning.WaitOne(10000));
                // Cancelling aborts the running command with a ThreadAbortException recorded as
                // its exception; Stop reports it as canceled, its state becomes CancelState, and
                // cmdNext still runs, so eventEmpty gets set.
                cmdqueue.CancelCurrentCommand();
                Assert.True(eventEmpty.WaitOne(10000));
            }

            Assert.IsType<CancelState>(cmdLong.GetState());
            Assert.True(bCanceledInStop);
            Assert.IsType<ThreadAbortException>(cmdLong.GetException());
            Assert.True(bNextRan);
        }

        [Fact]
        public void DisposeEndsTheWorker()
        {
            CommandQueue cmdqueueDisposed = new CommandQueue();
            cmdqueueDisposed.Open();
            // The thread is captured before Dispose so it can be joined afterward; Join returning
            // within ten seconds shows that Dispose ends the worker thread.
            Thread threadDisposed = cmdqueueDisposed.CommandThread;
            RunAsync(cmdqueueDisposed, new WorkCommand(() => ExecuteResult.CommandSuccessful));
            cmdqueueDisposed.Dispose();
            Assert.True(threadDisposed.Join(10000));
        }

        [Fact]
        public void CloseCommandQueueResultDropsTheWaitingCommands()
        {
            ManualResetEvent eventGo = new ManualResetEvent(false);
            // Blocks on eventGo so that cmdDropped is queued behind it before the close result
            // arrives.
            WorkCommand cmdClosing = new WorkCommand(() => { eventGo.WaitOne(10000); return ExecuteResult.CloseCommandQueue; });
            WorkCommand cmdDropped = new WorkCommand(() => ExecuteResult.CommandSuccessful);
            bool bLaterRan = false;
            using (CommandQueue cmdqueue = new CommandQueue())
            {
                cmdqueue.Open();
                Thread thread = cmdqueue.CommandThread;
                cmdqueue.Enqueue(cmdClosing);
                cmdqueue.Enqueue(cmdDropped);
                eventGo.Set();
                // After the close result the worker thread ends and the queue is emptied;
                // cmdDropped stays in WaitState, and a command enqueued afterward does not run
                // either, even with 200 ms given to it.
                Assert.True(thread.Join(10000));
                Assert.Empty(cmdqueue);
                cmdqueue.Enqueue(new WorkCommand(() => { bLaterRan = true; return ExecuteResult.CommandSuccessful; }));
                Thread.Sleep(200);
            }

            Assert.IsType<SuccessState>(cmdClosing.GetState());
            Assert.IsType<WaitState>(cmdDropped.GetState());
            Assert.False(bLaterRan);
        }
    }
}
