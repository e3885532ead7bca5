/*
 * Connects to the application server at host args[0] and port args[1], logs in with args[2] as the
 * only login item, and prints the result code and error text. Only when login answers 0 does it
 * print the server's date, its provider names and the records that provider args[3] gives for
 * Count -1. Fewer arguments throw IndexOutOfRangeException.
 */
using System;
using KGnPadieBD;

namespace KGnPadieExample
{
    /// <summary>
    /// Does what the COM client does (there is no COM here): KGnPadieExample SERVER PORT USER PROVIDER.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KGnPadie padie = new KGnPadie();
            padie.Set_Appserver(args[0], args[1]);
            object dataOut;
            string txtError;
            int login = padie.ProgramLogin(new object[] { args[2] }, out dataOut, out txtError);
            Console.WriteLine("ProgramLogin: {0} {1}", login, txtError);
            if (login == 0)
            {
                Console.WriteLine("Fecha del servidor: {0}", padie.BuscarFechaServidor());
                Console.WriteLine("Proveedores: {0}", padie.AS_GetProviderNames());
                int recsOut;
                object param = DBNull.Value;
                object ownerData = null;
                object records = padie.AS_GetRecords(args[3], -1, out recsOut, 0, null, ref param, ref ownerData);
                Console.WriteLine("Registros de {0} ({1}):\n{2}", args[3], recsOut, records);
            }
            padie.Dispose();
        }
    }
}
