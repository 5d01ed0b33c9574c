/*
 * Reads machine identifiers through WMI and exposes them only as hashes: the product UUID, the
 * base board serial number and the serial number of the disk holding the system drive. Every query
 * goes through QueryFirst, which gives null off Windows, on a ManagementException, or when no
 * result has a non-blank value. A null passes through ToHash unchanged.
 */
using System.Management;
using System.Text;
using Cydevex.Extensions.Cryptography;

namespace Cydevex.Extensions.Windows.Management;

/// <summary>
/// WMI から読み取るコンピュータ固有の情報
/// </summary>
public static class SystemInformation
{
	/// <summary>
	/// 読み取った値の SHA-256 ハッシュ (Base64)。Windows 以外や値を読み取れない場合は null
	/// </summary>
	public static class Hashed
	{
		public static string? GetComputerSystemProductUuidHash()
		{
			return ToHash(QueryFirst("SELECT UUID FROM Win32_ComputerSystemProduct", "UUID"));
		}

		public static string? GetBaseBoardSerialNumberHash()
		{
			return ToHash(QueryFirst("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber"));
		}

		public static string? GetSystemDriveSerialNumberHash()
		{
			return ToHash(GetSystemDriveSerialNumber());
		}

		private static string? ToHash(string? value)
		{
			// The UTF-8 bytes of the trimmed value are hashed and then Base64-encoded.
			return value is null ? null : Convert.ToBase64String(Hash.GetHash(Encoding.UTF8.GetBytes(value)));
		}
	}

	/// <summary>
	/// システムドライブ (例 "C:") のパーティションを持つディスクのシリアル番号
	/// </summary>
	private static string? GetSystemDriveSerialNumber()
	{
		// For example, a SystemDirectory of "C:\Windows\system32" gives the root "C:\", which is
		// trimmed to "C:", the form used by Win32_LogicalDisk.DeviceID.
		if (Path.GetPathRoot(Environment.SystemDirectory)?.TrimEnd('\\') is not { Length: > 0 } drive)
		{
			return null;
		}

		// There are two association hops: from the logical disk to its partition, then from the
		// partition to its disk drive. Only the first partition with a non-blank DeviceID is
		// followed.
		if (QueryFirst($"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{drive}'}} WHERE AssocClass = Win32_LogicalDiskToPartition", "DeviceID") is not { } partition)
		{
			return null;
		}

		return QueryFirst($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partition}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition", "SerialNumber");
	}

	/// <summary>
	/// WQL の結果から最初の空でない値を返します。
	/// </summary>
	private static string? QueryFirst(string query, string propertyName)
	{
		if (!OperatingSystem.IsWindows())
		{
			return null;
		}

		try
		{
			using var searcher = new ManagementObjectSearcher(query);
			using var results = searcher.Get();
			foreach (var item in results)
			{
				// Each result object is disposed, including the one being returned from.
				using (item)
				{
					if (item[propertyName]?.ToString()?.Trim() is { Length: > 0 } value)
					{
						return value;
					}
				}
			}
		}
		catch (ManagementException)
		{
			// WMI が応答しない場合は取得できなかったものとして扱う
		}

		return null;
	}
}
