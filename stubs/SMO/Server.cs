// Small working replacement for SMO (Microsoft.SqlServer.Management.Smo): SMO doesn't restore here for net48, and
// takes Microsoft.Data.SqlClient connections where this code passes System.Data.SqlClient ones. Holds the members
// that this project calls only; they do their work in T-SQL over System.Data.SqlClient.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        public Server(ServerConnection ServerConnection)
        {
            ConnectionContext = ServerConnection;
            Databases = new DatabaseCollection(this);
        }

        public ServerConnection ConnectionContext { get; private set; }

        public DatabaseCollection Databases { get; private set; }

        internal static string Quote(string Name)
        {
            return "[" + Name.Replace("]", "]]") + "]";
        }
    }

    public class DatabaseCollection
    {
        private Server _server;

        internal DatabaseCollection(Server Server)
        {
            _server = Server;
        }

        public Database this[string Name]
        {
            // Each lookup builds a new Database without checking that it exists, unlike SMO, whose
            // collection returns null for an unknown name.
            get { return new Database(_server, Name); }
        }
    }

    public class Database
    {
        private Server _server;
        private string _name;

        internal Database(Server Server, string Name)
        {
            _server = Server;
            _name = Name;
            Tables = new TableCollection(this);
        }

        public TableCollection Tables { get; private set; }

        /// <summary>
        /// Runs the batch in this database and returns its results
        /// </summary>
        public DataSet ExecuteWithResults(string SqlCommand)
        {
            SqlConnection Connection = _server.ConnectionContext.Connection;
            Connection.ChangeDatabase(_name);
            using (SqlCommand Command = new SqlCommand(SqlCommand, Connection))
            {
                using (SqlDataAdapter Adapter = new SqlDataAdapter(Command))
                {
                    DataSet Out = new DataSet();
                    Adapter.Fill(Out);
                    return Out;
                }
            }
        }
    }

    public class TableCollection
    {
        private Database _database;

        internal TableCollection(Database Database)
        {
            _database = Database;
        }

        public Table this[string Name]
        {
            // Each lookup builds a new Table without checking that it exists, so a missing table
            // shows as one with no columns, and Columns is read again for every lookup; SMO
            // returns null for an unknown table.
            get { return new Table(_database, Name); }
        }
    }

    public class Table
    {
        private ColumnCollection _columns = null;

        internal Table(Database Database, string Name)
        {
            this.Database = Database;
            this.Name = Name;
        }

        internal Database Database { get; private set; }

        internal string Name { get; private set; }

        /// <summary>
        /// The table's columns, read from the database's INFORMATION_SCHEMA.COLUMNS
        /// </summary>
        public ColumnCollection Columns
        {
            get
            {
                if (_columns == null)
                {
                    _columns = new ColumnCollection();
                    // The query filters by table name alone, so tables of that name in different
                    // schemas give their columns together; SMO's name lookup takes the default
                    // schema only.
                    DataSet Found = Database.ExecuteWithResults(String.Format(
                        "select COLUMN_NAME, DATA_TYPE, isnull(NUMERIC_PRECISION, 0), isnull(NUMERIC_SCALE, 0), isnull(CHARACTER_MAXIMUM_LENGTH, 0) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = '{0}' order by ORDINAL_POSITION",
                        Name.Replace("'", "''")));
                    using (Found)
                    {
                        foreach (DataRow Row in Found.Tables[0].Rows)
                        {
                            Column Existing = new Column(this, Row[0].ToString(), new DataType(Row[1].ToString(), 0, 0, 0));
                            Existing.Properties.Set("NumericPrecision", Convert.ToInt32(Row[2]));
                            Existing.Properties.Set("NumericScale", Convert.ToInt32(Row[3]));
                            Existing.Properties.Set("Length", Convert.ToInt32(Row[4]));
                            Existing.Created = true;
                            _columns.Add(Existing);
                        }
                    }
                }
                return _columns;
            }
        }

        /// <summary>
        /// Adds the columns that were added to Columns since it was read to the table
        /// </summary>
        public void Alter()
        {
            foreach (Column Added in Columns.ToCreate())
            {
                Database.ExecuteWithResults(String.Format("alter table {0} add {1} {2} {3}", Server.Quote(Name), Server.Quote(Added.Name),
                    Added.DataType.SqlText, Added.Nullable ? "null" : "not null")).Dispose();
                Added.Created = true;
            }
        }
    }

    public class ColumnCollection
    {
        private List<Column> _columns = new List<Column>();

        public Column this[string Name]
        {
            get { return _columns.Find(Column => String.Equals(Column.Name, Name, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool Contains(string Name)
        {
            return this[Name] != null;
        }

        public void Add(Column Column)
        {
            _columns.Add(Column);
        }

        internal List<Column> ToCreate()
        {
            return _columns.FindAll(Column => !Column.Created);
        }
    }

    public class Column
    {
        /// <summary>
        /// Parent is ignored here, unlike SMO, whose Column keeps it as its Parent property.
        /// </summary>
        public Column(Table Parent, string Name, DataType DataType)
        {
            this.Name = Name;
            this.DataType = DataType;
            Properties = new PropertyCollection();
            Properties.Set("NumericPrecision", DataType.Precision);
            Properties.Set("NumericScale", DataType.Scale);
            Properties.Set("Length", DataType.Length);
        }

        public string Name { get; private set; }

        public DataType DataType { get; private set; }

        public bool Nullable { get; set; }

        public PropertyCollection Properties { get; private set; }

        internal bool Created { get; set; }
    }

    public class PropertyCollection
    {
        private Dictionary<string, Property> _properties = new Dictionary<string, Property>();

        public Property this[string Name]
        {
            get { return _properties[Name]; }
        }

        internal void Set(string Name, object Value)
        {
            _properties[Name] = new Property(Value);
        }
    }

    public class Property
    {
        internal Property(object Value)
        {
            this.Value = Value;
        }

        public object Value { get; private set; }
    }

    public class DataType
    {
        internal DataType(string Name, int Precision, int Scale, int Length)
        {
            this.Name = Name;
            this.Precision = Precision;
            this.Scale = Scale;
            this.Length = Length;
        }

        public string Name { get; private set; }

        internal int Precision { get; private set; }

        internal int Scale { get; private set; }

        internal int Length { get; private set; }

        /// <summary>
        /// The type as written in T-SQL
        /// </summary>
        internal string SqlText
        {
            get
            {
                switch (Name)
                {
                    case "numeric":
                        return String.Format("numeric({0},{1})", Precision, Scale);
                    case "varchar":
                        return String.Format("varchar({0})", Length);
                }
                return Name;
            }
        }

        public static DataType DateTime
        {
            get { return new DataType("datetime", 0, 0, 0); }
        }

        public static DataType Int
        {
            get { return new DataType("int", 0, 0, 0); }
        }

        public static DataType TinyInt
        {
            get { return new DataType("tinyint", 0, 0, 0); }
        }

        public static DataType SmallInt
        {
            get { return new DataType("smallint", 0, 0, 0); }
        }

        public static DataType Numeric(int Scale, int Precision)
        {
            return new DataType("numeric", Precision, Scale, 0);
        }

        public static DataType VarChar(int Length)
        {
            return new DataType("varchar", 0, 0, Length);
        }
    }
}
