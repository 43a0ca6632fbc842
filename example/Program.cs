/*
 * Connects a KRlParrl client to the host and port given as the first two arguments and logs in
 * with the user and password in the next two. Only when ProgramLogin returns 0 does it write two
 * rows to the Clientes provider, read them back and call the other server operations, printing
 * each result.
 */
using System;
using System.Text;
using KRlParrlBD;

// Plays the COM client: creates KRlParrl, connects, logs in and calls it.
// Usage: Example.exe HOST PORT USER PASSWORD
public static class Program
{
    public static void Main(string[] args)
    {
        var server = new KRlParrl();
        server.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " error: '" + error + "'");
        if (result == 0)
        {
            int errorCount;
            object ownerData = null;
            // The delta is UTF-8 text with one record per line; ownerData starts null, and the
            // same variable is later passed by reference to AS_GetRecords.
            server.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes("1;Ana\n2;Luis\n"), -1, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: ErrorCount " + errorCount);
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());

            int recsOut;
            object parameters = DBNull.Value;
            var records = (byte[])server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.Write("AS_GetRecords: RecsOut " + recsOut + "\n" + Encoding.UTF8.GetString(records));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

            int rows = server.EjecutarSQL(new object[] { "SELECT * FROM Clientes", 10 }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + rows + " -> " + string.Join(", ", (object[])dataOut));
        }
        server.Dispose();
    }
}
