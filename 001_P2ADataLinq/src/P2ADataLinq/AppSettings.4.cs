using AudioSwitcher.AudioApi.CoreAudio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace P2ADataLinq {
	public partial class AppSettings {
		/// <summary>
		/// The list of output devices offered for selection. LoadSelectedActiveSoundOutputDevice
		/// only fills it when it is empty.
		/// </summary>
		public static ObservableCollection<CoreAudioDevice> ActiveSoundOutputDevices {
			get {
				return AppSettings.c14c91566e70a47722009ec36c6700713;
			}
			set {
				AppSettings.c14c91566e70a47722009ec36c6700713 = value;
			}
		}

		/// <summary>
		/// The stored output device GUID as text. LoadSelectedActiveSoundOutputDevice parses it,
		/// and it may be malformed or empty.
		/// </summary>
		public static string SoundOutputGuidStr {
			get {
				return AppSettings.cb5166035a4eca6d2291e6c1a5aef9bc2;
			}
			set {
				AppSettings.cb5166035a4eca6d2291e6c1a5aef9bc2 = value;
			}
		}

		/// <summary>
		/// Picks the output device from the stored GUID. Whenever at least one device is listed, a
		/// GUID that is missing, unparseable, empty or not among the listed devices falls back to
		/// the first listed device.
		/// </summary>
		public static void LoadSelectedActiveSoundOutputDevice() {
			Guid outputGuid;
			// The list is only filled when it is empty, so a list that already holds devices is
			// reused as is and devices plugged in later are not added here.
			if (AppSettings.ActiveSoundOutputDevices.Count == 0) {
				AppSettings.ActiveSoundOutputDevices.Clear();
				AppSettings.ActiveSoundOutputDevices.AddRange<CoreAudioDevice>(Speech.SoundMgr.ActiveOutputDevices);
			}
			// With no devices available the method returns without touching
			// SelectedActiveSoundOutputDevice, so any earlier selection stays in place.
			if (AppSettings.ActiveSoundOutputDevices.Count == 0) {
				return;
			}
			// TryParse returns false for null and for malformed text, and that case goes to the
			// first-device fallback.
			if (Guid.TryParse(AppSettings.SoundOutputGuidStr, out outputGuid)) {
				// Guid.Empty is what SaveSoundSettings writes when nothing was selected, so it
				// means "no choice" and selects the first device.
				if (outputGuid != Guid.Empty) {
					// FirstOrDefault yields null when the saved device is no longer among the
					// active ones.
					CoreAudioDevice coreAudioDevice = AppSettings.ActiveSoundOutputDevices.Where<CoreAudioDevice>(device => device.Id == outputGuid).FirstOrDefault<CoreAudioDevice>();
					if (coreAudioDevice != null) {
						AppSettings.SelectedActiveSoundOutputDevice = coreAudioDevice;
						return;
					}
					// This check is always true here, because the method has already returned when
					// the list was empty.
					if (AppSettings.ActiveSoundOutputDevices.Count > 0) {
						AppSettings.SelectedActiveSoundOutputDevice = AppSettings.ActiveSoundOutputDevices[0];
						return;
					}
				} else if (AppSettings.ActiveSoundOutputDevices.Count > 0) {
					AppSettings.SelectedActiveSoundOutputDevice = AppSettings.ActiveSoundOutputDevices[0];
					return;
				}
			} else if (AppSettings.ActiveSoundOutputDevices.Count > 0) {
				AppSettings.SelectedActiveSoundOutputDevice = AppSettings.ActiveSoundOutputDevices[0];
			}
		}

		/// <summary>
		/// Dispatcher.Invoke runs the reload synchronously on the UI thread. The device collection
		/// is observable and is likely bound to WPF controls, which must be changed from that
		/// thread. Exceptions thrown inside the delegate come back out of Invoke and are caught
		/// below.
		/// </summary>
		public static void RefreshSoundOutputDevices() {
			try {
				Application.Current.Dispatcher.Invoke(delegate() {
					AppSettings.ActiveSoundOutputDevices.Clear();
					AppSettings.LoadSelectedActiveSoundOutputDevice();
				}
				);
			}
			catch (Exception exception) {
				// MessageBox.Show blocks until the user closes it, so the log entry is only
				// written after that.
				MessageBox.Show("Error in RefreshSoundOutputDevices() : " + exception.ToString());
				AppSettings.classLogger.Error("Error in RefreshSoundOutputDevices() : " + exception.ToString());
			}
		}

		public static string ComRadioSwapToneFileName {
			get {
				return AppSettings.c2964144b1915d6f6e9ddb9598f9f3586;
			}
			set {
				AppSettings.c2964144b1915d6f6e9ddb9598f9f3586 = value;
			}
		}

		public static string SpeechRecognizedToneFileName {
			get {
				return AppSettings.c36689a45b5eee62114a6bfe0600f5dae;
			}
			set {
				AppSettings.c36689a45b5eee62114a6bfe0600f5dae = value;
			}
		}

		public static string PTTPressedToneFileName {
			get {
				return AppSettings.cdd9c3ec19719f9b2fb22e9a5b5c131e2;
			}
			set {
				AppSettings.cdd9c3ec19719f9b2fb22e9a5b5c131e2 = value;
			}
		}

		public static float ComRadioSwapToneVolume {
			get {
				return AppSettings.c1647642540545a5a0a2cc054e315c408;
			}
			set {
				AppSettings.c1647642540545a5a0a2cc054e315c408 = value;
			}
		}

		public static float SpeechRecognizedToneVolume {
			get {
				return AppSettings.c3838411057544c3f5f4d1cc5428ee4dc;
			}
			set {
				AppSettings.c3838411057544c3f5f4d1cc5428ee4dc = value;
			}
		}

		public static float PTTPressedToneVolume {
			get {
				return AppSettings.c5bf04b5ce68cff33cfa2541bebf4fc5d;
			}
			set {
				AppSettings.c5bf04b5ce68cff33cfa2541bebf4fc5d = value;
			}
		}

		public static bool PlayComRadioSwapTone {
			get {
				return AppSettings.c7946abec5d13ec50166b2adee8b91a7e;
			}
			set {
				AppSettings.c7946abec5d13ec50166b2adee8b91a7e = value;
			}
		}

		public static bool PlaySpeechRecognizedTone {
			get {
				return AppSettings.c2f6b47110b2f12693c70d6a41ca3a1ff;
			}
			set {
				AppSettings.c2f6b47110b2f12693c70d6a41ca3a1ff = value;
			}
		}

		public static bool PlayPTTPressedTone {
			get {
				return AppSettings.c2378abf9e46129f85084295c4e61f6ed;
			}
			set {
				AppSettings.c2378abf9e46129f85084295c4e61f6ed = value;
			}
		}

		/// <summary>
		/// Each cast unboxes the stored object, so the stored type must match exactly. A boxed
		/// double read with a (float) cast throws InvalidCastException. Tone volumes are expected
		/// as float, with a default of 100.
		/// </summary>
		public static void LoadSoundSettings() {
			AppSettings.ComRadioSwapToneFileName = (string)AppDataMgr.GetValue("COMRadioSwapToneFileName", "");
			AppSettings.SpeechRecognizedToneFileName = (string)AppDataMgr.GetValue("SpeechRecognizedToneFileName", "");
			AppSettings.PTTPressedToneFileName = (string)AppDataMgr.GetValue("PTTPressedToneFileName", "");
			AppSettings.ComRadioSwapToneVolume = (float)AppDataMgr.GetValue("COMRadioSwapToneVolume", 100f);
			AppSettings.SpeechRecognizedToneVolume = (float)AppDataMgr.GetValue("SpeechRecognizedToneVolume", 100f);
			AppSettings.PTTPressedToneVolume = (float)AppDataMgr.GetValue("PTTPressedToneVolume", 100f);
			// The background values are read as double and then truncated to int, not rounded. For
			// example, a stored 75.9 becomes 75.
			AppSettings.RadioBackgroundVolume = (int)(double)AppDataMgr.GetValue("RadioBackgroundVolume", 75d);
			AppSettings.RadioBackgroundFreq = (int)(double)AppDataMgr.GetValue("RadioBackgroundFreq", 600d);
			AppSettings.PlayComRadioSwapTone = AppDataMgr.GetBooleanValue("PlayComRadioSwapTone", false);
			AppSettings.PlaySpeechRecognizedTone = AppDataMgr.GetBooleanValue("PlaySpeechRecognizedTone", false);
			AppSettings.PlayPTTPressedTone = AppDataMgr.GetBooleanValue("PlayPTTPressedTone", false);

			// Both GUID strings have to be assigned before the Load...Device calls that follow,
			// because those calls parse them to choose the devices.
			AppSettings.SoundInputGuidStr = (string)AppDataMgr.GetValue("SoundInputGuidStr", Guid.Empty.ToString());
			AppSettings.SoundOutputGuidStr = (string)AppDataMgr.GetValue("SoundOutputGuidStr", Guid.Empty.ToString());
			AppSettings.LoadSelectedActiveSoundInputDevice();
			// If no output device is available, the selection keeps whatever value it had before
			// this load.
			AppSettings.LoadSelectedActiveSoundOutputDevice();
		}

		/// <summary>
		/// The keys here must match the keys used in LoadSoundSettings exactly, including the "COM"
		/// capitalisation, or the values will not load back.
		/// </summary>
		public static void SaveSoundSettings() {
			AppDataMgr.SetValue("COMRadioSwapToneFileName", AppSettings.ComRadioSwapToneFileName, false);
			AppDataMgr.SetValue("SpeechRecognizedToneFileName", AppSettings.SpeechRecognizedToneFileName, false);
			AppDataMgr.SetValue("PTTPressedToneFileName", AppSettings.PTTPressedToneFileName, false);
			AppDataMgr.SetValue("COMRadioSwapToneVolume", AppSettings.ComRadioSwapToneVolume, false);
			AppDataMgr.SetValue("SpeechRecognizedToneVolume", AppSettings.SpeechRecognizedToneVolume, false);
			AppDataMgr.SetValue("PTTPressedToneVolume", AppSettings.PTTPressedToneVolume, false);
			// RadioBackgroundVolume and RadioBackgroundFreq are written as int values, while
			// LoadSoundSettings reads them back through a double cast.
			AppDataMgr.SetValue("RadioBackgroundVolume", AppSettings.RadioBackgroundVolume, false);
			AppDataMgr.SetValue("RadioBackgroundFreq", AppSettings.RadioBackgroundFreq, false);
			AppDataMgr.SetBooleanValue("PlayComRadioSwapTone", AppSettings.PlayComRadioSwapTone, false);
			AppDataMgr.SetBooleanValue("PlaySpeechRecognizedTone", AppSettings.PlaySpeechRecognizedTone, false);
			AppDataMgr.SetBooleanValue("PlayPTTPressedTone", AppSettings.PlayPTTPressedTone, false);

			// A missing selection is stored as the empty GUID, which the load methods treat as
			// "use the first device".
			AppDataMgr.SetValue("SoundInputGuidStr", (AppSettings.SelectedActiveSoundInputDevice != null ? AppSettings.SelectedActiveSoundInputDevice.Id.ToString() : Guid.Empty.ToString()), false);
			AppDataMgr.SetValue("SoundOutputGuidStr", (AppSettings.SelectedActiveSoundOutputDevice != null ? AppSettings.SelectedActiveSoundOutputDevice.Id.ToString() : Guid.Empty.ToString()), false);
		}

		/// <summary>
		/// The setter is private so that only the PTTJoyGUID setter writes this string. It is
		/// therefore either empty or a GUID in the default "D" format.
		/// </summary>
		public static string PTTJoyGUIDStr {
			get {
				return AppSettings.c7b3d27c291148d87eed2869c1bdd765a;
			}
			private set {
				AppSettings.c7b3d27c291148d87eed2869c1bdd765a = value;
			}
		}

		/// <summary>
		/// An empty string maps to Guid.Empty. Any other text goes through Guid.Parse, which throws
		/// FormatException if the text is not a valid GUID.
		/// </summary>
		public static Guid PTTJoyGUID {
			get {
				if (!string.IsNullOrEmpty(AppSettings.PTTJoyGUIDStr)) {
					return Guid.Parse(AppSettings.PTTJoyGUIDStr);
				}
				return Guid.Empty;
			}
			set {
				// Guid.Empty is stored as an empty string, so a round trip gives Guid.Empty back
				// rather than the all-zero text.
				if (value == Guid.Empty) {
					AppSettings.PTTJoyGUIDStr = string.Empty;
					return;
				}
				AppSettings.PTTJoyGUIDStr = value.ToString();
			}
		}

		public static string SIMConnectKeyCode {
			get {
				return AppSettings.ce2f2f90962bc703b2e7108c03363e5ad;
			}
			set {
				AppSettings.ce2f2f90962bc703b2e7108c03363e5ad = value;
			}
		}

		public static string SIMConnectKeyMods {
			get {
				return AppSettings.caff71753f170bc97f47dbbadb0a176c5;
			}
			set {
				AppSettings.caff71753f170bc97f47dbbadb0a176c5 = value;
			}
		}

		/// <summary>
		/// The setter is private so that only the SIMConnectJoyGUID setter writes this string,
		/// keeping it either empty or in "D" format.
		/// </summary>
		public static string SIMConnectJoyGUIDStr {
			get {
				return AppSettings.c9aee552479b6ad363a929c495aba4cab;
			}
			private set {
				AppSettings.c9aee552479b6ad363a929c495aba4cab = value;
			}
		}

		/// <summary>
		/// An empty string reads as Guid.Empty. Any other text must parse, or the getter throws
		/// FormatException.
		/// </summary>
		public static Guid SIMConnectJoyGUID {
			get {
				if (!string.IsNullOrEmpty(AppSettings.SIMConnectJoyGUIDStr)) {
					return Guid.Parse(AppSettings.SIMConnectJoyGUIDStr);
				}
				return Guid.Empty;
			}
			set {
				if (value == Guid.Empty) {
					AppSettings.SIMConnectJoyGUIDStr = string.Empty;
					return;
				}
				AppSettings.SIMConnectJoyGUIDStr = value.ToString();
			}
		}

		/// <summary>
		/// The setter is private so that only the IdentJoyGUID setter writes this string, keeping
		/// it either empty or in "D" format.
		/// </summary>
		public static string IdentJoyGUIDStr {
			get {
				return AppSettings.c27b71c3ccbbd3dbb5e74483692fb2f76;
			}
			private set {
				AppSettings.c27b71c3ccbbd3dbb5e74483692fb2f76 = value;
			}
		}

		/// <summary>
		/// An empty string reads as Guid.Empty. Any other text must parse, or the getter throws
		/// FormatException.
		/// </summary>
		public static Guid IdentJoyGUID {
			get {
				if (!string.IsNullOrEmpty(AppSettings.IdentJoyGUIDStr)) {
					return Guid.Parse(AppSettings.IdentJoyGUIDStr);
				}
				return Guid.Empty;
			}
			set {
				if (value == Guid.Empty) {
					AppSettings.IdentJoyGUIDStr = string.Empty;
					return;
				}
				AppSettings.IdentJoyGUIDStr = value.ToString();
			}
		}

		/// <summary>
		/// The setter is private so that only the CopilotSpeakJoyGUID setter writes this string,
		/// keeping it either empty or in "D" format.
		/// </summary>
		public static string CopilotSpeakJoyGUIDStr {
			get {
				return AppSettings.c54b11ca9ce775581be89c971cffcea71;
			}
			private set {
				AppSettings.c54b11ca9ce775581be89c971cffcea71 = value;
			}
		}

		/// <summary>
		/// An empty string reads as Guid.Empty. Any other text must parse, or the getter throws
		/// FormatException.
		/// </summary>
		public static Guid CopilotSpeakJoyGUID {
			get {
				if (!string.IsNullOrEmpty(AppSettings.CopilotSpeakJoyGUIDStr)) {
					return Guid.Parse(AppSettings.CopilotSpeakJoyGUIDStr);
				}
				return Guid.Empty;
			}
			set {
				if (value == Guid.Empty) {
					AppSettings.CopilotSpeakJoyGUIDStr = string.Empty;
					return;
				}
				AppSettings.CopilotSpeakJoyGUIDStr = value.ToString();
			}
		}

		/// <summary>
		/// The setter is private so that only the XPDRModeJoyGUID setter writes this string,
		/// keeping it either empty or in "D" format.
		/// </summary>
		public static string XPDRModeJoyGUIDStr {
			get {
				return AppSettings.c182ffe48aee03064eeb86aa733544e68;
			}
			private set {
				AppSettings.c182ffe48aee03064eeb86aa733544e68 = value;
			}
		}

		/// <summary>
		/// An empty string reads as Guid.Empty. Any other text must parse, or the getter throws
		/// FormatException.
		/// </summary>
		public static Guid XPDRModeJoyGUID {
			get {
				if (!string.IsNullOrEmpty(AppSettings.XPDRModeJoyGUIDStr)) {
					return Guid.Parse(AppSettings.XPDRModeJoyGUIDStr);
				}
				return Guid.Empty;
			}
			set {
				if (value == Guid.Empty) {
					AppSettings.XPDRModeJoyGUIDStr = string.Empty;
					return;
				}
				AppSettings.XPDRModeJoyGUIDStr = value.ToString();
			}
		}

		/// <summary>
		/// The setter is private so that only the PlayChatterJoyGUID setter writes this string,
		/// keeping it either empty or in "D" format.
		/// </summary>
		public static string PlayChatterJoyGUIDStr {
			get {
				return AppSettings.c021db90511418c4171afdf172241b65b;
			}
			private set {
				AppSettings.c021db90511418c4171afdf172241b65b = value;
			}
		}

		/// <summary>
		/// An empty string reads as Guid.Empty. Any other text must parse, or the getter throws
		/// FormatException.
		/// </summary>
		public static Guid PlayChatterJoyGUID {
			get {
				if (!string.IsNullOrEmpty(AppSettings.PlayChatterJoyGUIDStr)) {
					return Guid.Parse(AppSettings.PlayChatterJoyGUIDStr);
				}
				return Guid.Empty;
			}
			set {
				if (value == Guid.Empty) {
					AppSettings.PlayChatterJoyGUIDStr = string.Empty;
					return;
				}
				AppSettings.PlayChatterJoyGUIDStr = value.ToString();
			}
		}
	}
}
