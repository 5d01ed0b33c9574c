// Stands in for the Azure Speech service: starts the loopback server and prints the endpoints that
// a profile's settings point at. Arguments: subscription key [port].
using AzureSpeech.Server;

var key = args.Length > 0 ? args[0] : "stand-in-key";
var port = args.Length > 1 ? int.Parse(args[1]) : 0;
using var server = new AzureSpeechServer(key, port);
server.Start();
Console.WriteLine($"Access token end point: {server.AccessTokenEndPoint}");
Console.WriteLine($"List voices end point:  {server.ListVoicesEndPoint}");
Console.WriteLine($"Synthesize end point:   {server.SynthesizeEndPoint}");
Console.WriteLine($"Managed end point:      {server.ManagedEndPoint} (user key: {key})");
Console.WriteLine("Press Enter to stop.");
Console.ReadLine();
