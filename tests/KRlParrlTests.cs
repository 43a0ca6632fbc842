/*
 * xUnit tests that drive KRlParrl against the server process run by AppServerFixture, one process
 * shared by every test in the class. They check results through return values and also through the
 * lines the server logs. Each test makes its own client, mostly through LogIn. Each test also uses
 * its own provider name, so rows written by one test do not change what another reads.
 * Reconnection, disposal, argument shaping and errors surfacing as COMException are covered as
 * well as the plain calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KRlParrlBD.Tests
{
    public class KRlParrlTests : IClassFixture<AppServerFixture>
    {
        readonly AppServerFixture server;

        public KRlParrlTests(AppServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Returns a client pointed at the fixture's port without logging in, so calls made through
        /// it run with no user on the server.
        /// </summary>
        KRlParrl Connect()
        {
            var client = new KRlParrl();
            client.Set_Appserver("localhost", server.Port);
            return client;
        }

        /// <summary>
        /// Fails the test at once unless ProgramLogin returns 0.
        /// </summary>
        KRlParrl LogIn(string user)
        {
            var client = Connect();
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error));
            return client;
        }

        /// <summary>
        /// Sends the rows as UTF-8 bytes, one record per line, with MaxErrors -1, and asserts that
        /// no errors came back before returning the client's result.
        /// </summary>
        static object Write(KRlParrl client, string provider, string rows)
        {
            int errorCount;
            object ownerData = null;
            object result = client.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(rows), -1, out errorCount, ref ownerData);
            Assert.Equal(0, errorCount);
            return result;
        }

        /// <summary>
        /// Reads with DBNull.Value as parameters and an empty CommandText, and decodes the byte
        /// answer as UTF-8 text.
        /// </summary>
        static string Read(KRlParrl client, string provider, int count, out int recsOut)
        {
            object parameters = DBNull.Value, ownerData = null;
            return Encoding.UTF8.GetString((byte[])client.AS_GetRecords(provider, count, out recsOut, 0, "", ref parameters, ref ownerData));
        }

        [Fact]
        public void ProgramLogin_LogsInTheUserOrReturnsTheServersError()
        {
            var client = Connect();
            object dataOut;
            string error;

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            // An empty user name yields result 1 with the server's message in error rather than an
            // exception.
            Assert.Equal(1, client.ProgramLogin(new object[] { "", "secret" }, out dataOut, out error));
            Assert.Equal("The user is required", error);
        }

        [Fact]
        public void ProviderReads_ReturnWhatTheServerHolds()
        {
            var client = LogIn("ana");
            Write(client, "Reads", "1;Ana\n2;Luis\n");
            int recsOut;

            // After two rows are written, a count of 1 returns only the first, and -1 returns
            // both, which recsOut confirms as 2.
            Assert.Equal("1;Ana\n", Read(client, "Reads", 1, out recsOut));
            Assert.Equal(1, recsOut);
            Assert.Equal("1;Ana\n2;Luis\n", Read(client, "Reads", -1, out recsOut));
            Assert.Equal(2, recsOut);

            Assert.Contains("Reads", ((string)client.AS_GetProviderNames()).Split(','));
            object ownerData = null;
            // AS_GetParams is expected to answer with the provider's row count, 2 after the write
            // above.
            Assert.Equal(2, client.AS_GetParams("Reads", ref ownerData));
            Assert.Equal("a,b", client.AS_DataRequest("Reads", new object[] { "a", "b" }));
            Assert.Equal("row", client.AS_RowRequest("Reads", "row", 0, ref ownerData));
        }

        [Fact]
        public void ProviderWrites_ReachTheServer()
        {
            var client = LogIn("ana");

            // The client is expected to turn the null that AS_ApplyUpdates returns into
            // DBNull.Value.
            Assert.Same(DBNull.Value, Write(client, "Writes", "1;Ana\n2;Luis\n"));
            int recsOut;
            Assert.Equal("1;Ana\n2;Luis\n", Read(client, "Writes", -1, out recsOut));

            object parameters = "p", ownerData = null;
            client.AS_Execute("Writes", "DELETE", ref parameters, ref ownerData);
            // AS_Execute returns nothing, so the server's log line is checked for the provider,
            // command text and parameters.
            server.WaitForLine("AS_Execute", "\"Writes\" \"DELETE\" \"p\"");
        }

        [Fact]
        public void ApplicationCalls_ReturnWhatTheServerComputed()
        {
            var client = LogIn("ana");
            var input = new object[] { "a", 2 };
            object dataOut;
            string error;

            Assert.Equal(2, client.Generic(input, out dataOut));
            Assert.Equal(input, (object[])dataOut);
            Assert.Equal(2, client.EjecutarSQL(input, out dataOut, out error));
            Assert.Equal(input, (object[])dataOut);
            Assert.Equal(2, client.Localiza(input, out dataOut, out error));
            Assert.Equal(input, (object[])dataOut);
            client.BuscarPathProgramaArreglo(input, "params", "A", "ana", out dataOut);
            Assert.Equal(input, (object[])dataOut);
            Assert.Equal(2, client.GenerarRMT(input));

            client.AsignaEmpresa(new object[] { "empresa-7" });
            server.WaitForLine("AsignaEmpresa", "[\"empresa-7\"]");
            client.ActualizarSalidas("PROG-9");
            server.WaitForLine("ActualizarSalidas", "\"PROG-9\"");

            // Only checked to fall within a minute of local time, since the server runs on this
            // machine.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LostSession_IsReconnectedAndLoggedInAgain()
        {
            // All three clients log in before the restart, so each holds a session that the
            // restart loses.
            var client = LogIn("reconnecting");
            var writer = LogIn("writer");
            var statement = LogIn("statement");
            server.Stop();
            server.Start();

            int recsOut;
            // The read is expected to succeed with no rows. Before it runs, the client logs in
            // again with the user and password it first used, which the new server logs while it
            // has no user yet.
            Assert.Equal("", Read(client, "Nothing", -1, out recsOut));
            server.WaitForLine("ProgramLogin user=-", "[\"reconnecting\",\"secret\"]");

            // Under Mono the lost session shows as a timeout, after which a write may already have
            // reached the server: it is reported, not sent again.
            object dataOut;
            string error;
            var timedOut = Assert.Throws<COMException>(() => Write(writer, "Once", "1;Ana\n"));
            Assert.StartsWith(typeof(TimeoutException).FullName, timedOut.Message);
            timedOut = Assert.Throws<COMException>(() => statement.EjecutarSQL(new object[] { "DELETE" }, out dataOut, out error));
            Assert.StartsWith(typeof(TimeoutException).FullName, timedOut.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var client = LogIn("ana");
            client.Dispose();

            // Any call after Dispose is expected to raise a COMException.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void Arguments_AreShapedForTheContract()
        {
            var client = LogIn("ana");
            int recsOut;
            object parameters = "abc", ownerData = null, dataOut;

            // A string parameter is expected to reach the server wrapped in a one-element array
            // and a null CommandText as an empty string, while the ref parameter comes back as an
            // empty string.
            client.AS_GetRecords("Args", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("", parameters);
            server.WaitForLine("AS_GetRecords", "\"Args\" -1 0 \"\" [\"abc\"]");

            // DBNull.Value is expected to arrive as an array holding one empty string, for
            // AS_GetRecords parameters as for Generic and AS_DataRequest input.
            parameters = DBNull.Value;
            client.AS_GetRecords("ArgsNull", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            server.WaitForLine("AS_GetRecords", "\"ArgsNull\" -1 0 \"\" [\"\"]");

            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            client.AS_DataRequest("ArgsData", DBNull.Value);
            server.WaitForLine("AS_DataRequest", "\"ArgsData\" [\"\"]");
        }

        [Fact]
        public void Errors_AreRaisedAsComExceptionsOrReported()
        {
            var notLoggedIn = Connect();
            // A server fault is expected to become a COMException carrying the fault's text.
            var fault = Assert.Throws<COMException>(() => notLoggedIn.AS_GetProviderNames());
            Assert.Equal("Login required before AS_GetProviderNames", fault.Message);

            object dataOut;
            string error, castMessage = null;
            // Captures the message of a local failed cast from string to object[], so the next
            // assertion can require that same message when a bare string is passed to
            // ProgramLogin.
            try { var unused = (object[])(object)"ana"; } catch (InvalidCastException e) { castMessage = e.Message; }
            var cast = Assert.Throws<COMException>(() => notLoggedIn.ProgramLogin("ana", out dataOut, out error));
            Assert.Equal(castMessage, cast.Message);

            var client = LogIn("ana");
            server.Stop();
            try
            {
                // With the server down, ProgramLogin is expected to report failure as result 1
                // with a non-empty error rather than throw. The finally block restarts the server
                // for the tests that follow.
                Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
                Assert.NotEmpty(error);
            }
            finally
            {
                server.Start();
            }
        }
    }
}
