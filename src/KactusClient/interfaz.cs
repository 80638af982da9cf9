/*
 * COM-visible interface with its own fixed id, listing the calls beyond the IAppServer provider
 * operations that AppServerProxy implements and forwards to the service.
 */
using System;
using System.Runtime.InteropServices;
namespace KactusClient
{
	// Interfaz COM
	[Guid("BE2B84AC-5F83-47C0-9492-9E29661980EE"), ComVisible(true)]
	public interface IAppServerProxy 
	{
		/// <summary>
		/// Must be called before any other member, because it creates the channel they all use.
		/// </summary>
		void Set_Appserver(string servidor, string servicio);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		System.DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa (object pDataIN);
		int EjecutarSQL (object pDataIN, out object pDataOUT, out string pStError);
	}	
}
