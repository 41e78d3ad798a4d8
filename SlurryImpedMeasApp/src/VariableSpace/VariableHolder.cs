/*
 * Variable keeps one named value behind its own lock and serves as writer, reader and register at
 * once. VariableHolder maps names to variables in a dictionary that is guarded by locking the
 * dictionary itself.
 */
using System.Collections.Generic;

namespace VariableSpace
{
    /// <summary>名前付きの変数1件。書込み側と読出し側の両方の口を持つ</summary>
    public class Variable : IVariableWriter, IVariableReader, IVariableRegister
    {
        readonly object m_Lock = new object();
        object m_Data;

        public string Name { get; }

        public object Data
        {
            // The lock covers each single get or set, not a read followed by a write.
            get { lock (m_Lock) { return m_Data; } }
            set { lock (m_Lock) { m_Data = value; } }
        }

        public IVariableRegister Register => this;

        public Variable(string name, object data)
        {
            Name = name;
            m_Data = data;
        }
    }

    /// <summary>変数を名前で保持する。タスクのスレッドと画面側から同時に使われる</summary>
    public class VariableHolder
    {
        readonly Dictionary<string, Variable> m_Variables = new Dictionary<string, Variable>();

        /// <summary>変数の登録。同じ名前は後から登録したもので置き換える</summary>
        public void Regist(Variable variable)
        {
            lock (m_Variables)
            {
                // Indexer assignment replaces an entry of the same name instead of throwing, as
                // Add would.
                m_Variables[variable.Name] = variable;
            }
        }

        /// <summary>書込み用の口。未登録の名前は null</summary>
        public IVariableWriter GetWriterIf(string name)
        {
            lock (m_Variables)
            {
                return m_Variables.TryGetValue(name, out Variable variable) ? variable : null;
            }
        }
    }
}
