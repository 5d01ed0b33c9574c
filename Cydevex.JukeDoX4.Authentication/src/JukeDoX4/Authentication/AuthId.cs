/*
 * Checks by regex for 32 consecutive hexadecimal characters, either case.
 */
using System.Text.RegularExpressions;


namespace Cydevex.JukeDoX4.Authentication;

public static class AuthId
{
	public static bool IsValid(string id)
	{
		return Regex.IsMatch(id, @"[0-9a-fA-F]{32}");
	}
}
