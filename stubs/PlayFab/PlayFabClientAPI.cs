// Stand-in for the PlayFab SDK's PlayFabClientAPI: each call is answered on a later frame, as over a network,
// by the in-memory server (PlayFabServer), through a hidden "PlayFabHttp" object that the frame loop updates.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(false, http =>
			{
				// No title ID is asked for or sent here, while the SDK takes it from
				// PlayFabSettings and refuses to log in without one.
				LoginResult result = http.Server.Login(request.AndroidDeviceId, request.CreateAccount == true);
				http.PlayFabId = result.PlayFabId;
				return result;
			}, resultCallback, errorCallback);
		}

		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new GetCatalogItemsResult { Catalog = http.Server.GetCatalog() }, resultCallback, errorCallback);
		}

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new GetTitleDataResult { Data = http.Server.GetTitleData(request.Keys) }, resultCallback, errorCallback);
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new GetUserDataResult { Data = http.Server.GetUserData(request.Keys, false) }, resultCallback, errorCallback);
		}

		public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new GetUserDataResult { Data = http.Server.GetUserData(request.Keys, true) }, resultCallback, errorCallback);
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http =>
			{
				http.Server.UpdateUserData(request.Data, request.KeysToRemove);
				return new UpdateUserDataResult();
			}, resultCallback, errorCallback);
		}

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new GetPlayerStatisticsResult { Statistics = http.Server.GetStatistics(request.StatisticNames) }, resultCallback, errorCallback);
		}

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http =>
			{
				http.Server.UpdateStatistics(request.Statistics ?? new List<StatisticUpdate>());
				return new UpdatePlayerStatisticsResult();
			}, resultCallback, errorCallback);
		}

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => http.Server.GetInventory(), resultCallback, errorCallback);
		}

		public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new ConsumeItemResult { ItemInstanceId = request.ItemInstanceId, RemainingUses = http.Server.ConsumeItem(request.ItemInstanceId, request.ConsumeCount) }, resultCallback, errorCallback);
		}

		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new PurchaseItemResult { Items = http.Server.PurchaseItem(request.ItemId, request.VirtualCurrency, request.Price) }, resultCallback, errorCallback);
		}

		public static void StartPurchase(StartPurchaseRequest request, Action<StartPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new StartPurchaseResult { OrderId = http.Server.StartPurchase(request.Items) }, resultCallback, errorCallback);
		}

		public static void PayForPurchase(PayForPurchaseRequest request, Action<PayForPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http =>
			{
				http.Server.PayForPurchase(request.OrderId, request.Currency);
				return new PayForPurchaseResult { OrderId = request.OrderId };
			}, resultCallback, errorCallback);
		}

		public static void ConfirmPurchase(ConfirmPurchaseRequest request, Action<ConfirmPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new ConfirmPurchaseResult { OrderId = request.OrderId, Items = http.Server.ConfirmPurchase(request.OrderId) }, resultCallback, errorCallback);
		}

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => http.Server.ExecuteCloudScript(request.FunctionName, request.FunctionParameter), resultCallback, errorCallback);
		}

		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http =>
			{
				http.Server.ValidateGooglePlayPurchase(request.ReceiptJson, request.Signature);
				return new ValidateGooglePlayPurchaseResult();
			}, resultCallback, errorCallback);
		}

		public static void GetPlayFabIDsFromGameCenterIDs(GetPlayFabIDsFromGameCenterIDsRequest request, Action<GetPlayFabIDsFromGameCenterIDsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Send(true, http => new GetPlayFabIDsFromGameCenterIDsResult { Data = http.Server.GetPlayFabIDsFromGameCenterIDs(request.GameCenterIDs) }, resultCallback, errorCallback);
		}
	}

	/// <summary>
	/// Carries the calls: each is answered, in the order sent, in the first frame after the one it was sent
	/// in. A fresh game (after PlayerLoop.Reset) gets a fresh object, session and server.
	/// </summary>
	internal class PlayFabHttp : MonoBehaviour
	{
		private static PlayFabHttp _current;
		private readonly Queue<KeyValuePair<int, Action>> _pending = new Queue<KeyValuePair<int, Action>>();

		internal PlayFabServer Server;
		internal string PlayFabId;

		internal static PlayFabHttp Current
		{
			get
			{
				if (_current == null)
				{
					var go = new GameObject("PlayFabHttp");
					DontDestroyOnLoad(go);
					_current = go.AddComponent<PlayFabHttp>();
					_current.Server = new PlayFabServer();
				}
				return _current;
			}
		}

		internal static void Send<T>(bool needsLogin, Func<PlayFabHttp, T> call, Action<T> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp http = Current;
			http._pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, () =>
			{
				T result;
				try
				{
					// A call made before login reaches errorCallback on a later frame here, as
					// NotAuthenticated, while the SDK throws a PlayFabException at once from the
					// call itself.
					if (needsLogin && http.PlayFabId == null)
					{
						throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
					}
					result = call(http);
				}
				catch (PlayFabException e)
				{
					http.Server.Rollback();
					if (errorCallback != null) errorCallback(e.ToError());
					return;
				}
				if (resultCallback != null) resultCallback(result);
			}));
		}

		private void Update()
		{
			while (_pending.Count > 0 && _pending.Peek().Key < Time.frameCount)
			{
				Action answer = _pending.Dequeue().Value;
				try
				{
					answer();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
