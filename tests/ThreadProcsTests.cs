/*
 * Checks RunThreadProcsHelper, which runs each procedure of a multicast delegate and raises
 * AllProcsStoped with per-procedure results and errors. The tests check that the event comes
 * exactly once, that results and errors stay at their procedure's index and that no result is lost
 * under repeated runs. With a control given, the event is expected on that control's UI thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 22: run procedures on the thread pool.</summary>
    public class ThreadProcsTests
    {
        private static PoolThreadProcedure ThreeProcedures()
        {
            // The three procedures return at once, return after 200 ms and throw, so the end waits
            // for the slowest one and includes a failure.
            PoolThreadProcedure poolthreadproc = o => "first " + o;
            poolthreadproc += o => { Thread.Sleep(200); return "second " + o; };
            poolthreadproc += o => { throw new InvalidOperationException("third " + o); };
            return poolthreadproc;
        }

        [Fact]
        public void EveryResultAndErrorArriveOnce()
        {
            int nRaised = 0;
            ThreadProcEndEventArgs threadprocendeventargs = null;
            ManualResetEvent eventStopped = new ManualResetEvent(false);
            // Two parameters are given for three procedures.
            RunThreadProcsHelper runthreadprocshelper = new RunThreadProcsHelper(null, ThreeProcedures(), new object[] { "a", "b" });
            runthreadprocshelper.AllProcsStoped += (s, e) =>
            {
                Interlocked.Increment(ref nRaised);
                threadprocendeventargs = e;
                eventStopped.Set();
            };
            runthreadprocshelper.StartTasks();
            Assert.True(eventStopped.WaitOne(10000));
            // The extra wait lets a second raise, if one came, show up in the count.
            Thread.Sleep(300);

            Assert.Equal(1, nRaised);
            // The third procedure, past the end of two parameters, gets the first.
            Assert.Equal(new object[] { "first a", "second b", null }, threadprocendeventargs.Results);
            Assert.Null(threadprocendeventargs.Errors[0]);
            Assert.Equal("third a", threadprocendeventargs.Errors[2].Message);
        }

        [Fact]
        public void ResultsOfTasksThatEndWhileSlotsAreAddedAreKept()
        {
            PoolThreadProcedure poolthreadproc = null;
            // Forty copies of one procedure, run with an empty parameter array.
            for (int nI = 0; nI < 40; nI++)
                poolthreadproc += o => "done";
            // Lost results depend on timing, so the run is repeated 200 times. A null slot means a
            // result was dropped.
            for (int nRun = 0; nRun < 200; nRun++)
            {
                object[] aoResults = null;
                ManualResetEvent eventStopped = new ManualResetEvent(false);
                RunThreadProcsHelper runthreadprocshelper = new RunThreadProcsHelper(null, poolthreadproc, new object[0]);
                runthreadprocshelper.AllProcsStoped += (s, e) => { aoResults = e.Results; eventStopped.Set(); };
                runthreadprocshelper.StartTasks();
                Assert.True(eventStopped.WaitOne(10000));
                Assert.DoesNotContain(null, aoResults);
            }
        }

        [Fact]
        public void WithAControlTheEventComesOnItsUIThread()
        {
            int nUIThread = Thread.CurrentThread.ManagedThreadId;
            int nEventThread = 0;
            Form form = new Form();
            // The work starts in Shown, when the form's handle exists and Application.Run is
            // pumping messages for the event to be delivered.
            form.Shown += delegate
            {
                RunThreadProcsHelper runthreadprocshelper = new RunThreadProcsHelper(form, o => o, new object[] { 1 });
                runthreadprocshelper.AllProcsStoped += (s, e) =>
                {
                    nEventThread = Thread.CurrentThread.ManagedThreadId;
                    // Closing the form ends Application.Run, so the check below runs only after
                    // the event.
                    form.Close();
                };
                runthreadprocshelper.StartTasks();
            };
            Application.Run(form);

            Assert.Equal(nUIThread, nEventThread);
        }
    }
}
