// Hace la parte del cliente Delphi: se conecta, ingresa el programa y lee la fecha y los proveedores del servidor
using System;
using KNmDesapBD;

namespace KNmDesapExample
{
    /// <summary>
    /// The first three arguments are required: server as host:port, service name, then the first
    /// login value.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmDesap desap = new KNmDesap();
            desap.Set_Appserver(args[0], args[1]);

            object datosOut;
            string error;
            // An optional fourth argument is sent as the second login value, or "" when absent.
            int retorno = desap.ProgramLogin(new object[] { args[2], args.Length > 3 ? args[3] : "" }, out datosOut, out error);
            Console.WriteLine("ProgramLogin: " + retorno);
            if (retorno == 1)
                Console.WriteLine("Error: " + error);
            else
            {
                // Only reached when the login did not return 1.
                Console.WriteLine("BuscarFechaServidor: " + desap.BuscarFechaServidor());
                Console.WriteLine("AS_GetProviderNames: " + desap.AS_GetProviderNames());
            }
            desap.Dispose();
        }
    }
}
