// Stands in for the Azure Translator service: starts the loopback server and prints the endpoints
// that a profile's settings point at. Arguments: subscription key [port].
using TranslatorStandIn;

var key = args.Length > 0 ? args[0] : "stand-in-key";
var port = args.Length > 1 ? int.Parse(args[1]) : 0;
using var server = new AzureTranslatorServer(key, port);
server.Start();
Console.WriteLine($"Access token end point: {server.AccessTokenEndPoint}");
Console.WriteLine($"Languages end point:    {server.LanguagesEndPoint}");
Console.WriteLine($"Translator end point:   {server.TranslatorEndPoint}");
Console.WriteLine("Press Enter to stop.");
Console.ReadLine();
