/*
 * init has to run first, because it sets the base URL and the key used by every request. Each call
 * starts a coroutine on this component that wraps the action's JSON, posts it to url/action, and
 * waits one frame at a time until WWW finishes or the time limit passes. ReadAnswer turns every
 * outcome into a JsonData with a "status" field, building an error object when needed. A
 * successful sign-in stores its token before the answer goes to the target. Because the coroutines
 * belong to this object, deactivating or destroying it stops requests that are still waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;

namespace Webservice
{
	/// <summary>
	/// Posts the actions to the game's web service through WWW and answers by SendMessage with a JsonData;
	/// the sign-in token rides along with every later request.
	/// </summary>
	public class WebServiceExchange : MonoBehaviour
	{
		#region Variables
		string sUrl = string.Empty;
		string sKey = string.Empty;
		/// <summary>
		/// Empty until a sign-in succeeds, and sent as is in every envelope before that.
		/// </summary>
		string sToken = string.Empty;
		#endregion

		#region Public Functions
		public void init(string _sUrl, string _sKey)
		{
			sUrl = _sUrl;
			sKey = _sKey;
		}

		public void signIn(string _sLogin, string _sPassword, MonoBehaviour _scrptTarget, string _sCallback)
		{
			sendRequestCustom("SignInAction", "{\"username\": " + Quote(_sLogin) + ", \"password\": " + Quote(_sPassword) + "}", _scrptTarget, _sCallback, 20);
		}

		public void altSignIn(string _sId, MonoBehaviour _scrptTarget, string _sCallback)
		{
			sendRequestCustom("AltSignInAction", "{\"id\": " + Quote(_sId) + "}", _scrptTarget, _sCallback, 20);
		}

		/// <summary>
		/// _sJson is put into the envelope as raw text, so it must already be valid JSON.
		/// </summary>
		public void sendRequestCustom(string _sAction, string _sJson, MonoBehaviour _scrptTarget, string _sCallback, int _iTimeOut)
		{
			StartCoroutine(SendRequest(_sAction, _sJson, _scrptTarget, _sCallback, _iTimeOut));
		}
		#endregion

		#region Request
		IEnumerator SendRequest(string _sAction, string _sJson, MonoBehaviour _scrptTarget, string _sCallback, int _iTimeOut)
		{
			string sBody = "{\"key\": " + Quote(sKey) + ", \"token\": " + Quote(sToken) + ", \"data\": " + _sJson + "}";
			Dictionary<string, string> dHeaders = new Dictionary<string, string>();
			dHeaders["Content-Type"] = "application/json";
			// Wall-clock limit: the game's time scale must not stretch a timeout.
			DateTime dtLimit = DateTime.UtcNow.AddSeconds(_iTimeOut);
			JsonData jsonData;

			using (WWW www = new WWW(sUrl + "/" + _sAction, Encoding.UTF8.GetBytes(sBody), dHeaders))
			{
				while (!www.isDone && DateTime.UtcNow < dtLimit)
					yield return null;

				// Called inside the using block because it reads the WWW's fields before disposal.
				jsonData = ReadAnswer(www, _iTimeOut);
			}

			// Safe to index "status" because ReadAnswer always sets it; the token is only replaced
			// by a successful sign-in.
			if ((_sAction == "SignInAction" || _sAction == "AltSignInAction") && jsonData["status"].ToString() == "success")
				sToken = jsonData["data"]["token"].ToString();

			// A null target drops the answer, but a token from it has already been stored.
			if (_scrptTarget != null)
				_scrptTarget.gameObject.SendMessage(_sCallback, jsonData, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Checks in order: timeout, network error, then parsing. Only an object with a "status"
		/// key is passed through as it is.
		/// </summary>
		JsonData ReadAnswer(WWW _www, int _iTimeOut)
		{
			if (!_www.isDone)
				return Error("Timeout", "No answer after " + _iTimeOut + " s");
			if (_www.error != null)
				return Error("NetworkError", _www.error);
			try
			{
				JsonData jsonData = JsonMapper.ToObject(_www.text);
				if (jsonData != null && jsonData.IsObject && jsonData.ContainsKey("status"))
					return jsonData;
			}
			catch (Exception)
			{
			}
			// A parse exception and a reply that is not a status object both end here as the same
			// NetworkError.
			return Error("NetworkError", "Unreadable answer");
		}

		/// <summary>
		/// Same shape as a server error: {status: "error", error: {type, message}}.
		/// </summary>
		static JsonData Error(string _sType, string _sMessage)
		{
			JsonData jsonData = new JsonData();
			jsonData["status"] = "error";
			jsonData["error"] = new JsonData();
			jsonData["error"]["type"] = _sType;
			jsonData["error"]["message"] = _sMessage;
			return jsonData;
		}

		/// <summary>JSON string literal (LitJson 0.19's JsonMapper.ToJson refuses a bare string).</summary>
		public static string Quote(string _sValue)
		{
			// A null value becomes an empty string literal, not JSON null.
			return new JsonData(_sValue ?? string.Empty).ToJson();
		}
		#endregion
	}
}
