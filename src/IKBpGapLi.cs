/********************************************
 Gap Liquidacion de Sueldos
 Interface de Metodos
********************************************/
namespace KBpGapLiBD
{
    #region Using

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// The interface COM clients bind to by this GUID; KBpGapLi exposes it together with the
    /// IAppServer calls.
    /// </summary>
    [ComVisible(true), Guid("FA068D5A-26C2-4CC6-ABF3-2C537F6DC123")]
    public interface IKBpGapLi
    {
        /// <summary>
        /// Implementations store the endpoint and build the service channel here, so this must run
        /// before any other member.
        /// </summary>
        void Set_Appserver(string host, string port);

        /// <summary>
        /// The implementation keeps p_data_in so that it can log in again after reconnecting.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        /// <summary>
        /// Returns the service's result code, with the row data in pDataOUT and the message in
        /// pStError.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
