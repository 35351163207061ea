using System;

namespace KPnOrdenBD.Ejemplo
{
    /// <summary>
    /// Does the Delphi client's part: signs in, shows the server's date and runs one SQL text.
    /// Arguments: host port user password sql.
    /// </summary>
    public class Cliente
    {
        public static void Main(string[] args)
        {
            KPnOrden servidor = new KPnOrden();
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("Ingreso: " + resultado);
            if (resultado != 0)
            {
                Console.WriteLine(error);
                servidor.Dispose();
                return;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            if (servidor.EjecutarSQL(new object[] { args[4] }, out datos, out error) != 0)
            {
                Console.WriteLine(error);
            }
            foreach (object[] fila in (object[])datos)
            {
                Console.WriteLine(string.Join(" | ", fila));
            }
            servidor.Dispose();
        }
    }
}
