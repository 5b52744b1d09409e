/*
 * Declares the COM-visible contract that KNmPacje implements for COM clients: choosing the
 * application server, logging in, and forwarding generic, SQL, server-date, program-path and
 * related requests. The fixed Guid identifies the interface to COM.
 */
using System.Runtime.InteropServices;
using System;

namespace KNmPacjeBD
{

	#region Interface IKNmPacje
	[Guid("616B0DC9-E808-4D95-825E-3D17DA68E010"), ComVisible(true)]
	public interface IKNmPacje
	{
		void Set_Appserver(string host, string port);

		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
	}
	#endregion
}
