/*
 * Extends SafeCommand with progress reporting and an Executing event. Progress lives on the
 * current state object rather than on the command: GetProgress reads it from an IProgressiveState,
 * and SetState hands the same progress, plus the stored exception and canceled flag, from the old
 * state to the new one. ExecuteCommand resets progress to the start of its index and step
 * intervals, raises Executing, runs CommandExecution, then moves progress to the interval ends and
 * raises Executing again. Exceptions from either phase are stored on the state instead of being
 * thrown. When IsSynchronized is true, SyncRoot guards the handler field and the state swap.
 */
using System;
using Quest.Compare.General.SysInterfaces;
using System.Threading;
using System.Reflection;
using System.Runtime;

namespace Quest.Compare.General.Sys
{
    public class ProgressiveCommand : SafeCommand, IProgressiveCommand
    {
        /// <summary>
        /// Backing delegate for Executing; RaiseExecuting copies it under the same lock that add
        /// and remove take.
        /// </summary>
        protected CommandExecutingEventHandler m_cmdexecutingeventhndler;

        /// <summary>
        /// Subscription locks SyncRoot only when IsSynchronized, so in that mode an add or remove
        /// cannot interleave with the snapshot in RaiseExecuting.
        /// </summary>
        public virtual event CommandExecutingEventHandler Executing
        {
            add
            {
                if (this.IsSynchronized)
                {
                    Monitor.Enter(this.SyncRoot);
                    try
                    {
                        this.m_cmdexecutingeventhndler += value;
                    }
                    finally
                    {
                        Monitor.Exit(this.SyncRoot);
                    }
                }
                else
                    this.m_cmdexecutingeventhndler += value;
            }

            remove
            {
                if (this.IsSynchronized)
                {
                    Monitor.Enter(this.SyncRoot);
                    try
                    {
                        this.m_cmdexecutingeventhndler -= value;
                    }
                    finally
                    {
                        Monitor.Exit(this.SyncRoot);
                    }
                }
                else
                    this.m_cmdexecutingeventhndler -= value;

            }
        }



        /// <summary>
        /// 构造函数
        /// </summary>
        public ProgressiveCommand()
            : base()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="aoCmdData">指定命令初始化数据</param>
        public ProgressiveCommand(params object[] aoCmdData)
            : base(aoCmdData)
        {
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="icmdqueue">此命令的默认命令队列</param>
        /// <returns>命令执行的结果</returns>
        public override ExecuteResult ExecuteCommand(ICommandQueue icmdqueue)
        {
            // Null when the current state is not an IProgressiveState; in that case both interval
            // updates are skipped but the command still runs.
            ICommandProgress progress = this.GetProgress();
            Interval indexInterval = null;
            Interval stepInterval = null;
            // Stays Failed if CommandExecution throws, which makes the second block skip moving
            // progress to the interval ends.
            ExecuteResult expResult = ExecuteResult.Failed;
            try
            {
                if (null != progress)
                {
                    // Before running, index and step are set to the Begin of their intervals, so
                    // the first Executing event reports the starting point.
                    indexInterval = progress.GetIndexInterval();
                    progress.SetCurrentIndex(indexInterval.Begin);
                    stepInterval = progress.GetStepInterval();
                    progress.SetCurrentStep(stepInterval.Begin);
                }
                this.OnExecutionStarting();
                this.RaiseExecuting();
                expResult = this.CommandExecution(icmdqueue);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown: it is recorded when the state is an ISafeState
                // and dropped otherwise, and expResult is still Failed.
                ISafeState issstate = this.GetState() as ISafeState;
                if (null != issstate)
                    issstate.SetException(ex);
            }
            try
            {
                // Any result other than Failed moves progress to the interval ends, so the second
                // Executing event reports completion; after a failure progress stays where it was.
                if (null != progress && ExecuteResult.Failed != expResult)
                {
                    indexInterval = progress.GetIndexInterval();
                    progress.SetCurrentIndex(indexInterval.End);
                    stepInterval = progress.GetStepInterval();
                    progress.SetCurrentStep(stepInterval.End);
                }
                this.OnExecutionStoped();
                this.RaiseExecuting();
            }
            catch (Exception ex)
            {
                ISafeState issstate = this.GetState() as ISafeState;
                // Only records this exception if none is stored yet, so an error from
                // CommandExecution is not overwritten by one from the finishing steps.
                if (null != issstate && null == issstate.GetException())
                    issstate.SetException(ex);
            }
            
            return expResult;
        }

        /// <summary>
        /// 设置特殊状态状态
        /// </summary>
        /// <param name="ilogicalstate">特殊状态</param>
        /// <returns>新的状态</returns>
        public override ILogicalState SetState(ILogicalState ilogicalstate)
        {
            // The lock is held across OnStateChanging and OnStateChanged as well as the swap, so
            // those callbacks run while SyncRoot is held.
            if (this.IsSynchronized)
                Monitor.Enter(this.SyncRoot);
            try
            {
                this.OnStateChanging(ilogicalstate);
                IProgressiveState pistateOld = this.m_ilogicalstate as IProgressiveState;
                IProgressiveState pistateNew = ilogicalstate as IProgressiveState;
                ICommandProgress progress;
                // The same progress object is handed to the new state, so counters keep their
                // values across a change such as ExecutionState to EndState; a non-progressive
                // state on either side breaks that chain.
                if (null != pistateOld && null != pistateNew)
                {
                    progress = pistateOld.GetProgress();
                    pistateNew.SetProgress(progress);
                }

                ISafeState isstateOld = this.m_ilogicalstate as ISafeState;
                ISafeState isstateNew = ilogicalstate as ISafeState;
                // Set twice, and the second value, the given state itself, is the one kept.
                this.m_ilogicalstate = pistateNew;
                // Copying the exception and canceled flag keeps an error or cancel set during
                // execution visible after the state is replaced.
                if (null != isstateOld && null != isstateNew)
                {
                    Exception except = isstateOld.GetException();
                    isstateNew.SetException(except);
                    bool bCanceled = isstateOld.GetCanceled();
                    isstateNew.SetCanceled(bCanceled);
                }
                this.m_ilogicalstate = ilogicalstate;
                this.OnStateChanged();
                // Returns the state that was passed in, because it has just been stored.
                return this.m_ilogicalstate;
            }
            finally
            {
                if (this.IsSynchronized)
                    Monitor.Exit(this.SyncRoot);
            }
        }

        /// <summary>
        /// 获取命令的进度
        /// </summary>
        /// <returns>命令的进度</returns>
        public virtual ICommandProgress GetProgress()
        {
            // Returns null when no state is set or the state carries no progress interface.
            ICommandProgress progressResult = null;
            if (this.IsSynchronized)
                Monitor.Enter(SyncRoot);
            try
            {
                IProgressiveState pistate = this.GetState() as IProgressiveState;
                if (null != pistate)
                    progressResult = pistate.GetProgress();
                return progressResult;
            }
            finally
            {
                if (this.IsSynchronized)
                    Monitor.Exit(SyncRoot);
            }
        }

        /// <summary>
        /// 触发执行事件
        /// </summary>
        public virtual ExecuteResult RaiseExecuting()
        {
            return this.RaiseExecuting(null);
        }

        /// <summary>
        /// 触发执行事件
        /// </summary>
        /// <param name="e">参数</param>
        public virtual ExecuteResult RaiseExecuting(CommandExecutingEventArgs e)
        {
            // The delegate is copied under the lock and invoked after releasing it. Delegates are
            // immutable, so later adds or removes do not change this copy, and handlers do not run
            // while SyncRoot is held.
            CommandExecutingEventHandler handler = null;
            if (this.IsSynchronized)
                Monitor.Enter(this.SyncRoot);
            try
            {
                if (null != this.m_cmdexecutingeventhndler)
                    handler = this.m_cmdexecutingeventhndler;
            }
            finally
            {
                if (this.IsSynchronized)
                    Monitor.Exit(this.SyncRoot);
            }


            if (null != handler)
            {
                CommandExecutingEventArgs args = new CommandExecutingEventArgs();
                // A progress supplied by the caller wins; otherwise the command's current progress
                // is sent. CallbackFlag is copied only when e is given and otherwise keeps its
                // default.
                if (null != e && null != e.Progress)
                    args.Progress = e.Progress;
                else
                    args.Progress = this.GetProgress();
                if (null != e)
                    args.CallbackFlag = e.CallbackFlag;
                args.CommandArgs = this.GetCommandAgrs();
                try
                {
                    // Only TargetInvocationException is swallowed; any other exception from a
                    // handler propagates, and within ExecuteCommand it ends up stored on the state
                    // by the catch blocks there.
                    handler(this, args);
                }
                catch (TargetInvocationException)
                {
                }
            }
            // The result is NeedContinue whether or not any handler ran.
            return ExecuteResult.NeedContinue;
        }

        /// <summary>
        /// Has the sender-and-args shape of an event handler; sender is ignored and e is forwarded
        /// to the public overload.
        /// </summary>
        protected virtual void RaiseExecuting(object sender, CommandExecutingEventArgs e)
        {
            this.RaiseExecuting(e);
        }

        protected override void OnStart(CommandStartEventHandler cmdstarteventhndler, CommandStartEventArgs cmdstarteventargs)
        {
            // Fills in the current progress before the base class raises the start event.
            cmdstarteventargs.Progress = this.GetProgress();
            base.OnStart(cmdstarteventhndler, cmdstarteventargs);
        }
    }
}
