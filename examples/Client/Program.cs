// Does the COM client's part: Client.exe HOST PORT USER
using System;
using System.Text;
using KNmPacjeBD;

class Program
{
    static void Main(string[] args)
    {
        var knm = new KNmPacje();
        knm.Set_Appserver(args[0], args[1]);
        object data;
        string error;
        // The second element of the login array is sent empty; the printed result is 0 on success,
        // and otherwise error carries the server's message.
        Console.WriteLine("ProgramLogin: " + knm.ProgramLogin(new object[] { args[2], "" }, out data, out error) + " " + error);
        knm.AsignaEmpresa(new object[] { "EMPRESA" });
        // IF NOT EXISTS lets a second run against the same server succeed, since the table would
        // already exist.
        Console.WriteLine("EjecutarSQL: " + knm.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS pacientes (id INTEGER, nombre TEXT)" }, out data, out error) + " " + error);

        Midas.IAppServer provider = knm;
        int errors, records;
        object owner = null, parameters = DBNull.Value;
        // The delta is UTF-8 text with one record per line and tab-separated values, so this
        // inserts two rows.
        provider.AS_ApplyUpdates("pacientes", Encoding.UTF8.GetBytes("1\tAna\n2\tLuis"), -1, out errors, ref owner);
        Console.WriteLine("AS_ApplyUpdates: " + errors + " errors");
        // Count -1 asks for every record; a null command text with DBNull parameters reads the
        // whole table, and the result is a byte[] in the same text form.
        var packet = (byte[])provider.AS_GetRecords("pacientes", -1, out records, 0, null, ref parameters, ref owner);
        Console.WriteLine("AS_GetRecords: " + records + " records\n" + Encoding.UTF8.GetString(packet));

        Console.WriteLine("BuscarFechaServidor: " + knm.BuscarFechaServidor());
        // After Dispose, further calls on knm throw a COMException, as the tests show.
        knm.Dispose();
    }
}
