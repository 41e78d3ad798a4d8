using System;
using VariableSpace;

namespace TaskCtrl
{
    #region 列挙定義
    /// <summary>タスク状態定数</summary>
    public enum EN_TASK_STATE
    {
        /// <summary>情報なし</summary>
            NONE
        /// <summary>開始要求</summary>
        ,   START
        /// <summary>開始完了</summary>
        ,   START_COMP
        /// <summary>事前処理実行中</summary>
        ,   PRE_PROC
        /// <summary>事前処理完了</summary>
        ,   PRE_PROC_COMP
        /// <summary>事前処理中断</summary>
        ,   PRE_PROC_ABORT
        /// <summary>メイン処理実行中</summary>
        ,   MAIN_PROC
        /// <summary>メイン処理完了</summary>
        ,   MAIN_PROC_COMP
        /// <summary>メイン処理中断</summary>
        ,   MAIN_PROC_ABORT
        /// <summary>事後処理実行中</summary>
        ,   POST_PROC
        /// <summary>事後処理完了</summary>
        ,   POST_PROC_COMP
        /// <summary>事後処理中断</summary>
        ,   POST_PROC_ABORT
        /// <summary>停止要求</summary>
        ,   STOP
        /// <summary>停止完了</summary>
        ,   STOP_COMP
        /// <summary>エラー</summary>
        ,   ERR
        /// <summary>警告</summary>
        ,   WARNING
    }
    #endregion

#region 基底定義
    /// <summary>_タスクIF</summary>
    public interface ITaskBase
    {
        #region プロパティ群
        /// <summary>ログ予備用</summary>
        bool TaskLogWriteFlag { get; }

        /// <summary>タスク異常系エラー情報</summary>
        string TaskLastErrorMsg { get; }

        // 起動中 or 停止中
        // ※停止中 => 起動中 -> タスク起動中止
        // ※起動中 => 停止中 -> タスク停止中止（注:タスクが停止済みの場合のみ）
        /// <summary>排他制御用フラグ</summary>
        bool TaskIsRunning { get; }

        /// <summary>タスク名称</summary>
        string TaskName { get; }

        /// <summary>割り込みタイマ予備</summary>
        int TaskIntervalTime { get; }

        /// <summary>ターゲット周期</summary>
        double ExecutionCycle { get; }

        /// <summary>現在の状態 read only</summary>
        EN_TASK_STATE TaskState { get; }

        /// <summary>前処理回数 読み取り専用プロパティ</summary>
        ulong PreProcCount { get; }

        /// <summary>本処理の回数取得</summary>
        ulong MainProcCount { get; }

        #endregion
        /// <summary>状態変化通知イベント</summary>
        event NotifyTaskStateEventHandler NotifyTaskStateEvent;

        /// <summary>タスク起動要求</summary>
        /// <returns>起動準備OK:True 起動準備NG:False 他処理が実行中(起動失敗):False</returns>
        /// <remarks>①起動処理が行われていた場合</remarks>
        bool TaskStart();
        /// <summary>タスク停止要求</summary>
        /// <returns>実行OK:True 実行NG:False 他処理が実行中(停止失敗):False</returns>
        bool TaskStop();

        #region タスク内のログ書き込み定義

        /// <summary>書込みログへ入力した処理内容名称、カテゴリ名、メッセージ、詳細情報等を引数に持つ委譲定義</summary>
        void SetTaskLogWriter( Action<string, string, string, int, string> action );

        #endregion

        /// <summary>ミドルウェアの変数登録</summary>
        void SetVariableHolder(VariableHolder variableHolder);
    }

    #region デリゲート定義

    /// <summary>状態更新値情報</summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NotifyTaskStateEventHandler(object sender, CTaskStateEventArgs e);

    #endregion

#endregion

}
