// Stand-in for the application server, which is not available here: it hosts the contract
// IKNmPacjeWCF on one in-memory SQLite database, whose tables are the Midas providers. A data
// packet is UTF-8 text as byte[]: one record a line, values separated by tabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmPacjeBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKNmPacjeWCF
    {
        static readonly SqliteConnection db = OpenDatabase();
        string user, company;

        static SqliteConnection OpenDatabase()
        {
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            new SqliteCommand("CREATE TABLE salidas (usuario TEXT, programa TEXT, fecha TEXT)", connection).ExecuteNonQuery();
            return connection;
        }

        /// <summary>Hosts the service at net.tcp://localhost:{port}/IKNmPacjeWCF.</summary>
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(AppService));
            host.AddServiceEndpoint(typeof(IKNmPacjeWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmPacjeWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = Start(int.Parse(args[0]));
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address + " until standard input ends");
            Console.In.ReadToEnd();
            host.Close();
        }

        /// <summary>Runs sql with values bound to its ? marks; the names of its columns go to columns.</summary>
        List<object[]> Query(string sql, IEnumerable<object> values, out string[] columns)
        {
            RequireLogin();
            lock (db)
            using (var command = new SqliteCommand(sql, db))
            {
                foreach (var value in values) command.Parameters.Add(new SqliteParameter { Value = value });
                using (var reader = command.ExecuteReader())
                {
                    columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                    var rows = new List<object[]>();
                    while (reader.Read())
                        rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
                    return rows;
                }
            }
        }

        void RequireLogin()
        {
            if (user == null) throw new FaultException("ProgramLogin is required first");
        }

        List<object[]> Query(string sql, params object[] values)
        {
            string[] columns;
            return Query(sql, values, out columns);
        }

        static string Table(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        static byte[] Packet(IEnumerable<object[]> rows)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", rows.Select(row => string.Join("\t", row))));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "A user name is required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = (string)pDataIN[0];
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(program => (object)(company + "/" + program + ".exe")).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Query("INSERT INTO salidas VALUES (?, ?, ?)", user, pStCodProg, DateTime.Now);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            try
            {
                pDataOUT = Query((string)pDataIN[0]).SelectMany(row => row).ToArray();
                return 0;
            }
            catch (SqliteException e)
            {
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ErrorCount = 0;
            foreach (var line in Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var values = line.Split('\t');
                try
                {
                    Query("INSERT INTO " + Table(ProviderName) + " VALUES (" + string.Join(", ", values.Select(v => "?")) + ")", values);
                }
                catch (SqliteException)
                {
                    ErrorCount++;
                }
            }
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var rows = CommandText.Length == 0 ? Query("SELECT * FROM " + Table(ProviderName)) : Query(CommandText, Params);
            if (Count != -1) rows = rows.Take(Count).ToList();
            RecsOut = rows.Count;
            return Packet(rows);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Packet(Query("SELECT * FROM " + Table(ProviderName)).Where(row => Convert.ToString(row[0]) == Convert.ToString(Row)));
        }

        public object AS_GetProviderNames()
        {
            return string.Join("\n", Query("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").Select(row => row[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            string[] columns;
            Query("SELECT * FROM " + Table(ProviderName) + " LIMIT 0", new object[0], out columns);
            return string.Join("\n", columns);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Query(CommandText);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Query((string)Data[0]).Select(row => row[0]).FirstOrDefault();
        }
    }
}
