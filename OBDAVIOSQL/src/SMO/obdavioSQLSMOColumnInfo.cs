using System;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;

namespace OBDAVIO.SQL.SMO
{
    /// <summary>
    /// Name, SQL type and sizes of one column, either read through SMO or given directly, with the
    /// means to add that column to a table.
    /// </summary>
    public class obdavioSQLSMOColumnInfo
    {
        private string _name="";
        private string _type="";
        private int _precision=0;
        private int _scale=0;
        private int _length=0;

        /// <summary>
        /// Returns the ColumnName
        /// </summary>
        public string ColumnName
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets or Sets the Type of the Column.  Valid values are the normal SQL Server data types, but if it is a Char it will return it as VarChar
        /// </summary>
        public string Type
        {
            get { return _type; }
            set 
            {
                // A char type is stored as varchar, so FormattedType and CreateColumnOnTable treat
                // both alike and a char column is created as varchar.
                if (value == "char")
                    _type = "varchar";
                else
                    _type = value;
            }
        }

        /// <summary>
        /// Gets a formatted string for the Type related to information that the user can paste into a script window.
        /// For instance, if the column is a character, it will return varchar(10) so that the string can be pasted
        /// into a SQL Alter table or such script
        /// </summary>
        public string FormattedType
        {
            get
            {
                // Only these six types are known. Any other type gives an empty string here and
                // NotSupportedException in CreateColumnOnTable.
                switch (_type)
                {
                    case "datetime":
                        return "datetime";
                    case "int":
                        return "int";
                    case "numeric":
                        // Precision 19 and scale 5 give "numeric(19,5)".
                        return String.Format("numeric({0},{1})", _precision, _scale);
                    case "tinyint":
                        return "tinyint";
                    case "varchar":
                        return String.Format("varchar({0})", _length);
                    case "smallint":
                        return "smallint";
                }

                return "";
            }
        }

        /// <summary>
        /// Returns or Sets the Numeric Precision
        /// </summary>
        public int Precision
        {
            get { return _precision; }
            set { _precision = value; }
        }

        /// <summary>
        /// Returns or Sets the Numeric Scale
        /// </summary>
        public int Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        /// <summary>
        /// Returns or Sets the Length of the Column
        /// </summary>
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }


        private obdavioSQLSMOColumnInfo() { }

        /// <summary>
        /// Returns information about a Column that exists within the specified database, server,
        /// and table
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <param name="Database"></param>
        /// <param name="TableName"></param>
        /// <param name="ColumnName"></param>
        public obdavioSQLSMOColumnInfo(string ConnectionString, string Database, string TableName, string ColumnName)
        {
            // Opens its own connection and always disconnects, even when the lookup throws.
            Server server = obdavioSQLSMOConnection.ConnectToSQLServer(ConnectionString);
            try
            {
                // A null column leaves the defaults: empty name and type and zero sizes.
                PopulateFromColumn(server.Databases[Database].Tables[TableName].Columns[ColumnName]);
            }
            finally
            {
                if (server != null)
                    server.ConnectionContext.Disconnect();
            }
        }

        /// <summary>
        /// Returns information about a Column
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="DataType"></param>
        /// <param name="Precision"></param>
        /// <param name="Scale"></param>
        /// <param name="Length"></param>
        public obdavioSQLSMOColumnInfo(string Name, string DataType, int Precision, int Scale, int Length)
        {
            _name = Name;
            // Set through the Type property so that char becomes varchar.
            this.Type = DataType;
            this.Precision = Precision;
            this.Scale = Scale;
            this.Length = Length;
        }

        /// <summary>
        /// Populates column information based upon a SQL Column Object
        /// </summary>
        /// <param name="SqlColumn"></param>
        public obdavioSQLSMOColumnInfo(Microsoft.SqlServer.Management.Smo.Column SqlColumn)
        {
            PopulateFromColumn(SqlColumn);
        }

        /// <summary>
        /// Common procedure for loading the information from a SQL Column object
        /// </summary>
        /// <param name="SqlColumn"></param>
        private void PopulateFromColumn(Microsoft.SqlServer.Management.Smo.Column SqlColumn)
        {
            if (SqlColumn != null)
            {
                _name = SqlColumn.Name;
                this.Type = SqlColumn.DataType.Name;
                // Each property is read as a string and converted, so a null property value throws
                // here.
                this.Precision = Convert.ToInt32(SqlColumn.Properties["NumericPrecision"].Value.ToString());
                this.Scale = Convert.ToInt32(SqlColumn.Properties["NumericScale"].Value.ToString());
                this.Length = Convert.ToInt32(SqlColumn.Properties["Length"].Value.ToString());
            }
        }

        /// <summary>
        /// Creates a new Column on a specified SQL Server
        /// </summary>
        /// <param name="Connection"></param>
        /// <param name="Database"></param>
        /// <param name="Table"></param>
        public void CreateColumnOnTable(string Connection, string Database, string Table)
        {
            // Opens its own connection and always disconnects, even when creating the column
            // throws.
            Server server = obdavioSQLSMOConnection.ConnectToSQLServer(Connection);
            try
            {
                CreateColumnOnTable(server.Databases[Database].Tables[Table]);
            }
            finally
            {
                if (server != null)
                    server.ConnectionContext.Disconnect();
            }
        }

        /// <summary>
        /// Creates a new column on a SQL Table
        /// </summary>
        /// <param name="Table"></param>
        public void CreateColumnOnTable(Microsoft.SqlServer.Management.Smo.Table Table)
        {
            Microsoft.SqlServer.Management.Smo.Column col = null;

            // These are the same six types that FormattedType knows.
            switch (Type)
            {
                case "datetime":
                    col = new Microsoft.SqlServer.Management.Smo.Column(Table, ColumnName, DataType.DateTime);
                    break;
                case "int":
                    col = new Microsoft.SqlServer.Management.Smo.Column(Table, ColumnName, DataType.Int);
                    break;
                case "numeric":
                    col = new Microsoft.SqlServer.Management.Smo.Column(Table, ColumnName, DataType.Numeric(Scale, Precision));
                    break;
                case "tinyint":
                    col = new Microsoft.SqlServer.Management.Smo.Column(Table, ColumnName, DataType .TinyInt);
                    break;
                case "varchar":
                    col = new Microsoft.SqlServer.Management.Smo.Column(Table, ColumnName, DataType.VarChar(Length));
                    break;
                case "smallint":
                    col = new Microsoft.SqlServer.Management.Smo.Column(Table, ColumnName, DataType.SmallInt);
                    break;
                default:
                    throw new NotSupportedException(String.Format("CreateColumnOnTable: columns of type {0} can't be created", Type));
            }

            //set the IsNullable property
            col.Nullable = true;

            //add the column to the table
            Table.Columns.Add(col);

            //save the change in the Database
            Table.Alter();
        }
    }
}
