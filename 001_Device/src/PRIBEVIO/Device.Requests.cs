/*
 * Request methods of Device that each send one protocol message and await one typed reply through
 * a shared retry helper. EnqueueMessageWithTimeoutAndRetry queues a three-attempt loop on
 * protocolWorker. Each attempt runs WaitForResponse on the thread pool, and the first successful
 * reply is passed back to the caller through a TaskCompletionSource. The handedness, ping, shot
 * and version requests build their payload and call that helper, and some of them read or update
 * cached state such as isRightHanded, statusData, lastPingTime and Info.CurrentVersion. Most
 * logging is gated by DeviceAPI.logWarnings or g_LogAPI, but failures are logged regardless.
 */
namespace PRIBEVIO
{
    using System;
    using System.Threading.Tasks;
    using PRIBEVIO.Messaging;
    using App.Text;

    public abstract partial class Device : IComparable
    {
        /// <summary>
        /// Sends one message on the protocol worker and waits for the given reply, trying the
        /// exchange up to three times. The result is cast to T, so the reply handler must produce a
        /// T or null; a null result gives default(T), e.g. false for a bool.
        /// </summary>
        protected internal async Task<T> EnqueueMessageWithTimeoutAndRetry<T>(Message message, Messages reply)
        {
            // Both texts are computed once and captured by the local functions below, which use
            // them only for log lines.
            string messageText = message.ToString();
            string replyText = Message.ToString(reply);
            if (DeviceAPI.logWarnings)
            {
                DeviceAPI.WriteLog(StringTable.GetString849() + messageText + StringTable.GetString843() + replyText, false, false, false, StringTable.CachedString4(), false);
            }
            if (DeviceAPI.logWarnings)
            {
                DeviceAPI.WriteLog(StringTable.GetString850(), false, false, false, StringTable.CachedString4(), false);
            }
            // This source links the queued work to this method. The work completes it, and this
            // method awaits it. Its type is object so that it can carry a null outcome.
            TaskCompletionSource<object> completion = new TaskCompletionSource<object>();
            if (DeviceAPI.logWarnings)
            {
                DeviceAPI.WriteLog(StringTable.GetString851(), false, false, false, StringTable.CachedString4(), false);
            }
            // Only the lambda is handed to protocolWorker, so the exchange runs however that
            // worker schedules its items. This method learns the outcome only through completion.
            protocolWorker.Enqueue(() => RunWithAttempts(RunAttempt, completion, 3));
            if (DeviceAPI.logWarnings)
            {
                DeviceAPI.WriteLog(StringTable.GetString852(), false, false, false, StringTable.CachedString4(), false);
            }
            object result = null;
            try
            {
                if (DeviceAPI.logWarnings)
                {
                    DeviceAPI.WriteLog(StringTable.GetString853(), false, false, false, StringTable.CachedString4(), false);
                }
                // If all attempts fail, RunWithAttempts completes this task with null before
                // throwing. The result here is then null, and a bool caller gets false instead of
                // an exception.
                result = await completion.Task.ConfigureAwait(false);
                if (DeviceAPI.logWarnings)
                {
                    DeviceAPI.WriteLog(StringTable.GetString854(), false, false, false, StringTable.CachedString4(), false);
                }
            }
            catch (Exception ex)
            {
                // An exception from the await is logged and not rethrown. The result stays null,
                // so the caller receives default(T).
                DeviceAPI.WriteLog(string.Format(StringTable.GetString855(), ex), false, false, false, StringTable.CachedString4(), false);
                completion.TrySetException(ex);
            }
            if (DeviceAPI.logWarnings)
            {
                DeviceAPI.WriteLog(StringTable.GetString856(), false, false, false, StringTable.CachedString4(), false);
            }
            // With result still null, a value type T gives its default and a reference type T
            // gives null to the caller.
            return result == null ? default(T) : (T)result;

            // Each attempt gets its own fresh completion source, and the outer one is completed
            // once: by the first success, or with null after the last failure. Example: if attempt
            // 1 throws and attempt 2 returns true, SetResult(true) runs and attempt 3 never
            // starts.
            async Task<T> RunWithAttempts(Func<TaskCompletionSource<object>, Task<T>> messageEnqueuer, TaskCompletionSource<object> taskCompletionSource, int maxRetry)
            {
                if (DeviceAPI.logWarnings)
                {
                    DeviceAPI.WriteLog(StringTable.GetString1167() + messageText + StringTable.GetString843() + replyText, false, false, false, StringTable.CachedString4(), false);
                }
                for (int attempt = 1; attempt <= maxRetry; attempt++)
                {
                    try
                    {
                        // The first attempt is logged only when warnings are on. Attempts 2 and 3
                        // are always logged, so retries show up even with warnings off.
                        if (attempt > 1 || DeviceAPI.logWarnings)
                        {
                            DeviceAPI.WriteLog(string.Format(StringTable.GetString1168(), attempt), false, false, false, StringTable.CachedString4(), false);
                        }
                        T value = await messageEnqueuer(new TaskCompletionSource<object>()).ConfigureAwait(false);
                        if (attempt > 1 || DeviceAPI.logWarnings)
                        {
                            DeviceAPI.WriteLog(string.Format(StringTable.GetString1169(), attempt), false, false, false, StringTable.CachedString4(), false);
                        }
                        taskCompletionSource.SetResult(value);
                        return value;
                    }
                    catch (Exception ex)
                    {
                        // A failed attempt is logged with its number and exception, and the loop
                        // moves straight on to the next attempt with no pause.
                        DeviceAPI.WriteLog(string.Format(StringTable.GetString1170(), attempt, ex), false, false, false, StringTable.CachedString4(), false);
                    }
                }
                // Setting null first means the awaiting caller sees a null result. The exception
                // built below is thrown to whatever invokes the queued delegate.
                taskCompletionSource.TrySetResult(null);
                string error = StringTable.GetString1171();
                DeviceAPI.WriteLog(error, false, false, false, StringTable.CachedString4(), false);
                Exception exception = new Exception(error);
                taskCompletionSource.TrySetException(exception);
                throw exception;
            }

            Task<T> RunAttempt(TaskCompletionSource<object> attemptCompletion)
            {
                if (DeviceAPI.logWarnings)
                {
                    DeviceAPI.WriteLog(StringTable.GetString847() + messageText + StringTable.CachedString119() + replyText, false, false, false, StringTable.CachedString4(), false);
                }
                // WaitForResponse runs on the thread pool with the message, the expected reply and
                // this attempt's own completion source. Its result or exception becomes the
                // outcome of this attempt.
                Task<T> task = Task.Run(async () => await WaitForResponse<T>(message, reply, attemptCompletion).ConfigureAwait(false));
                if (DeviceAPI.logWarnings)
                {
                    DeviceAPI.WriteLog(StringTable.GetString848(), false, false, false, StringTable.CachedString4(), false);
                }
                return task;
            }
        }

        /// <summary>
        /// Waits the given time without resuming on the captured context.
        /// </summary>
        protected internal async Task Delay(int millisecondsDelay)
        {
            await Task.Delay(millisecondsDelay).ConfigureAwait(false);
        }

        protected internal async Task<bool> SetHandednessAsync(bool rightHanded)
        {
            // A device lacking the Handedness feature is only logged and gets false; no message is
            // sent.
            if (!Info.HasFeature(DeviceInfo.DeviceFeature.Handedness))
            {
                DeviceAPI.WriteLog(string.Format(StringTable.GetString857(), Info.DeviceType), false, false, false, StringTable.CachedString4(), false);
                return false;
            }
            // The cached handedness is kept in isRightHanded; a request matching it is still sent,
            // only the log notes the match.
            bool previous = isRightHanded;
            string note = string.Empty;
            if (previous == rightHanded)
            {
                note = string.Format(StringTable.GetString858(), previous);
            }
            if (DeviceAPI.g_LogAPI)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.GetString859(), DeviceType, previous, rightHanded, note), false, false, false, StringTable.CachedString4(), false);
            }
            App.Messaging.HandednessMessage request = new App.Messaging.HandednessMessage();
            request.RightHanded = rightHanded;
            // False covers both a negative reply and three failed attempts. In either case the
            // cached handedness is left unchanged.
            bool success = await EnqueueMessageWithTimeoutAndRetry<bool>(request, Messages.SetHandednessResponse).ConfigureAwait(false);
            if (success)
            {
                isRightHanded = rightHanded;
                // On success, the cache and statusData are updated together so they agree on the
                // shot direction.
                statusData.Handedness = rightHanded ? StatusData.ShotDirection.RightHanded : StatusData.ShotDirection.LeftHanded;
            }
            // The outcome is logged when API logging is on, and always on failure.
            if (DeviceAPI.g_LogAPI || !success)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.GetString860(), success, previous, rightHanded, isRightHanded), false, false, false, StringTable.CachedString4(), false);
            }
            return success;
        }

        protected internal async Task<bool> GetHandednessAsync()
        {
            bool previous = isRightHanded;
            // On older firmware the cached value is returned without contacting the device, and
            // lastPingTime is not touched on this path.
            if (IsFirmwareOlderThan(StringTable.GetString861()))
            {
                return previous;
            }
            DeviceAPI.WriteLog(string.Format(StringTable.GetString862(), Info.CurrentVersion), false, false, false, StringTable.CachedString4(), false);
            // A false here is also what three failed attempts yield. This method never writes
            // isRightHanded; it only compares against it.
            bool rightHanded = await EnqueueMessageWithTimeoutAndRetry<bool>(new Payloads.HandednessRequest(), Messages.GetHandednessResponse).ConfigureAwait(false);
            // The reply is checked against the cache from before the request and against the cache
            // now, since the two can differ if isRightHanded changed during the await.
            if (previous != rightHanded || rightHanded != isRightHanded)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.GetString863(), previous, rightHanded, isRightHanded), false, false, false, StringTable.CachedString4(), false);
            }
            else if (DeviceAPI.g_LogAPI)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.GetString864(), rightHanded), false, false, false, StringTable.CachedString4(), false);
            }
            // Only a completed query records this time, so lastPingTime marks the last exchange
            // made through this path.
            lastPingTime = DateTime.Now;
            return rightHanded;
        }

        protected internal async Task<bool> PingResponseAsync()
        {
            if (DeviceAPI.g_LogAPI)
            {
                DeviceAPI.WriteLog(StringTable.GetString865(), false, false, false, StringTable.CachedString4(), false);
            }
            Payloads.PingMessage response = await EnqueueMessageWithTimeoutAndRetry<Payloads.PingMessage>(new Payloads.PingRequest2(), Messages.PingResponse).ConfigureAwait(false);
            // A null reply from the retry helper reports an invalid ping.
            bool valid = response != null && response.IsPingValid();
            if (!valid)
            {
                DeviceAPI.WriteLog(StringTable.GetString866(), false, false, false, StringTable.CachedString4(), false);
            }
            if (DeviceAPI.g_LogAPI)
            {
                DeviceAPI.WriteLog(StringTable.GetString867(), false, false, false, StringTable.CachedString4(), false);
            }
            return valid;
        }

        public async Task<BallLaunch> GetLatestShotAsync()
        {
            if (DeviceAPI.g_LogAPI)
            {
                DeviceAPI.WriteLog(StringTable.GetString868(), false, false, false, StringTable.CachedString4(), false);
            }
            // After three failed attempts this is null, so callers must handle a missing launch.
            BallLaunch launch = await EnqueueMessageWithTimeoutAndRetry<BallLaunch>(new Payloads.BallLaunchRequest(), Messages.GetLastShotResponse).ConfigureAwait(false);
            if (DeviceAPI.g_LogAPI)
            {
                DeviceAPI.WriteLog(StringTable.GetString869(), false, false, false, StringTable.CachedString4(), false);
            }
            return launch;
        }

        public async Task<PRIBEVIO.Messaging.VersionData> GetVersionAsync()
        {
            if (DeviceAPI.g_LogAPI)
            {
                DeviceAPI.WriteLog(StringTable.GetString870(), false, false, false, StringTable.CachedString4(), false);
            }
            string source;
            // A missing version or a 0.0 firmware number means no version has been read yet, so
            // the device is queried. The reply itself is discarded and Info.CurrentVersion is
            // returned, so it must be filled in while the reply is handled.
            if (Info.CurrentVersion == null || (Info.CurrentVersion.FirmwareMajorNumber == 0u && Info.CurrentVersion.FirmwareMinorNumber == 0u))
            {
                // The source label is logged below to show whether the version came from a query
                // or from the cache.
                source = StringTable.GetString871();
                await EnqueueMessageWithTimeoutAndRetry<Payloads.VersionDataResponse>(new Payloads.VersionDataRequest(), Messages.GetVersionResponse).ConfigureAwait(false);
            }
            else
            {
                source = StringTable.GetString872();
            }
            if (DeviceAPI.g_LogAPI)
            {
                DeviceAPI.WriteLog(StringTable.GetString873() + source, false, false, false, StringTable.CachedString4(), false);
            }
            return Info.CurrentVersion;
        }
    }
}
