using System;
using System.Collections.Generic;
using System.IO;

namespace Zenlebex.Framework
{
    /// <summary>
    /// A row of any attribute table.
    /// </summary>
    public abstract class BaseData
    {
        /// <summary>
        /// Reads a whole table file and adds its rows to the table.
        /// </summary>
        protected abstract void FileParser(Stream streamData);
    }

    /// <summary>
    /// An attribute table: the rows of T by key, shared by the whole program and filled from the
    /// table's file by the row type's FileParser.
    /// </summary>
    public abstract class BaseData<TKey, T> : BaseData where T : BaseData<TKey, T>, new()
    {
        private static readonly Dictionary<TKey, T> _data = new Dictionary<TKey, T>();

        public static Dictionary<TKey, T> Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Empties the table and fills it again from the stream.
        /// </summary>
        public static void Load(Stream streamData)
        {
            _data.Clear();
            new T().FileParser(streamData);
        }
    }
}
