using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using KGnTipccBD;
using Xunit;

// Mono's configuration reader is not safe when two classes create their hosts at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KGnTipccBD.Tests
{
    /// <summary>
    /// A logged-in KGnTipcc against the stand-in server hosted on a loopback port of the class's own.
    /// </summary>
    public abstract class ConServidor : IDisposable
    {
        protected string direccion;
        protected ServiceHost host;
        protected KGnTipcc kgn;
        /// <summary>
        /// While operacion is null, it counts and cuts nothing; only the tests that set it make it
        /// act.
        /// </summary>
        protected CorteAntesDeResponder corte = new CorteAntesDeResponder();

        protected ConServidor(int puerto)
        {
            direccion = "localhost:" + puerto;
            host = AppServer.Program.CrearHost("net.tcp://" + direccion + "/KGnTipcc");
            // It must be added before Open, since endpoint behaviors are applied when the host
            // opens; CrearHost adds only this one endpoint.
            host.Description.Endpoints[0].Behaviors.Add(corte);
            host.Open();
            kgn = Conectar();
            Object datos;
            string error;
            Assert.Equal(0, kgn.ProgramLogin(new Object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new Object[] { "ana" }, datos);
        }

        /// <summary>
        /// Each new client has its own session on the per-session server, which has no user until
        /// that client logs in.
        /// </summary>
        protected KGnTipcc Conectar()
        {
            KGnTipcc nuevo = new KGnTipcc();
            nuevo.Set_Appserver(direccion, "KGnTipcc");
            return nuevo;
        }

        public void Dispose()
        {
            kgn.Dispose();
            // Abort ends the host at once without waiting for open sessions to close.
            host.Abort();
        }
    }

    /// <summary>
    /// Counts the requests of one operation and, for the first, drops the connection after the
    /// server has run it and before it replies: the client sees what a timeout shows it.
    /// </summary>
    public class CorteAntesDeResponder : IDispatchMessageInspector, IEndpointBehavior
    {
        /// <summary>
        /// Matched as a suffix after "/" of the request's action, so "EjecutarSQL" picks the action
        /// ending in "/EjecutarSQL".
        /// </summary>
        public string operacion;
        public int recibidas;
        private IContextChannel cortar;

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // The short-circuit counts only matching requests, and only the first is marked: a
            // second EjecutarSQL makes recibidas 2 and is answered normally.
            if (operacion != null && request.Headers.Action.EndsWith("/" + operacion) && ++recibidas == 1)
                cortar = OperationContext.Current.Channel;
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // By this point the server has already run the operation, so aborting the channel
            // drops only the reply. The field is then cleared so that later replies go out.
            if (cortar != null)
                cortar.Abort();
            cortar = null;
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Only the dispatch side is used, which is why the other IEndpointBehavior members are
            // empty.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    public class KGnTipccTests : ConServidor
    {
        /// <summary>
        /// Its port differs from ReconexionTests' 18524, so the hosts of the two classes never
        /// share an address.
        /// </summary>
        public KGnTipccTests() : base(18523)
        {
        }

        [Fact]
        public void ProgramLoginRechazadoDevuelveElMotivo()
        {
            Object datos;
            string error;
            Assert.Equal(1, Conectar().ProgramLogin(new Object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario o clave vacios", error);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // The test and the server share one process, so their clocks agree within this
            // two-minute window.
            Assert.InRange(kgn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GenericEnviaElArregloODBNullComoCadenaVacia()
        {
            Object salida;
            Assert.Equal(2, kgn.Generic(new Object[] { "a", 7 }, out salida));
            Assert.Equal(new Object[] { "a", 7 }, salida);
            Assert.Equal(1, kgn.Generic(DBNull.Value, out salida));
            Assert.Equal(new Object[] { "" }, salida);
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresaPidenLogin()
        {
            kgn.ActualizarSalidas("NOM001");
            kgn.AsignaEmpresa(new Object[] { "EMP1" });
            KGnTipcc sinLogin = Conectar();
            // The FaultException raised by ValidarSesion reaches the caller as a COMException that
            // carries its message.
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => sinLogin.ActualizarSalidas("NOM001")).Message);
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => sinLogin.AsignaEmpresa(new Object[] { "EMP1" })).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Object rutas;
            kgn.BuscarPathProgramaArreglo(new Object[] { "nomina", "contab" }, "", "U", "ana", out rutas);
            Assert.EndsWith("contab.exe", (string)((Object[])rutas)[1]);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, kgn.GenerarRMT(new Object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Object salida;
            string error;
            Assert.Equal(0, kgn.EjecutarSQL(new Object[] { "select 1" }, out salida, out error));
            Assert.Equal(new Object[] { "select 1" }, salida);
            // An empty statement is refused with 1 and a reason instead of a fault.
            Assert.Equal(1, kgn.EjecutarSQL(new Object[] { "" }, out salida, out error));
            Assert.Equal("La sentencia SQL esta vacia", error);
        }

        [Fact]
        public void LlamadasDeDatasets()
        {
            Object ownerData = null;
            Object parametros = new Object[] { "p1", 5 };
            int errores, registros;
            kgn.AS_Execute("Empleados", "update", ref parametros, ref ownerData);
            Assert.Equal(new Object[] { "p1", 5 }, kgn.AS_GetParams("Empleados", ref ownerData));
            Object filas = new Object[] { new Object[] { 1, "Ana" }, new Object[] { 2, "Luis" } };
            Assert.Equal(DBNull.Value, kgn.AS_ApplyUpdates("Empleados", filas, 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            // Count 1 trims the two stored rows to the first one only.
            Assert.Equal(new Object[] { new Object[] { 1, "Ana" } }, kgn.AS_GetRecords("Empleados", 1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);
            Assert.Contains("Empleados", (string)kgn.AS_GetProviderNames());
            Object fila = new Object[] { 1, "Ana" };
            Assert.Equal(fila, kgn.AS_RowRequest("Empleados", fila, 0, ref ownerData));
            Assert.Equal(new Object[] { "" }, kgn.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void ProveedorDesconocidoLevantaCOMException()
        {
            Object ownerData = null;
            Object parametros = DBNull.Value;
            int registros;
            // The unknown-provider FaultException's text is carried in the COMException message.
            Assert.Contains("Proveedor desconocido: Nadie", Assert.Throws<COMException>(() => kgn.AS_GetRecords("Nadie", -1, out registros, 0, "", ref parametros, ref ownerData)).Message);
        }
    }

    public class ReconexionTests : ConServidor
    {
        public ReconexionTests() : base(18524)
        {
        }

        private void ReiniciarServidor()
        {
            host.Abort();
            host = AppServer.Program.CrearHost("net.tcp://" + direccion + "/KGnTipcc");
            host.Open();
        }

        [Fact]
        public void SesionCaidaRepiteElLogin()
        {
            Object ownerData = null;
            Object parametros = DBNull.Value;
            Object salida;
            string error;
            int errores, registros;
            kgn.AS_ApplyUpdates("Reconexion", new Object[] { 1 }, 0, out errores, ref ownerData);
            ReiniciarServidor();
            // Mono reports the dropped session as a timeout: the statement is not sent again, and
            // the caller's next one goes out on the reopened session.
            Assert.Throws<COMException>(() => kgn.EjecutarSQL(new Object[] { "select 1" }, out salida, out error));
            Assert.Equal(0, kgn.EjecutarSQL(new Object[] { "select 1" }, out salida, out error));
            ReiniciarServidor();
            kgn.AS_GetRecords("Reconexion", -1, out registros, 0, "", ref parametros, ref ownerData);
            Assert.Equal(1, registros);
        }

        [Fact]
        public void CambiosSinRespuestaNoSeReenvian()
        {
            Object ownerData = null;
            Object salida;
            string error;
            int errores;
            corte.operacion = "EjecutarSQL";
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => kgn.EjecutarSQL(new Object[] { "insert" }, out salida, out error)).Message);
            // A count of 1 shows the server ran the statement once and the client did not send it
            // again after the lost reply.
            Assert.Equal(1, corte.recibidas);
            corte.operacion = "AS_ApplyUpdates";
            // Reset so that the first AS_ApplyUpdates request again satisfies the ++recibidas == 1
            // check.
            corte.recibidas = 0;
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => kgn.AS_ApplyUpdates("Reconexion", new Object[] { 1 }, 0, out errores, ref ownerData)).Message);
            Assert.Equal(1, corte.recibidas);
        }

        [Fact]
        public void ServidorCaidoSinReintentoLevantaCOMException()
        {
            Object salida;
            // The host is not restarted, so the client has nothing to reconnect to.
            host.Abort();
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => kgn.Generic(new Object[] { 1 }, out salida)).Message);
            kgn.Dispose();
        }

        [Fact]
        public void LoginRechazadoImpideLaReconexion()
        {
            Object salida;
            string error;
            Assert.Equal(1, kgn.ProgramLogin(new Object[] { "ana", "" }, out salida, out error));
            ReiniciarServidor();
            // After the server restarts, the reconnect repeats the rejected login, and that
            // login's reason becomes the exception message.
            Assert.Equal("Usuario o clave vacios", Assert.Throws<COMException>(() => kgn.EjecutarSQL(new Object[] { "select 1" }, out salida, out error)).Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            kgn.Dispose();
            // After Dispose, any call raises COMException instead of reopening the channel.
            Assert.Throws<COMException>(() => kgn.BuscarFechaServidor());
        }
    }
}
