// Stand-in: the application server behind ServiceReference.IKGnTipccWCF, a whole server that
// cannot be had here. It keeps everything in memory and computes each answer from the call's
// input; it runs no SQL.
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using KGnTipccBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnTipccWCF : IKGnTipccWCF
    {
        /// <summary>
        /// Provider data and params, shared by all sessions.
        /// </summary>
        private static Dictionary<string, Object> datos = new Dictionary<string, Object>();
        private static Dictionary<string, Object> parametros = new Dictionary<string, Object>();
        private string usuario;
        private Object empresa;

        /// <summary>
        /// Refuses every call of a session that has not logged in.
        /// </summary>
        private void ValidarSesion()
        {
            if (usuario == null)
                throw new FaultException("La sesion no ha iniciado: llame primero a ProgramLogin");
        }

        public int ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length < 2 || String.IsNullOrEmpty(pDataIN[0] as string) || String.IsNullOrEmpty(pDataIN[1] as string))
            {
                pDataOUT = new Object[0];
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new Object[] { usuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public int Generic(Object[] pDataIN, out Object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(Object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = new Object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = Path.Combine(Directory.GetCurrentDirectory(), pArrPrograma[i] + ".exe");
        }

        public int GenerarRMT(Object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(Object[] pDataIN)
        {
            ValidarSesion();
            empresa = pDataIN[0];
            Console.WriteLine("AsignaEmpresa: " + empresa);
        }

        public int EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            ValidarSesion();
            if (String.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new Object[0];
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            ValidarSesion();
            lock (datos)
                datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object[] Params, ref Object OwnerData)
        {
            ValidarSesion();
            Object guardado;
            lock (datos)
                if (!datos.TryGetValue(ProviderName, out guardado))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
            Object[] filas = (Object[])guardado;
            if (Count != -1 && Count < filas.Length)
                Array.Resize(ref filas, Count);
            RecsOut = filas.Length;
            return filas;
        }

        public Object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (datos)
                return String.Join(",", datos.Keys);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            ValidarSesion();
            lock (parametros)
                parametros[ProviderName] = Params;
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            ValidarSesion();
            Object guardados;
            lock (parametros)
                parametros.TryGetValue(ProviderName, out guardados);
            return guardados;
        }

        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            ValidarSesion();
            return Row;
        }

        public Object AS_DataRequest(string ProviderName, Object[] Data)
        {
            ValidarSesion();
            return Data;
        }
    }
}
