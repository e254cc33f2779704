// Stand-in for BlackHen.Threading (a work queue library that can't be had here): only the members
// that the import calls. A WorkQueue runs its work items on background threads, at most
// SchRunCouLimit at once, the others waiting in the order they were added.
namespace BlackHen.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public enum WorkItemState
    {
        Created,
        Queued,
        Running,
        Completed,
        Failed
    };

    public abstract class WorkItem
    {
        public WorkItemState State { get; internal set; }

        public abstract void Perform();
    }

    public class ChangedWorkItemStateEventArgs : EventArgs
    {
        public ChangedWorkItemStateEventArgs(WorkItem wi, WorkItemState PreviousState)
        {
            this.WorkItem = wi;
            this.PreviousState = PreviousState;
        }

        public WorkItem WorkItem { get; private set; }
        public WorkItemState PreviousState { get; private set; }
    }

    public class ResourceExceptionEventArgs : EventArgs
    {
        public ResourceExceptionEventArgs(Exception exp)
        {
            Exception = exp;
        }

        public Exception Exception { get; private set; }
    }

    public delegate void ChangedWorkItemStateEventHandler(object sender, ChangedWorkItemStateEventArgs e);
    public delegate void ResourceExceptionEventHandler(object sender, ResourceExceptionEventArgs e);

    public class WorkQueue
    {
        private readonly Queue<WorkItem> m_qWaiting = new Queue<WorkItem>();
        private int m_RunningCou;

        public int SchRunCouLimit { get; set; } = 1;

        public event ChangedWorkItemStateEventHandler ChangedWorkItemState;
        public event ResourceExceptionEventHandler WorkQueueException;
        public event ResourceExceptionEventHandler WorkItemException;

        //===========================================================================
        public void Add(WorkItem wi)
        {
            setState(wi, WorkItemState.Queued);
            lock (m_qWaiting)
            {
                m_qWaiting.Enqueue(wi);
            }
            schedule();
        }

        //===========================================================================
        private void schedule()
        {
            lock (m_qWaiting)
            {
                while (m_RunningCou < SchRunCouLimit && m_qWaiting.Count > 0)
                {
                    var wi = m_qWaiting.Dequeue();
                    m_RunningCou++;
                    new Thread(() => run(wi)) { IsBackground = true }.Start();
                }
            }
        }

        //===========================================================================
        private void run(WorkItem wi)
        {
            try
            {
                setState(wi, WorkItemState.Running);
                Exception expPerform = null;
                try
                {
                    wi.Perform();
                }
                catch (Exception exp)
                {
                    expPerform = exp;
                }
                if (expPerform != null)
                    WorkItemException?.Invoke(this, new ResourceExceptionEventArgs(expPerform));
                setState(wi, expPerform == null ? WorkItemState.Completed : WorkItemState.Failed);
            }
            catch (Exception exp)
            {
                WorkQueueException?.Invoke(this, new ResourceExceptionEventArgs(exp));
            }
            finally
            {
                lock (m_qWaiting)
                {
                    m_RunningCou--;
                }
                schedule();
            }
        }

        //===========================================================================
        private void setState(WorkItem wi, WorkItemState State)
        {
            var PreviousState = wi.State;
            wi.State = State;
            ChangedWorkItemState?.Invoke(this, new ChangedWorkItemStateEventArgs(wi, PreviousState));
        }
    }
}
