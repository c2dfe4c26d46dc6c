/*
 * Holds static sound and joystick-binding settings in shared fields: the active output device list
 * and its selection, tone file names, volumes and play flags, radio background values, and several
 * joystick GUIDs. LoadSoundSettings reads each value from AppDataMgr with a default, then resolves
 * the stored device GUID strings into selected devices. SaveSoundSettings writes the values back,
 * taking device GUIDs from the current selections. RefreshSoundOutputDevices empties the device
 * list on the UI dispatcher so the selection step refills it from Speech.SoundMgr. Each joystick
 * GUID is kept as a string in which an empty value means no binding.
 */
using AudioSwitcher.AudioApi.CoreAudio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace P2ADataLinq {
	public partial class AppSettings {
		/// <summary>
		/// Shared list of output devices to choose from; LoadSelectedActiveSoundOutputDevice
		/// refills it only when it is empty.
		/// </summary>
		public static ObservableCollection<CoreAudioDevice> ActiveSoundOutputDevices {
			get {
				return AppSettings._activeSoundOutputDevices;
			}
			set {
				AppSettings._activeSoundOutputDevices = value;
			}
		}

		/// <summary>
		/// Stored device Id as text, which LoadSelectedActiveSoundOutputDevice matches against the
		/// device list.
		/// </summary>
		public static string SoundOutputGuidStr {
			get {
				return AppSettings._soundOutputGuidStr;
			}
			set {
				AppSettings._soundOutputGuidStr = value;
			}
		}

		/// <summary>
		/// Picks the output device whose Id equals the parsed SoundOutputGuidStr, otherwise the
		/// first device in the list; for example, a stored Id of a device no longer present selects
		/// ActiveSoundOutputDevices[0].
		/// </summary>
		public static void LoadSelectedActiveSoundOutputDevice() {
			Guid outputGuid;
			if (AppSettings.ActiveSoundOutputDevices.Count == 0) {
				AppSettings.ActiveSoundOutputDevices.Clear();
				// The list is rebuilt only when empty, so a caller that wants a fresh device list
				// must clear it first, as RefreshSoundOutputDevices does.
				AppSettings.ActiveSoundOutputDevices.AddRange<CoreAudioDevice>(Speech.SoundMgr.ActiveOutputDevices);
			}
			// With no devices available, returns without touching SelectedActiveSoundOutputDevice,
			// so any earlier selection stays.
			if (AppSettings.ActiveSoundOutputDevices.Count == 0) {
				return;
			}
			// TryParse fails for null or malformed text, and that case takes the first device.
			if (Guid.TryParse(AppSettings.SoundOutputGuidStr, out outputGuid)) {
				if (outputGuid != Guid.Empty) {
					// Device Ids are compared to the parsed Guid; FirstOrDefault yields null when
					// none matches.
					CoreAudioDevice coreAudioDevice = AppSettings.ActiveSoundOutputDevices.Where<CoreAudioDevice>(device => device.Id == outputGuid).FirstOrDefault<CoreAudioDevice>();
					if (coreAudioDevice != null) {
						AppSettings.SelectedActiveSoundOutputDevice = coreAudioDevice;
						return;
					}
					// The stored Id matched no active device, so the first device is used instead.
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
		/// Reloads the output device list and reselects a device; errors are shown and logged, not
		/// rethrown.
		/// </summary>
		public static void RefreshSoundOutputDevices() {
			try {
				// Invoke runs the delegate synchronously on the WPF UI thread, which is needed
				// because an ObservableCollection bound to controls must be changed on that
				// thread.
				Application.Current.Dispatcher.Invoke(delegate() {
					// Clearing first makes LoadSelectedActiveSoundOutputDevice query
					// Speech.SoundMgr again rather than reuse the old list.
					AppSettings.ActiveSoundOutputDevices.Clear();
					AppSettings.LoadSelectedActiveSoundOutputDevice();
				}
				);
			}
			catch (Exception exception) {
				MessageBox.Show("Error in RefreshSoundOutputDevices() : " + exception.ToString());
				AppSettings.classLogger.Error("Error in RefreshSoundOutputDevices() : " + exception.ToString());
			}
		}

		public static string ComRadioSwapToneFileName {
			get {
				return AppSettings._comRadioSwapToneFileName;
			}
			set {
				AppSettings._comRadioSwapToneFileName = value;
			}
		}

		public static string SpeechRecognizedToneFileName {
			get {
				return AppSettings._speechRecognizedToneFileName;
			}
			set {
				AppSettings._speechRecognizedToneFileName = value;
			}
		}

		public static string PTTPressedToneFileName {
			get {
				return AppSettings._pttPressedToneFileName;
			}
			set {
				AppSettings._pttPressedToneFileName = value;
			}
		}

		public static float ComRadioSwapToneVolume {
			get {
				return AppSettings._comRadioSwapToneVolume;
			}
			set {
				AppSettings._comRadioSwapToneVolume = value;
			}
		}

		public static float SpeechRecognizedToneVolume {
			get {
				return AppSettings._speechRecognizedToneVolume;
			}
			set {
				AppSettings._speechRecognizedToneVolume = value;
			}
		}

		public static float PTTPressedToneVolume {
			get {
				return AppSettings._pttPressedToneVolume;
			}
			set {
				AppSettings._pttPressedToneVolume = value;
			}
		}

		public static bool PlayComRadioSwapTone {
			get {
				return AppSettings._playComRadioSwapTone;
			}
			set {
				AppSettings._playComRadioSwapTone = value;
			}
		}

		public static bool PlaySpeechRecognizedTone {
			get {
				return AppSettings._playSpeechRecognizedTone;
			}
			set {
				AppSettings._playSpeechRecognizedTone = value;
			}
		}

		public static bool PlayPTTPressedTone {
			get {
				return AppSettings._playPTTPressedTone;
			}
			set {
				AppSettings._playPTTPressedTone = value;
			}
		}

		/// <summary>
		/// Each cast must match the boxed type AppDataMgr returns, so a stored value of another
		/// type makes the unboxing throw.
		/// </summary>
		public static void LoadSoundSettings() {
			AppSettings.ComRadioSwapToneFileName = (string)AppDataMgr.GetValue("COMRadioSwapToneFileName", "");
			AppSettings.SpeechRecognizedToneFileName = (string)AppDataMgr.GetValue("SpeechRecognizedToneFileName", "");
			AppSettings.PTTPressedToneFileName = (string)AppDataMgr.GetValue("PTTPressedToneFileName", "");
			// Volumes default to 100 as float.
			AppSettings.ComRadioSwapToneVolume = (float)AppDataMgr.GetValue("COMRadioSwapToneVolume", 100f);
			AppSettings.SpeechRecognizedToneVolume = (float)AppDataMgr.GetValue("SpeechRecognizedToneVolume", 100f);
			AppSettings.PTTPressedToneVolume = (float)AppDataMgr.GetValue("PTTPressedToneVolume", 100f);
			// The stored value must unbox as double and is then truncated to int, e.g. 75.9
			// becomes 75.
			AppSettings.RadioBackgroundVolume = (int)(double)AppDataMgr.GetValue("RadioBackgroundVolume", 75d);
			AppSettings.RadioBackgroundFreq = (int)(double)AppDataMgr.GetValue("RadioBackgroundFreq", 600d);
			AppSettings.PlayComRadioSwapTone = AppDataMgr.GetBooleanValue("PlayComRadioSwapTone", false);
			AppSettings.PlaySpeechRecognizedTone = AppDataMgr.GetBooleanValue("PlaySpeechRecognizedTone", false);
			AppSettings.PlayPTTPressedTone = AppDataMgr.GetBooleanValue("PlayPTTPressedTone", false);

			// Both GUID strings are set before the device lookups below, since those methods read
			// them.
			AppSettings.SoundInputGuidStr = (string)AppDataMgr.GetValue("SoundInputGuidStr", Guid.Empty.ToString());
			AppSettings.SoundOutputGuidStr = (string)AppDataMgr.GetValue("SoundOutputGuidStr", Guid.Empty.ToString());
			AppSettings.LoadSelectedActiveSoundInputDevice();
			AppSettings.LoadSelectedActiveSoundOutputDevice();
		}

		/// <summary>
		/// Saves every sound setting read by LoadSoundSettings under the same keys.
		/// </summary>
		public static void SaveSoundSettings() {
			AppDataMgr.SetValue("COMRadioSwapToneFileName", AppSettings.ComRadioSwapToneFileName, false);
			AppDataMgr.SetValue("SpeechRecognizedToneFileName", AppSettings.SpeechRecognizedToneFileName, false);
			AppDataMgr.SetValue("PTTPressedToneFileName", AppSettings.PTTPressedToneFileName, false);
			AppDataMgr.SetValue("COMRadioSwapToneVolume", AppSettings.ComRadioSwapToneVolume, false);
			AppDataMgr.SetValue("SpeechRecognizedToneVolume", AppSettings.SpeechRecognizedToneVolume, false);
			AppDataMgr.SetValue("PTTPressedToneVolume", AppSettings.PTTPressedToneVolume, false);
			AppDataMgr.SetValue("RadioBackgroundVolume", AppSettings.RadioBackgroundVolume, false);
			AppDataMgr.SetValue("RadioBackgroundFreq", AppSettings.RadioBackgroundFreq, false);
			AppDataMgr.SetBooleanValue("PlayComRadioSwapTone", AppSettings.PlayComRadioSwapTone, false);
			AppDataMgr.SetBooleanValue("PlaySpeechRecognizedTone", AppSettings.PlaySpeechRecognizedTone, false);
			AppDataMgr.SetBooleanValue("PlayPTTPressedTone", AppSettings.PlayPTTPressedTone, false);

			// Writes the Id of the resolved device, not the loaded string, so a stored Id that
			// matched nothing is replaced by the fallback device's Id; with no selection the empty
			// Guid is written, which LoadSoundSettings treats as taking the first device.
			AppDataMgr.SetValue("SoundInputGuidStr", (AppSettings.SelectedActiveSoundInputDevice != null ? AppSettings.SelectedActiveSoundInputDevice.Id.ToString() : Guid.Empty.ToString()), false);
			AppDataMgr.SetValue("SoundOutputGuidStr", (AppSettings.SelectedActiveSoundOutputDevice != null ? AppSettings.SelectedActiveSoundOutputDevice.Id.ToString() : Guid.Empty.ToString()), false);
		}

		/// <summary>
		/// Private setter: the value changes only through PTTJoyGUID.
		/// </summary>
		public static string PTTJoyGUIDStr {
			get {
				return AppSettings._pttJoyGUIDStr;
			}
			private set {
				AppSettings._pttJoyGUIDStr = value;
			}
		}

		/// <summary>
		/// Maps an empty string to Guid.Empty and back; Guid.Parse throws FormatException if the
		/// string is non-empty but not a GUID.
		/// </summary>
		public static Guid PTTJoyGUID {
			get {
				if (!string.IsNullOrEmpty(AppSettings.PTTJoyGUIDStr)) {
					return Guid.Parse(AppSettings.PTTJoyGUIDStr);
				}
				return Guid.Empty;
			}
			// Setting Guid.Empty stores an empty string, so clearing a binding round-trips to
			// Guid.Empty.
			set {
				if (value == Guid.Empty) {
					AppSettings.PTTJoyGUIDStr = string.Empty;
					return;
				}
				AppSettings.PTTJoyGUIDStr = value.ToString();
			}
		}

		/// <summary>
		/// Key code text, stored as given with no parsing here.
		/// </summary>
		public static string SIMConnectKeyCode {
			get {
				return AppSettings._simConnectKeyCode;
			}
			set {
				AppSettings._simConnectKeyCode = value;
			}
		}

		public static string SIMConnectKeyMods {
			get {
				return AppSettings._simConnectKeyMods;
			}
			set {
				AppSettings._simConnectKeyMods = value;
			}
		}

		/// <summary>
		/// Private setter, changed only through SIMConnectJoyGUID.
		/// </summary>
		public static string SIMConnectJoyGUIDStr {
			get {
				return AppSettings._simConnectJoyGUIDStr;
			}
			private set {
				AppSettings._simConnectJoyGUIDStr = value;
			}
		}

		/// <summary>
		/// Same empty-string and Guid.Empty mapping as PTTJoyGUID.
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
		/// Private setter, changed only through IdentJoyGUID.
		/// </summary>
		public static string IdentJoyGUIDStr {
			get {
				return AppSettings._identJoyGUIDStr;
			}
			private set {
				AppSettings._identJoyGUIDStr = value;
			}
		}

		/// <summary>
		/// Same mapping as PTTJoyGUID; a malformed non-empty string makes the getter throw.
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
		/// Private setter, changed only through CopilotSpeakJoyGUID.
		/// </summary>
		public static string CopilotSpeakJoyGUIDStr {
			get {
				return AppSettings._copilotSpeakJoyGUIDStr;
			}
			private set {
				AppSettings._copilotSpeakJoyGUIDStr = value;
			}
		}

		/// <summary>
		/// Empty string reads as Guid.Empty, and Guid.Empty is stored as an empty string.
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
		/// Private setter, changed only through XPDRModeJoyGUID.
		/// </summary>
		public static string XPDRModeJoyGUIDStr {
			get {
				return AppSettings._xpdrModeJoyGUIDStr;
			}
			private set {
				AppSettings._xpdrModeJoyGUIDStr = value;
			}
		}

		/// <summary>
		/// Same string and Guid conversion as the other joystick bindings.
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
		/// Private setter, changed only through PlayChatterJoyGUID.
		/// </summary>
		public static string PlayChatterJoyGUIDStr {
			get {
				return AppSettings._playChatterJoyGUIDStr;
			}
			private set {
				AppSettings._playChatterJoyGUIDStr = value;
			}
		}

		/// <summary>
		/// Empty string reads as Guid.Empty; any other text must parse as a GUID.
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
