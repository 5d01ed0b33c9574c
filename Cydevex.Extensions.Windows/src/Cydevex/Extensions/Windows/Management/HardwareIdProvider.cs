/*
 * Gathers up to three hashed machine identifiers (product UUID, baseboard serial and system drive
 * serial, in that order) and exposes them as an observable list built once in the constructor.
 */
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Diagnostics;

namespace Cydevex.Extensions.Windows.Management;

public sealed class HardwareIdProvider : IHardwareIdProvider
{
	public HardwareIdProvider()
	{
		var list = EnumerateHashedHardwareIdCandidates();
		Values = new ObservableList<HardwareId>(list);
	}

	public IReadonlyObservableList<HardwareId> Values { get; }

	private static IEnumerable<HardwareId> EnumerateHashedHardwareIdCandidates()
	{
		// Each source whose hash is null is skipped, so the list may hold zero to three entries.
		if (SystemInformation.Hashed.GetComputerSystemProductUuidHash() is { } uuidHash)
		{
			yield return new HardwareId(HardwareIdKind.SystemProductUuid, uuidHash);
		}

		if (SystemInformation.Hashed.GetBaseBoardSerialNumberHash() is { } boardHash)
		{
			yield return new HardwareId(HardwareIdKind.BaseBoardSerialNumber, boardHash);
		}

		if (SystemInformation.Hashed.GetSystemDriveSerialNumberHash() is { } driveHash)
		{
			yield return new HardwareId(HardwareIdKind.SystemDriveSerialNumber, driveHash);
		}
	}
}
