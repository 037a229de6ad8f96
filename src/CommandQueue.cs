namespace Quest.Compare.General.Sys
{
    using System;
    using System.Collections;
    using System.Threading;

    using Quest.Compare.General.SysInterfaces;

    /// <summary>
    /// Queue of ILogicalCommand objects that runs either on one background thread (async mode, the
    /// default) or directly inside Enqueue (sync mode). Every access to the underlying Queue goes
    /// through SyncRoot so the worker and callers can share it.
    /// </summary>
    public class CommandQueue : Queue, ICommandQueue
    {
        /// It is hardcoded inside of the framework this thread synchronization waits a 100 ms.
        private const int m_nWaitBackgroundThreadCount = 100;

        /// <summary>
        /// Object the will be assigned if somebody calls the Dispose method
        /// </summary>
        protected object m_oDisposingFlag;

        /// <summary>
        /// Object the will be assigned if the background processing thread ends and releases all resources.
        /// </summary>
        protected object m_oDisposedFlag;

        /// <summary>
        /// Running thread that processes the commands in the queue.
        /// </summary>
        private Thread m_thread;

        /// <summary>
        /// Synchronization for the thread
        /// </summary>
        private AutoResetEvent m_autoresetevent;

        /// <summary>
        /// SafeCommand that sits in the work space while execution phase.
        /// </summary>
        private ILogicalCommand m_ilogicalcmdSync;

        /// <summary>
        /// Synchronization access to the Threaded mode, if it is in 0 the command queue runs in an own thread, to set it to 1 the command are execute in the callers context.
        /// </summary>
        private int m_nSynchronousModeFlag;

        /// <summary>
        /// If the command queue works in the sync mode the last executed command will be assigned here.
        /// </summary>
        private ILogicalCommand m_ilogicalcmdLast;

        /// <summary>
        /// Used to raise the Queue Empty Event.
        /// </summary>
        private EventHandlerAdv m_eventhndleradvQueueEmpty;

        /// <summary>
        /// Standard constructor.
        /// Init all object members.
        /// And create an own background thread.
        /// </summary>
        public CommandQueue()
            : this(null)
        { }

        /// <summary>
        /// Constructor. Init all object members.
        /// And create an own background thread with a given name.
        /// </summary>
        /// <param name="sThreadName">Name of the backround thread.</param>
        public CommandQueue(
            string sThreadName)
        {
            // Both flags start as fresh objects and are swapped to TypeHelper.EmptyObject once
            // disposing starts and ends; Dispose(bool) compares against that value so its body
            // runs only the first time.
            this.m_oDisposingFlag = new object();
            this.m_oDisposedFlag = new object();

            // Creade and init the synchronization objects.
            this.m_autoresetevent = new AutoResetEvent(false);

            // Create the background thread and set some parameter.
            this.m_thread = new Thread(new ThreadStart(this.CommandCycle));
            // The worker is a background thread, so it never keeps the process alive on its own.
            this.m_thread.Priority = ThreadPriority.BelowNormal;
            this.m_thread.IsBackground = true;

            // Set the thread name if it is not empty.
            if (sThreadName != null && sThreadName != string.Empty)
            {
                this.m_thread.Name = sThreadName;
            }
        }

        /// <summary>
        /// Executes a command.
        /// </summary>
        /// <param name="ilogicalcmdSync">The command that has to be executed.</param>
        /// <returns>Returns the command execute result.</returns>
        protected virtual ExecuteResult ExecuteCommand(
            ILogicalCommand ilogicalcmdSync)
        {
            // Minus one marks "no result yet" and is what StopCommand receives when StartCommand
            // or ExecuteCommand throws.
            ExecuteResult executeresult = (ExecuteResult) (-1);
            try
            {
                ilogicalcmdSync.StartCommand();
                executeresult = ilogicalcmdSync.ExecuteCommand(this);
            }
            catch (Exception exc)
            {
                // Exceptions never leave this method; for an ISafeCommand with an ISafeState they
                // are stored in the state instead.
                ISafeCommand isafecmdCanceledMsg
                    = ilogicalcmdSync as ISafeCommand;
                if (isafecmdCanceledMsg != null)
                {
                    ISafeState isafestateTmp
                        = isafecmdCanceledMsg.GetState() as ISafeState;
                    if (isafestateTmp != null)
                    {
                        Exception excInState
                            = isafestateTmp.GetException();
                        // An exception already in the state is kept, unless the new one is a queue
                        // abort and the stored one is not, so a cancel always wins over an earlier
                        // fault.
                        if (excInState == null
                            || (IsExceptionIsThreadAbortException(exc)
                                && !IsExceptionIsThreadAbortException(excInState)))
                        {
                            isafestateTmp.SetException(exc);
                        }
                        // The state counts as cancelled only when the stored exception is a queue
                        // abort, that is one raised by CancelCurrentCommand.
                        isafestateTmp.SetCanceled(
                            IsExceptionIsThreadAbortException(isafestateTmp.GetException()));
                    }
                }
            }
            finally
            {
                // StopCommand runs on success, failure and abort alike, and its return value
                // replaces the result.
                executeresult = ilogicalcmdSync.StopCommand(executeresult);
            }

            return executeresult;
        }

        /// <summary>
        /// Cleans all.
        /// Override this method to remove additional resources.
        /// </summary>
        /// <param name="bDisposing">true if called from IDisposable.Dispose.</param>
        protected virtual void Dispose(
            bool bDisposing)
        {
            // Only the first call gets past this check; later calls find the flag already swapped
            // and do nothing.
            if (this.m_oDisposingFlag != TypeHelper.EmptyObject)
            {
                // inform all other thats in dispose mode.
                Interlocked.Exchange(ref this.m_oDisposingFlag, TypeHelper.EmptyObject);

                // Clear the queue and get the Sync Object in one go.
                lock (this.SyncRoot)
                {
                    // Commands still waiting are dropped without running.
                    Clear();
                }

                // When called from Dispose the command queue should stop sending event immediately.
                // so we have to force the background thread to close. On the worker itself (a
                // CloseCommandQueue result) nothing is forced: it leaves its loop after OnClose.
                if (bDisposing && Thread.CurrentThread != this.m_thread)
                {
                    // If there is a command in progress it canceled by DequeueCurrentCommand.
                    // It could be the case that there is a block in the queue that doesn't stop the BackgroundThread.
                    // So we should send a Close command. That will stop it immediately. 
                    this.CancelCurrentCommand();
                    // The close command makes the worker leave its loop through OnClose even if
                    // another command had been queued.
                    this.Enqueue(new CloseCommand());
                }

                // Resources are released here only when the thread never started or has already
                // ended; a running worker releases them itself after it leaves its loop.
                if (this.m_thread != null && (this.m_thread.ThreadState
                    & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Aborted)) != 0)
                {
                    // Close all threads and processes.
                    // Remove all resources, if happens after Thread Abort or before start.
                    this.ClearThreadResources();
                }

                // Sign that processing is done.
                Interlocked.Exchange(ref this.m_oDisposedFlag, TypeHelper.EmptyObject);
            }
        }

        /// <summary>
        /// Dispose the thread safed.
        /// </summary>
        protected virtual void ClearThreadResources()
        {
            // Empties the queue and drops the thread and event; CommandCycle stops once it sees
            // the event set to null.
            lock (this.SyncRoot)
            {
                Clear();
            }

            this.m_ilogicalcmdSync = null;
            this.m_thread = null;

            // close thread sync object and cleanup it.
            this.m_autoresetevent.Close();
            this.m_autoresetevent = null;
        }

        /// <summary>
        /// Reacts on close.
        /// </summary>
        protected void OnClose()
        {
            // Called on the worker after a command returned CloseCommandQueue, so disposing takes
            // place on that thread.
            this.Dispose();
        }

        /// <summary>
        /// If the queue is empty and this handler that tries to handle this event.
        /// It is called in case of command thread mode or in background thread mode.
        /// </summary>
        /// <param name="eventhndleradv">The queue empty event.</param>
        /// <param name="eventargsadv">The event argument.</param>
        protected virtual void OnQueueEmpty(
            EventHandlerAdv eventhndleradv,
            EventArgsAdv eventargsadv)
        {
            // Only TargetInvocationException is swallowed here; anything else reaches
            // RaiseQueueEmpty's caller.
            try
            {
                eventhndleradv(this, eventargsadv);
            }
            catch (System.Reflection.TargetInvocationException)
            { }
        }

        /// <summary>
        /// Cleanup the command queue.
        /// </summary>
        public void Dispose()
        {
            // The lock covers the disposing flag object, which Dispose(bool) then replaces, so a
            // second caller may lock a different object; the flag check inside still stops a
            // repeat run.
            lock (this.m_oDisposingFlag)
            {
                this.Dispose(true);
            }
        }

        /// <summary>
        /// Event that notifies that the queue is empty, this event is thread safe.
        /// </summary>
        public virtual event EventHandlerAdv QueueEmpty
        {
            // Handlers are changed under SyncRoot so RaiseQueueEmpty on the worker reads a
            // consistent delegate.
            add
            {
                lock (this.SyncRoot)
                {
                    this.m_eventhndleradvQueueEmpty += value;
                }
            }
            remove
            {
                lock (this.SyncRoot)
                {
                    this.m_eventhndleradvQueueEmpty -= value;
                }
            }
        }

        /// <summary>
        /// Checks recursivly if in is a thread abort exeption.
        /// </summary>
        /// <param name="exc">Exception to check.</param>
        /// <returns>Returns true if in an command queue thread abort exception is.</returns>
        public static bool IsExceptionIsThreadAbortException(
            Exception exc)
        {
            // Only aborts raised by CancelCurrentCommand count, because they carry
            // typeof(CommandQueue) as state; other aborts and inner exceptions that are not such
            // aborts return false.
            if (exc is ThreadAbortException
                && (Type) ((ThreadAbortException) exc).ExceptionState == typeof(CommandQueue))
            {
                return true;
            }

            // Walks the InnerException chain, so a queue abort wrapped by the command's own code
            // is still found.
            return (exc.InnerException != null && IsExceptionIsThreadAbortException(exc.InnerException));
        }

        /// <summary>
        /// Gets access to the background Thread.
        /// </summary>
        public virtual Thread CommandThread
        {
            get
            {
                return this.m_thread;
            }
        }

        /// <summary>
        /// Checks if tge command queue could change the thread mode. 
        /// </summary>
        /// <returns>Returns true if thread mode changes are possible.</returns>
        public virtual bool CanChangeThreadMode()
        {
            lock (this.SyncRoot)
            {
                // The thread mode can change only while nothing is waiting, so queued commands
                // never run under a mode they were not queued for.
                return (this.Count <= 0);
            }
        }

        /// <summary>
        /// Sets thread mode to synchron or asynchron.
        /// </summary>
        /// <returns>Returns true if mode could ne changed and should new mode.</returns>
        public virtual bool TrySetSycnThreadMode()
        {
            lock (this.SyncRoot)
            {
                // With commands still queued the mode stays as it is; the return value shows the
                // mode actually in effect.
                if (this.Count <= 0)
                {
                    // While the flag is 1, Enqueue runs commands at once on the caller's thread.
                    Interlocked.Exchange(ref this.m_nSynchronousModeFlag, 1);
                    this.m_ilogicalcmdLast = null;
                }
            }

            return this.IsSyncThreadMode();
        }

        /// <summary>
        /// Check if command queue could use the threaded mode, and set it to the new mode.
        /// </summary>
        /// <returns>Returns true if mode could ne changed and should new mode.</returns>
        public virtual bool SetAsycnThreadMode()
        {
            lock (this.SyncRoot)
            {
                if (this.Count <= 0)
                {
                    // The return value is true when the queue is still in sync mode, meaning the
                    // switch did not happen.
                    Interlocked.Exchange(ref this.m_nSynchronousModeFlag, 0);
                    this.m_ilogicalcmdLast = null;
                }
            }

            return this.IsSyncThreadMode();
        }

        /// <summary>
        /// Gets the thread mode.
        /// </summary>
        /// <returns>Returns true if it is in synchronous mode otherwise it returns false.</returns>
        public virtual bool IsSyncThreadMode()
        {
            // Read without a lock; the writers use Interlocked.Exchange.
            return (this.m_nSynchronousModeFlag != 0);
        }

        /// <summary>
        /// Gets the logical command that is executed in sync thread mode, newly call to
        /// Enqueue overwrites the command.
        /// </summary>
        public virtual ILogicalCommand LastExecutedCommand
        {
            get
            {
                return this.m_ilogicalcmdLast;
            }
        }

        /// <summary>
        /// Start the command queue thread.
        /// </summary>
        public virtual void Open()
        {
            // Locks the thread object, which CancelCurrentCommand also locks, so start and abort
            // never overlap.
            lock (this.m_thread)
            {
                // Open can be called several times; only the first call starts the thread.
                if ((this.m_thread.ThreadState & ThreadState.Unstarted) != 0)
                {
                    this.m_thread.Start();
                }
            }
        }

        /// <summary>
        /// Send the close state to the queue.
        /// </summary>
        public virtual void Close()
        {
            this.Dispose();
        }

        /// <summary>
        /// Add a command to the queue.
        /// </summary>
        /// <param name="obj">Object to enqueue, it must be a SafeCommand</param>
        public override void Enqueue(
            object obj)
        {
            // Only ILogicalCommand objects are accepted; anything else throws ArgumentException.
            ILogicalCommand ilogicalcmdQueueCurrent = obj as ILogicalCommand;
            // Test for command.
            if (ilogicalcmdQueueCurrent == null)
            {
                throw new ArgumentException("Parameter has to realize ILogicalCommand interface", "obj");
            }

            // Set all data parameters to new for deffer threaded calls.
            Object[] aData = ilogicalcmdQueueCurrent.GetCommandData();
            if (aData != null)
            {
                // Every null slot in the command data becomes a new placeholder object, so later
                // code never meets null data.
                for (int nCount = 0; nCount < aData.Length; nCount++)
                {
                    if (aData[nCount] == null)
                    {
                        // For example, data { x, null } turns into { x, new object() } before the
                        // command runs.
                        ilogicalcmdQueueCurrent.SetCommandData(nCount, new Object());
                    }
                }
            }

            // In sync mode the command runs here at once, and its result decides whether the queue
            // closes.
            if (this.IsSyncThreadMode())
            {
                // CloseCommandQueue closes the queue, and in that case LastExecutedCommand is not
                // updated.
                if (this.ExecuteCommand(ilogicalcmdQueueCurrent) == ExecuteResult.CloseCommandQueue)
                {
                    this.Close();
                    return;
                }

                // Save last command.
                this.m_ilogicalcmdLast = ilogicalcmdQueueCurrent;
            }
            else
            {
                // Adds under SyncRoot, then wakes the worker; an AutoResetEvent set several times
                // wakes it only once, and the worker's inner loop empties the whole queue in one
                // pass.
                lock (this.SyncRoot)
                {
                    // perform the Enqueue operation.
                    base.Enqueue(ilogicalcmdQueueCurrent);
                }

                // Signaling the threadsynchronization object that a command is inside of the queue.
                this.m_autoresetevent.Set();
            }
        }

        /// <summary>
        /// Cancels the command that is currently executed.
        /// </summary>
        public void CancelCurrentCommand()
        {
            // In sync mode the command runs on the caller's thread, so there is nothing to abort.
            if (this.IsSyncThreadMode())
            {
                return;
            }

            // Aborts the worker only while it is running; the typeof(CommandQueue) state lets
            // CommandCycle tell this abort from others.
            lock (this.m_thread)
            {
                if ((this.m_thread.ThreadState
                        & (ThreadState.StopRequested | ThreadState.Unstarted | ThreadState.Stopped
                           | ThreadState.AbortRequested | ThreadState.Aborted)) == 0)
                {
                    // The abort interrupts the command where it is; ExecuteCommand records the
                    // abort and CommandCycle then drops the command and carries on.
                    this.m_thread.Abort(typeof(CommandQueue));
                }
            }
        }

        /// <summary>
        /// Is the procedure that will be processed in the background thread. It waits until anybody
        /// puts a command in the command queue and processes the commands. It is an endless loop,
        /// that is only broken if the queue closed, or the background thread aborted.
        /// </summary>
        private void CommandCycle()
        {
            // Thread Synchronization.
            while (true)
            {
                // An abort from CancelCurrentCommand is caught inside the loop, so the worker
                // survives a cancel and goes on to the next command.
                try
                {
                    // A null event means ClearThreadResources has run, so the worker ends.
                    if (this.m_autoresetevent == null)
                    {
                        break;
                    }

                    // Waits for one or more command.
                    this.m_autoresetevent.WaitOne();

                    // Runs commands until the queue is empty (QueueEmpty is raised and the loop
                    // goes back to waiting) or a command returns CloseCommandQueue.
                    bool bQueueEmpty = false;
                    do
                    {
                        // Check if there are any more commands inside of the queue.
                        lock(this.SyncRoot)
                        {
                            if (this.Count <= 0)
                            {
                                bQueueEmpty = true;
                            }
                        }
                        if (bQueueEmpty)
                        {
                            try
                            {
                                // Failures in the handlers are ignored so the worker keeps
                                // running.
                                this.RaiseQueueEmpty();
                            }
                            catch
                            {
                            }
                            break;
                        }
                    }
                    while (this.ProcessCommand() != ExecuteResult.CloseCommandQueue);

                    // The queue is empty, so wait for the next command.
                    if (bQueueEmpty)
                    {
                        // The queue was emptied normally, so go back to waiting rather than
                        // closing.
                        continue;
                    }

                    // it is Close(0 if the Comand execution return is CloseCommandQueue
                    this.OnClose();
                    // Reached only when a command returned CloseCommandQueue; the queue has
                    // already been cleared and disposed.
                    break;
                }
                catch (ThreadAbortException taexc)
                {
                    // Aborts raised by anything else are not reset, so the runtime re-throws them
                    // at the end of the catch and the worker ends.
                    if ((Type) taexc.ExceptionState == typeof(CommandQueue))
                    {
                        // Reset the abort first, otherwise it is raised again at the end of the
                        // catch block.
                        Thread.ResetAbort();

                        // Make the command as closed.
                        this.DequeueCurrentCommand(ExecuteResult.FaultedCommand);

                        // Signal that there are may be a command for execution an so the thread will be conituing.
                        this.m_autoresetevent.Set();
                        // If it is exited and there are and further command this thread will be Tried to terminate and so it is inside of the infinite loop.
                        // So do not (!!!) break or release any other resources.
                    }
                }
            }
        }

        /// <summary>
        /// Executes one commmand of the queue.
        /// </summary>
        /// <returns>Returns the command execution result.</returns>
        private ExecuteResult ProcessCommand()
        {
            // Int32.MaxValue means the queue is empty; it is not CloseCommandQueue, so the do-loop
            // goes on and then finds the queue empty.
            if ((ExecuteResult) Int32.MaxValue == this.PrepareCurrentCommand())
            {
                return (ExecuteResult) Int32.MaxValue;
            }

            // The command stays at the head of the queue while it runs, so Count is not zero
            // during execution.
            ExecuteResult executeresult = this.ExecuteCommand(this.m_ilogicalcmdSync);

            return this.DequeueCurrentCommand(executeresult);
        }

        /// <summary>
        /// Assign the current command that is processed by ProcessCommand.
        /// </summary>
        /// <returns>Returns 1 if exists a command inside of the queue, otherwise it returns Int32.MaxValue.</returns>
        private ExecuteResult PrepareCurrentCommand()
        {
            lock (this.SyncRoot)
            {
                if (this.Count <= 0)
                {
                    return (ExecuteResult) Int32.MaxValue;
                }
                // Peek instead of Dequeue, so the command stays in the queue until
                // DequeueCurrentCommand removes it after it runs.
                this.m_ilogicalcmdSync 
                    = (ILogicalCommand) this.Peek();
            }

            return (ExecuteResult) 1;
        }

        /// <summary>
        /// Dequeue the commandGets the command from the queue that is processed by ProcessCommand.
        /// </summary>
        /// <param name="executeresult">The ExecuteResult result.</param>
        /// <returns>Returns the executeresult that was given as parameter.</returns>
        private ExecuteResult DequeueCurrentCommand(
            ExecuteResult executeresult)
        {
            lock (this.SyncRoot)
            {
                // A close result clears all the rest and is returned, so the worker leaves its loop.
                if (executeresult == ExecuteResult.CloseCommandQueue)
                {
                    this.Clear();
                }
                else
                {
                    if (this.Count <= 0)
                    {
                        executeresult = (ExecuteResult) Int32.MaxValue;
                    }
                    else
                    {
                        // Removes the head only if it is still the command that ran; after Dispose
                        // has cleared the queue or a close command has been added, the head may be
                        // a different one.
                        if (this.m_ilogicalcmdSync == (ILogicalCommand)this.Peek())
                        {
                            this.Dequeue();
                        }
                    }
                }
            }
            // Cleared outside the lock; only the worker thread sets and reads this field.
            this.m_ilogicalcmdSync = null;

            return executeresult;
        }

        /// <summary>
        /// Invokes the queue empty handler.
        /// </summary>
        private void RaiseQueueEmpty()
        {
            // The delegate is copied under the lock and invoked outside it, so handlers can
            // enqueue commands without a deadlock.
            EventHandlerAdv eventhndleradv = null;
            lock (this.SyncRoot)
            {
                if (this.m_eventhndleradvQueueEmpty != null)
                {
                    eventhndleradv = this.m_eventhndleradvQueueEmpty;
                }
            }

            if (eventhndleradv != null)
            {
                this.OnQueueEmpty(eventhndleradv, new EventArgsAdv());
            }
        }
    }
}
