/*
 * Variable interfaces split by direction: IVariable gives a name, IVariableWriter adds a set-only
 * Data for values to send, and IVariableReader a get-only Data for received values. EN_VARIABLE
 * lists the communicated variables with explicit numbers from 0 to 5.
 */
namespace VariableSpace
{
    #region インターフェース定義　※あんまり触るな

    /// <summary>
    /// Register is typed as IVariableRegister itself, so an implementation may return itself or
    /// another register.
    /// </summary>
    public interface IVariableRegister
    {
        /// <summary>バッファと変数の紐づけ</summary>
        IVariableRegister Register { get; }
    }

    public interface IVariable
    {
        /// <summary>変数名称一覧</summary>
        string Name { get; }

    }

    public interface IVariableWriter : IVariable
    {
        /// <summary>送信値の指定</summary>
        object Data { set; }
    }

    public interface IVariableReader : IVariable
    {
        /// <summary>受信値の取込</summary>
        object Data { get; }
    }

    #endregion

    #region 変数列挙体

    #region 1.通信で送受信するデータ
    /// <summary>変数インターフェイス名称一覧</summary>
    public enum EN_VARIABLE
    {
        #region R100
        /// <summary>生存確認要求 R->H  Write可能形式(R100)</summary>
                  HEART_BEAT_HIOKI = 0
        /// <summary>生存確認要求 R->H  R/W可能形式(Visual C#)</summary>
                , HEART_BEAT_EXT = 1
        /// <summary>XY接続状態     X->H  型変換機能付き</summary>
                , XY_CONNECTION = 2
        /// <summary>機種名         H->R</summary>
                , MODEL_NAME = 3
        /// <summary>PCVersion      H->R</summary>
                , PC_VERSION = 4
        /// <summary>XYVersion      H->R</summary>
                , XY_VERSION = 5
        #endregion

    }
    #endregion
    #endregion

}
