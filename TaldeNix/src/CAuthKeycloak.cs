/*
 * Puts the plugin's ribbon behind a Keycloak sign-in. IniAuth locks the panels, configures the
 * shared FentavioAuthController singleton, subscribes authorizationCallback and starts the
 * controller's initialization on a background task. Login and Logout also run on background tasks
 * against that same singleton. Status reports come back through authorizationCallback, which
 * updates the auth button and raises one of two Revit ExternalEvents. Their handlers then switch
 * the Other, PrincShema and Draw panels on or off inside Revit's API context.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using KeycloakCsharpAuthLib;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;


namespace TaldeNix
{
	public class CAuthKeycloak
	{
		private static ExternalEvent exEventLogin;
		private static ExternalEvent exEventLogout;

#region Auth Controller Managed

		private static int gologout = 0;
		/// <summary>
		/// Handles each status the controller reports. A Success unlocks the plugin only when the
		/// account's resource roles contain exactly "Enabled user". If roles are present but lack
		/// that entry, nothing is shown and the panels stay locked.
		/// </summary>
		private static void authorizationCallback(object sender, onAuthorizationEventArgs args)
		{
			switch (args.status)
			{
				case FentavioLicenseStatusEnum.Success:
					Logger.log("FentavioLicenseStatusEnum.Success", "");
					// If the schema panel is already enabled, an earlier Success has unlocked the
					// plugin, so a repeated Success neither updates the button nor raises the
					// login event again.
					if (App.ribPanelPrincShema.Enabled) return;
					string userName = (sender as FentavioAuthController).GetUserName();
					var resAccess = FentavioAuthController.GetInstance().GetResourceAccess();
					if (resAccess == null)
						System.Windows.MessageBox.Show("У вашего аккаунта нет прав доступа к плагину. Вы можете обратиться к администратору для решения этого вопроса");
					else if (resAccess?.roles != null)
					{
						var roles = resAccess.roles.ToList();
						bool gd = roles.Contains("Enabled user");
						if (gd)
						{
							App.RibPushButtons.pbAuth.LargeImage = App.ActiveLargeImageUserLogged;
							App.RibPushButtons.pbAuth.ItemText = string.IsNullOrEmpty(userName) ? "не определено" : userName;
							// Raising defers SwitchRibbonPanelsEnable(1) to LoginEvent.Execute,
							// which Revit runs in its API context rather than on the thread that
							// delivered this callback.
							exEventLogin.Raise();
						}
					}

					break;
				case FentavioLicenseStatusEnum.AccessDeclined:
					Logger.log("FentavioLicenseStatusEnum.AccessDeclined", "");
					// On a declined login, the button is reset to its signed-out image and text
					// before the panels are locked through the logout event.
					App.RibPushButtons.pbAuth.LargeImage = App.ActiveLargeImageUserNotLogged;
					App.RibPushButtons.pbAuth.ItemText = "Авторизация";

					// Реакция на отсутствие прав
					exEventLogout.Raise();
					break;
				case FentavioLicenseStatusEnum.LicenseServerUnavailable:
					Logger.log("FentavioLicenseStatusEnum.LicenseServerUnavailable", "");
					System.Windows.MessageBox.Show("Возникла ошибка при взаимодействии с сервером. Пожалуйста, повторите попытку позже или обратитесь к администратору");
					exEventLogout.Raise();
					// Реакция на отсутствие сервера лицензий
					break;
				case FentavioLicenseStatusEnum.TokenContainerRequired:
					// This status is only logged: the button and panels keep whatever state they
					// had.
					Logger.log("FentavioLicenseStatusEnum.TokenContainerRequired", "");
					// Нужно залогиниться
					break;
			}
		}
		#endregion

		/// <summary>
		/// The awaited status is not read here, so any change to the UI comes only through
		/// authorizationCallback, and IniAuth must have subscribed it first.
		/// </summary>
		public static void Login()
		{
			Task.Run(async () => {
				try
				{
					FentavioLicenseStatusEnum state = await FentavioAuthController.GetInstance().AuthorizationCheck();
				}
				catch (Exception ex)
				{
					Logger.log("Login error:\n" + ex.Message, "");
					System.Windows.MessageBox.Show("Сервер лицензий недоступен");
				}
			});
		}
		public static void Logout()
		{
			gologout = 2;
			// The singleton is fetched on the calling thread, and only the Logout call itself runs
			// on the background task.
			var AuthControllerInst = FentavioAuthController.GetInstance();
			Task.Run(() => { 
				try
				{ 
					Logger.log("AuthControllerInst.Logout()","");
					AuthControllerInst.Logout();
				}
				catch (Exception ex)
				{
					Logger.log("Logout error:\n" + ex.Message, "");
					System.Windows.MessageBox.Show(ex.Message);
				}
			});
		}

		public static void IniAuth()
		{
			// Panels start disabled, so the plugin stays locked until a Success with the required
			// role arrives.
			SwitchRibbonPanelsEnable(0);
			ClientConfig config = null;
			// The host comes from an environment variable when it is set, otherwise from the fixed
			// default. TryDelay and maxAttempts are passed to the library as they stand.
			config = new ClientConfig()
			{
				scope = "openid",
				secret = "<client-secret>",
				client_id = "<client-id>",
				realm = "dalnotia",
				host = Environment.GetEnvironmentVariable("TELRARO_AUTH_HOST") ?? "https://auth.plugin-vendor.example",
				TryDelay = 3000,
				maxAttempts = 40,
				
				certificate = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEApAH3uAV+PzwlnruKf7iT6wiN7ykT9Nm7ENedDw/S6qrwlhA5UxZb/LMm1ZT4idKGQvqaYCeFotohmsB4NTw7z7u9PIcfC6rlh4RpPPyFw+VyLcHhbOFXIr33xzekZ/isJ/bQnaylhJMBN5pYmuIjvikfgpLSDXRzh/YoWzF+FyiK1Z3xkPOWnCbBnjvdH53tVsXrNkPHQmnpXMVRSDmm0ibq6g9rRFxo6lsgRayj10FCK6U/wEVUJijbKfey4zgrWWMZ+VCxf/FAfPewJ8ULfArFL8pm6K9KvoUc+YFRmdtainsa+vHaYLs2pGSTypQodiOSNG3FWWQmiuAD168rKwIDAQAB",
			};
			// The service and the controller share the same config, and the setters chain onto the
			// singleton that Login and Logout later use.
			FentavioAuthServiceBouncyCastle service = new FentavioAuthServiceBouncyCastle(config);
			FentavioAuthController controller = FentavioAuthController.GetInstance();
			var ctsource = new CancellationTokenSource();
			controller.SetConfig(config)
				.SetService(service)
				.SetCancellationToken(ctsource.Token);

			// Each call of IniAuth adds one more subscription, so calling it twice would run the
			// callback twice per status.
			controller.AuthorizationEvent += authorizationCallback;
			IExternalEventHandler handlerLogin = new LoginEvent();
			// Both ExternalEvents must exist before the callback fires, so Initialize, which runs on
			// another task and reports through the callback, is started only after them.
			exEventLogin = ExternalEvent.Create(handlerLogin);
			IExternalEventHandler handlerLogout = new LogoutEvent();
			exEventLogout = ExternalEvent.Create(handlerLogout);
            // IniAuth returns before initialization finishes, and its outcome is reported only
            // through the callback.
            Task.Run(() => { 
				controller.Initialize();
			});


		}
		/// <summary>
		/// Runs when exEventLogin is raised and unlocks all three panels.
		/// </summary>
		private class LoginEvent : IExternalEventHandler
		{
			public void Execute(UIApplication uiapp)
			{
				SwitchRibbonPanelsEnable(1);
			}
			public string GetName()
			{
				return ("login");
			}
		}		
		/// <summary>
		/// Runs when exEventLogout is raised and locks all three panels.
		/// </summary>
		private class LogoutEvent : IExternalEventHandler
		{
			public void Execute(UIApplication uiapp)
			{
				SwitchRibbonPanelsEnable(0);
            }
			public string GetName()
			{
				return ("logout");
			}
		}
		private static bool islic = true;
		/// <summary>
		/// Returns false while islic is true; otherwise it locks the panels and returns true.
		/// </summary>
		public static bool NoLic() {
			if (islic) return false;
			else {
				SwitchRibbonPanelsEnable(0);
				return true;
			}
		}

		/// <summary>
		/// A value of 1 enables the panels and any other value disables them, so 0 and 2 both lock.
		/// The Other and PrincShema panels share one chained assignment, and Draw is set
		/// separately.
		/// </summary>
		private static void SwitchRibbonPanelsEnable(int ribbonEnable) {
			var otherAndSchemaEnable = ribbonEnable == 1;
			App.ribPanelOther.Enabled = App.ribPanelPrincShema.Enabled = otherAndSchemaEnable;
			App.ribPanelDraw.Enabled = otherAndSchemaEnable;
		}
	}

}
