/*
 * Drives DeviceDetector's static message handler with hand-built WM_DEVICECHANGE messages and
 * records which of its two static events fire, and with which drive paths. Each call subscribes,
 * sends one message and unsubscribes in a finally block, so no handler outlives the call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace SelleVan.Tests
{
    public class DeviceDetectorTests
    {
        /// <summary>
        /// The message and event codes as the Windows device-change notification defines them.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Sends the message with a DEV_BROADCAST_VOLUME of the given device type and unit mask;
        /// answers the events raised, each as "Arrived C:\" or "Removed C:\".
        /// </summary>
        private static List<string> Raise(int msg, int wParam, int deviceType, int unitMask)
        {
            var raised = new List<string>();
            DeviceDetectorEventHandler arrived = (s, e) => raised.Add("Arrived " + e.Path);
            DeviceDetectorEventHandler removed = (s, e) => raised.Add("Removed " + e.Path);
            // The 20 bytes hold the five 32-bit fields of a volume broadcast: size, device type, a
            // reserved field, the unit mask and the flags.
            IntPtr volume = Marshal.AllocHGlobal(20);
            DeviceDetector.DeviceArrived += arrived;
            DeviceDetector.DeviceRemoved += removed;
            try
            {
                Marshal.WriteInt32(volume, 0, 20);
                Marshal.WriteInt32(volume, 4, deviceType);
                Marshal.WriteInt32(volume, 8, 0);
                // Bit n of the unit mask stands for drive letter A plus n.
                Marshal.WriteInt32(volume, 12, unitMask);
                Marshal.WriteInt32(volume, 16, 0);
                DeviceDetector.HandleMessage(msg, (IntPtr)wParam, volume);
            }
            finally
            {
                DeviceDetector.DeviceArrived -= arrived;
                DeviceDetector.DeviceRemoved -= removed;
                Marshal.FreeHGlobal(volume);
            }
            return raised;
        }

        [Fact]
        public void VolumeArrivalRaisesOneEventPerDriveInLetterOrder()
        {
            // 0x14 has bits 2 and 4 set, which gives drives C and E, with the lower bit reported
            // first.
            Assert.Equal(new[] { @"Arrived C:\", @"Arrived E:\" }, Raise(WM_DEVICECHANGE, DBT_DEVICEARRIVAL, 2, 0x14));
        }

        [Fact]
        public void VolumeRemovalRaisesTheRemovedEvent()
        {
            // 0x02000001 sets bits 0 and 25, the first and last letters, A and Z.
            Assert.Equal(new[] { @"Removed A:\", @"Removed Z:\" }, Raise(WM_DEVICECHANGE, DBT_DEVICEREMOVECOMPLETE, 2, 0x02000001));
        }

        [Theory]
        [InlineData(WM_DEVICECHANGE, DBT_DEVICEARRIVAL, 5)]
        [InlineData(WM_DEVICECHANGE, 0x8001, 2)]
        [InlineData(0x0218, DBT_DEVICEARRIVAL, 2)]
        public void OtherDevicesAndMessagesRaiseNothing(int msg, int wParam, int deviceType)
        {
            // Each case changes one thing from an arrival of drives C and E (the device type, the
            // event code or the message), and none of them raises an event.
            Assert.Empty(Raise(msg, wParam, deviceType, 0x14));
        }
    }
}
