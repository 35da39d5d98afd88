/*
 * Decodes each incoming device message by the type in its header, updates the device's cached
 * state from the payload, and passes the result on as a queued event, a completed pending request,
 * or a forwarded shot record. HandleMessage dispatches every message type. Reply types set
 * replyReceived and go through NotifyListeners, which finds the waiting completion source and
 * completes it on a worker task. Unsolicited shot, status and mode messages go to QueueEvent
 * instead. StateTransition moves the connection state under queueLock, and ValidStateForIO reads
 * that state to decide whether I/O may go ahead.
 */
using PRIBEVIO.Messaging;
using App.Text;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Timers;
using static PRIBEVIO.Device;

namespace PRIBEVIO
{
	public abstract partial class Device : IComparable
	{
		private static readonly PRIBEVIO.Messaging.VersionData signatureVersion = new PRIBEVIO.Messaging.VersionData(2u, 2u, 0u, 13u);
		private static readonly Int32 retryLimit = 20;
		/// <summary>
		/// Firmware bound for the GC3 club-mode workaround in HandleMessage: a club-mode change
		/// raises a status event itself only when the device is a GC3 and its CurrentVersion is at
		/// or below 1.6.0.0.
		/// </summary>
		private static readonly PRIBEVIO.Messaging.VersionData gc3MinimumVersion = new PRIBEVIO.Messaging.VersionData(1u, 6u, 0u, 0u);
		internal static Int32 instanceCount = 0;

		/// <summary>
		/// Writes the callback trace only while DeviceAPI.g_LogCallback is set; otherwise the
		/// message is dropped.
		/// </summary>
		internal static void LogCallback(string funcMsg)
		{
			if (DeviceAPI.g_LogCallback)
			{
				DeviceAPI.WriteLog(funcMsg, false, false, false, StringTable.CachedString4(), false);
			}
		}

		#region Communication
		/// <summary>
		/// Logs whether an event named by context.name had a subscriber and returns hasHandler
		/// unchanged, so a caller can log and branch in one expression.
		/// </summary>
		private Boolean ReportResult(bool hasHandler, ref EventContext context)
		{
			if (hasHandler)
			{
				LogCallback($"{StringTable.StringAt425()}{context.name}{StringTable.CachedString119()}{ToString(false)}");
			}
			else
			{
				DeviceAPI.WriteLog($"{StringTable.CachedString263()}{context.name}{StringTable.StringAt426()}", false, false, false, StringTable.CachedString4(), false);
			}
			return hasHandler;
		}

		/// <summary>
		/// Picks the format by the Minutes component of the stopwatch's elapsed time. For example,
		/// 2.345 s has Minutes 0, so the seconds/milliseconds format gets 2 and 345; 1 min 5.2 s
		/// uses the three-argument format with 1, 5 and 200.
		/// </summary>
		private string FormatElapsed(ref EventContext context)
		{
			TimeSpan t = context.stopwatch.Elapsed;
			if (t.Minutes == 0)
			{
				return $"{String.Format(StringTable.StringAt427(), t.Seconds, t.Milliseconds)}";
			}
			else
			{
				return $"{String.Format(StringTable.StringAt428(), t.Minutes, t.Seconds, t.Milliseconds)}";
			}
		}

		/// <summary>
		/// Mirrors each hit-zone pixel horizontally as X' = horWidth - X and keeps Y. For example,
		/// with horWidth 640, (100, 50) becomes (540, 50). The result is a new list, and the input
		/// is left untouched.
		/// </summary>
		private List<HitZoneData.PixelPoint> ShiftPixels(List<HitZoneData.PixelPoint> msgPixelList, UInt16 horWidth)
		{
			List<HitZoneData.PixelPoint> new_shotTypeHitZone = new List<HitZoneData.PixelPoint>();
			HitZoneData.PixelPoint curHZP_GC3_XC3 = new HitZoneData.PixelPoint();
			int tmp;

			foreach (HitZoneData.PixelPoint curHLP in msgPixelList)
			{
				// The difference is computed in int, not UInt16, so an X greater than horWidth
				// shows up as a negative value instead of wrapping around.
				tmp = horWidth - curHLP.X;
				// On the first pixel past horWidth the whole list is returned unchanged, not a
				// partly mirrored one, so callers get either every point shifted or none.
				if (tmp < 0)
				{
					DeviceAPI.WriteLog(StringTable.StringAt433() + ToString(false), false, false, false, StringTable.CachedString4(), false);
					//negative pixel location so exit
					return msgPixelList;
				}

				curHZP_GC3_XC3.X = (UInt16)tmp;
				curHZP_GC3_XC3.Y = curHLP.Y;

				// With ReversedZoneOrder, each point is inserted at the front, which also reverses
				// the order: [A, B, C] comes out as [C', B', A']. Otherwise the input order is
				// kept.
				if (Info.HasFeature(DeviceInfo.DeviceFeature.ReversedZoneOrder))
				{
					new_shotTypeHitZone.Insert(0, curHZP_GC3_XC3);
				}
				else
				{
					new_shotTypeHitZone.Add(curHZP_GC3_XC3);
				}
			}
			return new_shotTypeHitZone;
		}

		/// <summary>
		/// Swaps two entries of the list in place. Both indices must be valid for the list, or the
		/// indexer throws before anything is changed.
		/// </summary>
		internal static void SwapPixels(List<HitZoneData.PixelPoint> hitZone, int element1, int element2)
		{
			HitZoneData.PixelPoint temp_XYpair = hitZone[element1];
			hitZone[element1] = hitZone[element2];
			hitZone[element2] = temp_XYpair;
		}

		/// <summary>
		/// Hands a decoded reply to whichever request is waiting for its type. The payload is
		/// wrapped in a PendingResponse, ValidDHMessageQueued supplies that request's completion
		/// source, and CompletionContext.Complete is run on a thread-pool task so listener code
		/// doesn't run on the receive path.
		/// </summary>
		private void NotifyListeners(Messages msgType, object data, ref MessageContext context)
		{
			//Initialize variables
			PendingResponse pending = new PendingResponse();
			pending.result = data;
			string messageType = Message.ToString(msgType);
			//Determine if we should log this message because of its type
			bool isPing = (msgType == Messages.PingResponse);
			bool isStatus = (msgType == Messages.StatusChangedMessage);
			// A type is forced into the log when timing logging is on or the type's numeric value
			// is in DeviceAPI.messageFilter. Forced types ignore the ping and status switches.
			bool forced = DeviceAPI.logTimings || DeviceAPI.messageFilter.Contains((UInt16)msgType);
			// && binds tighter than ||, so this reads forced || (logErrors && ...). Unlike
			// HandleMessage, unforced logging here also needs DeviceAPI.logErrors.
			bool log = forced || DeviceAPI.logErrors && !(isPing && !DeviceAPI.g_LogPing) &&
					   !(isStatus && !DeviceAPI.g_LogStatus);

			if (log)
			{
				DeviceAPI.WriteLog($"{StringTable.StringAt434()}{messageType}", false, false, false, StringTable.CachedString4(), false);
			}

			//Try to find queued message
			if (ValidDHMessageQueued(msgType, out pending.completionSource))
			{
				// Reached only when a request for this message type was found queued. The
				// completion source that lookup set on pending becomes the holder that Complete
				// will use.
				CompletionContext completion = new CompletionContext();
				completion.holder = pending;

				if (log)
				{
					DeviceAPI.WriteLog($"{StringTable.StringAt435()}{messageType}", false, false, false, StringTable.CachedString4(), false);
				}

				//Check the TCS value
				if (completion.holder.completionSource == null)
				{
					// A queued entry with no completion source has nothing to complete, so the
					// reply is logged and dropped.
					DeviceAPI.WriteLog($"{StringTable.StringAt436()}{messageType}{StringTable.StringAt437()}", false, false, false, StringTable.CachedString4(), false);
					return;
				}

				// completed starts false before Complete runs on the worker task.
				completion.completed = false;
				// Task.Run returns at once, so the waiter may be released after NotifyListeners
				// has already returned to HandleMessage.
				Task callbackThread = Task.Run(new System.Action(completion.Complete));

				// Only logs the task's status at the moment of the call, which may still be
				// pending; the early return skips nothing further.
				if (DeviceAPI.logErrors)
				{
					DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt438(), callbackThread?.Status, messageType)}", false, false, false, StringTable.CachedString4(), false);
					return;
				}
			}
			else
			{
				// No request was waiting. Non-ping replies, and forced pings, are always logged as
				// unmatched. Other unmatched pings are logged only when g_LogPing is on.
				if (!isPing | forced)
				{
					DeviceAPI.WriteLog($"{StringTable.StringAt439()}{messageType}", false, false, false, StringTable.CachedString4(), false);
					return;
				}
				if (DeviceAPI.g_LogPing)
				{
					DeviceAPI.WriteLog($"{StringTable.StringAt440()}{messageType}", false, false, false, StringTable.CachedString4(), false);
				}
			}
		}

		/// <summary>
		/// Both branches return true, so callers' gated blocks run either way. The only effect is a
		/// log line when the length check in context.flag failed on a device with ExtendedFirmware.
		/// </summary>
		private bool CheckReplyAllowed(ref MessageContext context)
		{
			if (!context.flag && Info.HasFeature(DeviceInfo.DeviceFeature.ExtendedFirmware))
			{
				DeviceAPI.WriteLog(StringTable.StringAt441() + context.message.ToString() + StringTable.CachedString119() + ToString(false), false, false, false, StringTable.CachedString4(), false);
				return true;
			}
			return true;
		}

		/// <summary>
		/// Called by derived device objects on each new message
		/// </summary>
		/// <param name="msg"></param>
		internal void HandleMessage(Message msg, bool lenOk)
		{
			// The context groups the device, the message and the length-check result so it can be
			// passed by ref to CheckReplyAllowed and NotifyListeners.
			MessageContext context = default;
			context.device = this;
			context.flag = lenOk;
			context.message = msg;

			// The message type comes from the header alone; every payload reader below receives
			// the raw Data() bytes.
			Messages msgType = context.message.TypeFromHeader();

			// Determine whether or not to log the message...
			bool isPing = (msgType == Messages.PingResponse);
			bool isStatus = (msgType == Messages.StatusChangedMessage);
			bool forced = DeviceAPI.logTimings || DeviceAPI.messageFilter.Contains((UInt16)msgType);
			// The same log choice as in NotifyListeners but without needing logErrors: anything
			// but an unwanted ping or status message is logged.
			bool log = forced || (!(isPing && !DeviceAPI.g_LogPing) && !(isStatus && !DeviceAPI.g_LogStatus));

			// Set for every message, known or not, before dispatch.
			messageReceived = true;

			if (log)
			{
				string logMsg = $"{StringTable.StringAt379()}{context.message.ToString()}{StringTable.CachedString119()}{ToString(false)}";

				// A forced log line also includes the full payload rendered as a string and hex.
				logMsg += forced ? $"{StringTable.CachedString158()}{Message.ByteArrayToStringAndHex(context.message.Data(), 0, -1, true)}" : "";

				DeviceAPI.WriteLog(logMsg, false, false, false, StringTable.CachedString4(), false);
			}

			// Reply types set replyReceived and call NotifyListeners to release a waiting request.
			// Unsolicited types call QueueEvent. Shot data is also forwarded through
			// LicenseAPI.SendData when the device isn't license-blocked and DeviceAPI.SendShots is
			// on.
			switch (msgType)
			{
				case Messages.DeviceAssertMessage:

					// Assert, ball, spin, club and key-exchange messages pass through
					// CheckReplyAllowed; the putt messages below don't.
					if (CheckReplyAllowed(ref context))
					{
						App.Messaging.TrackModeReader assertReader = new(context.message.Data());
						DeviceAssertData dadata = assertReader.GetData();
						DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt380(), dadata)}", false, false, false, StringTable.CachedString4(), false);
						QueueEvent(EventHandlerType.OnDeviceAssertData, new DeviceAssertDataArgs(dadata));
					}
					break;

				case Messages.BallLaunchedMessage:

					if (CheckReplyAllowed(ref context))
					{
						Payloads.BallLaunchMessage launchMessage = new(context.message.Data());
						BallLaunch ball_data = launchMessage.ReadBallLaunch();
						DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt381(), ball_data)}", false, false, false, StringTable.CachedString4(), false);

						// Ball and club data are not raised or forwarded while isSpeedTraining is
						// set, which is the speed-training flag set from status and club-mode
						// messages. Spin and putt data are not gated this way.
						if (!isSpeedTraining)
						{
							QueueEvent(EventHandlerType.OnBallLaunch, new BallLaunchArgs(ball_data));
							// Forwards with Info.CurrentVersion, which the GetVersionResponse case
							// sets, so shots forwarded before a version reply carry whatever
							// version was there before.
							if (!isLicenseBlocked && DeviceAPI.SendShots) LicenseAPI.SendData(ball_data, this, Info.CurrentVersion);
						}
					}
					break;

				case Messages.SpinDataMessage:

					if (CheckReplyAllowed(ref context))
					{
						Payloads.SpinDataMessage2 spinMessage = new(context.message.Data());
						SpinData spin_data = spinMessage.ReadSpinData();
						DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt382(), spin_data)}", false, false, false, StringTable.CachedString4(), false);
						QueueEvent(EventHandlerType.OnSpinData, new SpinDataArgs(spin_data));
						if (!isLicenseBlocked && DeviceAPI.SendShots) LicenseAPI.SendData(spin_data, this, Info.CurrentVersion);
					}
					break;

				case Messages.ClubDataMessage:

					if (CheckReplyAllowed(ref context))
					{
						Payloads.ClubDataMessage2 clubMessage = new(context.message.Data());
						ClubData club_data = clubMessage.ReadClubData();
						DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt383(), club_data)}", false, false, false, StringTable.CachedString4(), false);

						if (!isSpeedTraining)
						{
							QueueEvent(EventHandlerType.OnClubData, new ClubDataArgs(club_data));
							if (!isLicenseBlocked && DeviceAPI.SendShots) LicenseAPI.SendData(club_data, this, Info.CurrentVersion);
						}
					}
					break;

				case Messages.PuttBallLaunchMessage:
					// The putt cases are not gated by CheckReplyAllowed or isSpeedTraining; they
					// always raise their event.
					Payloads.PuttBallLaunchMessage2 puttLaunchMessage = new(context.message.Data());
					PuttBallLaunch putt_data = puttLaunchMessage.ReadPuttBallLaunch();
					DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt384(), putt_data)}", false, false, false, StringTable.CachedString4(), false);
					QueueEvent(EventHandlerType.OnPuttBallLaunch, new PuttBallLaunchArgs(putt_data));
					if (!isLicenseBlocked && DeviceAPI.SendShots) LicenseAPI.SendData(putt_data, this, Info.CurrentVersion);
					break;

				case Messages.PuttBallDataMessage:
					Payloads.PuttBallDataMessage2 puttBallMessage = new(context.message.Data());
					PuttBallData putt_ball_data = puttBallMessage.ReadPuttBallData();
					DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt385(), putt_ball_data)}", false, false, false, StringTable.CachedString4(), false);
					QueueEvent(EventHandlerType.OnPuttBallData, new PuttBallDataArgs(putt_ball_data));
					if (!isLicenseBlocked && DeviceAPI.SendShots) LicenseAPI.SendData(putt_ball_data, this, Info.CurrentVersion);
					break;

				case Messages.PuttDownSwingDataMessage:
					Payloads.PuttDownSwingMessage swingMessage = new(context.message.Data());
					PuttDownSwingData putt_down_data = swingMessage.ReadSwingData();
					DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt386(), putt_down_data)}", false, false, false, StringTable.CachedString4(), false);
					QueueEvent(EventHandlerType.OnPuttDownSwingData, new PuttDownSwingDataArgs(putt_down_data));
					if (!isLicenseBlocked && DeviceAPI.SendShots) LicenseAPI.SendData(putt_down_data, this, Info.CurrentVersion);
					break;

				case Messages.GetAltimeterResponse:
					Payloads.AltimeterMessage altimeterMessage = new(context.message.Data());
					// The decoded values are kept in altimeterData, while listeners get the reader
					// object itself.
					altimeterData = altimeterMessage.ReadAltimeterData();
					DeviceAPI.WriteLog($"{StringTable.StringAt387()}{altimeterData.ToString()}", false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, altimeterMessage, ref context);
					break;

				case Messages.GetHitZoneResponse:
					Payloads.HitZoneReader hitZoneReader = new(context.message.Data());
					hitZoneInfo = hitZoneReader.GetHitZone();
					DeviceAPI.WriteLog($"{StringTable.StringAt388()}{hitZoneInfo.ToString()}", false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, hitZoneReader, ref context);
					break;

				case Messages.GetVersionResponse:

					Payloads.VersionDataResponse versionResponse = new(context.message.Data(), 0);
					// CurrentVersion is stored first; the two firmware strings derive from it. It
					// is also read later by shot forwarding and by the GC3 club-mode check.
					Info.CurrentVersion = versionResponse.ReadVersion();

					bool extendedFirmware = Info.HasFeature(DeviceInfo.DeviceFeature.ExtendedFirmware);

					Info.Firmware = Info.CurrentVersion.ToString(false, extendedFirmware);
					Info.FirmwareLong = Info.CurrentVersion.ToString(true, extendedFirmware);

					DeviceAPI.WriteLog($"{StringTable.StringAt389()}{Info.Firmware}{StringTable.StringAt390()}{Info.FirmwareLong}{StringTable.CachedString134()}", false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, versionResponse, ref context);
					break;

				case Messages.GetLastShotResponse:

					Payloads.LastBallMessage lastBallMessage = new(context.message.Data());
					lastBallLaunch = lastBallMessage.ReadBallLaunch();
					DeviceAPI.WriteLog(StringTable.StringAt391() + lastBallLaunch.ToString(), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, lastBallLaunch, ref context);
					break;

				case Messages.PingRequest:

					Payloads.PingRequest2 pingRequest = new(context.message.Data());
					// The reply token is the bitwise complement of the request token; for example,
					// 0x0000FFFF is answered with 0xFFFF0000. It is sent straight back, and no
					// listener is notified.
					UInt32 ping_ret = ~pingRequest.ReadPingToken();

					// Write back a ping response with a 4-byte payload equal to the inverse of the ping request
					Payloads.PingMessage pingResponse = new();
					pingResponse.WriteToken(ping_ret);
					Send(pingResponse);
					break;

				case Messages.PingResponse:

					Payloads.PingMessage pingMessage = new(context.message.Data());
					// Validity is decided by the ping payload itself, and the flag is stored
					// before any waiter is released.
					isPingValid = pingMessage.IsPingValid();
					replyReceived = true;
					NotifyListeners(msgType, pingMessage, ref context);
					break;

				case Messages.ResetDeviceResponse:

					// The device's reset result is stored as read. The log records only whether it
					// equals 1.
					resetResult = new Payloads.ResetDeviceReader(context.message.Data()).GetResult();
					DeviceAPI.WriteLog(StringTable.StringAt392() + (resetResult == 1u).ToString(), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, resetResult, ref context);
					break;

				case Messages.GetHandednessResponse:

					Payloads.HandednessReader handednessReader = new(context.message.Data());
					isRightHanded = handednessReader.GetHandedness();
					DeviceAPI.WriteLog(StringTable.StringAt393() + (isRightHanded ? StringTable.StringAt395() : StringTable.StringAt394()), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, isRightHanded, ref context);
					break;

				case Messages.SetHandednessResponse:

					App.Messaging.HandednessPayload set = new(context.message.Data());
					bool rightHanded = set.GetData();
					DeviceAPI.WriteLog(StringTable.StringAt396() + (rightHanded ? StringTable.StringAt398() : StringTable.StringAt397()), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, rightHanded, ref context);
					break;

				case Messages.HandednessChangedMessage:

					Payloads.HandednessChangeMessage hand = new(context.message.Data());
					// An unsolicited handedness change updates isRightHanded but raises no event
					// and doesn't set replyReceived.
					isRightHanded = hand.GetHandedness();
					DeviceAPI.WriteLog(hand.ToString(), false, false, false, StringTable.CachedString4(), false);
					break;

				case Messages.ClubModeChangedMessage:

					// The previous club and speed-training flags are kept for the change check and
					// for the log line.
					bool clubOld = clubModeOn;
					bool trainingOld = isSpeedTraining;
					App.Messaging.ClubModeReader changed = new(context.message.Data());
					bool club = changed.IsClubMode();
					bool speedTraining = changed.IsSpeedTraining(); // indicates speed training mode

					bool clubChanged = false;
					// While speed training is on, the reported club flag is ignored and the old
					// club mode is kept, so clubChanged stays false. Leaving speed training
					// applies the new club flag to both clubModeOn and statusData.
					if (speedTraining)
					{
						club = clubOld;
						isSpeedTraining = true;
					}
					else
					{
						clubChanged = clubOld != club;

						clubModeOn = club;
						statusData.BallClubMode = clubModeOn ? StatusData.ClubMode.BallAndClub : StatusData.ClubMode.BallOnly;
						isSpeedTraining = false;
					}

					DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt399(), changed, clubOld, club, trainingOld, speedTraining)}", false, false, false, StringTable.CachedString4(), false);
					bool gc3 = IsGC3Device();
					if (clubChanged && (gc3 && Info.CurrentVersion <= gc3MinimumVersion))
					{
						DeviceAPI.WriteLog(StringTable.StringAt400(), false, false, false, StringTable.CachedString4(), false);
						QueueEvent(EventHandlerType.OnStatusData, new StatusDataArgs(statusData));
					}
					break;

				case Messages.GetPuttingModeResponse:

					Payloads.GetPuttingModeResponseMessage putt = new(context.message.Data());
					isPuttingMode = putt.GetPuttingMode();
					DeviceAPI.WriteLog(StringTable.StringAt401() + isPuttingMode.ToString(), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					// GetPuttingMode is read again for the listener, so the cached field and the
					// notified value come from the same reader.
					NotifyListeners(msgType, putt.GetPuttingMode(), ref context);
					break;

				case Messages.SetClubModeResponse:

					Payloads.SetClubModeReader clubModeReader = new(context.message.Data());
					clubModeSet = clubModeReader.IsSuccess();
					DeviceAPI.WriteLog(StringTable.StringAt402() + (clubModeSet ? StringTable.StringAt398() : StringTable.StringAt403()), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, clubModeSet, ref context);
					break;

				case Messages.SetPuttingModeResponse:

					Payloads.SetPuttingModeReader set_putt = new(context.message.Data());
					puttingModeResult = set_putt.GetResponseCode();
					DeviceAPI.WriteLog(StringTable.StringAt404() + puttingModeResult.ToString(), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, set_putt, ref context);
					break;

				case Messages.StatusChangedMessage:
				case Messages.GetStatusResponse:

					// The previous status and flags are kept so speed-training mode can restore
					// the club mode and so state changes can be detected.
					StatusData prev_status = statusData;
					bool prevRightHanded = isRightHanded;
					bool prevClubMode = clubModeOn;
					bool prevSpeedTraining = isSpeedTraining;

					Payloads.StatusMessage gsd = new(context.message.Data());
					statusData = gsd.GetStatus();

					// Handedness is taken from the status only when the device has the
					// StatusHandedness feature; otherwise isRightHanded keeps its last value.
					if (Info.HasFeature(DeviceInfo.DeviceFeature.StatusHandedness))
					{
						isRightHanded = statusData.Handedness == StatusData.ShotDirection.RightHanded;
					}

					// In speed training the club mode from the status is replaced by the previous
					// one, so a status event never reports a club-mode switch caused by speed
					// training.
					if (statusData.SpeedTrainingMode)
					{
						statusData.BallClubMode = prev_status.BallClubMode;
						isSpeedTraining = true;
					}
					else
					{
						// Track club mode changes received only from status messages...
						clubModeOn = (statusData.BallClubMode == StatusData.ClubMode.BallAndClub);
						isSpeedTraining = false;
					}

					// A change in handedness, club mode or speed training forces the status line
					// into the log even when status logging is off.
					bool stateChange = (prevRightHanded != isRightHanded) || (prevClubMode != clubModeOn) || (prevSpeedTraining != isSpeedTraining);

					if (log | stateChange)
					{
						DeviceAPI.WriteLog($"{String.Format(StringTable.StringAt405(), msgType, statusData)}", false, false, false, StringTable.CachedString4(), false);
					}

					// The event is skipped only when speed training was on both before and after.
					// Entering and leaving speed training are both reported, and so is every
					// status outside it.
					if (!(isSpeedTraining && prevSpeedTraining))
					{
						QueueEvent(EventHandlerType.OnStatusData, new StatusDataArgs(statusData));
					}

					// Both message types update state and raise the event, but only the requested
					// GetStatusResponse releases a waiting request.
					if (msgType == Messages.GetStatusResponse)
					{
						replyReceived = true;
						NotifyListeners(msgType, statusData, ref context);
					}

					break;

				case Messages.GetDeviceSignatureResponse:
					Payloads.ConnectResponse signatureResponse = new(context.message.Data());
					DeviceAPI.WriteLog(StringTable.StringAt406(), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, signatureResponse, ref context);
					break;

				case Messages.UnlockDeviceResponse:
					Payloads.RawResponse et = new(context.message.Data());
					isInitialized = et.Accepted();
					isClosing = et.Confirmed();
					timeOffset = et.Angle();
					DeviceAPI.WriteLog(String.Format(StringTable.StringAt407(), isInitialized, isClosing, timeOffset), false, false, false, StringTable.CachedString4(), false);
					replyReceived = true;
					NotifyListeners(msgType, et, ref context);
					break;

				// A message type given only by its numeric value is logged and otherwise ignored.
				case (Messages)4363:
					DeviceAPI.WriteLog(StringTable.StringAt408(), false, false, false, StringTable.CachedString4(), false);
					break;

				case Messages.NotSupportedMessage:
					Payloads.NotSupportedReader notSupported = new(context.message.Data());
					// The reader's error code is taken as the type of the request the device
					// rejected.
					Messages failed = (Messages)notSupported.GetErrorCode();
					DeviceAPI.WriteLog($"{StringTable.StringAt409()}{Message.ToString(failed)}{StringTable.CachedString119()}{ToString(false)}", false, false, false, StringTable.CachedString4(), false);

					// When a device-time request is rejected, the waiter for GetDeviceTimeResponse
					// is still completed, with a default-constructed DeviceTimeData instead of a
					// timeout.
					if (failed == Messages.GetDeviceTimeMessage)
					{
						try
						{
							DeviceTimeData ddev = new DeviceTimeData();
							NotifyListeners(Messages.GetDeviceTimeResponse, ddev, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt410(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
					}
					break;

				case Messages.GetTrackModeResponse:
					{
						Payloads.TrackingStatusReader ts = new(context.message.Data());
						trackingStatus = ts.GetTrackingStatus();
						replyReceived = true;
						// In this and the following reply cases, an exception thrown while
						// notifying is caught and logged, so one bad listener can't stop message
						// handling.
						try
						{
							NotifyListeners(msgType, ts.GetTrackingStatus(), ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						DeviceAPI.WriteLog(String.Format(StringTable.StringAt412(), ts.GetTrackingStatus()), false, false, false, StringTable.CachedString4(), false);
						break;
					}
				case Messages.SetTrackModeResponse:
					{
						Payloads.TrackModeResponse stms = new(context.message.Data());
						isTrackModeApplied = stms.Applied;
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, stms.ResponseCode, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						DeviceAPI.WriteLog(String.Format(StringTable.StringAt413(), stms.ResponseCode, stms.Applied), false, false, false, StringTable.CachedString4(), false);
						break;
					}
				case Messages.SetSleepModeResponse:
					{
						Payloads.SetSleepModeResponseMessage sleepResponse = new(context.message.Data());
						sleepModeResponse = sleepResponse.GetResult();
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, sleepResponse.GetResult(), ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}

						DeviceAPI.WriteLog(string.Format(StringTable.StringAt414(), sleepResponse.GetResult()), false, false, false, StringTable.CachedString4(), false);
						break;
					}
				case Messages.GetSleepModeResponse:
					{
						Payloads.SleepModeReader sleepReader = new(context.message.Data());
						sleepMode = sleepReader.GetSleepMode();
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, sleepReader, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}

						DeviceAPI.WriteLog(string.Format(StringTable.StringAt415(), sleepReader.GetSleepMode()), false, false, false, StringTable.CachedString4(), false);
						break;
					}
				case Messages.GetDeviceInfoResponse:
					{
						Payloads.DeviceInfoMessage gdi = new(context.message.Data());
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, gdi, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						break;
					}

				case Messages.GetDeviceSignatureDHResponse:
					{
						Signatures.DeviceSignatureDHReader gdsdh = new(context.message.Data());
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, gdsdh, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						break;
					}
				case Messages.UnlockDeviceDHResponse:
					{
						App.Messaging.RawDataResponse udndh = new(context.message.Data());
						isInitialized = udndh.Accepted();
						isClosing = udndh.Confirmed();
						timeOffset = udndh.Angle();
						DeviceAPI.WriteLog(String.Format(StringTable.StringAt416(), isInitialized, isClosing, timeOffset), false, false, false, StringTable.CachedString4(), false);
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, udndh, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						break;
					}
				case Messages.GetDeviceKeyExchangeResponse:
					if (CheckReplyAllowed(ref context))
					{
						Payloads.KeyExchangeReader prms = new Payloads.KeyExchangeReader(context.message.Data());
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, prms, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
					}
					break;

				case Messages.GetSubscriptionInfoResponse:
					{
						App.Messaging.SubscriptionReader subscription = new(context.message.Data());
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, subscription, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						break;
					}
				case Messages.HostPublicKeyResponse:
				case Messages.HostPublicKeyResponseX:
					{
						// The plain and X variants both store the host public key in sessionKey
						// before any waiter is released.
						Payloads.ByteArrayResponse hpk = new(context.message.Data());
						replyReceived = true;
						try
						{
							sessionKey = hpk.GetHostPublicKey();
							DeviceAPI.WriteLog(StringTable.StringAt417(), false, false, false, StringTable.CachedString4(), false);

							//Can be used in callback
							if (msgType == Messages.HostPublicKeyResponseX)
							{
								// The X variant completes its waiter through NotifyListeners, so
								// on a worker task.
								NotifyListeners(msgType, hpk, ref context);
							}
							//Inline use
							else if (msgType == Messages.HostPublicKeyResponse)
							{
								// The plain variant completes the queued source inline with
								// TrySetResult on the receive thread. If the queued entry has no
								// source, only a log line is written.
								bool queued = ValidDHMessageQueued(Messages.HostPublicKeyResponse, out TaskCompletionSource<object> val);
								if (queued)
								{
									if (val == null)
										DeviceAPI.WriteLog(string.Format(StringTable.StringAt418(), queued), false, false, false, StringTable.CachedString4(), false);
									else
										val.TrySetResult(hpk);
								}
							}
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						break;
					}
				case Messages.GetDeviceTimeResponse:
					{
						App.Messaging.DeviceTimeReader udt = new(context.message.Data());
						replyReceived = true;
						deviceTime = udt.GetData();
						try
						{
							NotifyListeners(msgType, deviceTime, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						break;
					}
				case Messages.SetNetworkInfoResponse:
					{
						SetNetworkInfoResponse snir = new SetNetworkInfoResponse(context.message.Data());
						replyReceived = true;
						try
						{
							NotifyListeners(msgType, snir, ref context);
						}
						catch (Exception ex)
						{
							DeviceAPI.WriteLog(String.Format(StringTable.StringAt411(), Message.ToString(msgType), ex), false, false, false, StringTable.CachedString4(), false);
						}
						break;
					}
				default:

					// Unknown types are always logged, with the payload hex added only under
					// verbose or forced logging.
					if (DeviceAPI.logVerbose | forced)
					{
						DeviceAPI.WriteLog($"{StringTable.StringAt419()}{context.message.ToString()}{StringTable.StringAt420()}{ToString(false)}{StringTable.CachedString158()}{Message.ByteArrayToStringAndHex(context.message.Data(), 0, -1, true)}", false, false, false, StringTable.CachedString4(), false);
					}
					else
					{
						DeviceAPI.WriteLog($"{StringTable.StringAt419()}{context.message.ToString()}{StringTable.StringAt420()}{ToString(false)}", false, false, false, StringTable.CachedString4(), false);
					}

					break;
			}

			// A closing log line pairs with the opening one; it is written only when the opening
			// line was.
			if (log)
			{
				DeviceAPI.WriteLog($"{StringTable.StringAt421()}{context.message.ToString()}{StringTable.CachedString119()}{ToString(false)}", false, false, false, StringTable.CachedString4(), false);
			}
		}

		#region lite_property

		/// <summary>  
		/// Returns the current hand (left or right) used by the device
		/// </summary>  
		public StatusData.ShotDirection Hand
		{
			// Maps the cached isRightHanded flag, which status and handedness messages update, to
			// a ShotDirection; it sends nothing to the device.
			get
			{
				return isRightHanded ? StatusData.ShotDirection.RightHanded : StatusData.ShotDirection.LeftHanded;
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Similar to the Concat([], []) function in Javascript
		/// </summary>
		/// <param name="array1">Array1</param>
		/// <param name="array2">Array2</param>
		/// <param name="start2">Start index for array2</param>
		protected internal byte[] concat(byte[] array1, byte[] array2, int start2 = 0)
		{
			// The result holds all of array1 and then array2 from start2 on. For example, [1,2]
			// and [3,4,5] with start2 = 1 give [1,2,4,5]. start2 must be between 0 and
			// array2.Length, or the copy throws.
			Int32 arrLen1 = array1.Length, arrLen2 = array2.Length - start2;
			byte[] outByteArray = new Byte[arrLen1 + arrLen2];
			System.Buffer.BlockCopy(array1, 0, outByteArray, 0, arrLen1);
			System.Buffer.BlockCopy(array2, start2, outByteArray, arrLen1, arrLen2);

			return outByteArray;
		}

		/// <summary>
		/// Similar to the Javascript substr() function (simplified).
		/// </summary>
		/// <param name="str"></param>
		/// <param name="startIdx">Start index</param>
		/// <param name="length">Retrieved length (i.e; Slicing length)</param>
		/// <returns></returns>
		protected internal static byte[] substr(byte[] str, int startIdx, int length)
		{
			// Copies length bytes starting at startIdx into a new array. startIdx + length must
			// not exceed str.Length, or BlockCopy throws.
			byte[] substring = new Byte[length];
			System.Buffer.BlockCopy(str, startIdx, substring, 0, length);
			return substring;
		}

		/// <summary>
		/// Return specified bit location from a byte
		/// </summary>
		/// <param name="b">input byte</param>
		/// <param name="pos">bit position</param>
		/// <returns></returns>
		protected internal bool IsBitSet(byte b, int pos)
		{
			// Bit 0 is the least significant. For example, b = 0x05 with pos 2 gives true, and pos
			// 1 gives false.
			return (b & (1 << pos)) != 0;
		}

		/// <summary>
		/// Orders devices by Model, then ModelVariant, then Serial, then ConnectionType, moving to
		/// the next key only when all earlier keys are equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			// obj must be a Device; anything else makes other null, and reading other.Model
			// throws.
			Device other = obj as Device;
			int result = Model.CompareTo(other.Model);

			if (result == 0)
			{
				result = Info.ModelVariant.CompareTo(other.Info.ModelVariant);
			}

			if (result == 0)
			{
				result = Serial.CompareTo(other.Serial);
			}

			if (result == 0)
			{
				result = ConnectionType.CompareTo(other.ConnectionType);
			}

			return result;
		}

		#region State Machine

		/// <summary>
		/// I/O is allowed while connecting, reconnecting or connected. TryReconnect, ReFindDevice,
		/// Closing, Closed and Initial all refuse it.
		/// </summary>
		protected bool ValidStateForIO()
		{
			return (state_ == State.Connecting) || (state_ == State.Reconnecting) || (state_ == State.Connected);
		}

		/*** Device class state machine events and states

		A state machine recognizes and processes events

		The device object  preforms actions on an event, moving to a new state.

		Then object then responds differently to subsequent events.

		Each time an event arrives, the internal state determines the processing.

		 ***/

		protected State StateTransition(Action action, string caller = "")
		{
			//Error values
			string caseStr = string.Empty;
			// The states are copied inside the lock, so the log and the result are this call's.
			State before, after;
			//Try for critical region
			lock (queueLock)
			{
				//Changed to reduce unwanted log messages
				if (DeviceAPI.g_LogState && !((state_ == State.Initial || state_ == State.Closing || state_ == State.Closed) &&
					(action == Action.Disconnect || action == Action.Error)))
				{
					// Disconnect and Error in Initial, Closing or Closed are routine during
					// teardown, so they don't produce this pre-transition line.
					caseStr += string.Format(StringTable.StringAt422(), state_, action, caller, ToString(false));
				}

				//Transition to new state based on action case
				prevState_ = state_;
				// Paths: Initial or Closed go to Connecting on Connect, then Connected on
				// Connected. Connected goes to Closing on Disconnect; on Error it goes to
				// TryReconnect if DeviceAPI.RefreshOn, else to Closing. TryReconnect goes to
				// ReFindDevice on OnDisconnect, then Reconnecting on FoundDevice, then Connected.
				// Closing goes to Closed on OnDisconnect.
				switch (state_)
				{
					case State.Initial:

						switch (action)
						{

							case Action.Connect:
								state_ = State.Connecting;
								break;

							case Action.Disconnect:
								state_ = State.Closed;
								break;

							default:
								// An action with no case for the current state leaves state_
								// unchanged. The description replaces any pre-transition text, so
								// only the unhandled-action message is logged.
								caseStr = DescribeState(action, caller);
								break;
						}
						break;

					case State.Connecting:

						switch (action)
						{
							case Action.Connect:
								break;

							case Action.Connected:
								state_ = State.Connected;
								break;

							case Action.Error:
								state_ = State.Closed;
								break;

							default:
								caseStr = DescribeState(action, caller);
								break;
						}
						break;

					case State.Connected:

						switch (action)
						{
							case Action.Connected:
								break;

							case Action.Disconnect:
								state_ = State.Closing;
								break;

							case Action.Error:
								state_ = DeviceAPI.RefreshOn ? State.TryReconnect : State.Closing;
								break;

							default:
								caseStr = DescribeState(action, caller);
								break;
						}
						break;

					case State.TryReconnect:

						switch (action)
						{
							//Device not available refresh group
							case Action.Error:
								// Further errors while waiting to reconnect are absorbed; only
								// OnDisconnect moves on to searching for the device.
								break;

							case Action.OnDisconnect:
								state_ = State.ReFindDevice;
								break;

							default:
								caseStr = DescribeState(action, caller);
								break;
						}
						break;

					case State.ReFindDevice:

						switch (action)
						{
							case Action.Error:
								state_ = State.Closing;
								break;

							case Action.FoundDevice:
								state_ = State.Reconnecting;
								break;

							default:
								caseStr = DescribeState(action, caller);
								break;
						}
						break;

					case State.Reconnecting:

						switch (action)
						{
							//Device not responding
							case Action.Connect:
								break;

							case Action.Connected:
								state_ = State.Connected;
								break;

							case Action.Error:
								state_ = State.Closing;
								break;

							default:
								caseStr = DescribeState(action, caller);
								break;
						}
						break;

					case State.Closing:

						switch (action)
						{
							case Action.Disconnect:
								break;

							case Action.Error:
								break;

							case Action.OnDisconnect:
								state_ = State.Closed;
								break;

							default:
								caseStr = DescribeState(action, caller);
								break;
						}
						break;

					case State.Closed:

						switch (action)
						{
							case Action.Disconnect:
								break;

							case Action.Error:
								break;

							case Action.Connect:
								state_ = State.Connecting;
								break;

							default:
								caseStr = DescribeState(action, caller);
								break;
						}
						break;

					default:
						caseStr = DescribeState(action, caller);
						break;
				}
				// The states are copied while the lock is held, so the log below and the return
				// value match this call even if another thread transitions right after.
				before = prevState_;
				after = state_;
			}

			// Logging happens after the lock is released, so WriteLog never runs while queueLock
			// is held.
			if (caseStr != string.Empty)
			{
				DeviceAPI.WriteLog(caseStr, false, false, false, StringTable.CachedString4(), false);
			}

			// Moves that end in Closed from Initial or Closed are not logged as transitions.
			if (DeviceAPI.g_LogState && !((before == State.Initial || before == State.Closed) && (after == State.Closed)))
			{
				DeviceAPI.WriteLog(String.Format(StringTable.StringAt423(), before, action, after, caller, ToString(false)), false, false, false, StringTable.CachedString4(), false);
			}

			// Returns the state this call produced, which may differ from state_ by the time the
			// caller reads it.
			return after;
		}

		/// <summary>
		/// Reads state_ without taking the lock; StateTransition calls it only while holding
		/// queueLock.
		/// </summary>
		private string DescribeState(Action act, string caller)
		{
			return String.Format(StringTable.StringAt424(), state_, act, caller, ToString(false));
		}

		#endregion
	}
}
