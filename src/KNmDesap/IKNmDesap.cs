/*
 * Declares the COM-visible contract, under a fixed interface GUID, that COM clients call for
 * login, generic requests, server date, program path lookup and SQL execution; Set_Appserver takes
 * the server and service names.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmDesapBD
{
    [ComVisible(true)]
    [Guid("DEA85B79-F004-4D2A-8C42-2B7B39CA03CA")]
    public interface IKNmDesap
    {
        void Set_Appserver(String servidor, String servicio);

        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
