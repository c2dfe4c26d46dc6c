/*
 * Gathers METAR weather for the weather manager from text cache files found by string search, from
 * one XML cache read node by node, from an X-Plane weather file, or live from the connected
 * simulator through FSUIPC. GetStations picks a station-list reader from
 * wxMgr.CurrentWeatherSource. Each GetMetarFrom reader finds a station's entry and cuts out its
 * text and a seven-character timestamp. It then passes both to wxMgr.DecodeMETARString. If the
 * selected source's folder or file is missing or empty, the reader shows a message box, sets
 * CurrentWeatherSource to NOAA and returns null, which changes what later GetStations calls
 * dispatch to.
 */
using FSUIPC;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FileSystem = Microsoft.VisualBasic.FileIO.FileSystem;

namespace P2ADataLinq.Utilities;

internal class WeatherTools
{
	/// <summary>
	/// The last weather-services object and weather result used by GetXWXWeather's simulator
	/// branch; they are kept between calls but read only inside that method.
	/// </summary>
	private WeatherServices FS2020wxSvcs;

	private FsWeather FS2020wx;

	private WxMgr wxMgr;

	/// <summary>
	/// These request fields are declared but not read or written by the methods below; only the
	/// "XPFC"/"XPFCResponse" offsets are used, by GetSimWxCloudTypes.
	/// </summary>
	private Offset<uint> offs_P3D_METAR_RequestCommand = new Offset<uint>("P3DFC", 52228);
	private Offset<string> offs_P3D_METAR_RequestStation = new Offset<string>("P3DFC", 52232, 4);
	private Offset<long> offs_P3D_METAR_Visibility = new Offset<long>("P3DFC", 52240);
	private Offset<long> offs_P3D_METAR_SkyCondition = new Offset<long>("P3DFC", 52248);
	private Offset<byte[]> offs_P3D_METAR_Response = new Offset<byte[]>("P3DFCResponse", 52224, 1024);
	private Offset<uint> offs_P3D_METAR_ReadCycle = new Offset<uint>("P3DFCResponse", 52260);
	/// <summary>
	/// The value written to the request command offset to start a request in GetSimWxCloudTypes; it
	/// is converted to int at that point.
	/// </summary>
	private object objValue = 326599;
	/// <summary>
	/// Request offsets sit in group "XPFC" and response offsets in group "XPFCResponse". This lets
	/// FSUIPCConnection.Process send the request and poll the response separately.
	/// </summary>
	private Offset<int> offs_X_METAR_RequestCommand = new Offset<int>("XPFC", 53248);
	private Offset<string> offs_X_METAR_RequestStation = new Offset<string>("XPFC", 53252, 4);
	private Offset<string> offs_X_METAR_ResponseID = new Offset<string>("XPFCResponse", 53252, 4);
	private Offset<uint> offs_X_METAR_ReadCycle = new Offset<uint>("XPFCResponse", 53256);
	private Offset<byte[]> offs_X_METAR_SkyCondition = new Offset<byte[]>("XPFCResponse", 53260, 4);
	private Offset<byte[]> offs_X_METAR_Clouds = new Offset<byte[]>("XPFCResponse", 53264, 4);
	private static readonly Logger logger = LogManager.GetCurrentClassLogger();

	/// <summary>
	/// Compares the connected simulator's version string exactly; any other value, including an
	/// empty one, counts as not X-Plane.
	/// </summary>
	public bool IsXplane => P2ASIM.SIMVersion == "X-Plane";

	public WeatherTools(WxMgr wxMgr)
	{
		this.wxMgr = wxMgr;
	}

	/// <summary>
	/// Reads stations from the XML document already loaded into wxMgr, not from disk. The station
	/// is the first four characters of each METAR element's first child text, with duplicates
	/// removed. It returns an empty list when no document is loaded.
	/// </summary>
	public List<string> GetAsnStations()
	{
		if (wxMgr.METARXMLDoc != null)
		{
			return (from XmlNode statNode in wxMgr.METARXMLDoc.GetElementsByTagName("METAR")
				select statNode.FirstChild.InnerText.Substring(0, 4)).Distinct().ToList();
		}
		return new List<string>();
	}

	public List<string> GetStations()
	{
		// Both NOAA and SIM on a non-X-Plane simulator use the in-memory XML list (GetAsnStations,
		// lower-case "sn"); ASN reads the cache file instead. An unhandled source yields an empty
		// list.
		switch (wxMgr.CurrentWeatherSource)
		{
		case P2AEnums.WeatherSource.ASN:
			return GetASNStations();
		case P2AEnums.WeatherSource.FSGR:
			return GetFSGRStations();
		case P2AEnums.WeatherSource.NOAA:
			return GetAsnStations();
		case P2AEnums.WeatherSource.OPUS:
			return GetOPUSStations();
		case P2AEnums.WeatherSource.REX:
			return GetREXStations();
		case P2AEnums.WeatherSource.XPHistory:
			// History weather files exist only for X-Plane, so other simulators get an empty list.
			if (!IsXplane)
			{
				return new List<string>();
			}
			return GetXWXStations();
		case P2AEnums.WeatherSource.SIM:
			if (IsXplane)
			{
				return GetXWXStations();
			}
			return GetAsnStations();
		default:
			return new List<string>();
		}
	}

	/// <summary>
	/// Keeps lines whose first space is at index 3 or 4, so the code is 3 or 4 characters long. The
	/// code must also reappear starting two characters after that space. For "KSEA" the space is at
	/// index 4 and characters 6 to 9 must again read "KSEA"; character 5 is ignored. Duplicates are
	/// removed at the end.
	/// </summary>
	public List<string> GetASNStations()
	{
		List<string> list = new List<string>();
		if (File.Exists(wxMgr.ASNWeatherFolder + "MetarCache.txt"))
		{
			string[] lines = File.ReadAllLines(wxMgr.ASNWeatherFolder + "MetarCache.txt");
			foreach (string line in lines)
			{
				int spaceIndex = line.IndexOf(" ");
				if (spaceIndex > 2 && spaceIndex < 5)
				{
					string station = line.Substring(0, spaceIndex);
					string repeatedStation = line.Substring(spaceIndex + 2, station.Length);
					if ((station ?? "") == (repeatedStation ?? ""))
					{
						list.Add(station);
					}
				}
			}
			list = list.Distinct().ToList();
		}
		return list;
	}

	/// <summary>
	/// The folder check only triggers while ASN is the current source. When the folder is missing
	/// but another source is current, control falls through to the file check below, which also
	/// switches to NOAA.
	/// </summary>
	public METAR GetMetarFromAsnCache(string icaoCode)
	{
		if (!Directory.Exists(wxMgr.ASNWeatherFolder) && wxMgr.CurrentWeatherSource == P2AEnums.WeatherSource.ASN)
		{
			logger.Error("ASN Weather folder not found:" + wxMgr.ASNWeatherFolder);
			Interaction.MsgBox("ASN weather source selected but ASN weather folder not found.  Check loading of ASN weather files.  Switching to NOAA weather.", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		if (File.Exists(wxMgr.ASNWeatherFolder + "MetarCache.txt"))
		{
			logger.Info("Looking for weather in ASN cache @ " + wxMgr.ASNWeatherFolder);
			string text = FileSystem.ReadAllText(wxMgr.ASNWeatherFolder + "MetarCache.txt");
			if (!string.IsNullOrEmpty(text))
			{
				// The first match is used only to prove the station is present. The entry is taken
				// from the next occurrence after it, running to the following space. The seven
				// characters after that space are passed as the timestamp.
				int stationIndex = text.IndexOf(icaoCode);
				if (stationIndex < 0)
				{
					logger.Info("Station not found in ASN cache: " + icaoCode);
					return null;
				}
				int startIndex = text.IndexOf(icaoCode, stationIndex + 1);
				int metarEnd = text.IndexOf(" ", startIndex + 1);
				string timestamp = text.Substring(checked(text.IndexOf(" ", startIndex) + 1), 7);
				string metarText = text.Substring(startIndex, metarEnd - startIndex);
				return wxMgr.DecodeMETARString(timestamp, metarText);
			}
			logger.Error("ASN cache file is empty, can't read weather data.");
			Interaction.MsgBox("ASN Weather cache file is empty.  No weather data can be read.  Switching back to NOAA weather.", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		logger.Error("No ASN cache file exists at " + wxMgr.ASNWeatherFolder);
		Interaction.MsgBox("The ASN Weather source is selecteed but MetarCache.txt doesn't exist in the \"" + wxMgr.ASNWeatherFolder + "\" weather folder. Please select NOAA weather source or use ASN to download a http://weather.asnfs.com compliant cache file that can be placed in the folder where ASN is installed and then refresh the weather in Pilot2ATC.", MsgBoxStyle.OkOnly, "Weather Source");
		wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
		return null;
	}

	/// <summary>
	/// Returns the raw text of a station's entry, or an empty string if the file is missing, empty
	/// or lacks the code. The search runs past the first two occurrences of the code and then looks
	/// for a space followed by the code. The result keeps that leading space and stops before the
	/// next space.
	/// </summary>
	public string GetStringFromASNCache(string icaoCode)
	{
		string result = "";
		if (File.Exists(wxMgr.ASNWeatherFolder + "MetarCache.txt"))
		{
			string text = FileSystem.ReadAllText(wxMgr.ASNWeatherFolder + "MetarCache.txt");
			if (!string.IsNullOrEmpty(text))
			{
				int stationIndex = text.IndexOf(icaoCode);
				if (stationIndex < 0)
				{
					return result;
				}
				stationIndex = text.IndexOf(icaoCode, stationIndex + 1);
				int entryStart = text.IndexOf(" " + icaoCode, stationIndex + 1);
				int entryEnd = text.IndexOf(" ", entryStart + 1);
				// Guards against no match, since entryStart of -1 would make the Substring call
				// fail.
				if (entryStart < entryEnd && entryStart > -1)
				{
					result = text.Substring(entryStart, entryEnd - entryStart);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Takes the text before the first space on each line as a station. Any line whose first space
	/// is at index 2 or later qualifies, with no upper bound, unlike the OPUS and X-Plane readers.
	/// </summary>
	public List<string> GetFSGRStations()
	{
		List<string> list = new List<string>();
		if (File.Exists(wxMgr.FSGRWFolder + "cache.txt"))
		{
			string[] lines = File.ReadAllLines(wxMgr.FSGRWFolder + "cache.txt");
			foreach (string line in lines)
			{
				int spaceIndex = line.IndexOf(" ");
				if (spaceIndex > 1)
				{
					string item = line.Substring(0, spaceIndex);
					list.Add(item);
				}
			}
			list = list.Distinct().ToList();
		}
		return list;
	}

	public METAR GetMetarFromFSGRCache(string icaoCode)
	{
		if (!Directory.Exists(wxMgr.FSGRWFolder) && wxMgr.CurrentWeatherSource == P2AEnums.WeatherSource.FSGR)
		{
			Interaction.MsgBox("FlightSimulatorGlobalRealWeather weather source selected but no cache.txt file found.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		if (File.Exists(wxMgr.FSGRWFolder + "cache.txt"))
		{
			string text = FileSystem.ReadAllText(wxMgr.FSGRWFolder + "cache.txt");
			if (!string.IsNullOrEmpty(text))
			{
				// The METAR text runs from the first occurrence of the code up to, but not
				// including, the next " EMPT" marker. With no marker, null is returned rather than
				// guessing an end.
				int stationIndex = text.IndexOf(icaoCode);
				if (stationIndex < 0)
				{
					return null;
				}
				int metarEnd = text.IndexOf(" EMPT", stationIndex + 1);
				if (metarEnd < 0)
				{
					return null;
				}
				string timestamp = text.Substring(checked(text.IndexOf(" ", stationIndex) + 1), 7);
				string metarText = text.Substring(stationIndex, metarEnd - stationIndex);
				return wxMgr.DecodeMETARString(timestamp, metarText);
			}
			Interaction.MsgBox("FlightSimulatorGlobalRealWeather weather data is empty.  No weather data found to use.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		Interaction.MsgBox("FlightSimulatorGlobalRealWeather weather source selected but cache.txt is non existent.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
		wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
		return null;
	}

	/// <summary>
	/// Same rule as the X-Plane reader: the first space must be at index 2, 3 or 4, so the leading
	/// code is 2 to 4 characters.
	/// </summary>
	public List<string> GetOPUSStations()
	{
		List<string> list = new List<string>();
		if (File.Exists(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt"))
		{
			string[] lines = File.ReadAllLines(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt");
			foreach (string line in lines)
			{
				int spaceIndex = line.IndexOf(" ");
				if (spaceIndex > 1 && spaceIndex < 5)
				{
					string item = line.Substring(0, spaceIndex);
					list.Add(item);
				}
			}
			list = list.Distinct().ToList();
		}
		return list;
	}

	public METAR GetMetarFromOPUSCache(string icaoCode)
	{
		if (!Directory.Exists(wxMgr.OPUSWeatherFolder) && wxMgr.CurrentWeatherSource == P2AEnums.WeatherSource.OPUS)
		{
			Interaction.MsgBox("OPUS weather source selected but no OpusAltimeter.txt file found.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		if (File.Exists(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt"))
		{
			string text = FileSystem.ReadAllText(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt");
			if (!string.IsNullOrEmpty(text))
			{
				// Entries end at a semicolon. The four characters after the first space must be
				// numeric for the match to count as a real entry. If they are not, one more search
				// starts at the semicolon that ended the rejected match; if that also fails the
				// check, null is returned.
				int stationIndex = text.IndexOf(icaoCode);
				if (stationIndex < 0)
				{
					return null;
				}
				int metarEnd = text.IndexOf(";", checked(stationIndex + 1));
				string timestamp = text.Substring(checked(text.IndexOf(" ", stationIndex) + 1), 7);
				if (timestamp.Length > 3 && !Information.IsNumeric(timestamp.Substring(0, 4)))
				{
					stationIndex = text.IndexOf(icaoCode, metarEnd);
					if (stationIndex < 0)
					{
						return null;
					}
					metarEnd = text.IndexOf(";", checked(stationIndex + 1));
					timestamp = text.Substring(checked(text.IndexOf(" ", stationIndex) + 1), 7);
				}
				if (timestamp.Length > 3 && !Information.IsNumeric(timestamp.Substring(0, 4)))
				{
					return null;
				}
				string metarText = text.Substring(stationIndex, metarEnd - stationIndex);
				return wxMgr.DecodeMETARString(timestamp, metarText);
			}
			Interaction.MsgBox("OPUS weather data is empty.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		Interaction.MsgBox("OPUS weather source selected but no OpusAltimeter.txt file found.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
		wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
		return null;
	}

	/// <summary>
	/// Searches for the code with a leading semicolon so it matches only at the start of an entry.
	/// The result includes that semicolon, so ";EGLL ...;" yields ";EGLL ..." up to the next
	/// semicolon.
	/// </summary>
	public string GetStringFromOPUSCache(string icaoCode)
	{
		string result = "";
		if (File.Exists(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt"))
		{
			string text = FileSystem.ReadAllText(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt");
			if (!string.IsNullOrEmpty(text))
			{
				int stationIndex = text.IndexOf(";" + icaoCode);
				if (stationIndex < 0)
				{
					return result;
				}
				int entryEnd = text.IndexOf(";", stationIndex + 1);
				result = text.Substring(stationIndex, entryEnd - stationIndex);
			}
		}
		return result;
	}

	/// <summary>
	/// Reads the XML file on each call and returns the distinct station_id values of the metar
	/// elements that have one. It returns an empty list when the file is absent.
	/// </summary>
	public List<string> GetREXStations()
	{
		List<string> result = new List<string>();
		if (File.Exists(wxMgr.REXWeatherFolder + "rw_data.xml"))
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(wxMgr.REXWeatherFolder + "rw_data.xml");
			if (xmlDocument != null)
			{
				return (from XmlNode statNode in xmlDocument.GetElementsByTagName("metar")
					where statNode["station_id"] != null
					select statNode["station_id"].InnerText).Distinct().ToList();
			}
			return result;
		}
		return result;
	}

	/// <summary>
	/// Returns the raw_text of the first metar element whose station_id matches exactly, or an
	/// empty string when the file, station or raw_text is missing.
	/// </summary>
	public string GetStringFromREXCache(string icaoCode)
	{
		string result = "";
		if (File.Exists(wxMgr.REXWeatherFolder + "rw_data.xml"))
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(wxMgr.REXWeatherFolder + "rw_data.xml");
			if (xmlDocument != null)
			{
				XmlNode xmlNode = (from XmlNode statNode in xmlDocument.GetElementsByTagName("metar")
					where statNode["station_id"] != null && (statNode["station_id"].InnerText ?? "") == (icaoCode ?? "")
					select statNode).FirstOrDefault();
				if (xmlNode != null)
				{
					XmlNode xmlNode2 = xmlNode["raw_text"];
					if (xmlNode2 != null)
					{
						result = xmlNode2.InnerText;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Builds the METAR directly from the element's child fields rather than through
	/// DecodeMETARString. Only the first metar element whose station_id matches is used.
	/// </summary>
	public METAR GetMetarFromREXCache(string icaoCode)
	{
		if (!Directory.Exists(wxMgr.REXWeatherFolder) && wxMgr.CurrentWeatherSource == P2AEnums.WeatherSource.REX)
		{
			Interaction.MsgBox("REX weather source selected but no rw_data.xml file found.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		if (File.Exists(wxMgr.REXWeatherFolder + "rw_data.xml"))
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(wxMgr.REXWeatherFolder + "rw_data.xml");
			if (xmlDocument != null)
			{
				XmlNode xmlNode = (from XmlNode statNode in xmlDocument.GetElementsByTagName("metar")
					where statNode["station_id"] != null && (statNode["station_id"].InnerText ?? "") == (icaoCode ?? "")
					select statNode).FirstOrDefault();
				// Both stay zero and are passed to GenerateMETARDateTimeFromString together with
				// the raw text's second space-separated token.
				int observationDay = 0;
				int observationHour = 0;
				if (xmlNode != null)
				{
					METAR metar = new METAR();
					foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
					{
						switch (xmlNode2.Name)
						{
						case "raw_text":
							metar.FullString = xmlNode2.InnerText;
							string[] metarParts = metar.FullString.Split(' ');
							metar.ObservationTime = wxMgr.GenerateMETARDateTimeFromString(metarParts[1], observationDay, observationHour);
							break;
						case "station_id":
							metar.IcaoCode = xmlNode2.InnerText;
							break;
						case "temp_c":
							metar.Temperature = Conversions.ToInteger(xmlNode2.InnerText);
							break;
						case "dewpoint_c":
							metar.DewPoint = Conversions.ToInteger(xmlNode2.InnerText);
							break;
						case "wind_dir_degrees":
							metar.WindDirection = (int)(Conversion.Val(xmlNode2.InnerText) + 360.0);
							break;
						case "wind_speed_kt":
							metar.WindSpeedKts = Conversions.ToInteger(xmlNode2.InnerText);
							break;
						case "wx_gust":
							metar.WindGustKts = Conversions.ToInteger(xmlNode2.InnerText);
							break;
						case "vis_string":
							metar.VisibilitySM = xmlNode2.InnerText;
							break;
						// A value above 500 is treated as hectopascals and converted to inches of
						// mercury, otherwise as inches converted back. For example, 1013 gives
						// 1013 × 0.0295301 = 29.914, stored as 29.91. Going the other way, 29.92
						// gives 29.92 / 0.0295301 = 1013.2, stored as QNH 1013.
						case "altim":
							if (Conversions.ToDouble(xmlNode2.InnerText) > 500.0)
							{
								metar.QNH = Conversions.ToSingle(Math.Round(decimal.Parse(xmlNode2.InnerText), 0));
								metar.Altimeter = Conversions.ToSingle(Math.Round((double)metar.QNH * 0.0295301, 2));
							}
							else
							{
								metar.Altimeter = Conversions.ToSingle(Math.Round(decimal.Parse(xmlNode2.InnerText), 2));
								metar.QNH = Conversions.ToSingle(Math.Round((double)metar.Altimeter / 0.0295301, 0));
							}
							break;
						// Each sky field is read as "base cover". For "2500 BKN" the base is
						// "2500" and the cover is the three characters after the space, "BKN".
						// SkyCondition ends up as the last layer handled that adds a deck.
						case "sky1":
						case "sky2":
						case "sky3":
						case "sky4":
						case "sky5":
							string cloudBase = xmlNode2.InnerText.Substring(0, xmlNode2.InnerText.IndexOf(" "));
							string cloudCover = xmlNode2.InnerText.Substring(xmlNode2.InnerText.IndexOf(" ") + 1, 3);
							switch (cloudCover)
							{
							case "CLR":
							case "SKC":
								// Clear sky is recorded only if no cloud deck has been added yet,
								// so an earlier layer is not overwritten; it adds no deck itself.
								if (metar.CloudDecks.Count == 0)
								{
									metar.SkyCondition = P2AEnums.SkyCondition.CLR;
								}
								break;
							case "NSC":
								metar.SkyCondition = P2AEnums.SkyCondition.MCLR;
								metar.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.MCLR
								});
								break;
							case "FEW":
								metar.SkyCondition = P2AEnums.SkyCondition.FEW;
								metar.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.FEW
								});
								break;
							case "BKN":
								metar.SkyCondition = P2AEnums.SkyCondition.BKN;
								metar.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.BKN
								});
								break;
							case "SCT":
								metar.SkyCondition = P2AEnums.SkyCondition.SCT;
								metar.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.SCT
								});
								break;
							case "OVC":
								metar.SkyCondition = P2AEnums.SkyCondition.OVC;
								metar.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.OVC
								});
								break;
							case "CAV":
							case "CAVOK":
								metar.SkyCondition = P2AEnums.SkyCondition.CAVOK;
								metar.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.CAVOK
								});
								break;
							}
							break;
						}
					}
					return metar;
				}
				return null;
			}
			Interaction.MsgBox("REX weather data is empty.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		Interaction.MsgBox("REX weather source selected but no rw_data.xml file found.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
		wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
		return null;
	}

	/// <summary>
	/// Lists the stations at the start of the lines in the X-Plane METAR.rwx file in wxMgr's
	/// folder. A line counts when its first space is at index 2, 3 or 4.
	/// </summary>
	public List<string> GetXWXStations()
	{
		List<string> list = new List<string>();
		if (File.Exists(wxMgr.XplaneRootWXFolder + "METAR.rwx"))
		{
			string[] lines = File.ReadAllLines(wxMgr.XplaneRootWXFolder + "METAR.rwx");
			foreach (string line in lines)
			{
				int spaceIndex = line.IndexOf(" ");
				if (spaceIndex > 1 && spaceIndex < 5)
				{
					string item = line.Substring(0, spaceIndex);
					list.Add(item);
				}
			}
			list = list.Distinct().ToList();
		}
		return list;
	}

	/// <summary>
	/// X-Plane reads a weather file from disk. Other simulators ask FSUIPC's weather services at
	/// the airport's coordinates. If that throws, the global weather is tried, and if that throws
	/// too, the simulator's METAR string for the station is decoded. Any exception outside these
	/// fallbacks returns null.
	/// </summary>
	public METAR GetXWXWeather(string icaoCode)
	{
		METAR metar = new METAR();
		if (IsXplane)
		{
			XPInstance xpInstance = XPVersionDetector.DetectFirstRunningXPlane();
			if (xpInstance == null || string.IsNullOrEmpty(xpInstance.RootPath))
			{
				return null;
			}
			string wxFile = "";
			string[] files = Directory.GetFiles(Path.Combine(xpInstance.RootPath, "Output\\real weather\\"));
			// For the SIM source, the file is picked from the real-weather output folder, with the
			// rule depending on the detected version. Otherwise the file named in
			// AppSettings.XPWxFile is used if it exists. If neither yields a file, wxFile stays
			// empty and the not-found message below is shown.
			if (wxMgr.CurrentWeatherSource == P2AEnums.WeatherSource.SIM)
			{
				wxFile = ((xpInstance.VersionString == "X-Plane 12") ? files.Where((string f) => f.ToUpper().Contains("METAR")).LastOrDefault((string f) => f.EndsWith(".rwx")) : files.Where((string f) => f.ToLower() == "metar.rwx").LastOrDefault());
			}
			else if (!string.IsNullOrEmpty(AppSettings.XPWxFile) && File.Exists(AppSettings.XPWxFile))
			{
				wxFile = AppSettings.XPWxFile;
			}
			if (File.Exists(wxFile))
			{
				string wxText = FileSystem.ReadAllText(wxFile);
				if (!string.IsNullOrEmpty(wxText))
				{
					int stationIndex = wxText.IndexOf(icaoCode);
					if (stationIndex < 0)
					{
						return null;
					}
					// The entry runs from the code to the next semicolon, and the timestamp is the
					// seven characters after the first space following the code.
					int metarEnd = wxText.IndexOf(";", stationIndex);
					string metarText = wxText.Substring(stationIndex, metarEnd - stationIndex);
					string timestamp = wxText.Substring(checked(wxText.IndexOf(" ", stationIndex) + 1), 7);
					return wxMgr.DecodeMETARString(timestamp, metarText);
				}
				Interaction.MsgBox("X-Plane weather file data is empty.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
				wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
				return null;
			}
			Interaction.MsgBox("X-Plane weather source selected but no metar.rwx file found.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		try
		{
			if (!P2ASIM.IsConnected)
			{
				return null;
			}
			if (FSUIPCConnection.WeatherServices != null)
			{
				// A METAR is built only when the airport is known, since the coordinates come from
				// its position. An unknown code falls through to the final null.
				Airport airport = DataMgr.GetAirport(icaoCode);
				if (airport != null)
				{
					FS2020wxSvcs = FSUIPCConnection.WeatherServices;
					try
					{
						FS2020wx = FS2020wxSvcs.GetWeatherAtLocation(airport.Position.Latitude, airport.Position.Longitude);
						if (FS2020wx != null)
						{
							metar.InitFromSimWX(FS2020wx, icaoCode);
							return metar;
						}
					}
					catch (Exception)
					{
						try
						{
							FS2020wx = FS2020wxSvcs.GetGlobalWeather();
							if (FS2020wx != null)
							{
								metar.InitFromSimWX(FS2020wx, icaoCode);
								return metar;
							}
						}
						catch (Exception)
						{
							string simMetar = FS2020wxSvcs.GetMetarAtLocation(icaoCode);
							if (!string.IsNullOrEmpty(simMetar))
							{
								return wxMgr.DecodeMETARString("", simMetar);
							}
						}
					}
				}
			}
			else
			{
				return null;
			}
		}
		catch (Exception)
		{
			return null;
		}
		return null;
	}

	/// <summary>
	/// Returns an empty list when the response station differs from the request. Otherwise it holds
	/// four entries, each of which may be null.
	/// </summary>
	public List<string> GetSimWxCloudTypes(string icaoCode)
	{
		if (!P2ASIM.IsConnected)
		{
			return new List<string>();
		}
		List<string> list = new List<string>();
		string responseStation = "";
		// The station must be written before the command so that both reach the simulator in the
		// same Process call on the request group.
		offs_X_METAR_RequestStation.Value = icaoCode;
		offs_X_METAR_RequestCommand.Value = Conversions.ToInteger(objValue);
		FSUIPCConnection.Process("XPFC");
		// The loop keeps processing the response group until its read counter differs from the
		// value seen right after the request. It has no timeout, so the call blocks until a new
		// response cycle is seen.
		uint startCycle = offs_X_METAR_ReadCycle.Value;
		uint readCycle = startCycle;
		while (readCycle == startCycle)
		{
			FSUIPCConnection.Process("XPFCResponse");
			readCycle = offs_X_METAR_ReadCycle.Value;
			responseStation = offs_X_METAR_ResponseID.Value;
		}
		// Resets the command after the response so the request is not left pending in the offset.
		offs_X_METAR_RequestCommand.Value = 0;
		FSUIPCConnection.Process("XPFC");
		if ((responseStation ?? "") == (icaoCode ?? ""))
		{
			// Each 4-byte response offset is read as two byte pairs, giving four entries in order:
			// SkyCondition[0,1], SkyCondition[2,3], Clouds[0,1], Clouds[2,3].
			list.Add(GetCloudTypeString(offs_X_METAR_SkyCondition.Value[0], offs_X_METAR_SkyCondition.Value[1]));
			list.Add(GetCloudTypeString(offs_X_METAR_SkyCondition.Value[2], offs_X_METAR_SkyCondition.Value[3]));
			list.Add(GetCloudTypeString(offs_X_METAR_Clouds.Value[0], offs_X_METAR_Clouds.Value[1]));
			list.Add(GetCloudTypeString(offs_X_METAR_Clouds.Value[2], offs_X_METAR_Clouds.Value[3]));
		}
		return list;
	}

	/// <summary>
	/// Returns null when the first value is zero. Otherwise it returns the first value as text,
	/// with a suffix one lower than the second value when that value is 1 to 4. For example, (3, 2)
	/// gives "3-1", and (5, 0) gives "5" with no suffix.
	/// </summary>
	private string GetCloudTypeString(int cc1, int cc2)
	{
		string text = cc1.ToString();
		if (Conversions.ToDouble(text) == 0.0)
		{
			return null;
		}
		switch (cc2)
		{
		case 1:
			text += "-0";
			break;
		case 2:
			text += "-1";
			break;
		case 3:
			text += "-2";
			break;
		case 4:
			text += "-3";
			break;
		}
		return text;
	}
}
