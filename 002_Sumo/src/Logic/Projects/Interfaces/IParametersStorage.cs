/*
 * Three-level store keyed by TKey, then table name, then parameter symbol, holding string values.
 * Add registers a key or a key with a table, and Store sets a single value.
 */
using System.Collections.Generic;

namespace Sumo.Logic.Projects.Interfaces
{
    interface IParametersStorage<TKey>
    {
        void Add(TKey key);
        void Add(TKey key, string tableName);
        void Store(TKey key, string tableName, string paramSymbol, string paramValue);
        void Clear();
        List<TKey> GetKeys();
        List<string> GetTables(TKey key);
        List<string> GetSymbols(TKey key, string tableName);
        string GetValue(TKey key, string tableName, string paramSymbol);
    }   
}
