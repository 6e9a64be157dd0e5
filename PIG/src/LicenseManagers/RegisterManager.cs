/*
 * Manages the licensing state of the Revit add-in. It keeps the activated user's email in
 * user.info under the application data folder, sends that email with the machine ids from UserInfo
 * to a Backendless custom service, and copies the returned permission, allowed flag, message,
 * error code and company into static fields on PIGExternalApp. CheckLicense reads those fields to
 * decide whether a command may run, and opens the login window when no license is present.
 * UpdateAndAds separately reads an XML feed to build update and ad button data, caching the ad
 * images on disk. UserRegisterFreeData holds registration input and validates it, reading part of
 * its display state from PIGExternalApp. Every method that calls the custom service calls
 * ConnectApp first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Autodesk.Revit.ApplicationServices;
using System.Collections;
using System.Net;
using PIG.Views.License;
using System.ComponentModel;
using System.Reflection;
using PIGBackendless;
using System.Linq;
using PIG.Views;
using PIG.Properties;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;
using System.Windows;
namespace PIG.LicenseManagers
{
	/// <summary>
	/// All members are static, and the shared state lives in PIGExternalApp's static fields and the
	/// user.info file, so every caller sees the same license.
	/// </summary>
	internal class RegisterManager
	{

		/// <summary>
		/// Information about the user that must be stored
		/// </summary>
		internal static string licensePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PIG\";
		internal static string pigVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		/// <summary>
		/// The first line of this file is the activated user's email. Whether the file exists is
		/// what marks the device as activated for the fetch, refresh and deactivate methods.
		/// </summary>
		internal static string userMailFile = licensePath + @"user.info";
		/// <summary>
		/// My app id from backendless service
		/// </summary>
		internal static string appId = "YOUR-BACKENDLESS-APP-ID";

		/// <summary>
		/// My secret .NET key from backendless service
		/// </summary>
		internal static string dotnetSecretKey = "YOUR-BACKENDLESS-DOTNET-KEY";
		/// <summary>
		/// My secret Rest key from backendless service
		/// </summary>
		internal static string restSecretKey = "YOUR-BACKENDLESS-REST-KEY";
		/// <summary>
		/// Url from API access point
		/// </summary>
		internal static string URL = Environment.GetEnvironmentVariable("PIG_BACKEND_URL") ?? "https://api.backendless.com";


		/// <summary>
		/// Conncects app for backendless services
		/// </summary>

		internal static void ConnectApp()
		{
			// The endpoint is assigned before the app is initialized. It comes from the
			// PIG_BACKEND_URL environment variable when that is set.
			Backendless.URL = URL;
			Backendless.InitApp(appId, dotnetSecretKey);
		}

		/// <summary>
		/// Checks if the current license permits a specific command 
		/// </summary>
		/// <param name="commandPermissionLevel"></param>
		/// <returns></returns>
		internal static bool CheckLicense(Autodesk.Revit.ApplicationServices.Application revitApp, LicensePermission commandPermissionLevel,
					bool showWarning = true)
		{
			// A command level of NotPermitted means the command needs no license, so it passes
			// with no dialog even when no license is loaded.
			if (commandPermissionLevel == LicensePermission.NotPermitted) // if comaand is not restricted we dont restric the user
			{ return true; }
			else
			{
				// The comparison uses the enum's underlying order, so any license at or above the
				// command level qualifies. The command then still needs the isAllowed flag from
				// the last fetch.
				if (PIGExternalApp.LicensePermittion >= commandPermissionLevel) // check if current license is supported by command
				{
					if (PIGExternalApp.isAllowed)
					{
						return true;
					}
					else
					{
						// With showWarning false the method answers silently; the return value is
						// the same either way.
						if (showWarning)
						{
							PIGDialogs.ShowOKDialog(PIGExternalApp.LicenseMessage, PIGDialogStyle.Information);
						}
						return false;
					}
				}
				else // current license isnt supported by command, if license is absent, restrict completly, open license window, if it supports command, let the user go, else, restrict command
				{
					if (PIGExternalApp.LicensePermittion < commandPermissionLevel)
					{

						// The license is real but below the command level, so only a warning
						// naming the required level is shown.
						if (PIGExternalApp.LicensePermittion > LicensePermission.NotPermitted)
						{
							if (showWarning)
							{
								PIGDialogs.ShowOKDialog(string.Format(Resources._PermissionWarning, commandPermissionLevel), PIGDialogStyle.Information);
							}

							return false;
						}
						else // License needs to be reviewed
						{ // open license server register
							// No license at all: the login window opens modally. The recheck below
							// reads the PIGExternalApp fields again after ShowDialog returns, so
							// anything set during the dialog counts.
							LicenseLogin registerWindow = new LicenseLogin(revitApp);
							registerWindow.ShowDialog();

							// recheck license
							if (PIGExternalApp.LicensePermittion >= commandPermissionLevel) // check if current license is supported by command
							{
								if (PIGExternalApp.isAllowed)
								{ return true; }
								else
								{
									if (showWarning)
									{
										PIGDialogs.ShowOKDialog(PIGExternalApp.LicenseMessage, PIGDialogStyle.Information);
									}
									return false;
								}
							}
						}
					}
				}
			}
			// Reached when the login window did not raise the license to the command level. No
			// dialog is shown in that case.
			return false;
		}

		/// <summary>
		/// Sends user request for license activation
		/// </summary>
		/// <param name="targetUser"></param>
		internal static void ActivateDevice(string targetUser, Autodesk.Revit.ApplicationServices.Application revitApp)
		{
			// The device data is stored before the email file is written, and a failed write below
			// is swallowed, so activation carries on regardless.
			UserInfo userPC = new UserInfo(targetUser, revitApp);
			userPC.StorePCData();

			string text = targetUser;

			// The folder may not exist on first activation, and StreamWriter cannot create a file
			// in a missing folder.
			if (!Directory.Exists(licensePath))
				Directory.CreateDirectory(licensePath);

			try
			{
				// Any previous user.info is overwritten, so the most recently activated email
				// wins.
				using (StreamWriter mailFile = new StreamWriter(userMailFile))
				{
					mailFile.Write(text);
					mailFile.Close();
				}
			}
			catch (Exception)
			{
			}

			// Refreshes the PIGExternalApp fields now that user.info exists, so the new user's
			// permission takes effect at once.
			UserOnLineLicesingFetch();

			System.IO.File.SetAttributes(licensePath, System.IO.File.GetAttributes(userMailFile) | FileAttributes.Hidden);
		}

		/// <summary>
		/// get the user email to use
		/// </summary>
		/// <returns></returns>
		internal static string GetUserEmail()
		{
			// Returns an empty string when the file is missing or cannot be read. It returns null
			// when the file exists but is empty, since ReadLine returns null at end of stream.
			string text = string.Empty;
			try
			{
				if (System.IO.File.Exists(userMailFile))
				{
					using (StreamReader mailFile = new StreamReader(userMailFile))
					{
						text = mailFile.ReadLine();
						mailFile.Close();
					}
				}
			}
			catch { }

			return text;
		}

		/// <summary>
		/// Removes activation key from this device
		/// </summary>
		/// <returns></returns>
		internal static void DeactivateDevice()
		{
			try
			{
				// An offline deactivation is refused before anything is touched, so user.info
				// survives and the device stays activated locally.
				if (!IsConnectedToInternet())
				{
					PIGDialogs.ShowOKDialog(Resources._NotConnectedToInternet, PIGDialogStyle.Warning);
					return;
				}

				// With no stored user there is nothing to deactivate. This return, like the
				// offline one, leaves the method without the button visibility refresh at the end.
				if (!System.IO.File.Exists(userMailFile))
				{
					return;
				}

				// connects app with backendless project
				ConnectApp();
				string targetUser = string.Empty;
				UserInfo userPC = new UserInfo();


				using (StreamReader mailFile = new StreamReader(userMailFile))
				{
					targetUser = mailFile.ReadLine();
					mailFile.Close();
				}
				// The local file is deleted and the permission dropped before the server call, so
				// the device is deactivated locally even if that call throws.
				System.IO.File.Delete(userMailFile);
				PIGExternalApp.LicensePermittion = LicensePermission.NotPermitted;

				// The server is given the email together with both hardware ids, in this order.
				object[] data = { targetUser, userPC.MotherboardId, userPC.ProcessorId };

				var dictionary = Backendless.CustomService.Invoke<object>("Deactivate", "RemoveActivation", data);


			}
			catch (Exception ex)
			{

				// A Backendless fault keeps its fault code in licenseErrorCode. Every caught
				// failure, of either kind, is shown as a warning.
				if (ex is PIGBackendless.Exception.BackendlessException)
				{
					PIGExternalApp.licenseErrorCode = (ex as PIGBackendless.Exception.BackendlessException).FaultCode;
				}
				PIGDialogs.ShowOKDialog(ex.Message, PIGDialogStyle.Warning);
			}

			// Runs after success or a caught error, so the buttons reflect the NotPermitted state
			// set above.
			PIGExternalApp.SetButtonsVisibility();
		}

		[DllImport("wininet.dll")]
		private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

		/// <summary>
		/// Checks if computer is connected to internet.
		/// Can return to true even if connected using LAN and not accesing internet
		/// </summary>
		internal static bool IsConnectedToInternet()
		{
			int Desc; return InternetGetConnectedState(out Desc, 0);
		}

		/// <summary>
		/// Checks online the current licensing status of the user
		/// </summary>
		/// <returns></returns>
		internal static void UserOnLineLicesingFetch()
		{
			// has not registered licensing for now
			if (!System.IO.File.Exists(userMailFile))
			{
				// No user.info: all four fields are reset, so values from an earlier fetch or a
				// deactivation do not linger.
				PIGExternalApp.LicensePermittion = LicensePermission.NotPermitted;
				PIGExternalApp.isAllowed = false;
				PIGExternalApp.LicenseMessage = Resources._LicenseNotActivated;
				PIGExternalApp.licenseErrorCode = "";
				return;
			}

			// no internet
			if (!IsConnectedToInternet())
			{
				// Offline sets its own NotConnected level and error code, so this state differs
				// from that of an unregistered device.
				PIGExternalApp.LicensePermittion = LicensePermission.NotConnected;
				PIGExternalApp.isAllowed = false;
				PIGExternalApp.LicenseMessage = Resources._NotConnectedToInternet;
				PIGExternalApp.licenseErrorCode = "1301";
				return;
			}

			IDictionary<object, object> fetchedUser = new Dictionary<object, object>();
			try
			{
				if (System.IO.File.Exists(userMailFile)) // if device has been activated for a user already
				{
					// get user
					string targetUser = string.Empty;
					UserInfo userPC = new UserInfo();


					using (StreamReader mailFile = new StreamReader(userMailFile))
					{
						targetUser = mailFile.ReadLine();
						mailFile.Close();
					}

					// An empty or missing first line leaves the license fields as they were and
					// makes no server call.
					if (String.IsNullOrWhiteSpace(targetUser))
					{
						return;
					}

					// connects app with backendless project
					ConnectApp();
					// The argument order is fixed: email, motherboard id, processor id, add-in
					// version, then the host application's version number.
					object[] data = { targetUser, userPC.MotherboardId, userPC.ProcessorId, userPC.AppVersion, PIGExternalApp.PIGControlledApp.VersionNumber };
					fetchedUser = Backendless.CustomService.Invoke<object>("Licesing", "GetUserPermission", data)
						as IDictionary<object, object>;

					// The as-cast yields null for a result that is not a dictionary, so a null or
					// other result leaves every field unchanged.
					if (fetchedUser != null)
					{
						// Keys are matched as strings and unknown keys are ignored. A permission
						// value other than Free, Desktop or Batch leaves LicensePermittion
						// unchanged.
						foreach (KeyValuePair<object, object> info in fetchedUser)
						{
							if (info.Key.ToString() == "permission")
							{
								if (info.Value.ToString() == "Free")
								{
									PIGExternalApp.LicensePermittion = LicensePermission.Free;
								}
								if (info.Value.ToString() == "Desktop")
								{
									PIGExternalApp.LicensePermittion = LicensePermission.Desktop;
								}
								if (info.Value.ToString() == "Batch")
								{
									PIGExternalApp.LicensePermittion = LicensePermission.Batch;
								}
							}

							if (info.Key.ToString() == "isAllowed")
							{
								// TryParse writes false into isAllowed when the value is not a
								// valid boolean, because an out argument is always assigned.
								Boolean.TryParse(info.Value.ToString(), out PIGExternalApp.isAllowed);
							}

							if (info.Key.ToString() == "message")
							{
								PIGExternalApp.LicenseMessage = info.Value.ToString();
							}


							if (info.Key.ToString() == "errorCode")
							{
								PIGExternalApp.licenseErrorCode = info.Value.ToString();
							}

							if (info.Key.ToString() == "company")
							{
								PIGExternalApp.company = info.Value.ToString();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are swallowed here and earlier field values are kept. Only a Backendless
				// fault updates the error code, and no dialog is shown.
				if (ex is PIGBackendless.Exception.BackendlessException)
				{
					PIGExternalApp.licenseErrorCode = (ex as PIGBackendless.Exception.BackendlessException).FaultCode;

				}
			}
		}

		/// <summary>
		/// The interactive counterpart of UserOnLineLicesingFetch. When no user is stored it opens
		/// the login window instead of resetting fields, and it shows a dialog when offline. It
		/// does not read company, and since it has no catch, service errors reach the caller.
		/// </summary>
		internal static void RefreshLicensingFetch(Autodesk.Revit.ApplicationServices.Application revitApp)
		{
			IDictionary<object, object> fetchedUser = new Dictionary<object, object>();


			// has not registered licensing for now
			if (!System.IO.File.Exists(userMailFile))
			{
				// A missing user.info sends the user to log in; the license fields are not changed
				// here.
				LicenseLogin loginWindow = new LicenseLogin(revitApp);
				loginWindow.ShowDialog();
				return;
			}

			// no internet
			if (!IsConnectedToInternet())
			{
				PIGExternalApp.LicensePermittion = LicensePermission.NotConnected;
				PIGExternalApp.isAllowed = false;
				PIGExternalApp.LicenseMessage = Resources._NotConnectedToInternet;
				PIGExternalApp.licenseErrorCode = "1301";
				PIGDialogs.ShowOKDialog(Resources._NotConnectedToInternet, PIGDialogStyle.Information);
				return;
			}

			// get user
			string targetUser = string.Empty;
			UserInfo userPC = new UserInfo();


			using (StreamReader mailFile = new StreamReader(userMailFile))
			{
				targetUser = mailFile.ReadLine();
				mailFile.Close();
			}

			// An empty stored email is handled the same way as a missing file.
			if (string.IsNullOrWhiteSpace(targetUser))
			{
				LicenseLogin loginWindow = new LicenseLogin(revitApp);
				loginWindow.ShowDialog();
				return;
			}

			ConnectApp();
			object[] data = { targetUser, userPC.MotherboardId, userPC.ProcessorId, userPC.AppVersion, PIGExternalApp.PIGControlledApp.VersionNumber };
			fetchedUser = Backendless.CustomService.Invoke<object>("Licesing", "GetUserPermission", data)
				as IDictionary<object, object>;

			if (fetchedUser != null)
			{
				foreach (KeyValuePair<object, object> info in fetchedUser)
				{
					if (info.Key.ToString() == "permission")
					{
						if (info.Value.ToString() == "Free")
						{
							PIGExternalApp.LicensePermittion = LicensePermission.Free;
						}
						if (info.Value.ToString() == "Desktop")
						{
							PIGExternalApp.LicensePermittion = LicensePermission.Desktop;
						}
						if (info.Value.ToString() == "Batch")
						{
							PIGExternalApp.LicensePermittion = LicensePermission.Batch;
						}
					}

					if (info.Key.ToString() == "isAllowed")
					{
						Boolean.TryParse(info.Value.ToString(), out PIGExternalApp.isAllowed);
					}

					if (info.Key.ToString() == "message")
					{
						PIGExternalApp.LicenseMessage = info.Value.ToString();
					}

					if (info.Key.ToString() == "errorCode")
					{
						PIGExternalApp.licenseErrorCode = info.Value.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Fetches the update button information and the add informations for 
		/// panel buttons and buttons. Also stores in app data images from the associated links
		/// to avoid fetching from the internet every time the application is loaded.
		/// </summary>
		/// <param name="updateButtonInfo"></param>
		/// <param name="adsButtonsInfo"></param>
		internal static void UpdateAndAds(string currentNamespace, out ButtonInfo updateButtonInfo, out IList<ButtonInfo> adsButtonsInfo)
		{
			// Both outputs are assigned first, so callers always get non-null objects even offline
			// or when the feed fails. The update button then has an empty Name.
			updateButtonInfo = new ButtonInfo();
			adsButtonsInfo = new List<ButtonInfo>();
			if (IsConnectedToInternet())  // if we are connected to internet
			{

				// GET THE XML FILE THAT CONTAINS THE INFORMATION
				XmlDocument xmlDoc = new XmlDocument();
				try
				{
					// Load failures are swallowed, and the HasChildNodes test below then ends the
					// method with the empty results.
					xmlDoc.Load(Resources.Links_AdsUpdatesXML);
				}
				catch { }

				if (xmlDoc == null || !xmlDoc.HasChildNodes)
				{ return; }


				// UPDATES INFORMATION
				try
				{
					string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
					Version vers;

					// Any exception in this block, such as a missing Update or Version element, is
					// caught below. It leaves updateButtonInfo with whatever was set so far, and
					// the ads section still runs.
					XmlNode updateInfo = xmlDoc.SelectSingleNode("SoftwareInfo/Update");
					string updateVersion = updateInfo.SelectSingleNode("Version").InnerText;
					Version updatevers;

					// Versions are compared part by part, so 1.1.0.0 is newer than 1.0.10.0.
					if (Version.TryParse(version, out vers) && Version.TryParse(updateVersion, out updatevers) && updateInfo != null)
						if (updatevers > vers)  // UPDATE AVAILABLE!
						{
							// Two leading spaces are prepended here, and ButtonInfo.Name trims
							// them when read.
							string btnName = "  " + updateInfo.SelectSingleNode("Name").InnerText;
							updateButtonInfo.Name = btnName;
							XmlNode tt = updateInfo.SelectSingleNode("ToolTip");
							if (tt != null)
							{
								string btnToolTip = tt.InnerText;
								updateButtonInfo.ToolTip = btnToolTip;
							}

							XmlNode dcpt = updateInfo.SelectSingleNode("LongDescription");
							if (dcpt != null)
							{
								string btnDescription = dcpt.InnerText;
								updateButtonInfo.LongDescription = btnDescription;
							}

							// A missing or empty Link element falls back to the default update
							// link from resources.
							XmlNode link = updateInfo.SelectSingleNode("Link");
							if (link != null)
							{
								string btnlink = (string)link.InnerText;
								if (btnlink != "")
								{
									updateButtonInfo.Link = btnlink;
								}
								else
								{
									updateButtonInfo.Link = Resources.Links_Update;
								}
							}
							else
							{
								updateButtonInfo.Link = Resources.Links_Update;
							}

							// LARGE IMAGE
							XmlNode imglink32 = updateInfo.SelectSingleNode("ImageLink32");
							// Each image uses its feed URL when one is present and non-empty, and
							// otherwise the bundled pig32.png. The 16-pixel image below follows
							// the same pattern with pig16.png.
							if (imglink32 != null)
							{
								string btnImgLink32 = imglink32.InnerText;
								if (btnImgLink32 != "")
								{
									// Update button images are built straight from their URL, not
									// cached on disk like the ad images.
									updateButtonInfo.LargeImage = new BitmapImage(
										new Uri(btnImgLink32));
								}
								else
								{
									updateButtonInfo.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
										new Uri("pack://application:,,,/PIG;component/Resources/pig32.png",
										System.UriKind.Absolute));
								}
							}
							else
							{
								updateButtonInfo.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
										new Uri("pack://application:,,,/PIG;component/Resources/pig32.png",
										System.UriKind.Absolute));
							}

							// SMALL IMAGE
							XmlNode imglink16 = updateInfo.SelectSingleNode("ImageLink16");
							if (imglink16 != null)
							{
								string btnImgLink16 = imglink16.InnerText;
								if (btnImgLink16 != "")
								{
									updateButtonInfo.Image = new System.Windows.Media.Imaging.BitmapImage(
										new Uri(btnImgLink16));
								}
								else
								{
									updateButtonInfo.Image = new System.Windows.Media.Imaging.BitmapImage(
										new Uri("pack://application:,,,/PIG;component/Resources/pig16.png",
										System.UriKind.Absolute));
								}
							}
							else
							{
								updateButtonInfo.Image = new System.Windows.Media.Imaging.BitmapImage(
										new Uri("pack://application:,,,/PIG;component/Resources/pig16.png",
										System.UriKind.Absolute));
							}
						}
				}
				catch (Exception)
				{
					// Warn user of missing information
				}

				// ADS INFORMATION
				try
				{

					// Every SoftwareInfo/Ad element becomes one ButtonInfo. Name, ToolTip,
					// LongDescription and Link are required: a missing one throws, which ends the
					// whole loop and keeps only the ads added before it.
					XmlNodeList autoCadAds = xmlDoc.SelectNodes("SoftwareInfo/Ad");
					if (autoCadAds != null)
					{
						foreach (XmlNode ad in autoCadAds)
						{
							if (ad != null)
							{
								ButtonInfo info = new ButtonInfo();

								info.Name = "  " + ad.SelectSingleNode("Name").InnerText;
								info.ToolTip = ad.SelectSingleNode("ToolTip").InnerText;
								info.LongDescription = ad.SelectSingleNode("LongDescription").InnerText;
								info.Link = ad.SelectSingleNode("Link").InnerText;

								// One WebClient per ad serves both image downloads. It is disposed
								// once both images are set.
								WebClient cl = new WebClient();

								if (!Directory.Exists(licensePath + "Images"))
								{
									Directory.CreateDirectory(licensePath + "Images");
								}

								// Small image

								if (ad.SelectSingleNode("ImageLink16") != null)
								{
									string adImg16Link = ad.SelectSingleNode("ImageLink16").InnerText;

									if (adImg16Link != "")
									{
										// The cached file takes the last segment of the URL, so
										// ".../img/ad16.png" is stored as Images\ad16.png. Two ads
										// with the same file name therefore share one cached
										// image, and an existing file is reused without checking
										// the remote copy.
										string adAppPath16 = Path.GetFileName(
											ad.SelectSingleNode("ImageLink16").InnerText);
										string DestFile16 = licensePath + "Images\\" + adAppPath16;

										// Download image from the internet to avoid buffering on the pains
										if (System.IO.File.Exists(DestFile16))
										{
											info.Image = new BitmapImage(new Uri(DestFile16));
										}
										else
										{
											// DownloadFile blocks until the image is saved, and
											// the BitmapImage is then built from the local path.
											cl.DownloadFile(adImg16Link, DestFile16);
											info.Image = new BitmapImage(new Uri(DestFile16));

										}
									}
									else
									{
										info.Image = new System.Windows.Media.Imaging.BitmapImage(
											new Uri("pack://application:,,,/PIG;component/Resources/pig16.png",
										System.UriKind.Absolute));
									}
								}
								else
								{
									info.Image = new System.Windows.Media.Imaging.BitmapImage(
											new Uri("pack://application:,,,/PIG;component/Resources/pig16.png",
										System.UriKind.Absolute));
								}

								// Large Image

								if (ad.SelectSingleNode("ImageLink32") != null)
								{
									string adImg32Link = ad.SelectSingleNode("ImageLink32").InnerText;

									if (adImg32Link != "")
									{
										string adAppPath32 = Path.GetFileName(
											ad.SelectSingleNode("ImageLink32").InnerText);
										string DestFile32 = licensePath + "\\Images\\" + adAppPath32;

										// Download image from the internet to avoid buffering on the pains
										if (System.IO.File.Exists(DestFile32))
										{
											info.LargeImage = new BitmapImage(new Uri(DestFile32));
										}
										else
										{
											cl.DownloadFile(adImg32Link, DestFile32);
											info.LargeImage = new BitmapImage(new Uri(DestFile32));
										}
									}
									else
									{
										info.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
											new Uri("pack://application:,,,/PIG;component/Resources/pig32.png",
										System.UriKind.Absolute));
									}
								}
								else
								{
									info.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
											new Uri("pack://application:,,,/PIG;component/Resources/pig32.png",
										System.UriKind.Absolute));
								}

								cl.Dispose();

								// An ad is added only after both images are set, so a failed
								// download drops this ad and, through the outer catch, every later
								// one.
								adsButtonsInfo.Add(info);

							}

						}

					}
				}
				catch (Exception)
				{
					// Warn user of missing information
				}

			}

		}
	}

	/// <summary>
	/// Holds user registration input. Company and LicenseMessage read the shared PIGExternalApp
	/// state rather than stored fields.
	/// </summary>
	public class UserRegisterFreeData
	{
		private string name;
		private string lastName;
		private string email;
		private string emailconfirm;
		private string password;
		private DateTime expiration;
		private string permission;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string LastName
		{
			get { return lastName; }
			set { lastName = value; }
		}

		/// <summary>
		/// The parts are always joined with a space, so a null or empty last name leaves a trailing
		/// space.
		/// </summary>
		public string FullName
		{
			get { return name + " " + lastName; }
		}

		public string Email
		{
			get { return email; }
			set { email = value; }
		}

		public string EmailConfirm
		{
			get { return emailconfirm; }
			set { emailconfirm = value; }
		}

		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		public DateTime Expiration
		{
			get { return expiration; }
			set { expiration = value; }
		}

		public string Permission
		{
			get
			{
				// Maps the code given to the constructor: "0" is Free, "1" Desktop and "2" Batch.
				// Any other value, including null from the parameterless constructor, gives the
				// fallback text.
				if (permission == "0")
				{
					return "Free";
				}
				else if (permission == "1")
				{
					return "Desktop";
				}
				else if (permission == "2")
				{
					return "Batch";
				}
				return "Could not be obtained";
			}
		}

		public string Company
		{
			get
			{
				// When the company stored by the last fetch equals this email, the user is shown
				// as Individual.
				if (PIGExternalApp.company == email)
				{
					return "Individual";
				}
				return PIGExternalApp.company;
			}
		}

		public string LicenseMessage
		{
			get { return PIGExternalApp.LicenseMessage; }
		}

		public UserRegisterFreeData()
		{ }

		/// <summary>
		/// Takes the permission code that the Permission property maps to a name.
		/// </summary>
		public UserRegisterFreeData(string permissionLevel)
		{
			permission = permissionLevel;
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, returning that message.
		/// </summary>
		public bool Validate(out string message)
		{
			message = "";

			if (string.IsNullOrWhiteSpace(name))
			{
				message = Resources._LicenseNameEmpty;
				return false;
			}

			if (string.IsNullOrWhiteSpace(lastName))
			{
				message = Resources._LicenseLastNameEmpty;
				return false;
			}

			if (string.IsNullOrWhiteSpace(password))
			{
				message = Resources._LicensePasswordEmpty;
				return false;
			}
			// Whitespace is checked before length, so a password of "a b" reports the whitespace
			// message rather than the too-short one.
			string pass = password;
			// Any whitespace character anywhere in the password fails, not only leading or
			// trailing ones.
			for (int i = 0; i < pass.Length; i++)
				if (Char.IsWhiteSpace(pass[i]))
				{
					message = Resources._PasswordCantHaveWhiteSpace;
					return false;
				}

			// LINQ Count over the characters equals Length, so four characters fail and five pass.
			if (password.Count() < 5)
			{
				message = Resources._LicensePasswordTooShort;
				return false;
			}

			// The format check is loose: the address only needs an '@' and a '.' somewhere, so
			// "a.b@c" passes because its dot comes before the at sign.
			if (email == null || !email.Contains("@") || email.Split(new char[] { '@' }).Count() <= 1 || !email.Contains("."))
			{
				message = Resources._LicenseEmailInvalid;
				return false;
			}

			// The comparison is exact and case-sensitive, so emails that differ only in letter
			// case fail the confirmation.
			if (email != emailconfirm)
			{
				message = Resources._LicenseEmailConfirmationMatch;
				return false;
			}

			return true;
		}
	}
}
