/*
 * Reads a fixed set of FSUIPC4 offsets in a single Process call and classifies the connected
 * simulator into a SimInfo. The checks run in order: the version word, a flag byte, the ATC model
 * text, a packed version block, and finally running process names. The first check that matches
 * returns at once. CleanString trims the strings that are read, and BuildVersionString turns the
 * path or the numeric version into display text. A closed connection or any exception returns the
 * SimInfo as it was constructed.
 */
using System;
using FSUIPC;
using NLog;

namespace P2ADataLinq
{
	public static class SimDetector
	{
		private const string FSXProcess = "fsx";
		private const string FSXProcess2 = "fsx_se";
		private const string P3DProcess = "Prepar3D";

		public static SimInfo DetectFSUIPCType()
		{
			SimInfo info = new SimInfo();

			if (!FSUIPCConnection.IsOpen)
			{
				return info;
			}

			try
			{
				Offset<ushort> verOffset = new Offset<ushort>("FSUIPC4", 0x330A);
				Offset<uint> simVerOffset = new Offset<uint>("FSUIPC4", 0x3308);
				Offset<string> atcModelOffset = new Offset<string>("FSUIPC4", 0x3124, 40);

				// Additional 4-byte offsets for better detection
				Offset<byte[]> sim4ByteOffset = new Offset<byte[]>("FSUIPC4", 0x3D00, 16);
				Offset<byte[]> p3d4ByteOffset = new Offset<byte[]>("FSUIPC4", 0x3D04, 12);
				Offset<string> simPathOffset = new Offset<string>("FSUIPC4", 0x024C, 256);

				// All offsets are declared before this call because it fills the whole FSUIPC4
				// group in one exchange, and every Value read below comes from it.
				FSUIPCConnection.Process("FSUIPC4");

				ushort ver = verOffset.Value;
				uint simVer = simVerOffset.Value;
				string atcModel = CleanString(atcModelOffset.Value);

				byte[] sim4ByteData = sim4ByteOffset.Value;
				byte[] p3d4ByteData = p3d4ByteOffset.Value;
				string simPath = CleanString(simPathOffset.Value);


				// The version word takes priority. Values 4, 5 and 6 classify the simulator
				// without consulting the other data, and any other value falls through.
				switch (ver)
				{
					case 4:
						// MSFS detected
						info.Family = SimFamily.MSFS;
						info.Name = "MSFS 2024";
						info.Type = "MSFS";
						info.VersionText = BuildVersionString(simVer, simPath);
						return info;

					case 5:
						// P4D detected 
						info.Family = SimFamily.Prepar3D;
						info.Name = "P4D";
						info.Type = "P4D";
						info.VersionText = BuildVersionString(simVer, simPath);
						return info;

					case 6:
						// MSFS detected
						info.Family = SimFamily.MSFS;
						info.Name = "MSFS(4)";
						info.Type = "MSFS";
						info.VersionText = BuildVersionString(simVer, simPath);
						return info;
				}

				// Check 4-byte simulator identification
				if (sim4ByteData != null && sim4ByteData.Length >= 4)
				{
					// Only flags 1 to 4 are recognised here. IsSimRunningWithoutWindowInfo treats
					// the same range as an identified simulator.
					byte simFlag = sim4ByteData[3];
					switch (simFlag)
					{
						case 1:
							info.Family = SimFamily.FSX;
							info.Name = "FSX";
							info.Type = "FSX";
							info.VersionText = BuildVersionString(simVer, simPath);
							return info;

						case 2:
							info.Family = SimFamily.FSXSteam;
							info.Name = "FSX SE";
							info.Type = "FSX";
							info.VersionText = BuildVersionString(simVer, simPath);
							return info;

						case 3:
							info.Family = SimFamily.Prepar3D;
							info.Name = "P4D";
							info.Type = "P4D";
							info.VersionText = BuildVersionString(simVer, simPath);
							return info;

						case 4:
							info.Family = SimFamily.MSFS;
							info.Name = "MSFS(4)";
							info.Type = "MSFS";
							info.VersionText = BuildVersionString(simVer, simPath);
							return info;
					}
				}

				// Final attempt: ATC model string analysis
				if (!string.IsNullOrEmpty(atcModel))
				{
					// The text SIM ATC is treated as carrying no information. Matching is a
					// case-insensitive substring test with FSX checked first, so a model
					// containing both FSX and P4D is classified as FSX.
					if (atcModel != "SIM ATC")
					{
						if (atcModel.IndexOf("FSX", StringComparison.OrdinalIgnoreCase) >= 0)
						{
							info.Family = SimFamily.FSX;
							info.Name = atcModel;
							info.Type = "FSX";
							info.VersionText = BuildVersionString(simVer, simPath);
							return info;
						}

						if (atcModel.IndexOf("P4D", StringComparison.OrdinalIgnoreCase) >= 0)
						{
							info.Family = SimFamily.Prepar3D;
							info.Name = atcModel;
							info.Type = "P4D";
							info.VersionText = BuildVersionString(simVer, simPath);
							return info;
						}

						if (atcModel.IndexOf("MSFS", StringComparison.OrdinalIgnoreCase) >= 0 ||
							atcModel.IndexOf("MSFS", StringComparison.OrdinalIgnoreCase) >= 0)
						{
							info.Family = SimFamily.MSFS;
							info.Name = atcModel;
							info.Type = "MSFS";
							info.VersionText = BuildVersionString(simVer, simPath);
							return info;
						}
					}
				}

				// Check for P3D v6 (4-byte offset with specific pattern)
				if (p3d4ByteData != null && p3d4ByteData.Length >= 4)
				{
					int major = p3d4ByteData[0];
					int minor = p3d4ByteData[1];
					// Bytes 2 and 3 form a big-endian build number. For example, bytes 5, 1, 0x12,
					// 0x34 give 5.1.4660.0.
					int build = (p3d4ByteData[2] << 8) | p3d4ByteData[3];

					if (major > 0 && major < 20 && minor < 20)
					{
						info.Family = SimFamily.P3Dv6;
						info.Name = "P4D v6";
						info.Type = "P4D";
						info.VersionText = major + "." + minor + "." + build + ".0";
						return info;
					}
				}

				// Last resort: Process detection + indirect evidence
				if (IsSimRunningWithoutWindowInfo(ver, simVer, atcModel, sim4ByteData, p3d4ByteData, simPath))
				{
					// Process names are consulted only when every FSUIPC value looked empty or out
					// of range. Family keeps its constructed value, and only Name and Type are
					// set.
					if (Helper.IsProcessOpen(FSXProcess) ||
						Helper.IsProcessOpen(FSXProcess2))
					{
						info.Name = "FSX";
						info.Type = "FSX";
					}
					else if (Helper.IsProcessOpen(P3DProcess))
					{
						info.Name = "P4D";
						info.Type = "P4D";
					}
					else
					{
						info.Name = "N/A";
						info.Type = "N/A";
					}
				}
				return info;
			}
			catch
			{
				// Exceptions are swallowed, so to callers a failure looks the same as an
				// unrecognised simulator.
				return info;
			}
		}

		private static string CleanString(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				return value.Trim();
			}
			return string.Empty;
		}

		private static string BuildVersionString(uint simVer, string simPath)
		{
			// A non-empty path other than N/A wins over the numeric version, so the version text
			// may be a path rather than digits.
			if (!string.IsNullOrEmpty(simPath) && simPath != "N/A")
			{
				return simPath;
			}

			if (simVer == 0)
			{
				return "N/A";
			}

			// The number is split at thousands without zero-padding, so 10061 gives 10.61 and
			// 10005 gives 10.5.
			uint major = simVer / 1000;
			uint minor = simVer % 1000;
			return major + "." + minor;
		}

		/// <summary>
		/// Returns true only when every input is zero, empty or outside its range. For example, a
		/// major byte of 30 with minor 2 fails the earlier check (major below 20) but still counts
		/// as a version here, which blocks the process fallback.
		/// </summary>
		private static bool IsSimRunningWithoutWindowInfo(ushort ver, uint simVer, string atcModel,
			byte[] sim4ByteData, byte[] p3d4ByteData, string simPath)
		{
			// Check that all data indicates that there's no sim info
			bool noFSUIPCVersion = (ver == 0 || ver > 10);
			bool noSimVersion = (simVer == 0 || simVer > 100000); // Reasonable version check
			bool noAtcModel = string.IsNullOrEmpty(atcModel) || atcModel == "SIM ATC";
			bool noSimPath = string.IsNullOrEmpty(simPath) || simPath == "N/A";

			// Check 4-byte data doesn't contain sim ID
			bool no4ByteSimId = true;
			if (sim4ByteData != null && sim4ByteData.Length >= 4)
			{
				byte simFlag = sim4ByteData[3];
				no4ByteSimId = (simFlag < 1 || simFlag > 4);
			}

			// Check P3D 4-byte data doesn't contain version
			bool noP3dVersion = true;
			if (p3d4ByteData != null && p3d4ByteData.Length >= 4)
			{
				int major = p3d4ByteData[0];
				int minor = p3d4ByteData[1];
				noP3dVersion = (major == 0 && minor == 0) || (major > 50 || minor > 50);
			}

			return noFSUIPCVersion && noSimVersion && noAtcModel && noSimPath &&
				   no4ByteSimId && noP3dVersion;
		}
	}
}
