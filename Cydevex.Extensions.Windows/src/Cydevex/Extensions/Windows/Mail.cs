/*
 * Opens the default mail client with a prefilled message by starting a mailto: URI through the
 * shell.
 */
using Cydevex.Extensions.Interaction;

using System.Diagnostics;

namespace Cydevex.Extensions.Windows;

public sealed class Mail : IMail
{
	public void SendMail(string sendTo, string subject, string body)
	{
		string mailTo = sendTo;
		// Escaping stops text like "a&b" (sent as "a%26b") from splitting the query.
		string subjectEscaped = Uri.EscapeDataString(subject);
		string bodyEscaped = Uri.EscapeDataString(body);

		ProcessStartInfo psi = new($"mailto:{mailTo}?subject={subjectEscaped}&body={bodyEscaped}")
		{
			UseShellExecute = true,
		};
		Process.Start(psi);
	}
}
