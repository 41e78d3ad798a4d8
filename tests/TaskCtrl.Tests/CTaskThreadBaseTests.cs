/*
 * Drives a CTaskThreadBase subclass through start, repeated main passes and stop. It checks the
 * pre, main and post hooks, their counters, the state events, and the state variable published
 * through a VariableHolder. CountingTask scripts the hooks: pre-processing fails a set number of
 * times, the main step can be swapped or made to throw, and post-processing is counted. WaitUntil
 * polls every 5 ms for up to 30 s because the task runs on its own thread.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using TaskCtrl;
using VariableSpace;
using Xunit;

public class CTaskThreadBaseTests
{
    class CountingTask : CTaskThreadBase
    {
        public int PreFailures;
        public int PostCount;
        public Func<bool> MainStep = () => true;

        /// <summary>
        /// This is a post-decrement, so with PreFailures = 2 the calls compare 2, 1 and then 0. The
        /// first two return false and the third returns true, which gives PreProcCount 3.
        /// </summary>
        protected override bool TaskPreProc() => PreFailures-- <= 0;
        protected override bool TaskMainProc() => MainStep();
        protected override bool TaskPostProc() { PostCount++; return true; }
        protected override string GetTaskName() => "Counting";
    }

    static bool WaitUntil(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline) return false;
            Thread.Sleep(5);
        }
        return true;
    }

    [Fact]
    public void RunsPreThenMainRepeatedlyThenPostOnStop()
    {
        var holder = new VariableHolder();
        var states = new ConcurrentQueue<EN_TASK_STATE>();
        var task = new CountingTask { TaskIntervalTime = 5, PreFailures = 2 };
        task.SetTaskLogWriter(null);
        task.SetVariableHolder(holder);
        task.NotifyTaskStateEvent += (s, e) => states.Enqueue(e.State);

        Assert.True(task.TaskStart());
        Assert.True(WaitUntil(() => task.MainProcCount >= 3));
        Assert.Equal(3UL, task.PreProcCount);
        // The state is published under the task name followed by "_TaskState".
        Assert.Equal(EN_TASK_STATE.MAIN_PROC, ((IVariableReader)holder.GetWriterIf("Counting_TaskState")).Data);

        Assert.True(task.TaskStop());
        Assert.Equal(1, task.PostCount);
        Assert.False(task.TaskIsRunning);
        // START_COMP is left out of the comparison. STOP comes before MAIN_PROC_COMP, so the stop
        // is signalled while the main loop is still running.
        Assert.Equal(new[]
        {
            EN_TASK_STATE.START, EN_TASK_STATE.PRE_PROC, EN_TASK_STATE.PRE_PROC_COMP, EN_TASK_STATE.MAIN_PROC,
            EN_TASK_STATE.STOP, EN_TASK_STATE.MAIN_PROC_COMP, EN_TASK_STATE.POST_PROC, EN_TASK_STATE.POST_PROC_COMP,
            EN_TASK_STATE.STOP_COMP,
        }, Array.FindAll(states.ToArray(), s => s != EN_TASK_STATE.START_COMP));
        Assert.Equal(EN_TASK_STATE.STOP_COMP, ((IVariableReader)holder.GetWriterIf("Counting_TaskState")).Data);
    }

    [Fact]
    public void StopWhilePreProcessKeepsFailingSkipsMainButRunsPost()
    {
        // int.MaxValue keeps pre-processing failing for the whole test.
        var task = new CountingTask { TaskIntervalTime = 5, PreFailures = int.MaxValue };
        task.SetTaskLogWriter(null);

        Assert.True(task.TaskStart());
        Assert.True(WaitUntil(() => task.PreProcCount >= 2));
        Assert.True(task.TaskStop());

        // The main step never ran, yet post-processing still runs once on stop.
        Assert.Equal(0UL, task.MainProcCount);
        Assert.Equal(1, task.PostCount);
        Assert.Equal(EN_TASK_STATE.STOP_COMP, task.TaskState);
    }

    [Fact]
    public void ExceptionInMainAbortsWithoutPostAndNeedsStopBeforeRestart()
    {
        var errors = new ConcurrentQueue<CTaskStateEventArgs>();
        var task = new CountingTask { TaskIntervalTime = 5, MainStep = () => throw new InvalidOperationException("broken") };
        task.SetTaskLogWriter(null);
        task.NotifyTaskStateEvent += (s, e) => { if (e.State == EN_TASK_STATE.MAIN_PROC_ABORT) errors.Enqueue(e); };

        Assert.True(task.TaskStart());
        // The exception leaves the task in MAIN_PROC_ABORT, keeps its message in TaskLastErrorMsg,
        // raises exactly one abort event and skips post-processing.
        Assert.True(WaitUntil(() => task.TaskState == EN_TASK_STATE.MAIN_PROC_ABORT));
        Assert.Contains("broken", task.TaskLastErrorMsg);
        Assert.Single(errors);
        Assert.Equal(0, task.PostCount);

        // Stopping after the abort returns true without running post-processing, so PostCount is
        // only 1 after the restarted task stops normally.
        Assert.True(task.TaskStop());
        task.MainStep = () => true;
        Assert.True(task.TaskStart());
        Assert.True(WaitUntil(() => task.MainProcCount >= 1));
        Assert.True(task.TaskStop());
        Assert.Equal(1, task.PostCount);
    }
}
