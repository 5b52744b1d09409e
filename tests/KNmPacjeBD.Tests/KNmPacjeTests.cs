/*
 * Runs KNmPacje against an AppService hosted in this process over net.tcp, and checks what each
 * call returns or throws. xUnit builds a new instance for each test, so each test gets its own
 * free port, host and client, and Dispose closes that host. The SQLite database is a static field
 * of AppService and outlives every host, which is why each test that makes a table gives it its
 * own name. Most tests call Login first, because without a user the server faults on every call
 * except ProgramLogin and BuscarFechaServidor. RestartServer closes and reopens the host on the
 * same port, which drops the server's session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmPacjeBD;
using Xunit;

// One class, so that no two tests run at once against the stand-in's single database.
public class KNmPacjeTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    readonly KNmPacje knm = new KNmPacje();
    object data, owner;
    string error;

    public KNmPacjeTests()
    {
        // Binding to port 0 makes the OS pick a free port, and stopping the listener frees that
        // port for the host.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = AppServer.AppService.Start(port);
        knm.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        host.Close();
    }

    void Login()
    {
        Assert.Equal(0, knm.ProgramLogin(new object[] { "ana", "" }, out data, out error));
    }

    void RestartServer()
    {
        host.Close();
        host = AppServer.AppService.Start(port);
    }

    static string Text(object packet)
    {
        return Encoding.UTF8.GetString((byte[])packet);
    }

    [Fact]
    public void ProgramLoginReturnsTheUserOrTheServersError()
    {
        Login();
        Assert.Equal(new object[] { "ana" }, (object[])data);
        Assert.Equal(1, knm.ProgramLogin(new object[] { "", "" }, out data, out error));
        Assert.Equal("A user name is required", error);
    }

    [Fact]
    public void ApplyUpdatesThenGetRecordsGivesTheRecordsBack()
    {
        Login();
        knm.EjecutarSQL(new object[] { "CREATE TABLE t2 (id INTEGER, nombre TEXT)" }, out data, out error);
        int errors, records;
        // The server returns null here and the client gives DBNull.Value; the third line has one
        // value for a two-column table, so its insert fails and only that line counts as an error.
        Assert.Equal(DBNull.Value, knm.AS_ApplyUpdates("t2", Encoding.UTF8.GetBytes("1\tAna\n2\tLuis\n3"), 0, out errors, ref owner));
        Assert.Equal(1, errors);

        // The 2L is bound to the single ? mark, so only the row with id 2 matches.
        object parameters = 2L;
        Assert.Equal("2\tLuis", Text(knm.AS_GetRecords("t2", -1, out records, 0, "SELECT * FROM t2 WHERE id = ?", ref parameters, ref owner)));
        // The call hands back the ref parameters as an empty string.
        Assert.Equal("", parameters);
        parameters = DBNull.Value;
        // A null command text reaches the server as an empty one, so the whole table is read, and
        // Count 1 keeps only the first row.
        Assert.Equal("1\tAna", Text(knm.AS_GetRecords("t2", 1, out records, 0, null, ref parameters, ref owner)));
        Assert.Equal(1, records);
    }

    [Fact]
    public void OtherProviderCallsReadAndChangeTheTable()
    {
        Login();
        knm.EjecutarSQL(new object[] { "CREATE TABLE t3 (id INTEGER, nombre TEXT)" }, out data, out error);
        int errors;
        knm.AS_ApplyUpdates("t3", Encoding.UTF8.GetBytes("1\tAna\n2\tLuis"), 0, out errors, ref owner);

        Assert.Contains("t3", ((string)knm.AS_GetProviderNames()).Split('\n'));
        Assert.Equal("id\nnombre", knm.AS_GetParams("t3", ref owner));
        // The server compares the row's first column and the request as strings, so 2 matches "2".
        Assert.Equal("2\tLuis", Text(knm.AS_RowRequest("t3", 2, 0, ref owner)));
        // SQLite integers come back as long, hence 2L and not 2.
        Assert.Equal(2L, knm.AS_DataRequest("t3", new object[] { "SELECT count(*) FROM t3" }));
        // DBNull is sent as { "" }, an empty statement that the server refuses.
        Assert.Equal("Empty SQL statement", Assert.Throws<COMException>(() => knm.AS_DataRequest("t3", DBNull.Value)).Message);
        object parameters = null;
        knm.AS_Execute("t3", "DELETE FROM t3", ref parameters, ref owner);
        Assert.Equal(0L, knm.AS_DataRequest("t3", new object[] { "SELECT count(*) FROM t3" }));
    }

    [Fact]
    public void EjecutarSQLReturnsTheRowsOrTheSqlError()
    {
        Login();
        Assert.Equal(0, knm.EjecutarSQL(new object[] { "SELECT 1, 'a' UNION ALL SELECT 2, 'b'" }, out data, out error));
        // Rows are flattened into one array, row after row: 1, "a" and then 2, "b".
        Assert.Equal(new object[] { 1L, "a", 2L, "b" }, (object[])data);
        Assert.Equal(1, knm.EjecutarSQL(new object[] { "SELECT * FROM missing" }, out data, out error));
        // A failed statement returns 1, with SQLite's message in error.
        Assert.Contains("no such table: missing", error);
    }

    [Fact]
    public void ServerDateProgramsAndExitsGoThrough()
    {
        // No Login comes first because the server's date call needs no user; the one-minute window
        // absorbs the time between the two DateTime.Now calls.
        Assert.InRange(knm.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Login();
        Assert.Equal(2, knm.Generic(new object[] { "x", 1 }, out data));
        Assert.Equal(new object[] { "x", 1 }, (object[])data);
        Assert.Equal(3, knm.GenerarRMT(new object[] { 1, 2, 3 }));
        knm.AsignaEmpresa(new object[] { "EMP" });
        // The path is built as company + "/" + program + ".exe", giving "EMP/nomina.exe" here.
        knm.BuscarPathProgramaArreglo(new object[] { "nomina" }, "", "", "", out data);
        Assert.Equal(new object[] { "EMP/nomina.exe" }, (object[])data);
        knm.ActualizarSalidas("salida-test");
        knm.EjecutarSQL(new object[] { "SELECT usuario, programa FROM salidas" }, out data, out error);
        // Only this test writes to salidas, so the shared database holds just this one exit row.
        Assert.Equal(new object[] { "ana", "salida-test" }, (object[])data);
    }

    [Fact]
    public void EjecutarSQLReconnectsAndLogsInAgain()
    {
        Login();
        RestartServer();
        // The restarted server has no session user, so this success shows that the client
        // reconnected and logged in again.
        Assert.Equal(0, knm.EjecutarSQL(new object[] { "SELECT 5" }, out data, out error));
        Assert.Equal(new object[] { 5L }, (object[])data);

        // The session keeps its user, but the reconnect replays this failing login.
        knm.ProgramLogin(new object[] { "" }, out data, out error);
        RestartServer();
        var e = Assert.Throws<COMException>(() => knm.EjecutarSQL(new object[] { "SELECT 5" }, out data, out error));
        // The replayed login fails, and its server message becomes the COMException's message.
        Assert.Equal("A user name is required", e.Message);
    }

    [Fact]
    public void ServerFaultsAndBadInputBecomeComExceptions()
    {
        var e = Assert.Throws<COMException>(() => knm.AsignaEmpresa(new object[] { "EMP" }));
        // The server's FaultException text reaches the caller unchanged inside a COMException.
        Assert.Equal("ProgramLogin is required first", e.Message);
        // A string where an object[] is expected is rejected with a COMException.
        Assert.Throws<COMException>(() => knm.ProgramLogin("ana", out data, out error));
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        knm.Dispose();
        var e = Assert.Throws<COMException>(() => knm.BuscarFechaServidor());
        // After Dispose the closed channel's ObjectDisposedException shows up in the COMException
        // message.
        Assert.Contains("ObjectDisposedException", e.Message);
    }
}
