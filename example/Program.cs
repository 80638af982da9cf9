/*
 * Passes the first two arguments to Set_Appserver and the next two to ProgramLogin, stopping on
 * any nonzero login code. After login it stores two rows under "Empleados", reads them back, runs
 * a query and prints the server date, each result printed through Texto.
 */
using KactusClient;
using System;

// Does the part of the desktop client that creates KAcHmovcBD.KAcHmovc through COM.
using (AppServerProxy servidor = new AppServerProxy())
{
    servidor.Set_Appserver(args[0], args[1]);
    int codigo = servidor.ProgramLogin(new object[] { args[2], args[3] }, out object datos, out string error);
    Console.WriteLine($"ProgramLogin: {codigo} {Texto(datos)} \"{error}\"");
    if (codigo != 0) return;

    object owner = null;
    servidor.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out int errores, ref owner);
    object parametros = DBNull.Value;
    object filas = servidor.AS_GetRecords("Empleados", -1, out int cuantas, 0, "", ref parametros, ref owner);
    Console.WriteLine($"AS_GetRecords: {cuantas} {Texto(filas)}");
    codigo = servidor.EjecutarSQL(new object[] { "SELECT * FROM Empleados" }, out datos, out error);
    Console.WriteLine($"EjecutarSQL: {codigo} {Texto(datos)} \"{error}\"");
    Console.WriteLine($"BuscarFechaServidor: {servidor.BuscarFechaServidor()}");
}

static string Texto(object valor)
{
    // Recurses into nested object arrays, so {1, {"Ana"}} prints as "{1, {Ana}}". Null goes
    // through interpolation and so prints as an empty string.
    return valor is object[] lista ? "{" + string.Join(", ", Array.ConvertAll(lista, Texto)) + "}" : $"{valor}";
}
