/*
 * Lets callers ask for a close by raising CloseRequested through RequestClose, and carries closing
 * and closed handlers that default to methods doing nothing.
 */
using System;
using System.ComponentModel;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public sealed class WindowLifetime
{
	private static void DefaultOnClosing(object sender, CancelEventArgs e) { }
	private static void DefaultOnClosed(object sender, EventArgs e) { }

	public event EventHandler? CloseRequested;

	public void RequestClose()
	{
		// With no subscribers, nothing happens.
		CloseRequested?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Settable only at initialization; the defaults keep both handlers non-null.
	/// </summary>
	public CancelEventHandler OnClosing { get; init; } = DefaultOnClosing;
	public EventHandler OnClosed { get; init; } = DefaultOnClosed;
}
