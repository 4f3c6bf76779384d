/*
 * The COM-visible contract, fixed by the Guid below, through which COM clients reach KGnTipcc.
 * Array arguments are typed Object so they travel as variants and are cast to Object[] by the
 * implementation.
 */
using System;
using Midas;
using System.Runtime.InteropServices;

namespace KGnTipccBD
{
    [ComVisible(true)]
    [Guid("C9DED1F3-1846-4D0B-BACE-4780EC134660")]
    public interface IKGnTipcc
    {
        void Set_Appserver(string pStServidor, string pStServicio);

        /// <summary>
        /// Returns 1 on failure, with the reason in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);        
    }
};
