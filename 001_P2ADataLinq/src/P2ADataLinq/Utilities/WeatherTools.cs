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
	private WeatherServices FS2020wxSvcs;

	private FsWeather FS2020wx;

	private WxMgr wxMgr;

	private Offset<uint> offs_P3D_METAR_RequestCommand = new Offset<uint>("P3DFC", 52228);
	private Offset<string> offs_P3D_METAR_RequestStation = new Offset<string>("P3DFC", 52232, 4);
	private Offset<long> offs_P3D_METAR_Visibility = new Offset<long>("P3DFC", 52240);
	private Offset<long> offs_P3D_METAR_SkyCondition = new Offset<long>("P3DFC", 52248);
	private Offset<byte[]> offs_P3D_METAR_Response = new Offset<byte[]>("P3DFCResponse", 52224, 1024);
	private Offset<uint> offs_P3D_METAR_ReadCycle = new Offset<uint>("P3DFCResponse", 52260);
	private object objValue = 326599;
	private Offset<int> offs_X_METAR_RequestCommand = new Offset<int>("XPFC", 53248);
	private Offset<string> offs_X_METAR_RequestStation = new Offset<string>("XPFC", 53252, 4);
	private Offset<string> offs_X_METAR_ResponseID = new Offset<string>("XPFCResponse", 53252, 4);
	private Offset<uint> offs_X_METAR_ReadCycle = new Offset<uint>("XPFCResponse", 53256);
	private Offset<byte[]> offs_X_METAR_SkyCondition = new Offset<byte[]>("XPFCResponse", 53260, 4);
	private Offset<byte[]> offs_X_METAR_Clouds = new Offset<byte[]>("XPFCResponse", 53264, 4);
	private static readonly Logger logger = LogManager.GetCurrentClassLogger();

	public bool IsXplane => P2ASIM.SIMVersion == "X-Plane";

	public WeatherTools(WxMgr wxMgr)
	{
		this.wxMgr = wxMgr;
	}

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

	public List<string> GetASNStations()
	{
		List<string> list = new List<string>();
		if (File.Exists(wxMgr.ASNWeatherFolder + "MetarCache.txt"))
		{
			string[] array = File.ReadAllLines(wxMgr.ASNWeatherFolder + "MetarCache.txt");
			foreach (string text in array)
			{
				int num = text.IndexOf(" ");
				if (num > 2 && num < 5)
				{
					string text2 = text.Substring(0, num);
					string text3 = text.Substring(num + 2, text2.Length);
					string text4 = text2;
					if (text2 == null)
					{
						text4 = "";
					}
					string text5 = text3;
					if (text3 == null)
					{
						text5 = "";
					}
					if (text4 == text5)
					{
						list.Add(text2);
					}
				}
			}
			list = list.Distinct().ToList();
		}
		return list;
	}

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
				int num = text.IndexOf(icaoCode);
				if (num < 0)
				{
					logger.Info("Station not found in ASN cache: " + icaoCode);
					return null;
				}
				int startIndex = text.IndexOf(icaoCode, num + 1);
				int num2 = text.IndexOf(" ", startIndex + 1);
				string timestamp = text.Substring(checked(text.IndexOf(" ", startIndex) + 1), 7);
				string metarText = text.Substring(startIndex, num2 - startIndex);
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

	public string GetStringFromASNCache(string icaoCode)
	{
		string result = "";
		if (File.Exists(wxMgr.ASNWeatherFolder + "MetarCache.txt"))
		{
			string text = FileSystem.ReadAllText(wxMgr.ASNWeatherFolder + "MetarCache.txt");
			if (!string.IsNullOrEmpty(text))
			{
				int num = text.IndexOf(icaoCode);
				if (num < 0)
				{
					return result;
				}
				num = text.IndexOf(icaoCode, num + 1);
				int num2 = text.IndexOf(" " + icaoCode, num + 1);
				int num3 = text.IndexOf(" ", num2 + 1);
				if (num2 < num3 && num2 > -1)
				{
					result = text.Substring(num2, num3 - num2);
				}
			}
		}
		return result;
	}

	public List<string> GetFSGRStations()
	{
		List<string> list = new List<string>();
		if (File.Exists(wxMgr.FSGRWFolder + "cache.txt"))
		{
			string[] array = File.ReadAllLines(wxMgr.FSGRWFolder + "cache.txt");
			foreach (string text in array)
			{
				int num = text.IndexOf(" ");
				if (num > 1)
				{
					string item = text.Substring(0, num);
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
				int num = text.IndexOf(icaoCode);
				if (num < 0)
				{
					return null;
				}
				int num2 = text.IndexOf(" EMPT", num + 1);
				if (num2 < 0)
				{
					return null;
				}
				string timestamp = text.Substring(checked(text.IndexOf(" ", num) + 1), 7);
				string metarText = text.Substring(num, num2 - num);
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

	public List<string> GetOPUSStations()
	{
		List<string> list = new List<string>();
		if (File.Exists(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt"))
		{
			string[] array = File.ReadAllLines(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt");
			foreach (string text in array)
			{
				int num = text.IndexOf(" ");
				if (num > 1 && num < 5)
				{
					string item = text.Substring(0, num);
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
				int num = text.IndexOf(icaoCode);
				if (num < 0)
				{
					return null;
				}
				int num2 = text.IndexOf(";", checked(num + 1));
				string text2 = text.Substring(checked(text.IndexOf(" ", num) + 1), 7);
				if (text2.Length > 3 && !Information.IsNumeric(text2.Substring(0, 4)))
				{
					num = text.IndexOf(icaoCode, num2);
					if (num < 0)
					{
						return null;
					}
					num2 = text.IndexOf(";", checked(num + 1));
					text2 = text.Substring(checked(text.IndexOf(" ", num) + 1), 7);
				}
				if (text2.Length > 3 && !Information.IsNumeric(text2.Substring(0, 4)))
				{
					return null;
				}
				string metarText = text.Substring(num, num2 - num);
				return wxMgr.DecodeMETARString(text2, metarText);
			}
			Interaction.MsgBox("OPUS weather data is empty.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
			wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
			return null;
		}
		Interaction.MsgBox("OPUS weather source selected but no OpusAltimeter.txt file found.  Switching to backup NOAA weather source", MsgBoxStyle.OkOnly, "Weather Source");
		wxMgr.CurrentWeatherSource = P2AEnums.WeatherSource.NOAA;
		return null;
	}

	public string GetStringFromOPUSCache(string icaoCode)
	{
		string result = "";
		if (File.Exists(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt"))
		{
			string text = FileSystem.ReadAllText(wxMgr.OPUSWeatherFolder + "OpusAltimeter.txt");
			if (!string.IsNullOrEmpty(text))
			{
				int num = text.IndexOf(";" + icaoCode);
				if (num < 0)
				{
					return result;
				}
				int num2 = text.IndexOf(";", num + 1);
				result = text.Substring(num, num2 - num);
			}
		}
		return result;
	}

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
				int observationDay = 0;
				int observationHour = 0;
				if (xmlNode != null)
				{
					METAR mETAR = new METAR();
					foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
					{
						switch (xmlNode2.Name)
						{
						case "raw_text":
							mETAR.FullString = xmlNode2.InnerText;
							string[] array = mETAR.FullString.Split(' ');
							mETAR.ObservationTime = wxMgr.GenerateMETARDateTimeFromString(array[1], observationDay, observationHour);
							break;
						case "station_id":
							mETAR.IcaoCode = xmlNode2.InnerText;
							break;
						case "temp_c":
							mETAR.Temperature = Conversions.ToInteger(xmlNode2.InnerText);
							break;
						case "dewpoint_c":
							mETAR.DewPoint = Conversions.ToInteger(xmlNode2.InnerText);
							break;
						case "wind_dir_degrees":
							mETAR.WindDirection = (int)(Conversion.Val(xmlNode2.InnerText) + 360.0);
							break;
						case "wind_speed_kt":
							mETAR.WindSpeedKts = Conversions.ToInteger(xmlNode2.InnerText);
							break;
						case "wx_gust":
							mETAR.WindGustKts = Conversions.ToInteger(xmlNode2.InnerText);
							break;
						case "vis_string":
							mETAR.VisibilitySM = xmlNode2.InnerText;
							break;
						case "altim":
							if (Conversions.ToDouble(xmlNode2.InnerText) > 500.0)
							{
								mETAR.QNH = Conversions.ToSingle(Math.Round(decimal.Parse(xmlNode2.InnerText), 0));
								mETAR.Altimeter = Conversions.ToSingle(Math.Round((double)mETAR.QNH * 0.0295301, 2));
							}
							else
							{
								mETAR.Altimeter = Conversions.ToSingle(Math.Round(decimal.Parse(xmlNode2.InnerText), 2));
								mETAR.QNH = Conversions.ToSingle(Math.Round((double)mETAR.Altimeter / 0.0295301, 0));
							}
							break;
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
								if (mETAR.CloudDecks.Count == 0)
								{
									mETAR.SkyCondition = P2AEnums.SkyCondition.CLR;
								}
								break;
							case "NSC":
								mETAR.SkyCondition = P2AEnums.SkyCondition.MCLR;
								mETAR.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.MCLR
								});
								break;
							case "FEW":
								mETAR.SkyCondition = P2AEnums.SkyCondition.FEW;
								mETAR.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.FEW
								});
								break;
							case "BKN":
								mETAR.SkyCondition = P2AEnums.SkyCondition.BKN;
								mETAR.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.BKN
								});
								break;
							case "SCT":
								mETAR.SkyCondition = P2AEnums.SkyCondition.SCT;
								mETAR.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.SCT
								});
								break;
							case "OVC":
								mETAR.SkyCondition = P2AEnums.SkyCondition.OVC;
								mETAR.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.OVC
								});
								break;
							case "CAV":
							case "CAVOK":
								mETAR.SkyCondition = P2AEnums.SkyCondition.CAVOK;
								mETAR.CloudDecks.Add(new CloudDeck
								{
									BaseInFeet = Conversions.ToInteger(cloudBase),
									CloudCoverage = P2AEnums.SkyCondition.CAVOK
								});
								break;
							}
							break;
						}
					}
					return mETAR;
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

	public List<string> GetXWXStations()
	{
		List<string> list = new List<string>();
		if (File.Exists(wxMgr.XplaneRootWXFolder + "METAR.rwx"))
		{
			string[] array = File.ReadAllLines(wxMgr.XplaneRootWXFolder + "METAR.rwx");
			foreach (string text in array)
			{
				int num = text.IndexOf(" ");
				if (num > 1 && num < 5)
				{
					string item = text.Substring(0, num);
					list.Add(item);
				}
			}
			list = list.Distinct().ToList();
		}
		return list;
	}

	public METAR GetXWXWeather(string icaoCode)
	{
		METAR mETAR = new METAR();
		if (IsXplane)
		{
			XPInstance xPInstance = XPVersionDetector.DetectFirstRunningXPlane();
			if (xPInstance == null || string.IsNullOrEmpty(xPInstance.RootPath))
			{
				return null;
			}
			string text = "";
			string[] files = Directory.GetFiles(Path.Combine(xPInstance.RootPath, "Output\\real weather\\"));
			if (wxMgr.CurrentWeatherSource == P2AEnums.WeatherSource.SIM)
			{
				text = ((xPInstance.VersionString == "X-Plane 12") ? files.Where((string f) => f.ToUpper().Contains("METAR")).LastOrDefault((string f) => f.EndsWith(".rwx")) : files.Where((string f) => f.ToLower() == "metar.rwx").LastOrDefault());
			}
			else if (!string.IsNullOrEmpty(AppSettings.XPWxFile) && File.Exists(AppSettings.XPWxFile))
			{
				text = AppSettings.XPWxFile;
			}
			if (File.Exists(text))
			{
				string text2 = FileSystem.ReadAllText(text);
				if (!string.IsNullOrEmpty(text2))
				{
					int num = text2.IndexOf(icaoCode);
					if (num < 0)
					{
						return null;
					}
					int num2 = text2.IndexOf(";", num);
					string metarText = text2.Substring(num, num2 - num);
					string timestamp = text2.Substring(checked(text2.IndexOf(" ", num) + 1), 7);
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
				Airport airport = DataMgr.GetAirport(icaoCode);
				if (airport != null)
				{
					FS2020wxSvcs = FSUIPCConnection.WeatherServices;
					try
					{
						FS2020wx = FS2020wxSvcs.GetWeatherAtLocation(airport.Position.Latitude, airport.Position.Longitude);
						if (FS2020wx != null)
						{
							mETAR.InitFromSimWX(FS2020wx, icaoCode);
							return mETAR;
						}
					}
					catch (Exception)
					{
						try
						{
							FS2020wx = FS2020wxSvcs.GetGlobalWeather();
							if (FS2020wx != null)
							{
								mETAR.InitFromSimWX(FS2020wx, icaoCode);
								return mETAR;
							}
						}
						catch (Exception)
						{
							string text3 = FS2020wxSvcs.GetMetarAtLocation(icaoCode);
							if (!string.IsNullOrEmpty(text3))
							{
								return wxMgr.DecodeMETARString("", text3);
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

	public List<string> GetSimWxCloudTypes(string icaoCode)
	{
		if (!P2ASIM.IsConnected)
		{
			return new List<string>();
		}
		List<string> list = new List<string>();
		string text = "";
		offs_X_METAR_RequestStation.Value = icaoCode;
		offs_X_METAR_RequestCommand.Value = Conversions.ToInteger(objValue);
		FSUIPCConnection.Process("XPFC");
		uint value = offs_X_METAR_ReadCycle.Value;
		uint num = value;
		while (num == value)
		{
			FSUIPCConnection.Process("XPFCResponse");
			num = offs_X_METAR_ReadCycle.Value;
			text = offs_X_METAR_ResponseID.Value;
		}
		offs_X_METAR_RequestCommand.Value = 0;
		FSUIPCConnection.Process("XPFC");
		string text2 = text;
		if (text == null)
		{
			text2 = "";
		}
		string text3 = icaoCode;
		if (icaoCode == null)
		{
			text3 = "";
		}
		if (text2 == text3)
		{
			list.Add(GetCloudTypeString(offs_X_METAR_SkyCondition.Value[0], offs_X_METAR_SkyCondition.Value[1]));
			list.Add(GetCloudTypeString(offs_X_METAR_SkyCondition.Value[2], offs_X_METAR_SkyCondition.Value[3]));
			list.Add(GetCloudTypeString(offs_X_METAR_Clouds.Value[0], offs_X_METAR_Clouds.Value[1]));
			list.Add(GetCloudTypeString(offs_X_METAR_Clouds.Value[2], offs_X_METAR_Clouds.Value[3]));
		}
		return list;
	}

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
