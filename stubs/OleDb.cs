// Stand-in for Microsoft's ACE OLEDB provider, which only Windows has: it reads the workbook named by
// the connection string's Data Source with ExcelDataReader, one table a sheet named "<sheet>$",
// the first row giving the column names and every cell coming as text.
namespace System.Data.OleDb
{
    using System.Data.Common;
    using System.IO;
    using ExcelDataReader;

    public static class OleDbSchemaGuid
    {
        /// <summary>
        /// Here a new random Guid each run, unlike System.Data, whose Tables guid is fixed;
        /// GetOleDbSchemaTable ignores it anyway.
        /// </summary>
        public static readonly Guid Tables = Guid.NewGuid();
    }

    public class OleDbConnection
    {
        internal DataSet Workbook;

        public string ConnectionString { get; set; }

        public void Open()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            Workbook = new DataSet();
            using (FileStream stream = File.OpenRead(builder["Data Source"].ToString()))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    Workbook.Tables.Add(ReadSheet(reader));
                }
                while (reader.NextResult());
            }
        }

        /// <summary>
        /// Ignores schema and restrictions and returns only a TABLE_NAME column, unlike the real
        /// provider, which adds columns such as TABLE_TYPE.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable tables = new DataTable();
            tables.Columns.Add("TABLE_NAME");
            foreach (DataTable sheet in Workbook.Tables)
            {
                tables.Rows.Add(sheet.TableName);
            }
            return tables;
        }

        public void Close()
        {
            Workbook = null;
        }

        private static DataTable ReadSheet(IExcelDataReader reader)
        {
            DataTable sheet = new DataTable(reader.Name + "$");
            if (!reader.Read())
            {
                return sheet;
            }
            for (int i = 0; i < reader.FieldCount; i++)
            {
                sheet.Columns.Add(Convert.ToString(reader.GetValue(i)), typeof(string));
            }
            while (reader.Read())
            {
                DataRow row = sheet.NewRow();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[i] = reader.GetValue(i)?.ToString() ?? (object)DBNull.Value;
                }
                sheet.Rows.Add(row);
            }
            return sheet;
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        private readonly string selectCommandText;
        private readonly OleDbConnection selectConnection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            this.selectCommandText = selectCommandText;
            this.selectConnection = selectConnection;
        }

        /// <summary>
        /// Runs no SQL, unlike the real adapter; it only looks up the sheet named between the first
        /// brackets.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            // "SELECT * FROM [<sheet>$]" names the sheet between the brackets.
            DataTable sheet = selectConnection.Workbook.Tables[selectCommandText.Split('[', ']')[1]];
            dataTable.Load(sheet.CreateDataReader());
            return sheet.Rows.Count;
        }

        public void Dispose()
        {
        }
    }
}
