/*
 * Decides whether the device can reach the backend and, if not, why, and records the outcome in
 * Engine.NetworkState. ExecuteTask pings the backend up to three times, and a body of "true" or
 * "false" counts as success and returns normally. Otherwise it fetches Apple's connection test
 * page. That result, the WiFi state and whether any radio is enabled choose which exception is
 * thrown, so every failure path ends in a throw. PingOurServer also stores in PersistenceFields
 * whether the IP address or the host address answered.
 */
using System;
using System.Text;
using System.Threading;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.LogFolder;
using Engine = BackendLibrary.Backend.EngineFolder.Engine;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SmartPingTask : Task
	{
		private const int RetryMaxTimes = 3;
		/// <summary>
		/// This value is in milliseconds for Thread.Sleep. The sleep also follows the last failed
		/// attempt, so three failures wait about three seconds before the fallback checks.
		/// </summary>
		private const int RetryDelay = 1000;

		public SmartPingTask(bool isNecessaryTask = false) : base("SmartPingTask", isNecessaryTask) { }

		public override void ExecuteTask()
		{
			for (int attemptNo = 0; attemptNo < RetryMaxTimes; attemptNo++)
			{
				var pingResponse = PingOurServer();
				// Either boolean text proves the server replied. Only null or any other text
				// counts as a failed attempt.
				if (pingResponse == "true" || pingResponse == "false")
				{
					Engine.NetworkState = NetworkState.NormalConnection;
					return; //Lp server pinged successfully, so we have an internet connection
				}
				// attemptNo is zero-based, so the first failure is logged as attempt 0.
				LpLogger.LOG_I("Smart-Ping failed: attempt " + attemptNo);
				Thread.Sleep(RetryDelay);
			}
			/*
			 * Can't see our server for unknown reason, Probably there is no internet connections
			 * In this case we ping Apple and check how it answers
			 * An unexpected answer while connected via WiFi means captive portal
			 */
			string appleConnectionCheckResponse = PingAppleCheckConnectionPage();
			LpLogger.LOG_W("Smart-Ping: apple response: '" + appleConnectionCheckResponse + "'");
			if (appleConnectionCheckResponse != null)
			{
				// Lowercasing first makes the match ignore case. In this branch the device is
				// online but the backend is not, so the state stays NormalConnection while the
				// caller still gets an exception.
				if (appleConnectionCheckResponse.ToLowerInvariant().Contains("<body>success</body>"))
				{
					Engine.NetworkState = NetworkState.NormalConnection;
					throw new LpServiceUnavaliableException("Our server (" + LpBackend.Instance.ServerUrl + ") doesn't ping, but Apple pings");
				}
				// This is reached when the page came back without the expected body, and on WiFi
				// that is treated as a captive portal. A null response, or an unexpected body when
				// not on WiFi, falls through to the checks below.
				if (LpBackend.Instance.PlatformConfiguration.IsConnectedViaWiFi())
				{
					Engine.NetworkState = NetworkState.NoInternetConnection;
					throw new LpWiFiCaptivePortalException("Captive portal detected (strange response to Apple ping + connected via WiFi)");
				}
			}

			/// After retry communication with our server is impossible. Maybe there is a reason that network does not work
			Engine.NetworkState = NetworkState.NoInternetConnection;
			// This separates radios that are switched off from radios that are on but have no
			// internet. Both cases leave the state as NoInternetConnection.
			if (!AnyNetworkEnabled())
			{
				Engine.NetworkState = NetworkState.NoInternetConnection;
				throw new LpNetworkTurnedOffException("Mobile and WiFi internet connections turned off");
			}
			Engine.NetworkState = NetworkState.NoInternetConnection;
			throw new LpNoInternetException("Smart-ping result: no internet");
		}

		/// <summary>
		/// Returns the decoded body from the first address that answers, trying the IP form before
		/// the host-name form. It returns null when neither answers or when anything throws, and
		/// the exception is only logged.
		/// </summary>
		private string PingOurServer()
		{
			try
			{
				SmartPingRequest request = new SmartPingRequest();
				string requestString = request.GenerateRequestAndCatchExceptions();
				if (String.IsNullOrWhiteSpace(requestString))
					throw new LpEmptyRequestException();

				string serverIp = Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).IpUrlGet;
				string serverUrl = Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).UrlGet;

				var response = ServerRequester.SendGetRequest(requestString, ToString(), serverIp, 10000).Result;
				if (response != null)
				{
					// Remembers which address worked, so later reads of
					// PersistenceFields.ServerUrl use it.
					Engine.Instance.PersistenceFields.UseIpAddress = true;
					Engine.Instance.PersistenceFields.ServerUrl = serverIp;
					return Encoding.UTF8.GetString(response, 0, response.Length);
				}

				response = ServerRequester.SendGetRequest(requestString, serverUrl, ToString(), 10000).Result;
				if (response != null)
				{
					Engine.Instance.PersistenceFields.UseIpAddress = false;
					Engine.Instance.PersistenceFields.ServerUrl = serverUrl;
					return Encoding.UTF8.GetString(response, 0, response.Length);
				}
			}
			catch (Exception e)
			{
				LpLogger.LOG_W("Smart-ping network error: " + e.Message);
			}
			return null;
		}

		private string PingAppleCheckConnectionPage()
		{
			try
			{
				var response = (byte[])AbstractSimpleServerRequester.SendGetForOtherSite("http://www.apple.com/library/test/success.html", "ServerRequester", 30000).Result;
				LpLogger.LOG_W("Smart-Ping: apple response bytes: " + response);
				if (response == null)
					return null;
				LpLogger.LOG_W("Smart-Ping: apple response first bytes: " + response[0] + ", " + response[1] + ", " + response[2]);
				LpLogger.LOG_W("Smart-Ping: apple response bytes: " + response.Length);
				return Encoding.UTF8.GetString(response, 0, response.Length);
			}
			catch (Exception e)
			{
				LpLogger.LOG_W("Exception while ping Apple: " + e.Message);
				return null;
			}
		}

		private bool AnyNetworkEnabled()
		{
			return LpBackend.Instance.PlatformConfiguration.IsCellularDataEnabled() || LpBackend.Instance.PlatformConfiguration.IsWiFiEnabled();
		}
	}
}
