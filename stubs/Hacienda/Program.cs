// Stand-in for Hacienda's token service (IDP) and reception API (Recepcion v1), for tests and local runs.
// Uso: dotnet run --project stubs/Hacienda -- --urls http://127.0.0.1:5099 [--Hacienda:Usuario u --Hacienda:Clave c --Hacienda:ClientId id]
var configuracion = new ConfigurationBuilder().AddEnvironmentVariables().AddCommandLine(args).Build();
var app = ServidorHacienda.Crear(
    configuracion["urls"] ?? "http://127.0.0.1:5099",
    configuracion["Hacienda:Usuario"] ?? "usuario-prueba",
    configuracion["Hacienda:Clave"] ?? "clave-prueba",
    configuracion["Hacienda:ClientId"] ?? "api-stag");
app.Run();
