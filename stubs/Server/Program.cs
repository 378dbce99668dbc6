// Stand-in for the shop's REST server (not served here): starts it, e.g.
// `dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080`.
using Renrador.ShopServer;

ShopServer.Create(args).Run();
