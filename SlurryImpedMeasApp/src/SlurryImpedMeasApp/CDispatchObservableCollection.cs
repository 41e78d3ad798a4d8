/*
 * Keeps an ObservableCollection usable from worker threads by raising its change notifications on
 * the dispatcher of the thread that built it. Items are still added or removed on the calling
 * thread; only OnCollectionChanged is sent across, synchronously, so the caller waits until every
 * handler has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Threading;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// UI Thread対応の対応のObservableCollectionクラス
    /// </summary>
    public class CDispatchObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// リストへの項目追加等のUIオブジェクトとやり取りするスレッドを指定できます
        /// </summary>
        public Dispatcher EventDispatcher { get; set; }

        #region コンストラクタ/デストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CDispatchObservableCollection()
        {
            // Dispatcher.CurrentDispatcher creates a dispatcher for the current thread if it has
            // none, so an instance built on a worker thread binds to that worker rather than the
            // UI thread.
            InitializeEventDispatcher();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="collection">コレクション</param>
        public CDispatchObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
            InitializeEventDispatcher();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="list">リスト</param>
        public CDispatchObservableCollection(List<T> list)
            : base(list)
        {
            InitializeEventDispatcher();
        }

        #endregion

        #region private メソッド

        /// <summary>
        /// EventDispatcherの初期化
        /// </summary>
        private void InitializeEventDispatcher()
        {
            // このインスタンスが生成されたスレッドのDispatcher
            this.EventDispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion

        #region protected メソッド

        /// <summary>
        /// 変更があった場合発生する
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsValidAccess())
            {
                // 正しくアクセス可能な場合は、親の処理と同じ処理を行う
                base.OnCollectionChanged(e);
            }
            else
            {
                // 正しくアクセスできない場合、必要な依存関係プロパティはスレッドから所有権があるCollectionThreadUIより、Disptacterオブジェクト情報を取得し、引き起こす
                Action<NotifyCollectionChangedEventArgs> action = OnCollectionChanged;
                // Invoke re-enters this method on the dispatcher thread, where IsValidAccess now
                // passes and the base class raises the event.
                this.EventDispatcher.Invoke(action, new object[] { e });
            }
        }

        #endregion

        #region private 関数

        /// <summary>
        /// DispatcherObservableCollectionクラスは、このインスタンスを作ったスレッドのからのみアクセスできます。
        /// それ以外のスレッドから、ObservableCollectionを操作する際に発生するExceptionを防ぎます。
        /// <returns>スレッドが所有権があれば、正確ですが、そうでなければ、誤りです。</returns>
        private bool IsValidAccess()
        {
            // A null EventDispatcher turns off marshalling and raises events on whatever thread
            // changed the collection.
            return this.EventDispatcher == null
                || this.EventDispatcher.Thread == Thread.CurrentThread;
        }

        #endregion
    }
}
