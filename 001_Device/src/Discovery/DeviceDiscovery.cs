/*
 * Finds devices on the local network over UDP and listens for their datagrams. DiscoverAsync picks
 * the local IPv4 addresses from GetLocalIPv4Addresses, or only loopback when the group is a
 * loopback address. It sends one query from each address to the group on DiscoveryPort,
 * ReceiveDevices turns the device-alive replies into DeviceInfo records, and the records are
 * merged without duplicates. Separately, StartListening binds a socket on DiscoveryPort and runs
 * ListenLoop on its own thread, raising the device-received handlers for every datagram. The
 * sender of the last datagram is kept in remoteEndPoint, which SendMessage and GetLocalAddress
 * read.
 */
using PRIBEVIO;
using PRIBEVIO.Messaging;
using Payloads;
using App.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;

namespace Discovery
{
	/// <summary>
	/// One instance owns one listening socket and one handler list; the address helpers at the end
	/// are static and need no instance.
	/// </summary>
	internal class DeviceDiscovery
	{
		/// <summary>
		/// Combined delegate of all handlers, changed only through the add and remove methods and
		/// invoked on the listener thread.
		/// </summary>
		private EventHandler<MessageEventArgs> deviceReceived;
		internal const string MulticastGroupAddress = "239.0.0.100";
		/// <summary>
		/// The group that discovery queries are sent to and listened for. A loopback address keeps
		/// discovery on this machine: queries go out from loopback and no group is joined.
		/// </summary>
		internal static string MulticastGroup = MulticastGroupAddress;
		internal const int DiscoveryPort = 9965;
		internal const string LocalSubnetPrefix = "192.168.100.";
		internal const string LoopbackAddress = "127.0.0.1";
		/// <summary>
		/// Checked before the Ethernet and Wi-Fi filter, so interfaces of this type are skipped
		/// with their own log text.
		/// </summary>
		private const NetworkInterfaceType VirtualInterfaceType = (NetworkInterfaceType)53;
		/// <summary>
		/// Replaced by each StartListening call; the initial unbound client lets the first
		/// StartListening or StopListening call Close without a null check.
		/// </summary>
		private UdpClient listener = new UdpClient();
		/// <summary>
		/// Overwritten by every Receive in ListenLoop with the sender's endpoint; SendMessage sends
		/// there and GetLocalAddress returns its address. Until the first datagram it holds the
		/// initial endpoint with port 0.
		/// </summary>
		private IPEndPoint remoteEndPoint = new IPEndPoint(0L, 0);
		/// <summary>
		/// Volatile because StartListening and StopListening write it on the caller's thread while
		/// ListenLoop reads it on the listener thread.
		/// </summary>
		private volatile bool stopRequested;
		public void AddDeviceReceivedHandler(EventHandler<MessageEventArgs> handler)
		{
			deviceReceived = (EventHandler<MessageEventArgs>)Delegate.Combine(deviceReceived, handler);
		}
		public void RemoveDeviceReceivedHandler(EventHandler<MessageEventArgs> handler)
		{
			deviceReceived = (EventHandler<MessageEventArgs>)Delegate.Remove(deviceReceived, handler);
		}
		/// <summary>
		/// With no handler attached, the datagram is dropped and only a log entry is written.
		/// </summary>
		protected virtual void OnDeviceReceived(MessageEventArgs args)
		{
			if (deviceReceived == null)
			{
				DeviceAPI.WriteLog(StringTable.StringAt679());
				return;
			}
			deviceReceived(this, args);
		}
		/// <summary>
		/// Parses both addresses before closing the earlier listener, so bad address text throws
		/// with the old listener still open. Otherwise the old socket is closed first, which makes
		/// its ListenLoop fail in Receive and exit, and only one socket is bound to DiscoveryPort.
		/// </summary>
		public void StartListening(string localAddress)
		{
			IPAddress address = IPAddress.Parse(MulticastGroup);
			IPEndPoint localEP = new IPEndPoint(IPAddress.Parse(localAddress), DiscoveryPort);
			listener.Close();
			listener = new UdpClient(localEP);
			// Cleared before the thread starts so that a new loop does not exit at once after an
			// earlier StopListening.
			stopRequested = false;
			if (!IPAddress.IsLoopback(address))
			{
				listener.JoinMulticastGroup(address);
			}
			// The client is passed as thread state, so the loop keeps using and finally closes its
			// own socket even after a later StartListening replaces the field.
			new Thread(ListenLoop)
			{
				Name = StringTable.StringAt681()
			}.Start(listener);
		}
		private void ListenLoop(object state)
		{
			UdpClient client = (UdpClient)state;
			try
			{
				while (!stopRequested)
				{
					// Receive blocks until a datagram arrives and writes the sender into
					// remoteEndPoint. Handlers run synchronously here, so a slow handler delays
					// the next receive, and an exception from a handler ends the loop.
					OnDeviceReceived(new MessageEventArgs(new Message(client.Receive(ref remoteEndPoint), 0)));
				}
			}
			catch (Exception ex)
			{
				if (!stopRequested)
				{
					DeviceAPI.WriteLog("Discovery listening ended: " + Tools.getExceptionInformation(ex));
				}
			}
			// The loop ends only when Receive throws, for example after StopListening closes the
			// socket, or when a handler throws. Either way the listener of this loop is closed.
			client.Close();
		}
		/// <summary>
		/// A fresh unbound client is used, so the datagram leaves from an ephemeral port and goes
		/// to whoever sent the last datagram seen by ListenLoop.
		/// </summary>
		public void SendMessage(Message message)
		{
			UdpClient udpClient = new UdpClient();
			udpClient.Send(message.Data(), message.Data().Length, remoteEndPoint);
			udpClient.Close();
		}
		/// <summary>
		/// The flag must be set before Close, because Close makes the blocked Receive throw and
		/// ListenLoop logs that failure only while the flag is still false.
		/// </summary>
		public void StopListening()
		{
			stopRequested = true;
			listener.Close();
		}
		private async Task ReleaseClient(UdpClient client, string localAddress, IPAddress multicastAddress = null)
		{
			await Task.Delay(500).ConfigureAwait(continueOnCapturedContext: false);
			if (multicastAddress != null)
			{
				client.DropMulticastGroup(multicastAddress);
			}
			client?.Close();
		}
		/// <summary>
		/// Has no await, so it runs to completion before the caller gets its already finished task.
		/// It receives until no datagram arrives within timeoutMs, and the wait restarts after each
		/// datagram. With a 1000 ms timeout and replies at 200 ms and 700 ms, it returns about 1700
		/// ms after starting. Any exception ends the loop, and the devices collected so far are
		/// still returned.
		/// </summary>
		private async Task<List<DeviceInfo>> ReceiveDevices(UdpClient client, IPEndPoint localEndPoint, string localAddress, int timeoutMs)
		{
			DeviceAPI.WriteLog(StringTable.GetString999() + localAddress);
			bool logDetails = false;
			List<DeviceInfo> list = new List<DeviceInfo>();
			IPEndPoint remoteEP = new IPEndPoint(0L, 0);
			try
			{
				while (true)
				{
					if (logDetails)
					{
						DeviceAPI.WriteLog(string.Format(StringTable.GetString1000(), localAddress, list.Count));
					}
					// BeginReceive with a timed wait serves as a receive timeout; a wait that
					// times out leaves the receive pending until the caller closes the client.
					IAsyncResult asyncResult = client.BeginReceive(null, null);
					asyncResult.AsyncWaitHandle.WaitOne(timeoutMs);
					if (!asyncResult.IsCompleted)
					{
						break;
					}
					if (logDetails)
					{
						DeviceAPI.WriteLog(string.Format(StringTable.GetString1001(), localAddress, list.Count));
					}
					byte[] datagram = client.EndReceive(asyncResult, ref remoteEP);
					Messages messageType = Message.TypeFromHeader(datagram, 0);
					if (logDetails)
					{
						DeviceAPI.WriteLog(string.Format(StringTable.GetString1002(), datagram.Length, messageType));
					}
					if (messageType == Messages.DeviceAliveMessage)
					{
						HostAliveResponseMessage response = new HostAliveResponseMessage(datagram);
						DeviceInfo deviceInfo = response.ReadDeviceInfo();
						deviceInfo.TCPLocalIPEndPoint = localEndPoint;
						deviceInfo.TCPLocalIPString = localAddress;
						// The device endpoint is the reply's sender address with its port replaced
						// by the first TCP port in the payload. An empty port list throws, and the
						// catch below then ends receiving.
						remoteEP.Port = deviceInfo.TCPListPorts[0];
						deviceInfo.TCPDeviceIPEndPoint = remoteEP;
						deviceInfo.TCPDeviceIPString = remoteEP.Address.ToString();
						deviceInfo.TCPDeviceIPApipaString = (deviceInfo.TCPDeviceIPString.StartsWith(StringTable.StringAt677()) ? StringTable.StringAt678() : "");
						// Devices still booting are left out of the result but are still logged
						// when UDP logging is on.
						if (deviceInfo.SystemState != DeviceInfo.SystemStates.SystemBooting)
						{
							list.Add(deviceInfo);
						}
						if (DeviceAPI.g_LogUDP)
						{
							DeviceAPI.WriteLog(StringTable.GetString1003() + deviceInfo.ToString(Concise: true));
						}
					}
					else
					{
						// Any other message type is logged and skipped, and receiving continues.
						DeviceAPI.WriteLog(string.Format(StringTable.GetString1004(), messageType, localAddress));
					}
				}
			}
			catch (Exception ex)
			{
				DeviceAPI.WriteLog(StringTable.GetString1005() + ex);
			}
			DeviceAPI.WriteLog(string.Format(StringTable.GetString1006(), localAddress, list.Count));
			return list;
		}
		/// <summary>
		/// Failures on single addresses are caught and only logged when network logging is on. When
		/// no address can be bound, no receive task exists and the result is an empty list.
		/// </summary>
		public async Task<List<DeviceInfo>> DiscoverAsync(Message message, int timeoutMs = 1000)
		{
			// Caps each receive wait at 1000 ms; a smaller timeout is kept as given.
			if (timeoutMs > 1000)
			{
				timeoutMs = 1000;
			}
			if (DeviceAPI.g_LogUDP)
			{
				DeviceAPI.WriteLog(string.Format(StringTable.GetString1007(), timeoutMs));
			}
			// With a loopback group only the loopback address is used, matching StartListening,
			// which also skips joining in that case.
			List<string> localAddresses = IPAddress.IsLoopback(IPAddress.Parse(MulticastGroup)) ? new List<string> { LoopbackAddress } : GetLocalIPv4Addresses(DeviceAPI.g_LogNetwork);
			if (DeviceAPI.g_LogUDP)
			{
				string text = string.Format(StringTable.GetString1008(), localAddresses.Count);
				foreach (string item in localAddresses)
				{
					text = text + StringTable.StringAt588() + item;
				}
				DeviceAPI.WriteLog(text);
			}
			IPAddress iPAddress = IPAddress.Parse(MulticastGroup);
			IPEndPoint iPEndPoint = new IPEndPoint(iPAddress, DiscoveryPort);
			List<Task<List<DeviceInfo>>> receives = new List<Task<List<DeviceInfo>>>();
			foreach (string localAddress in localAddresses)
			{
				// Records the stage reached, used only in the log text when a stage throws.
				string step = string.Empty;
				UdpClient udpClient = null;
				IPEndPoint localEndPoint;
				try
				{
					step = StringTable.GetString1009() + localAddress + StringTable.CachedString166();
					// Port 0 binds each client to an ephemeral port, and ReceiveDevices reads the
					// replies from this same socket. If the address cannot be bound, it is
					// skipped.
					localEndPoint = new IPEndPoint(IPAddress.Parse(localAddress), 0);
					step = StringTable.GetString1010() + localAddress + StringTable.GetString1011();
					udpClient = new UdpClient(localEndPoint);
				}
				catch (Exception ex)
				{
					if (DeviceAPI.g_LogNetwork)
					{
						DeviceAPI.WriteLog(string.Format(StringTable.GetString1012(), step, ex));
					}
					continue;
				}
				try
				{
					try
					{
						step = string.Format(StringTable.GetString1013(), iPAddress);
						if (!IPAddress.IsLoopback(iPAddress))
						{
							udpClient.JoinMulticastGroup(iPAddress);
						}
						if (DeviceAPI.g_LogUDP)
						{
							DeviceAPI.WriteLog(StringTable.GetString1014() + localAddress);
						}
						step = StringTable.GetString1015() + localAddress + StringTable.CachedString166();
						await udpClient.SendAsync(message.Data(), message.Data().Length, iPEndPoint).ConfigureAwait(continueOnCapturedContext: false);
						step = StringTable.GetString1016() + localAddress + StringTable.CachedString166();
						// ReceiveDevices finishes before this call returns, so addresses are
						// handled one after another and the finally below closes the client only
						// after its receiving is done. A failure earlier in this block adds no
						// task for the address.
						receives.Add(ReceiveDevices(udpClient, localEndPoint, localAddress, timeoutMs));
					}
					catch (Exception ex)
					{
						if (DeviceAPI.g_LogNetwork)
						{
							DeviceAPI.WriteLog(StringTable.GetString1017() + step + StringTable.CachedString119() + Tools.getExceptionInformation(ex));
						}
					}
				}
				finally
				{
					// Close runs after the drop attempt whether or not the drop throws a
					// SocketException.
					try
					{
						if (!IPAddress.IsLoopback(iPAddress))
						{
							udpClient.DropMulticastGroup(iPAddress);
						}
					}
					catch (SocketException)
					{
						// The group was not joined on this interface.
					}
					udpClient.Close();
				}
			}
			List<DeviceInfo>[] results = null;
			try
			{
				// If WhenAll throws, results stays null.
				results = await Task.WhenAll(receives.ToArray()).ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (Exception ex2)
			{
				DeviceAPI.WriteLog(StringTable.GetString1018() + Tools.getExceptionInformation(ex2));
			}
			// Merges the per-address results in the order of localAddresses. A device that
			// answered on two interfaces is kept once, as judged by DiscoveryInfo equality, with
			// the local endpoint fields of the first address it was found on.
			List<DeviceInfo> devices = new List<DeviceInfo>();
			foreach (List<DeviceInfo> found in results)
			{
				try
				{
					foreach (DeviceInfo device in found)
					{
						if (!devices.Contains(device))
						{
							devices.Add(device);
						}
						else
						{
							DeviceAPI.WriteLog(string.Format(StringTable.GetString1019(), device));
						}
					}
				}
				catch (Exception ex3)
				{
					DeviceAPI.WriteLog(StringTable.GetString1020() + Tools.getExceptionInformation(ex3));
				}
			}
			if (DeviceAPI.g_LogUDP)
			{
				DeviceAPI.WriteLog(StringTable.GetString1021());
			}
			return devices;
		}
		/// <summary>
		/// Returns the address of the sender of the last datagram received by ListenLoop.
		/// </summary>
		public IPAddress GetLocalAddress()
		{
			return remoteEndPoint.Address;
		}
		/// <summary>
		/// Returns the IPv4 addresses of Ethernet and Wi-Fi interfaces that support IPv4 and are
		/// not in one of the skipped states, sorted and without duplicates.
		/// </summary>
		public static List<string> GetLocalIPv4Addresses(bool logDetails = false)
		{
			if (logDetails)
			{
				DeviceAPI.WriteLog(StringTable.StringAt682());
			}
			List<string> list = new List<string>();
			NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			if (logDetails)
			{
				DeviceAPI.WriteLog(string.Format(StringTable.StringAt683(), allNetworkInterfaces.Length));
			}
			// Counts from 1 so that log entries number interfaces from 1; the address loop below
			// does the same.
			for (int i = 1; i <= allNetworkInterfaces.Length; i++)
			{
				NetworkInterface networkInterface = allNetworkInterfaces[i - 1];
				string ipAddr = string.Empty;
				string addrFamily = string.Empty;
				string text = string.Empty;
				string value = string.Empty;
				try
				{
					text = networkInterface.NetworkInterfaceType.ToString();
					if (!networkInterface.Supports(NetworkInterfaceComponent.IPv4))
					{
						if (logDetails)
						{
							DeviceAPI.WriteLog(string.Format(StringTable.StringAt684(), i, text, networkInterface.Name, networkInterface.Description));
						}
						continue;
					}
					if (networkInterface.NetworkInterfaceType == VirtualInterfaceType)
					{
						text = StringTable.StringAt685();
						if (logDetails)
						{
							DeviceAPI.WriteLog(string.Format(StringTable.StringAt686(), i, text, networkInterface.Name, networkInterface.Description));
						}
						continue;
					}
					if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
					{
						if (logDetails)
						{
							DeviceAPI.WriteLog(string.Format(StringTable.StringAt686(), i, text, networkInterface.Name, networkInterface.Description));
						}
						continue;
					}
					// Interfaces that are Up or Unknown fall through and are used; the listed
					// states skip the interface.
					switch (networkInterface.OperationalStatus)
					{
					case OperationalStatus.Down:
					case OperationalStatus.Testing:
					case OperationalStatus.Dormant:
					case OperationalStatus.NotPresent:
					case OperationalStatus.LowerLayerDown:
						if (logDetails)
						{
							DeviceAPI.WriteLog(string.Format(StringTable.StringAt687(), i, networkInterface.OperationalStatus, text, networkInterface.Name, networkInterface.Description));
						}
						continue;
					}
					IPInterfaceProperties iPProperties = networkInterface.GetIPProperties();
					GatewayIPAddressInformationCollection gatewayAddresses = iPProperties.GatewayAddresses;
					// The gateway text is built only for the log entry of each added address and
					// does not change which addresses are returned.
					value = StringTable.StringAt688();
					for (int gatewayIndex = 0; gatewayIndex < gatewayAddresses.Count; gatewayIndex++)
					{
						value += string.Format(StringTable.StringAt689(), gatewayAddresses[gatewayIndex].Address);
					}
					UnicastIPAddressInformationCollection unicastAddresses = iPProperties.UnicastAddresses;
					for (int addressIndex = 1; addressIndex <= unicastAddresses.Count; addressIndex++)
					{
						IPAddress address = unicastAddresses[addressIndex - 1].Address;
						ipAddr = address.ToString();
						addrFamily = address.AddressFamily.ToString();
						if (address.AddressFamily == AddressFamily.InterNetwork)
						{
							addrFamily = StringTable.StringAt690();
						}
						if (address.AddressFamily == AddressFamily.InterNetworkV6)
						{
							addrFamily = StringTable.StringAt691();
						}
						if (address.AddressFamily != AddressFamily.InterNetwork)
						{
							if (logDetails)
							{
								DeviceAPI.WriteLog(string.Format(StringTable.StringAt692(), i, addressIndex, addrFamily, ipAddr, text, networkInterface.Name, networkInterface.Description));
							}
							continue;
						}
						// An address already added from an earlier interface is logged as a
						// duplicate and not added again.
						if (!list.Contains(ipAddr))
						{
							list.Add(ipAddr);
							if (logDetails)
							{
								DeviceAPI.WriteLog(string.Format(StringTable.StringAt693(), i, addressIndex, ipAddr, text, networkInterface.Name, networkInterface.Description, value));
							}
						}
						else if (logDetails)
						{
							DeviceAPI.WriteLog(string.Format(StringTable.StringAt694(), i, addressIndex, ipAddr, text, networkInterface.Name, networkInterface.Description));
						}
					}
				}
				catch (Exception ex)
				{
					// An exception skips the rest of that interface, but any addresses it had
					// already added stay in the list.
					if (logDetails)
					{
						DeviceAPI.WriteLog(string.Format(StringTable.StringAt695(), i, addrFamily, ipAddr, text, networkInterface.Name, networkInterface.Description, value, Tools.getExceptionInformation(ex)));
					}
				}
			}
			// Sorts as strings, not numbers, so an address ending in .10 comes before one ending
			// in .9.
			list.Sort();
			if (logDetails)
			{
				DeviceAPI.WriteLog(string.Format(StringTable.StringAt696(), list.Count));
			}
			return list;
		}
		/// <summary>
		/// True when any local IPv4 address contains the table text anywhere in it. It is a
		/// substring test, not a prefix test, and it returns at the first match.
		/// </summary>
		public static bool HasLocalSubnetAddress()
		{
			foreach (string item in GetLocalIPv4Addresses(logDetails: false))
			{
				if (item.Contains(StringTable.StringAt697()))
				{
					if (DeviceAPI.g_LogNetwork)
					{
						DeviceAPI.WriteLog(StringTable.StringAt698() + item);
					}
					return true;
				}
			}
			return false;
		}
	}
}
