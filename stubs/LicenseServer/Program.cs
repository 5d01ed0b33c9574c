// Stands in for the licence server: runs LicenseServerStandIn until Enter is pressed.
// Usage: dotnet run --project stubs/LicenseServer [port]
using LicenseServer;

using var server = new LicenseServerStandIn(args.Length > 0 ? int.Parse(args[0]) : 0);
Console.WriteLine($"LicenseServer stand-in listening on {server.Address} (set AuthenticationOption.LicenseServer to this address)");
Console.ReadLine();
