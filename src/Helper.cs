/*
 * Runs each handler of a multicast delegate as its own asynchronous call on pool threads and
 * reports when all of them have ended. StartTasks counts the handlers, reserves one result slot
 * and one error slot per handler, and starts each call with its slot index. Each completion
 * callback fills its slots and lowers the shared count. The caller that finds the count at zero
 * copies the slots into the Results and Errors arrays and raises AllProcsStoped, on the control's
 * thread when it has a window handle. ThemeEventArgs is a plain carrier of three strings.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Xsl;

using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
    public class RunThreadProcsHelper
    {
        #region members

        /// <summary>
        /// Control whose thread receives AllProcsStoped; when it is null or has no handle, the
        /// event is raised on the thread that ends the last task.
        /// </summary>
        private Control m_ctrl;
        /// <summary>
        /// Multicast delegate; each handler in its invocation list becomes one task.
        /// </summary>
        private System.Delegate m_poolthreadprocDglt;
        private object[] m_aoParams;
        /// <summary>
        /// Tasks counted and not yet ended; set to int.MinValue once the end has been claimed.
        /// </summary>
        private int m_TasksCount = 0;
        /// <summary>
        /// Held as object so Interlocked.Exchange(ref object) can publish the finished array; null
        /// until all tasks end.
        /// </summary>
        private Object m_oResults;
        private Object m_oErrors;
        /// <summary>
        /// One slot per task, indexed like the invocation list; an error slot stays null for a task
        /// that returned normally.
        /// </summary>
        private ArrayList m_alResults = new ArrayList();
        private ArrayList m_alErrors = new ArrayList();

        #endregion

        #region ThreadEvents

        /// <summary>
        /// Signature used to run a PoolThreadProcedure through BeginInvoke, so EndInvoke later
        /// returns its result or rethrows its exception.
        /// </summary>
        public delegate object ThreadProcHandler(PoolThreadProcedure poolthreadprocDglt, object oParams);

        // Create an event member that has a delegate type.
        public event ThreadProcEndEventHandler AllProcsStoped;

        #endregion

        #region Constructors

        public RunThreadProcsHelper(Control ctrl, PoolThreadProcedure poolthreadprocDglt, object[] aoParams)
        {
            this.m_ctrl = ctrl;
            this.m_poolthreadprocDglt = poolthreadprocDglt;
            this.m_aoParams = aoParams;
        }

        #endregion

        #region ThreadPool implemenation

        /// <summary>
        /// Reads the live count, which becomes int.MinValue after completion has been reported.
        /// </summary>
        public int ProcsCount
        {
            get
            {
                return this.m_TasksCount;
            }
        }

        /// <summary>
        /// Null until every task has ended; then element i holds the result of the i-th handler, or
        /// null if it threw or did not start.
        /// </summary>
        public object[] Results
        {
            get
            {
                return (object[])m_oResults;
            }
        }

        public Exception[] Errors
        {
            get
            {
                return (Exception[])m_oErrors;
            }
        }

        public void StartTasks()
        {
            Delegate[] adgl = m_poolthreadprocDglt.GetInvocationList();
            // Every task is counted before any starts, so none can end before all are counted.
            Interlocked.Add(ref this.m_TasksCount, adgl.Length);
            // Room for every slot is made first, so adding a slot never moves the ones that a
            // finished task's callback writes.
            this.m_alResults.Capacity = this.m_alResults.Count + adgl.Length;
            this.m_alErrors.Capacity = this.m_alErrors.Count + adgl.Length;
            for (int nCount = 0; nCount < adgl.Length; nCount++)
            {
                // With parameters {a, b} and three handlers, the handlers get a, b and then a
                // again; with an empty array every handler gets null.
                object oParam = nCount < m_aoParams.Length
                    ? m_aoParams[nCount]
                    : (m_aoParams.Length > 1 ? m_aoParams[0] : null);

                ThreadProcHandler tphStart = new ThreadProcHandler(RunThreadProc);
                try
                {
                    // Slots are added before BeginInvoke, so a callback that runs at once finds
                    // its index already present.
                    this.m_alResults.Add(null);
                    this.m_alErrors.Add(null);
                    // nCount travels as the async state so ProcessResult knows which slot to fill.
                    tphStart.BeginInvoke(
                        (PoolThreadProcedure)adgl[nCount], oParam,
                        new AsyncCallback(ThreadEndCallback), nCount);
                }
                catch
                {
                    // A task that did not start is not counted.
                    Interlocked.Decrement(ref this.m_TasksCount);
                }
            }
            // Covers the case where every task ended during the loop or none started, so the count
            // is already zero here.
            this.CheckComplete();
        }

        private object RunThreadProc(
            PoolThreadProcedure poolthreadprocDglt, object oParams)
        {
            // A thread's name can be set only once, so an unnamed pool thread is named here and
            // later runs keep that name.
            Thread objThread = Thread.CurrentThread;
            if (objThread.Name == null)
            {
                objThread.Name = "Pool Thread";
            }

            return poolthreadprocDglt(oParams);
        }

        private void ThreadEndCallback(
            IAsyncResult iasyncres)
        {
            try
            {
                this.ProcessResult(iasyncres);
            }
            finally
            {
                // Lowered in finally, so a failure while storing a result still lets the count
                // reach zero.
                Interlocked.Decrement(ref this.m_TasksCount);
            }

            this.CheckComplete();
        }

        private void CheckComplete()
        {
            // The zero count is taken and the end marked (int.MinValue) in one interlocked step,
            // so only one caller, the last callback or StartTasks, ends the tasks.
            if (Interlocked.CompareExchange(ref this.m_TasksCount, int.MinValue, 0) == 0)
            {
                try
                {
                    // By now no task is left running, so the slots no longer change while they are
                    // copied.
                    Exception[] aexc = new Exception[m_alErrors.Count];
                    m_alErrors.CopyTo(aexc);
                    Interlocked.Exchange(ref this.m_oErrors, aexc);

                    object[] ao = new Object[m_alResults.Count];
                    m_alResults.CopyTo(ao);
                    Interlocked.Exchange(ref this.m_oResults, ao);

                    this.EndTasks();
                }
                catch
                {
                    this.OnCloseAlways();
                }
            }
        }

        private void EndTasks()
        {
            ThreadProcEndEventArgs tpeea = new ThreadProcEndEventArgs();
            tpeea.Errors = this.Errors;
            tpeea.Results = this.Results;

            // this method is called from another thread so it will
            // raise the event on the same thread as the initiator

            this.OnAllProcsStoped(this, tpeea);
        }

        #endregion

        protected virtual void OnAllProcsStoped(
            object oSender, ThreadProcEndEventArgs e)
        {
            try
            {
                ThreadProcEndEventHandler invoker = new ThreadProcEndEventHandler(RaiseAllProcsStoped);
                // With a handle, the event is queued to the control's thread and this returns
                // before subscribers run; without one, subscribers run here on the pool thread.
                if (this.m_ctrl != null && this.m_ctrl.IsHandleCreated)
                {
                    this.m_ctrl.BeginInvoke(invoker, new object[] { this, e });
                }
                else
                {
                    invoker(this, e);
                }
            }
            catch (InvalidOperationException)
            {
                // If marshalling to the control fails with this exception, the end is still
                // marked.
                this.OnCloseAlways();
            }
        }

        private void RaiseAllProcsStoped(object oSender, ThreadProcEndEventArgs e)
        {
            try
            {
                if (AllProcsStoped != null)
                {
                    AllProcsStoped(oSender, e);
                }
            }
            finally
            {
                // Runs even when a subscriber throws.
                this.OnCloseAlways();
            }
        }

        private void OnCloseAlways()
        {
            Interlocked.Exchange(ref this.m_TasksCount, int.MinValue);
        }

        private void ProcessResult(
            IAsyncResult iasyncres)
        {
            // determine which process is ended.
            AsyncResult ares = (AsyncResult)iasyncres;
            // AsyncDelegate is the ThreadProcHandler whose EndInvoke must be called with this
            // IAsyncResult.
            ThreadProcHandler tph = (ThreadProcHandler)ares.AsyncDelegate;
            int nIndex = (int)ares.AsyncState;

            object oResult = null;
            try
            {
                // This line will rethrow any exceptions that occurred on 
                // the thread that executed the procedure
                oResult = tph.EndInvoke(iasyncres);
            }
            catch (Exception exc)
            {
                // On failure the error slot holds the exception and the result slot stays null.
                this.m_alErrors[nIndex] = exc;
            }


            this.m_alResults[nIndex] = oResult;
        }
    }




    /// <summary>
    /// Carries theme, color and size names as strings, with no logic beyond its three properties.
    /// </summary>
    public class ThemeEventArgs : EventArgs
    {
        private string m_Theme;
        private string m_Color;
        private string m_size;

        public ThemeEventArgs()
        {
        }

        public string Theme
        {
            get { return m_Theme; }
            set { m_Theme = value; }
        }

        public string Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public string Size
        {
            get { return m_size; }
            set { m_size = value; }
        }
    }
}
