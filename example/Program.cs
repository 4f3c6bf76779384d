/*
 * Runs a sample client session against the application server named on the command line: it
 * connects, logs in, reads the server clock, stores two rows under a provider, reads them back and
 * lists the provider names. The exit code is 0 when every step succeeds, and 1 when the login is
 * rejected or a call raises COMException.
 */
using System;
using System.Runtime.InteropServices;
using KGnTipccBD;

namespace Example
{
    /// <summary>
    /// Does the desktop client's part: Example host:port service user password.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            KGnTipcc kgn = new KGnTipcc();
            try
            {
                kgn.Set_Appserver(args[0], args[1]);
                Object datosLogin;
                string txtError;
                int login = kgn.ProgramLogin(new Object[] { args[2], args[3] }, out datosLogin, out txtError);
                Console.WriteLine("ProgramLogin: " + login + " " + txtError);
                // A result of 1 means the login was refused, and txtError then holds the reason,
                // such as "Usuario o clave vacios" for an empty user or password.
                if (login == 1)
                    return 1;
                Console.WriteLine("BuscarFechaServidor: " + kgn.BuscarFechaServidor());

                Object ownerData = null;
                // Passed by ref, so the call may replace it; the tests expect an empty string back
                // in its place.
                Object parametros = DBNull.Value;
                int errores;
                int registros;
                Object filas = new Object[] { new Object[] { 1, "Ana" }, new Object[] { 2, "Luis" } };
                kgn.AS_ApplyUpdates("Empleados", filas, 0, out errores, ref ownerData);
                Object[] leidas = (Object[])kgn.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + registros);
                foreach (Object[] fila in leidas)
                    Console.WriteLine("  " + String.Join(", ", fila));
                Console.WriteLine("AS_GetProviderNames: " + kgn.AS_GetProviderNames());
                // After Dispose, further calls raise COMException, as DisposeCierraElCanal checks.
                kgn.Dispose();
                return 0;
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
                return 1;
            }
        }
    }
}
