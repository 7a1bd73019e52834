// Stand-in for the SQLite plug-in (SQLiteAPI, SQLiteAPIData, SQLiteAPIRow, SQLiteDB): hands on to Microsoft.Data.Sqlite,
// the database file under Application.persistentDataPath. The game shipped the file with its tables: a new file gets them from
// the game's schema <name>.sql under Application.streamingAssetsPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SQLiteAPIData
{
	public string column;
	public object value;

	public SQLiteAPIData(string column, object value)
	{
		this.column = column;
		this.value = value;
	}
}

public class SQLiteDB
{
	public class ArrayRow
	{
		private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

		internal void Add(string column, object value)
		{
			_data[column] = value;
		}

		// The value of a column of this row (integers that fit come back as int), null if the row has no such column
		public object FindData(string column)
		{
			object value;
			return _data.TryGetValue(column, out value) ? value : null;
		}
	}
}

public class SQLiteAPIRow : SQLiteDB.ArrayRow
{
}

public class SQLiteAPI
{
	private readonly string _databaseName;
	private string _preparedPath;

	public SQLiteAPI(string databaseName)
	{
		_databaseName = databaseName;
	}

	// The file under the device's data folder, read at each use (a new game in the same process may have another one);
	// a new file gets the game's tables.
	private string ConnectionString()
	{
		string path = Path.Combine(Application.persistentDataPath, _databaseName);
		string connectionString = new SqliteConnectionStringBuilder { DataSource = path }.ToString();
		if (_preparedPath != path)
		{
			_preparedPath = path;
			string schema = Path.Combine(Application.streamingAssetsPath, Path.ChangeExtension(_databaseName, ".sql"));
			if (File.Exists(schema))
			{
				Open(connectionString, File.ReadAllText(schema), null, command => command.ExecuteNonQuery());
			}
		}
		return connectionString;
	}

	public List<SQLiteAPIRow> SelectAllFromTable(string table, string where, int limit = -1)
	{
		return SelectItemFromTable(table, "*", where, limit);
	}

	public List<SQLiteAPIRow> SelectItemFromTable(string table, string columns, string where, int limit = -1)
	{
		var rows = new List<SQLiteAPIRow>();
		string sql = "SELECT " + columns + " FROM " + table + Where(where) + (limit > 0 ? " LIMIT " + limit : "");
		Run(sql, null, command =>
		{
			using (var reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					var row = new SQLiteAPIRow();
					for (int i = 0; i < reader.FieldCount; i++)
					{
						object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
						if (value is long l && l >= int.MinValue && l <= int.MaxValue) value = (int)l;
						row.Add(reader.GetName(i), value);
					}
					rows.Add(row);
				}
			}
		});
		return rows;
	}

	public int CountLinesFromTable(string table, string column, string where, int limit = -1)
	{
		return SelectItemFromTable(table, column, where, limit).Count;
	}

	public void InsertValues(string table, List<SQLiteAPIData> values)
	{
		Execute("INSERT INTO " + table + " (" + string.Join(", ", values.Select(v => v.column)) + ") VALUES ("
			+ string.Join(", ", values.Select((v, i) => "$p" + i)) + ")", values);
	}

	public void InsertValues(string table, List<List<SQLiteAPIData>> rows)
	{
		foreach (List<SQLiteAPIData> row in rows)
		{
			InsertValues(table, row);
		}
	}

	public void UpdateTable(string table, List<SQLiteAPIData> values, string where)
	{
		Execute("UPDATE " + table + " SET " + string.Join(", ", values.Select((v, i) => v.column + " = $p" + i)) + Where(where), values);
	}

	public void DeleteFromWhere(string table, string where)
	{
		Execute("DELETE FROM " + table + Where(where), null);
	}

	private static string Where(string where)
	{
		return string.IsNullOrEmpty(where) ? "" : " WHERE " + where;
	}

	private void Execute(string sql, List<SQLiteAPIData> values)
	{
		Run(sql, values, command => command.ExecuteNonQuery());
	}

	private void Run(string sql, List<SQLiteAPIData> values, Action<SqliteCommand> action)
	{
		Open(ConnectionString(), sql, values, action);
	}

	private static void Open(string connectionString, string sql, List<SQLiteAPIData> values, Action<SqliteCommand> action)
	{
		try
		{
			using (var connection = new SqliteConnection(connectionString))
			{
				connection.Open();
				using (var command = connection.CreateCommand())
				{
					command.CommandText = sql;
					for (int i = 0; values != null && i < values.Count; i++)
					{
						command.Parameters.AddWithValue("$p" + i, values[i].value ?? DBNull.Value);
					}
					action(command);
				}
			}
		}
		catch (SqliteException e)
		{
			Debug.LogError("SQLite: " + e.Message + " in: " + sql);
		}
	}
}
