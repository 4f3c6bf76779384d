using System;
using System.ServiceModel;
using KGnTipccBD;
using Xunit;

namespace KGnTipccBD.Tests
{
    public class KGnTipccTests : IDisposable
    {
        private ServiceHost host = AppServer.Program.CrearHost("net.tcp://localhost:18523/KGnTipcc");
        private KGnTipcc kgn = new KGnTipcc();

        public KGnTipccTests()
        {
            host.Open();
            kgn.Set_Appserver("localhost:18523", "KGnTipcc");
            Object datos;
            string error;
            Assert.Equal(0, kgn.ProgramLogin(new Object[] { "ana", "secreto" }, out datos, out error));
        }

        public void Dispose()
        {
            kgn.Dispose();
            host.Close();
        }

        [Fact]
        public void AS_RowRequestDevuelveLaFila()
        {
            Object ownerData = null;
            Object fila = new Object[] { 1, "Ana" };
            Assert.Equal(fila, kgn.AS_RowRequest("Empleados", fila, 0, ref ownerData));
        }
    }
}
