using System;
using System.Reflection;
using System.Threading.Tasks;
using PRIBEVIO;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// The licence stand-in refuses every connect. Behind it, a test puts the device into its
    /// connected state itself: the transport open, a running protocol worker, state Connected.
    /// </summary>
    internal static class Behind
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;

        internal static async Task<T> Licence<T>(T device) where T : PRIBEVIO.Device
        {
            Assert.False(await device.ConnectAsync());
            device.GetType().GetMethod("Open", Flags)?.Invoke(device, null);
            DeviceWorker worker = new DeviceWorker(device);
            worker.Start();
            typeof(PRIBEVIO.Device).GetField("protocolWorker", Flags).SetValue(device, worker);
            SetState(device, "Connected");
            return device;
        }

        internal static void SetState(PRIBEVIO.Device device, string state)
        {
            FieldInfo field = typeof(PRIBEVIO.Device).GetField("state_", Flags);
            field.SetValue(device, Enum.Parse(field.FieldType, state));
        }

        internal static object Run(object target, Type type, string method)
        {
            return type.GetMethod(method, Flags).Invoke(target, null);
        }

        internal static object Get(object target, Type type, string field)
        {
            return type.GetField(field, Flags).GetValue(target);
        }

        internal static async Task<TArgs> Event<TArgs>(Action<EventHandler<TArgs>> subscribe, Action raise)
        {
            TaskCompletionSource<TArgs> received = new TaskCompletionSource<TArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((sender, args) => received.TrySetResult(args));
            raise();
            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
            return received.Task.Result;
        }
    }
}
