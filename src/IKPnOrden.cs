/*
 * Declares the COM interface that KPnOrden implements under a fixed GUID. It covers choosing the
 * server, logging in and calls that pass loosely typed object values, often returning results and
 * error text through out parameters; Set_Appserver takes server and port as strings.
 */
using System;
using System.Runtime.InteropServices;


namespace KPnOrdenBD
{
    [ComVisible(true)]
    [Guid("9D6CB560-BCE4-46E8-B80C-BA4653D55773")]
    public interface IKPnOrden
    {
        // for comunication must be added
        void Set_Appserver(string pStServidor, string pStPuerto);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
      
    }
}
