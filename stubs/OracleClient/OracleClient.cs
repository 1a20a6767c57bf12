// Stand-in for System.Data.OracleClient, whose Oracle server and native client can't be had here:
// the members CommonDBConnection calls, handing on to PostgreSQL through Npgsql.
// A stored procedure is the PostgreSQL function of that name, called with its input parameters by
// name; an output Number takes the result column of its name, an output Cursor's rows fill the
// adapter's DataSet. A text command runs as it is given.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.OracleClient
{
    /// <summary>
    /// This stub has only three members, while the real System.Data.OracleClient.OracleType also
    /// has others such as Char, DateTime and NVarChar.
    /// </summary>
    public enum OracleType
    {
        VarChar,
        Number,
        Cursor
    }

    public sealed class OracleConnection : IDisposable
    {
        internal readonly NpgsqlConnection Connection;

        /// <summary>
        /// Takes "Data Source=host:port/database; User Id=...; Password=...;".
        /// </summary>
        public OracleConnection(string connectionString)
        {
            Dictionary<string, string> parts = connectionString.Split(';').Where(p => p.Contains("="))
                .ToDictionary(p => p.Substring(0, p.IndexOf('=')).Trim().ToLower(), p => p.Substring(p.IndexOf('=') + 1).Trim());
            Match source = Regex.Match(parts["data source"], @"^([^:/]+)(?::(\d+))?/(.+)$");
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder
            {
                Host = source.Groups[1].Value,
                Port = source.Groups[2].Success ? int.Parse(source.Groups[2].Value) : 5432,
                Database = source.Groups[3].Value,
                Username = parts["user id"],
                Password = parts["password"]
            };
            Connection = new NpgsqlConnection(builder.ConnectionString);
        }

        public void Open()
        {
            Connection.Open();
        }

        public OracleTransaction BeginTransaction()
        {
            return new OracleTransaction(Connection.BeginTransaction());
        }

        public void Close()
        {
            Connection.Close();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public sealed class OracleTransaction
    {
        internal readonly NpgsqlTransaction Transaction;

        internal OracleTransaction(NpgsqlTransaction transaction)
        {
            Transaction = transaction;
        }

        public void Commit()
        {
            Transaction.Commit();
        }
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string name, OracleType type)
        {
            ParameterName = name;
            OracleType = type;
            Direction = ParameterDirection.Input;
        }

        public string ParameterName { get; }
        public OracleType OracleType { get; }
        public ParameterDirection Direction { get; set; }
        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter Add(string name, OracleType type)
        {
            OracleParameter parameter = new OracleParameter(name, type);
            Add(parameter);
            return parameter;
        }

        public OracleParameter this[string name]
        {
            // In this stub a missing name throws InvalidOperationException from First, where the
            // real collection throws IndexOutOfRangeException.
            get { return this.First(p => p.ParameterName == name); }
        }
    }

    public sealed class OracleCommand : IDisposable
    {
        public OracleConnection Connection { get; set; }
        public OracleTransaction Transaction { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public int CommandTimeout { get; set; } = 30;
        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        internal NpgsqlCommand ToNpgsql()
        {
            NpgsqlCommand command = new NpgsqlCommand(CommandText, Connection.Connection, Transaction?.Transaction) { CommandTimeout = CommandTimeout };
            if (CommandType == CommandType.StoredProcedure)
            {
                List<OracleParameter> inputs = Parameters.Where(p => p.Direction == ParameterDirection.Input).ToList();
                command.CommandText = "SELECT * FROM " + CommandText + "(" + string.Join(", ", inputs.Select(p => p.ParameterName + " => @" + p.ParameterName)) + ")";
                foreach (OracleParameter parameter in inputs)
                {
                    command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
                }
            }
            return command;
        }

        /// <summary>
        /// Fills each output Number parameter from the first result row's column of its name.
        /// </summary>
        public int ExecuteNonQuery()
        {
            using (NpgsqlCommand command = ToNpgsql())
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // In this stub only output Number parameters get values, and only from the
                    // first row; the real command sets every output parameter, VarChar and Cursor
                    // ones included.
                    foreach (OracleParameter parameter in Parameters.Where(p => p.Direction != ParameterDirection.Input && p.OracleType == OracleType.Number))
                    {
                        parameter.Value = reader[parameter.ParameterName];
                    }
                }
                return reader.RecordsAffected;
            }
        }

        public object ExecuteScalar()
        {
            using (NpgsqlCommand command = ToNpgsql())
            {
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
        }
    }

    public sealed class OracleDataAdapter
    {
        private readonly OracleCommand selectCommand;

        public OracleDataAdapter(OracleCommand command)
        {
            selectCommand = command;
        }

        public int Fill(DataSet dataSet)
        {
            using (NpgsqlCommand command = selectCommand.ToNpgsql())
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
            {
                return adapter.Fill(dataSet);
            }
        }
    }
}
