/********************************************
 Gap Liquidacion de Sueldos
 Ejemplo: the COM client's part, run once
 against the application server HOST PORT.
********************************************/
namespace Example
{
    #region Using

    using System;
    using System.Linq;
    using KBpGapLiBD;
    using Midas;

    #endregion

    public static class Program
    {
        /// <summary>
        /// Formats a value for the console, recursing into nested object arrays so they print in
        /// brackets; any other value goes through Convert.ToString. For example { "a", { 1, 2 } }
        /// prints as "[a, [1, 2]]".
        /// </summary>
        private static string Show(object value)
        {
            object[] array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", array.Select(Show)) + "]";
        }

        public static int Main(string[] args)
        {
            // As a COM client does by the ProgId, which is the class's full name.
            IKBpGapLi gap = (IKBpGapLi)Activator.CreateInstance("KBpGapLiBD", "KBpGapLiBD.KBpGapLi").Unwrap();
            // The data-provider calls further down go through this second view of the same object.
            IAppServer provider = (IAppServer)gap;
            // owner stays null and is passed by ref to every AS_ call; parameters starts as
            // DBNull.Value and is replaced with a real array before AS_Execute.
            object data, owner = null, parameters = DBNull.Value;
            string error;
            int count;

            // Arguments: args[0] is the server host, args[1] its port, and args[2] the user name,
            // which is also sent as the user code at BuscarPathProgramaArreglo.
            gap.Set_Appserver(args[0], args[1]);
            int login = gap.ProgramLogin(new object[] { args[2] }, out data, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(data) + " " + error);
            // A refused login shows up either as a non-zero result or as error text with a zero
            // result, so both are checked before any other call.
            if (login != 0 || error != "")
            {
                ((IDisposable)gap).Dispose();
                return 1;
            }
            Console.WriteLine("Generic: " + gap.Generic(new object[] { "tarea", 1 }, out data) + " " + Show(data));
            Console.WriteLine("BuscarFechaServidor: " + gap.BuscarFechaServidor());
            gap.ActualizarSalidas("P01");
            Console.WriteLine("ActualizarSalidas: P01");
            gap.AsignaEmpresa(new object[] { "E01" });
            Console.WriteLine("AsignaEmpresa: E01");
            gap.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "a=1", "A", args[2], out data);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
            Console.WriteLine("GenerarRMT: " + gap.GenerarRMT(new object[] { "r1", "r2", "r3" }));
            Console.WriteLine("EjecutarSQL: " + gap.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error) + " " + Show(data) + " " + error);

            Console.WriteLine("AS_ApplyUpdates: " + Show(provider.AS_ApplyUpdates("Empleados", new object[] { "Ana", "Luis" }, 0, out count, ref owner)) + " errores " + count);
            Console.WriteLine("AS_GetRecords: " + Show(provider.AS_GetRecords("Empleados", -1, out count, 0, "SELECT", ref parameters, ref owner)) + " filas " + count);
            Console.WriteLine("AS_GetProviderNames: " + Show(provider.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Show(provider.AS_GetParams("Empleados", ref owner)));
            Console.WriteLine("AS_DataRequest: " + Show(provider.AS_DataRequest("Empleados", new object[] { "pedido" })));
            Console.WriteLine("AS_RowRequest: " + Show(provider.AS_RowRequest("Empleados", "Ana", 1, ref owner)));
            parameters = new object[] { "p1" };
            // AS_Execute returns nothing, so the next line reads the stored parameters back with
            // AS_GetParams.
            provider.AS_Execute("Empleados", "UPDATE", ref parameters, ref owner);
            Console.WriteLine("AS_Execute: " + Show(provider.AS_GetParams("Empleados", ref owner)));

            ((IDisposable)gap).Dispose();
            return 0;
        }
    }
}
