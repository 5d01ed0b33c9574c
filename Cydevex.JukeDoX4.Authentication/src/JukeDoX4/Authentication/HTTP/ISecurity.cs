/*
 * Implementations put their own headers onto an outgoing HTTP request message.
 */
using System.Net.Http;

namespace Cydevex.JukeDoX4.Authentication.HTTP;

public interface ISecurity
{
  void SetHeaders(HttpRequestMessage requestMessage);
}
