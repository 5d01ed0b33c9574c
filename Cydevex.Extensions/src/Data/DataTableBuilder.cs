using System;
using System.Data;

namespace Cydevex.Extensions.Data;

/// <summary>
/// DataTable ビルダー。
/// </summary>
public sealed class DataTableBuilder
{
    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="tableName">テーブルを識別する名前。</param>
    /// <param name="tableNameSpace">テーブルの名前空間。</param>
    public DataTableBuilder(string tableName, string? tableNameSpace = null)
    {
        DataTable = new System.Data.DataTable(tableName, tableNameSpace);
    }

    /// <summary>
    /// テーブルデータ。
    /// </summary>
    System.Data.DataTable DataTable { get; }

    /// <summary>
    /// テーブルのカラム情報を追加する。
    /// </summary>
    /// <param name="columnName">列を識別する名前。</param>
    /// <param name="dataType">テーブルの列に格納される値の型。</param>
    /// <param name="expr">列の式。</param>
    /// <param name="mappingType">列のマッピングを決定する MappingType 値。</param>
    /// <param name="action">列の追加設定。</param>
    /// <returns>自身。</returns>
    public DataTableBuilder Column(string? columnName = null, System.Type? dataType = null, string? expr = null, System.Data.MappingType mappingType = System.Data.MappingType.Element, System.Action<System.Data.DataColumn>? action = null)
    {
        if (dataType is null)
        {
            // A column with no type given holds strings.
            dataType = typeof(string);
        }
        var dataColumn = new System.Data.DataColumn(columnName, dataType, expr, mappingType);

        if (action is not null)
        {
            // The action runs before the column joins the table. A null or empty name is given a
            // default name by the collection on Add, and a duplicate name makes Add throw.
            action.Invoke(dataColumn);
        }

        DataTable.Columns.Add(dataColumn);
        return this;
    }
    /// <summary>
    /// テーブルのカラム情報を追加する。
    /// </summary>
    /// <param name="func">新しい列。</param>
    /// <returns>自身。</returns>
    public DataTableBuilder Column(System.Func<System.Data.DataColumn> func)
    {
        DataTable.Columns.Add(func());
        return this;
    }
    /// <summary>
    /// データテーブルの行情報を追加する。
    /// </summary>
    /// <param name="initialValues">DataTable の新規行に挿入する items の配列。</param>
    /// <returns>自身。</returns>
    public DataTableBuilder Row(params object[] initialValues)
    {
        var dr = DataTable.NewRow();
        // Values map to columns by position and are converted to each column's type. Passing more
        // values than there are columns throws, and columns left out keep their defaults.
        dr.ItemArray = initialValues;
        DataTable.Rows.Add(dr);
        return this;
    }
    /// <summary>
    /// データテーブルの行情報を追加する。
    /// </summary>
    /// <param name="action">新規行を作成する。</param>
    /// <returns>自身。</returns>
    public DataTableBuilder Row(System.Action<System.Data.DataRow> action)
    {
        var dr = DataTable.NewRow();
        // The row is filled while still detached, so constraints are checked once on Add. If the
        // action throws, no row is added.
        action(dr);
        DataTable.Rows.Add(dr);
        return this;
    }
    /// <summary>
    /// データテーブルを生成する。
    /// </summary>
    /// <returns>データテーブル。</returns>
    public System.Data.DataTable Build()
    {
        // This returns the live table rather than a copy, so later Column or Row calls on this
        // builder still change it.
        return DataTable;
    }
}
