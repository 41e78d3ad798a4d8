/*
 * Carries a task state, plus a message for errors or interruptions, to state-change handlers; the
 * one-argument constructor gives an empty message rather than null.
 */
using System;

namespace TaskCtrl
{
    /// <summary>状態変化通知の内容</summary>
    public class CTaskStateEventArgs : EventArgs
    {
        /// <summary>通知時点のタスク状態</summary>
        public EN_TASK_STATE State { get; }

        /// <summary>エラー・中断時の内容</summary>
        public string Message { get; }

        public CTaskStateEventArgs(EN_TASK_STATE state) : this(state, "")
        {
        }

        public CTaskStateEventArgs(EN_TASK_STATE state, string message)
        {
            State = state;
            Message = message;
        }
    }
}
