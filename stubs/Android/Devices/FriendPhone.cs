// Stand-in for a colleague's phone with the app near the phone, the other phone of help a friend:
// it speaks the peer protocol of DalviDex.AssistedLiving.DigitalKey's PeerProtocol and PeerCommunicator over Bluetooth LE (the
// peer service B1876FD9-05DE-4D0D-A931-605FE11FE8B8, characteristic
// D6516F7A-6CBA-4479-9DD6-71AEDAE1F503), on both sides as the app does, and keeps what it learns:
// - as the helper it advertises the peer service and serves it: a phone that connects and asks
//   WHOAMI gets the address the friend sees it by (the phone's own, Stubs.Android.Phone
//   .BluetoothAddress, also while the phone hides it from its app); with the answer out, the
//   friend ends the link.
// - as a phone that cannot read its own address it looks for a phone that advertises the peer
//   service: when the phone does (the app helps), the friend connects to the app's GATT server,
//   enables indications, asks WHOAMI, keeps the answer (LearnedAddress) and disconnects a second
//   later, as its transport closes (after PeerProtocol's 5 seconds when no answer comes).
//
// Packets, both ways: request (1; WHOAMI = 1) | type (1; 0 request, 1 response) | length of the
// whole packet, LE16 | a response's status (0 = success) | payload | CRC16, LE, over all bytes
// before it (the CRC of TyraLock.CalculateCRC16). WHOAMI has no payload; its answer is the
// asker's address as UTF-8 text. Like the app, the friend answers no other request and drops a
// packet whose CRC does not hold.
//
// Data (devices.json, "Type": "FriendPhone"; made-up values): Name, Address, ServiceUuids (the
// peer service, which it advertises). devices.json places one friend: "Eva's phone" at
// 4C:57:CA:10:20:30.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Newtonsoft.Json;

namespace Stubs.Android.Devices
{
    public class FriendPhone : SimulatedDevice
    {
        public static readonly Guid ServiceUuid = new Guid("B1876FD9-05DE-4D0D-A931-605FE11FE8B8");
        public static readonly Guid CharacteristicUuid = new Guid("D6516F7A-6CBA-4479-9DD6-71AEDAE1F503");

        const byte WHOAMI = 1;
        const byte REQUEST = 0;
        const byte RESPONSE = 1;
        const byte SUCCESS = 0;
        const int MAX_PACKET_LENGTH = 256;

        // The friend's scan finds the advertisement after an advertising interval; its service
        // discovery takes a while; it waits for an answer as long as PeerProtocol does, and closes
        // the connection a second after its session.
        const int ScanMilliseconds = 250;
        const int DiscoverMilliseconds = 100;
        const int AnswerMilliseconds = 5000;
        const int CloseMilliseconds = 1000;

        readonly object sync = new object();
        readonly List<byte> received = new List<byte>();
        readonly List<byte> notified = new List<byte>();
        TaskCompletionSource<bool> answered;

        public FriendPhone()
        {
            Characteristics[ServiceUuid] = new List<Guid> { CharacteristicUuid };
        }

        /// <summary>
        /// The friend's own address as a phone that helped it told it.
        /// </summary>
        [JsonIgnore]
        public string LearnedAddress { get; private set; }

        public override void Connect()
        {
            base.Connect();

            lock (sync)
            {
                received.Clear();
            }
        }

        public override void Write(Guid characteristic, byte[] data)
        {
            if (characteristic != CharacteristicUuid)
            {
                return;
            }

            lock (sync)
            {
                received.AddRange(data);

                foreach (var packet in TakePackets(received))
                {
                    if (packet[0] == WHOAMI && packet[1] == REQUEST)
                    {
                        Send(CharacteristicUuid, Packet(WHOAMI, RESPONSE, new[] { SUCCESS }.Concat(Encoding.UTF8.GetBytes(Phone.BluetoothAddress)).ToArray()));
                        DropConnection();
                    }
                }
            }
        }

        public override void PhoneAdvertising(IReadOnlyList<Guid> serviceUuids)
        {
            if (!serviceUuids.Contains(ServiceUuid))
            {
                return;
            }

            Task.Run(async () =>
            {
                await Task.Delay(ScanMilliseconds);

                var answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                lock (sync)
                {
                    if (answered != null)
                    {
                        return;
                    }
                    answered = answer;
                    notified.Clear();
                }

                if (BluetoothGattServer.ConnectCentral(this))
                {
                    await Task.Delay(DiscoverMilliseconds);
                    BluetoothGattServer.WriteDescriptorFromCentral(this, CharacteristicUuid, BluetoothGattDescriptor.EnableIndicationValue.ToArray());
                    BluetoothGattServer.WriteFromCentral(this, CharacteristicUuid, Packet(WHOAMI, REQUEST, new byte[0]));
                    await Task.WhenAny(answer.Task, Task.Delay(AnswerMilliseconds));
                    await Task.Delay(CloseMilliseconds);
                    BluetoothGattServer.DisconnectCentral(this);
                }

                lock (sync)
                {
                    answered = null;
                }
            });
        }

        public override void PhoneNotified(Guid characteristic, byte[] data)
        {
            if (characteristic != CharacteristicUuid)
            {
                return;
            }

            lock (sync)
            {
                notified.AddRange(data);

                foreach (var packet in TakePackets(notified))
                {
                    if (packet[0] == WHOAMI && packet[1] == RESPONSE && packet.Length > 7 && packet[4] == SUCCESS)
                    {
                        LearnedAddress = Encoding.UTF8.GetString(packet, 5, packet.Length - 7);
                        answered?.TrySetResult(true);
                    }
                }
            }
        }

        /// <summary>
        /// The whole packets at the start of the buffer whose CRC holds; a length out of bounds
        /// empties the buffer.
        /// </summary>
        static List<byte[]> TakePackets(List<byte> buffer)
        {
            var packets = new List<byte[]>();

            while (buffer.Count >= 4)
            {
                var length = buffer[2] | (buffer[3] << 8);

                if (length < 6 || length > MAX_PACKET_LENGTH)
                {
                    buffer.Clear();
                    break;
                }

                if (buffer.Count < length)
                {
                    break;
                }

                var packet = buffer.GetRange(0, length).ToArray();
                buffer.RemoveRange(0, length);

                if (TyraLock.CalculateCRC16(packet, length - 2) == (packet[length - 2] | (packet[length - 1] << 8)))
                {
                    packets.Add(packet);
                }
            }

            return packets;
        }

        static byte[] Packet(byte request, byte type, byte[] body)
        {
            var length = 4 + body.Length + 2;
            var packet = new byte[length];

            packet[0] = request;
            packet[1] = type;
            packet[2] = (byte)(length & 0xFF);
            packet[3] = (byte)(length >> 8);
            body.CopyTo(packet, 4);

            var crc = TyraLock.CalculateCRC16(packet, length - 2);
            packet[length - 2] = (byte)(crc & 0xFF);
            packet[length - 1] = (byte)(crc >> 8);

            return packet;
        }
    }
}
