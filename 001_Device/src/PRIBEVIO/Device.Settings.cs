/*
 * Sends settings changes and queries to the device as request messages and returns the typed
 * replies. Each method fills a request payload, awaits EnqueueMessageWithTimeoutAndRetry with the
 * response message it expects, and hands back the result. When DeviceAPI.g_LogAPI is set, it
 * writes log lines before and after the call. Methods guarded by Info.HasFeature return a
 * placeholder value without sending anything when the feature is absent. The file also declares
 * enums for the network interface, connection state, event handler kinds and actions that the
 * other parts of Device use.
 */
using System;
using System.Threading.Tasks;
using App.Messaging;
using App.Text;
using PRIBEVIO.Messaging;
using Newtonsoft.Json.Linq;

namespace PRIBEVIO
{
	public abstract partial class Device : IComparable
	{
		#region 【内部メソッド】

		/// <summary>
		/// Sets the club mode: ball and club when ballAndClub is true, else ball only
		/// </summary>
		/// <returns></returns>
		internal async Task<bool> SetClubModeAsync(bool ballAndClub)
		{
			// The current mode comes from the cached statusData, not from the device, and true
			// means BallAndClub.
			var isBallAndClub = statusData.BallClubMode == StatusData.ClubMode.BallAndClub;
			if (isBallAndClub == ballAndClub)
			{
				// When the requested mode already matches, this line is logged even with g_LogAPI
				// off, but the request is still sent below.
				DeviceAPI.WriteLog(string.Format(StringTable.GetString903(), isBallAndClub, ballAndClub, ballAndClub), false, false, false, StringTable.CachedString4(), false);
			}

			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(string.Format(StringTable.GetString904(), isBallAndClub, ballAndClub), false, false, false, StringTable.CachedString4(), false);
			}

			var message = new Payloads.SetClubModeRequest();
			message.SetClubMode(ballAndClub);
			// The await yields the bool result matched to SetClubModeResponse, and
			// ConfigureAwait(false) lets the rest run without resuming on the caller's
			// synchronization context.
			var response = await EnqueueMessageWithTimeoutAndRetry<bool>(message, Messages.SetClubModeResponse).ConfigureAwait(false);

			// statusData is read again after the reply, so the check uses whatever mode it holds
			// by then. For example, with ballAndClub true, a true response and a cache still in
			// ball-only mode select GetString906, the same text a false response gets.
			var mode = statusData.BallClubMode == StatusData.ClubMode.BallAndClub;
			var outcomeText = (!response || ballAndClub != mode)
				? StringTable.GetString906()
				: StringTable.GetString905();

			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(string.Format(StringTable.GetString907(), response, isBallAndClub, ballAndClub, mode, outcomeText), false, false, false, StringTable.CachedString4(), false);
			}

			// Only the reply decides the return value; a mismatch between the requested and cached
			// mode changes just the logged text.
			return response;
		}

		/// <summary>
		/// スリープ状態の設定
		/// </summary>
		/// <param name="mode">スリープ状態</param>
		/// <returns>設定結果</returns>
		internal async Task<SetSleepModeResponseResult> SetSleepModeAsync(SleepMode mode)
		{
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString908(), false, false, false, StringTable.CachedString4(), false);
			}
			var data = new Payloads.SetSleepModeRequest();
			data.SleepMode = mode;
			// The reply is returned as it comes, with no check of its value here.
			var result = await EnqueueMessageWithTimeoutAndRetry<SetSleepModeResponseResult>(data, Messages.SetSleepModeResponse).ConfigureAwait(false);
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString909(), false, false, false, StringTable.CachedString4(), false);
			}
			return result;
		}

		/// <summary>
		/// パッティングモードの設定
		/// </summary>
		/// <param name="enabled">新しい状態</param>
		internal async Task<uint> SetPuttingModeAsync(bool enabled)
		{
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString910(), false, false, false, StringTable.CachedString4(), false);
			}
			var data = new Payloads.SetPuttingModeRequest();
			data.SetPuttingMode(enabled);
			// The reply is read as a SetPuttingModeReader, and only its response code is passed
			// back to the caller.
			var result = await EnqueueMessageWithTimeoutAndRetry<Payloads.SetPuttingModeReader>(data, Messages.SetPuttingModeResponse).ConfigureAwait(false);
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString911(), false, false, false, StringTable.CachedString4(), false);
			}
			return result.GetResponseCode();
		}

		/// <summary>
		/// トラッキングモードの設定
		/// </summary>
		/// <param name="newTrackMode">新しい状態</param>
		internal async Task<TrackModeResponse> SetTrackingModeAsync(TrackingMode newTrackMode)
		{
			// Without the TRACKING_MODE feature nothing is sent. The caller gets InvalidParam, and
			// the device description is logged whether or not g_LogAPI is set.
			if (Info.HasFeature(DeviceInfo.DeviceFeature.TRACKING_MODE) == false)
			{
				DeviceAPI.WriteLog(StringTable.GetString912() + ToString(false), false, false, false, StringTable.CachedString4(), false);
				return TrackModeResponse.InvalidParam;
			}

			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(string.Format(StringTable.GetString913(), newTrackMode), false, false, false, StringTable.CachedString4(), false);
			}
			var data = new Payloads.SetTrackingModeRequest();
			data.TrackingMode = newTrackMode;
			var result = await EnqueueMessageWithTimeoutAndRetry<TrackModeResponse>(data, Messages.SetTrackModeResponse).ConfigureAwait(false);
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(string.Format(StringTable.GetString914(), result), false, false, false, StringTable.CachedString4(), false);
			}
			return result;
		}

		/// <summary>
		/// トラッキング状態を取得
		/// </summary>
		public async Task<TrackingStatus> GetTrackModeAsync()
		{
			// A device without TRACKING_MODE gets a newly constructed TrackingStatus instead of a
			// reply, and the log line is written regardless of g_LogAPI.
			if (Info.HasFeature(DeviceInfo.DeviceFeature.TRACKING_MODE) == false)
			{
				DeviceAPI.WriteLog(StringTable.GetString915() + ToString(false), false, false, false, StringTable.CachedString4(), false);
				return new TrackingStatus();
			}

			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString916(), false, false, false, StringTable.CachedString4(), false);
			}
			var result = await EnqueueMessageWithTimeoutAndRetry<TrackingStatus>(new TrackModeMessage(), Messages.GetTrackModeResponse).ConfigureAwait(false);
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(string.Format(StringTable.GetString917(), result), false, false, false, StringTable.CachedString4(), false);
			}
			return result;
		}

		/// <summary>
		/// サブスクリプション情報を取得
		/// </summary>
		public async Task<SubscriptionInfo> GetSubscriptionInfoAsync()
		{
			// Without GET_SUBSCRIPTION the result is a SubscriptionInfo built from null, while a
			// null reply below makes the method return null itself, so callers must handle both
			// empty forms.
			if (Info.HasFeature(DeviceInfo.DeviceFeature.GET_SUBSCRIPTION) == false)
			{
				return new SubscriptionInfo(null);
			}

			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString918(), false, false, false, StringTable.CachedString4(), false);
			}
			var sub = await EnqueueMessageWithTimeoutAndRetry<SubscriptionReader>(new SubscriptionInfoMessage(), Messages.GetSubscriptionInfoResponse).ConfigureAwait(false);
			if (sub == null)
			{
				return null;
			}
			// The reply's GetData text is parsed as a JSON object; JObject.Parse throws on text
			// that is not one, and that exception leaves this method.
			var info = new SubscriptionInfo(JObject.Parse(sub.GetData()));
			// This line is logged even when g_LogAPI is off, using the string form of the parsed
			// info.
			DeviceAPI.WriteLog(string.Format(StringTable.GetString919(), info), false, false, false, StringTable.CachedString4(), false);
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString920(), false, false, false, StringTable.CachedString4(), false);
			}
			return info;
		}

		/// <summary>
		/// set Network infomation
		/// </summary>
		/// <param name="networkInterface">BT or wifi</param>
		/// <param name="wifiEnabled">use networkInterface</param>
		/// <param name="ssid">SSID</param>
		/// <param name="password">password</param>
		/// <param name="autoConnect">Save to AP list</param>
		internal async Task<SetNetworkInfoResponse> SetNetworkInfoAsync(NetworkInterface networkInterface, bool wifiEnabled, string ssid, string password, bool autoConnect)
		{
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString921(), false, false, false, StringTable.CachedString4(), false);
			}

			// All five fields are set before encryption so that they end up inside the encrypted
			// payload.
			var data = new NetworkInfoMessage();
			data.SetInterface(networkInterface);
			data.SetEnabled(wifiEnabled);
			data.SetAccessPoint(ssid);
			data.SetPassword(password);
			data.SetAutoConnect(autoConnect);
			// If EncryptMessage returns null, the call stops with an exception and no request is
			// queued.
			var message = EncryptMessage(data) ?? throw new Exception(StringTable.GetString922());
			// The encrypted message is sent in place of the plain NetworkInfoMessage, and the
			// reply is typed as SetNetworkInfoResponse.
			var result = await EnqueueMessageWithTimeoutAndRetry<SetNetworkInfoResponse>(message, Messages.SetNetworkInfoResponse).ConfigureAwait(false);
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString923(), false, false, false, StringTable.CachedString4(), false);
			}
			return result;
		}

		/// <summary>
		/// 生データを送信
		/// </summary>
		/// <param name="data">送信データ</param>
		internal async Task<Payloads.RawResponse> SendRawDataAsync(byte[] data)
		{
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString924(), false, false, false, StringTable.CachedString4(), false);
			}
			// The raw bytes are carried in an UnlockDeviceRequest and the reply is matched to
			// UnlockDeviceResponse, so this path sends them as the unlock key payload.
			var request = new Payloads.UnlockDeviceRequest();
			request.WriteUnlockKey(data);
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString925(), false, false, false, StringTable.CachedString4(), false);
			}
			// The reply is returned as a RawResponse without being inspected here.
			var result = await EnqueueMessageWithTimeoutAndRetry<Payloads.RawResponse>(request, Messages.UnlockDeviceResponse).ConfigureAwait(false);
			if (DeviceAPI.g_LogAPI)
			{
				DeviceAPI.WriteLog(StringTable.GetString926(), false, false, false, StringTable.CachedString4(), false);
			}
			return result;
		}

		#endregion // 【内部メソッド】

		#region 【列挙体】

		/// <summary>
		/// ネットワーク種類
		/// </summary>
		public enum NetworkInterface : byte
		{
			/// <summary>ネットワーク種類 - Wi-Fi</summary>
			NetworkInterfaceWifi = 0x01,
			/// <summary>ネットワーク種類 - Bluetooth</summary>
			NetworkInterfaceBT = 0x03,
		}

		/// <summary>
		/// 状態
		/// </summary>
		protected enum State
		{
			/// <summary>初期状態</summary>
			Initial,
			/// <summary>接続処理中</summary>
			Connecting,
			/// <summary>接続中</summary>
			Connected,
			/// <summary>再接続条件確認中</summary>
			TryReconnect,
			/// <summary>再接続中</summary>
			ReFindDevice,
			/// <summary>再接続中</summary>
			Reconnecting,
			/// <summary>切断処理中</summary>
			Closing,
			/// <summary>切断済み</summary>
			Closed,
		}

		/// <summary>
		/// イベントハンドラの種類
		/// </summary>
		protected enum EventHandlerType : ushort
		{
			/// <summary>デバイス接続通知</summary>
			OnConnect,
			/// <summary>デバイス切断通知</summary>
			OnDisconnect,
			/// <summary>ステータスデータ通知</summary>
			OnStatusData,
			/// <summary>ボール初速データ通知</summary>
			OnBallLaunch,
			/// <summary>ボール補足データ通知</summary>
			OnSpinData,
			/// <summary>クラブ計測データ通知</summary>
			OnClubData,
			/// <summary>クラブモード(PuttBallLaunch)データ通知</summary>
			OnPuttBallLaunch,
			/// <summary>クラブモード(PuttBall)データ通知</summary>
			OnPuttBallData,
			/// <summary>クラブモード(PuttDownSwing)データ通知</summary>
			OnPuttDownSwingData,
			/// <summary>デバイスアサート通知</summary>
			OnDeviceAssertData,
		}

		/// <summary>
		/// 動作
		/// </summary>
		protected enum Action
		{
			/// <summary>
			/// These members take the implicit values 0 to 5 in declaration order, so inserting or
			/// reordering one shifts the numbers of those after it.
			/// </summary>
			Connect,
			Connected,
			Disconnect,
			OnDisconnect,
			Error,
			FoundDevice
		}

		#endregion // 【列挙体】
	}
}
